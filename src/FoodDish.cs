/*
 * A food dish that fills up and calls cats to it when touched. Cats drain FoodRemaining through
 * ConsumeFood. Once it reaches zero, the food is hidden and the dish becomes touchable again 1.4
 * seconds later.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class FoodDish : InteractiveElement
{
    const float FoodTotal = 10f;

    Transform Food { get; set; }

    public float FoodRemaining { get; set; }



    protected override void Awake()
    {
        base.Awake();

        Food = transform.Find("Food");
        Food.gameObject.SetActive(false);
    }


    protected override void RunTouchedAction()
    {
        base.RunTouchedAction();

        Food.gameObject.SetActive(true);

        Stage.SendCatsToFoodDish();

        FoodRemaining = FoodTotal;
        StartCoroutine(RoutineUpdateBowl());
    }


    IEnumerator RoutineUpdateBowl()
	{
        while (FoodRemaining > 0)
		{
            // Food is consumed via the cats, so once that's all gone - it won't increase the remaining here
            yield return null;
		}

        Food.gameObject.SetActive(false);
        StartCoroutine(RoutineFoodFinishedDelay());
	}


    public void ConsumeFood()
	{
        // Drains by frame time, so ten units last ten seconds of calls made once per frame, or
        // less if several callers drain it in the same frame.
        FoodRemaining -= Time.deltaTime;
	}


    IEnumerator RoutineFoodFinishedDelay()
	{
        yield return new WaitForSeconds(1.4f);
        IsActive = true;
    }
}
