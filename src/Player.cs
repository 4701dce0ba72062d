using System.Collections;
using UnityEngine;

/// <summary>
/// The player looks through its head, walks between the stage's waypoints, holds the cucumber or
/// the laser pen, and throws balls at the cats.
/// </summary>
public class Player : MonoBehaviour
{
    const float WalkSpeed = 1.5f;
    const float ThrowForce = 50f;

    [SerializeField] Transform Head;

    Stage Stage { get; set; }
    CucumberThrown Cucumber { get; set; }
    LaserPenHeld LaserPen { get; set; }

    public bool Moving { get; private set; }

    /// <summary>
    /// Elements and cats answer only while the player stands still with empty hands.
    /// </summary>
    public bool CanInteract
    {
        get
        {
            return !Moving && Cucumber == null && LaserPen == null;
        }
    }


    void Awake()
    {
        Stage = GameObject.FindWithTag("GameController").GetComponent<Stage>();
    }


    public void SetPosition(Vector3 position)
    {
        transform.position = position;
    }


    public void MoveToWaypoint(Transform[] nodes, float dist, Transform targetNode)
    {
        StartCoroutine(RoutineWalk(nodes, targetNode));
    }


    /// <summary>
    /// Walks through the nodes in order, so the whole dist of the way, and ends on targetNode.
    /// </summary>
    IEnumerator RoutineWalk(Transform[] nodes, Transform targetNode)
    {
        Moving = true;

        foreach (Transform node in nodes)
        {
            while (transform.position != node.position)
            {
                transform.position = Vector3.MoveTowards(transform.position, node.position, WalkSpeed * Time.deltaTime);
                yield return null;
            }
        }

        SetPosition(targetNode.position);
        Moving = false;
    }


    public void CucumberHeld(CucumberThrown cucumber)
    {
        Cucumber = cucumber;
        cucumber.transform.SetParent(Head);
        cucumber.transform.localPosition = new Vector3(0.15f, -0.2f, 0.4f);

        StartCoroutine(RoutineHoldCucumber());
    }


    /// <summary>
    /// The next tap, not the one that picked the cucumber up, throws it where the head looks; once
    /// the thrown cucumber is gone the stage restores it.
    /// </summary>
    IEnumerator RoutineHoldCucumber()
    {
        do
        {
            yield return null;
        }
        while (!Input.GetMouseButtonDown(0));

        CucumberThrown thrown = Cucumber;
        Cucumber = null;
        thrown.Launch(Head.forward * ThrowForce, Stage);

        while (thrown != null)
        {
            yield return null;
        }

        Stage.RestoreCucumber();
    }


    /// <summary>
    /// Held at the head until it removes itself, which restores the pen.
    /// </summary>
    public void LaserPenPickedUp(LaserPenHeld laserPen)
    {
        LaserPen = laserPen;
        laserPen.transform.SetParent(Head);
        laserPen.transform.localPosition = Vector3.zero;

        laserPen.Initiate(Head, Stage);
    }


    public void ThrowBallAtCat(CatControl cat)
    {
        if (CanInteract)
        {
            GameObject ballObj = GameObjectFactory.CreateObject(PathFinder.ForObjectPrefab(Constants.Prefabs.Objects.Ball));
            Ball ball = ballObj.GetComponent<Ball>();

            ball.SetPosition(Head.position);
            ball.Launch((cat.transform.position - Head.position).normalized * ThrowForce, Stage);

            cat.BallThrown(ball);
        }
    }
}
