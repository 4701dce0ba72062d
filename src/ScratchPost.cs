using UnityEngine;

public class ScratchPost : InteractiveElement
{
    const int NumberOfCats = 2;


    protected override void RunTouchedAction()
    {
        base.RunTouchedAction();

        CatsUsingElement = Stage.SendCatsToScratchPost(NumberOfCats);
    }


    /// <summary>
    /// Each cat that finishes counts one off; the post is touchable again once none is left.
    /// </summary>
    public override void CatFinishedActivity()
    {
        CatsUsingElement--;

        if (CatsUsingElement == 0)
        {
            IsActive = true;
        }
    }
}
