/*
 * A cucumber pickup. Touching it hides its mesh, spawns a throwable cucumber and hands that to the
 * player. Restore shows the mesh again and makes the pickup touchable.
 */
using UnityEngine;

public class Cucumber : InteractiveElement
{
    GameObject Mesh { get; set; }

    [SerializeField] GameObject CucumberThrown;


    protected override void Awake()
    {
        base.Awake();

        Mesh = transform.Find("Mesh").gameObject;
    }


    public void Restore()
	{
        IsActive = true;
        Mesh.gameObject.SetActive(true);
    }


    protected override void RunTouchedAction()
    {
        base.RunTouchedAction();

        Mesh.gameObject.SetActive(false);

        GameObject newObj = Instantiate(this.CucumberThrown);
        CucumberThrown cucumberThrown = newObj.GetComponent<CucumberThrown>();

        Stage.Player.CucumberHeld(cucumberThrown); 
    }
}
