/*
 * A thrown ball that picks a random colour and plays its throw sound when it wakes, moves by
 * forces applied through its Rigidbody, and plays a bounce sound on its first collision only.
 * Three seconds after Finish it is replaced by a puff of smoke and destroyed. Launch must run
 * before Finish, since the vanish routine uses the Stage stored by Launch.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class Ball : MonoBehaviour
{

    [SerializeField] Color[] ColourSelection;

    [SerializeField] AudioClip ThrowSound;
    [SerializeField] AudioClip BounceSound;
    [SerializeField] AudioClip HitSound;

    Rigidbody RB { get; set; }



    Stage Stage { get; set; }

    bool HasCollided { get; set; }


	void Awake()
	{
        RB = GetComponent<Rigidbody>();
        GetComponent<AudioSource>().clip = ThrowSound;
        GetComponent<AudioSource>().Play();
        // The int overload of Random.Range excludes the upper bound, so with three colours
        // selection is 0, 1 or 2 and always a valid index.
        int selection = Random.Range(0, ColourSelection.Length);
        GetComponent<MeshRenderer>().material.SetColor("_Color", ColourSelection[selection]);
	}


	public void SetPosition(Vector3 newPos)
	{
        transform.position = newPos; 
	}


	public void Launch(Vector3 force, Stage stage)
	{
        this.Stage = stage;
        AddForce(force, false);
	}


	/// <summary>
	/// The force is applied at the ball's own position. When playSound is set, the hit clip
	/// replaces whatever clip the shared AudioSource holds and then plays.
	/// </summary>
	public void AddForce(Vector3 force, bool playSound)
	{
        RB.AddForceAtPosition(force, transform.position); 

        if (playSound)
		{
            GetComponent<AudioSource>().clip = HitSound;
            GetComponent<AudioSource>().Play();
		}
	}


    public void Finish()
	{
        StartCoroutine(RoutineVanishDelay());
	}


    IEnumerator RoutineVanishDelay()
	{
        yield return new WaitForSeconds(3f);

        Stage.CreatePuffOfSmoke(transform.position);
        Destroy(gameObject);
	}


    void OnCollisionEnter(Collision col)
	{
        if (!HasCollided)
		{
            HasCollided = true;
            GetComponent<AudioSource>().clip = BounceSound;
            GetComponent<AudioSource>().Play();
		}
	}
}
