/*
 * A held laser pen that creates a laser spot tied to the given head transform and registers that
 * spot with the stage. After 13 seconds it clears the stage's reference, destroys the spot, asks
 * the stage to restore the pen pickup, and then destroys itself.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class LaserPenHeld : MonoBehaviour
{
    [SerializeField] GameObject LaserSpotObj;

    LaserSpot LaserSpot { get; set; }
    Stage Stage { get; set; }



    public void Initiate(Transform head, Stage stage)
	{
        GameObject newObj = Instantiate(LaserSpotObj);
        this.LaserSpot = newObj.GetComponent<LaserSpot>();
        this.LaserSpot.Initiate(head);

        this.Stage = stage;
        this.Stage.LaserSpot = this.LaserSpot;

        StartCoroutine(RoutineLifespan());
	}


    IEnumerator RoutineLifespan()
	{
        yield return new WaitForSeconds(13f);

        Stage.LaserSpot = null;
        Destroy(this.LaserSpot.gameObject);

        // Restore Pen
        Stage.RestoreLaserPen();

        Destroy(this.gameObject);
	}

}
