/*
 * Base class for scene objects the player can touch. On wake it finds the player and the stage by
 * tag, creates its particle effect and a highlight marker at its own position, and starts active.
 * On each frame its collider is enabled only while the element is active and the player is within
 * ActiveDistance. Touched runs RunTouchedAction only when the element is active and the player can
 * interact. That action plays feedback and deactivates the element; subclasses extend it and
 * decide when to reactivate.
 */
using UnityEngine;

public class InteractiveElement : MonoBehaviour
{
    GameObject HighlightObj;

    [SerializeField] float ActiveDistance;

    protected Player Player { get; set; }
    protected Stage Stage { get; set; }


    Collider Collider { get; set; }


    protected bool IsActive { get; set; }
    protected int CatsUsingElement { get; set; }


    ObjectHighlight Highlighter { get; set; }

    AudioSource AudioSource { get; set; }

    ParticleSystem InteractFX { get; set; }



    protected virtual void Awake()
    {
        Player = GameObject.FindWithTag("Player").GetComponent<Player>();
        Stage = GameObject.FindWithTag("GameController").GetComponent<Stage>();

        HighlightObj = GameObjectFactory.GetObject(PathFinder.ForEffectPrefab(Constants.Prefabs.Effects.ObjectHighlight));
        GameObject fxObj = GameObjectFactory.CreateObject(PathFinder.ForParticlePrefab(Constants.Prefabs.Particles.InteractFX));

        InteractFX = fxObj.GetComponent<ParticleSystem>();
        InteractFX.transform.position = transform.position;

        Collider = GetComponent<Collider>();

        GameObject HighlightClone = Instantiate(HighlightObj);
        Highlighter = HighlightClone.GetComponent<ObjectHighlight>();
        // Raised by 0.015 units so the marker sits just above the object.
        Highlighter.transform.position = new Vector3(transform.position.x, transform.position.y + 0.015f, transform.position.z);

        IsActive = true;

        AudioSource = GetComponent<AudioSource>();

        UnHighlight();
    }


    protected virtual void Update()
    {
        if (IsActive)
        {

            // Height is ignored and only x and z count, so an element at (0, 2, 0) and a player at
            // (3, 0, 4) are 5 apart.
            float playerDistance = Vector2.Distance(new Vector2(transform.position.x, transform.position.z), new Vector2(Player.transform.position.x, Player.transform.position.z));
            if (playerDistance > ActiveDistance)
            {
                Collider.enabled = false;
            }
            else
            {
                Collider.enabled = true;
            }
        }
        else
        {
            Collider.enabled = false;
        }
    }


    public virtual void Highlight()
    {
        if (Stage.Player.CanInteract)
        {
            Highlighter.Highlight();
        }
    }


    public virtual void UnHighlight()
    {
        Highlighter.UnHighlight();
    }


    public virtual void Touched()
    {
        if (IsActive && Stage.Player.CanInteract)
        {
            RunTouchedAction();
        }
    }


    protected virtual void RunTouchedAction()
    {
        AudioSource.Play();
        InteractFX.Play();
        IsActive = false;
        UnHighlight();
    }


    public virtual void CatFinishedActivity()
    {

    }
}
