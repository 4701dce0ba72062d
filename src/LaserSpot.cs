using UnityEngine;

/// <summary>
/// The laser pen's spot, kept where the gaze of the head meets the room.
/// </summary>
public class LaserSpot : MonoBehaviour
{
    Transform Head { get; set; }


    public void Initiate(Transform head)
    {
        Head = head;
        FollowGaze();
    }


    void Update()
    {
        FollowGaze();
    }


    void FollowGaze()
    {
        RaycastHit hit;

        if (Physics.Raycast(Head.position, Head.forward, out hit))
        {
            transform.position = hit.point;
        }
    }
}
