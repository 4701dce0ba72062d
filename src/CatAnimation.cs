/*
 * Cross-fades the Animator between named states, ignoring repeat requests for the current one, and
 * picks one of three idles at random when not already idling.
 */
using UnityEngine;

public class CatAnimation : MonoBehaviour
{
    Animator Animator { get; set; }
    string AnimState { get; set; }


    void Awake()
    {
        Animator = GetComponent<Animator>();
    }


    public void RunAnimation(string stateName, float transitionDuration)
    {
        // AnimState holds the last requested state, so per-frame calls with the same name never
        // restart the cross-fade.
        if (AnimState != stateName)
        {
            Animator.CrossFade(stateName, transitionDuration);

            AnimState = stateName;
        }
    }

    public void PlayRandomIdleAnimation()
    {
        if (AnimState != Constants.Animations.Idle_1 && AnimState != Constants.Animations.Idle_2 &&
            AnimState != Constants.Animations.Idle_3)
        {
            // Integer Random.Range excludes its upper bound: 0, 1 or 2.
            int index = Random.Range(0, 3);
            switch (index)
            {
                case 0:
                    RunAnimation(Constants.Animations.Idle_1, 0.225f);
                    break;
                case 1:
                    RunAnimation(Constants.Animations.Idle_2, 0.225f);
                    break;
                case 2:
                    RunAnimation(Constants.Animations.Idle_3, 0.225f);
                    break;
            }
        }
    }
}
