/*
 * A laser pen pickup. Touching it hides its mesh, spawns a held pen and hands it to the player.
 * Restore shows the mesh again and makes the pickup touchable.
 */
using UnityEngine;

public class LaserPen : InteractiveElement
{
    GameObject Mesh { get; set; }

    [SerializeField] GameObject LaserPenHeld;


    protected override void Awake()
    {
        base.Awake();

        Mesh = transform.Find("Mesh").gameObject;
    }

    protected override void RunTouchedAction()
    {
        base.RunTouchedAction();

        Mesh.gameObject.SetActive(false);

        GameObject newObj = Instantiate(this.LaserPenHeld);
        LaserPenHeld laserPenHeld = newObj.GetComponent<LaserPenHeld>();

        Stage.Player.LaserPenPickedUp(laserPenHeld);
    }


    public void Restore()
	{
        IsActive = true;
        Mesh.gameObject.SetActive(true);
	}
}
