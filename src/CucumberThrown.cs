/*
 * A cucumber that stays kinematic until Launch detaches it from its parent, turns physics on and
 * pushes it. For 3.5 seconds after launch it scares cats within 1.2 units whenever it is near the
 * ground. Seven seconds after launch it is replaced by a puff of smoke and destroyed.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class CucumberThrown : MonoBehaviour
{
    [SerializeField] AudioClip ThrowSound;
    [SerializeField] AudioClip BounceSound;


    Rigidbody RB { get; set; }
    Stage Stage { get; set; }


    void Awake()
	{
        RB = GetComponent<Rigidbody>();
        // Kinematic, so gravity and collisions cannot move it until Launch.
        RB.isKinematic = true;
    }

    public void Launch(Vector3 force, Stage stage)
	{
        this.Stage = stage;

        GetComponent<AudioSource>().clip = ThrowSound;
        GetComponent<AudioSource>().Play();

        transform.SetParent(null);

        RB.isKinematic = false;
	    RB.AddForceAtPosition(force, transform.position);

        StartCoroutine(RoutineLifespan());
        StartCoroutine(RoutineActive());
	}



    IEnumerator RoutineActive()
	{
        float scareDuration = 3.5f;
        float scareCounter = 0f;
        bool hasHitGround = false;
        
        // Cats are scared on every frame the cucumber is below the height, not just once; only the
        // bounce sound is limited to the first such frame.
        while (scareCounter < scareDuration)
		{
            scareCounter += Time.deltaTime;

            // Look for height instead of colliders :|
            if (transform.position.y < 0.125f)
            {
                // Hit the Ground
                // Scare Cats Nearby!
               Stage.ScareCatsInRange(transform.position, 1.2f);

                if (!hasHitGround)
                {
                    hasHitGround = true;
                    GetComponent<AudioSource>().clip = BounceSound;
                    GetComponent<AudioSource>().Play();
                }
            }

            yield return null;
        }
	}


    IEnumerator RoutineLifespan()
	{
        yield return new WaitForSeconds(7f);
        Stage.CreatePuffOfSmoke(transform.position);
        Destroy(gameObject);
	}
}
