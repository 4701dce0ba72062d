/*
 * A box that sends the cat to it when touched, and becomes touchable again once the cat reports
 * that its activity has finished.
 */
using UnityEngine;

public class Box : InteractiveElement
{
    public Transform JumpFromNode { get; set; }


	protected override void Awake()
	{
        base.Awake();

        JumpFromNode = transform.Find("Jump From Node");
	}


	protected override void RunTouchedAction()
	{
        base.RunTouchedAction();

        Stage.SendCatToBox();
    }


	public override void CatFinishedActivity()
	{
        IsActive = true;
	}
}
