/*
 * Drives the example game only through text commands passed to Game.Run, then checks what the game
 * printed and where its objects ended up. Do captures the console for a batch of commands and
 * fails on any printed "exception". The waiting and walking helpers build on Do by stepping game
 * time a tenth of a second at a time while a predicate watches the output or the scene. Objects
 * are looked up afresh by name or tag on each use, so a hidden object cannot be found by name, but
 * a hidden child still can through its parent. Most assertions match printed lines such as "gaze
 * on", "sound X on Y", "created", "destroyed" and "enters".
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

// The stand-in is one world, so the tests take turns.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// Each test builds the example's room and plays it only as a player does, with look, tap and
/// wait in game time, then checks what came out.
/// </summary>
public class GameTests
{
    /// <summary>
    /// xUnit makes a new instance for each test, so each test builds its own Game with
    /// Room.Build(1).
    /// </summary>
    readonly Game game = Room.Build(1);

    string Do(params string[] commands)
    {
        var output = new StringWriter();
        TextWriter console = Console.Out;
        // Everything the commands print goes to this writer, so the returned text holds only what
        // this batch printed.
        Console.SetOut(output);
        try
        {
            Array.ForEach(commands, game.Run);
        }
        finally
        {
            // Restored in finally, so a command that throws does not leave later output going to
            // the writer.
            Console.SetOut(console);
        }
        // The match is case-sensitive and covers everything the batch printed.
        Assert.DoesNotContain("exception", output.ToString());
        return output.ToString();
    }

    // Plays on a tenth of a second at a time until done, given what came out so far.
    string WaitUntil(Func<string, bool> done, float seconds = 30f)
    {
        string output = "";
        // done is tested before each step, so a condition already met returns "" with no time
        // passing. The output grows by each step's text, so done sees everything printed since the
        // call began. With the default 30 s the assert allows about 300 steps; the count is
        // approximate because waited sums 0.1f in float.
        for (float waited = 0f; !done(output); waited += 0.1f)
        {
            Assert.True(waited < seconds, "not done in time:\n" + output);
            output += Do("wait 0.1");
        }
        return output;
    }

    /// <summary>
    /// If the tap starts no walk, Moving is already false and the wait ends at once.
    /// </summary>
    string WalkTo(int node) => Do("look Node " + node, "tap") + WaitUntil(_ => !Player.Moving);

    // Plays out the walk under way; how close it came to the node named.
    float ClosestOnTheWayTo(string node)
    {
        float closest = float.MaxValue;
        WaitUntil(_ =>
        {
            // The distance is sampled once per tenth of a second and once more after the walk
            // ends, so the minimum comes from those samples only. The tests use a value under 0.1
            // to tell which way round the walk went.
            closest = Math.Min(closest, Vector3.Distance(Player.transform.position, At(node)));
            return !Player.Moving;
        });
        return closest;
    }

    /// <summary>
    /// Formatting in the invariant culture keeps '.' as the decimal point, so (-0.8, 0.75, 3.7)
    /// becomes "look -0.8 0.75 3.7" on any machine.
    /// </summary>
    static string Look(Vector3 point) => string.Format(CultureInfo.InvariantCulture, "look {0} {1} {2}", point.x, point.y, point.z);

    /// <summary>
    /// GameObject.Find sees only objects active in the hierarchy, so a hidden object here gives a
    /// NullReferenceException rather than a position.
    /// </summary>
    static Vector3 At(string name) => GameObject.Find(name).transform.position;

    /// <summary>
    /// The parent must be active to be found, but Transform.Find returns a child whether it is
    /// active or not. That is how the tests read whether Food or Mesh is hidden.
    /// </summary>
    static GameObject Child(string parent, string name) => GameObject.Find(parent).transform.Find(name).gameObject;

    static Player Player => GameObject.FindWithTag("Player").GetComponent<Player>();

    static CatControl[] Cats => new[] { "Cat 1", "Cat 2", "Cat 3" }.Select(name => GameObject.Find(name).GetComponent<CatControl>()).ToArray();

    static Vector3[] IdleNodes => Enumerable.Range(0, 6).Select(i => At("Idle " + i)).ToArray();

    /// <summary>
    /// For example, (0, 0, 0) and (3, 5, 4) are 5 apart, because the height of 5 is left out.
    /// </summary>
    static float Flat(Vector3 a, Vector3 b) => Vector2.Distance(new Vector2(a.x, a.z), new Vector2(b.x, b.z));

    /// <summary>
    /// First throws when every cat is busy.
    /// </summary>
    static CatControl NearestFreeCat(Vector3 to) => Cats.Where(cat => !cat.IsBusy).OrderBy(cat => Flat(cat.transform.position, to)).First();

    [Fact]
    public void StartPutsThePlayerOnTheStartNodeAndTheCatsWander()
    {
        // After one step the player stands exactly on Node 0, and the waypoint there has its
        // collider off. The waypoints of Node 1 and Node 7 both still answer the gaze.
        Do("wait 0.1");
        Assert.Equal(At("Node 0"), Player.transform.position);
        Transform startWaypoint = GameObject.Find("Waypoint(Clone)").transform;
        Assert.Equal(At("Node 0"), startWaypoint.position);
        Assert.False(startWaypoint.GetComponent<CapsuleCollider>().enabled);
        Assert.Contains("gaze on Waypoint(Clone)", Do("look Node 1"));
        Assert.Contains("gaze on Waypoint(Clone)", Do("look Node 7"));

        // The cats begin on three different idle nodes. Each flag in moved latches once its cat
        // stands on an idle node other than its first, and the wait ends when all three flags are
        // set.
        Vector3[] first = Cats.Select(cat => cat.transform.position).ToArray();
        Assert.All(first, position => Assert.Contains(position, IdleNodes));
        Assert.Equal(3, first.Distinct().Count());
        bool[] moved = new bool[3];
        WaitUntil(_ =>
        {
            for (int i = 0; i < 3; i++)
            {
                Vector3 position = Cats[i].transform.position;
                moved[i] |= IdleNodes.Contains(position) && position != first[i];
            }
            return moved.All(m => m);
        });
    }

    [Fact]
    public void TappingAWaypointWalksTheShorterWayWithTheStepSound()
    {
        // The walk from Node 0 to Node 2 plays Footsteps and passes within 0.1 of Node 1. No
        // waypoint answers the gaze during the walk, and Node 0's answers again on arrival.
        Assert.Contains("gaze on Waypoint(Clone)", Do("look Node 2"));
        Assert.Contains("sound Footsteps on Stage", Do("tap"));
        Assert.True(Player.Moving);
        Assert.DoesNotContain("gaze on Waypoint", Do("look Node 2"));
        Assert.True(ClosestOnTheWayTo("Node 1") < 0.1f);
        Assert.Equal(At("Node 2"), Player.transform.position);
        Assert.Contains("gaze on Waypoint(Clone)", Do("look Node 0"));
    }

    [Fact]
    public void LookingAtAnElementInReachHighlightsItWhileThePlayerCanInteract()
    {
        // The highlight shows on an element in reach and hides when the gaze leaves it. While the
        // player walks, looking at the Scratch Post shows nothing.
        Assert.Contains("Object Highlight(Clone) shown", Do("look Food Dish"));
        Assert.Contains("Object Highlight(Clone) hidden", Do("look Node 1"));
        Do("tap");
        Assert.True(Player.Moving);
        Assert.DoesNotContain("shown", Do("look Scratch Post"));
    }

    [Fact]
    public void TheFoodDishFeedsTwoCatsUntilTheFoodIsGoneThenAnswersAgain()
    {
        Do("look Food Dish");
        // Exactly two cats eat before the Food child is hidden. A tap right then, and the second
        // that follows, give no Crunch; a tap 1.5 s after the food is gone does.
        string output = Do("tap") + WaitUntil(_ => !Child("Food Dish", "Food").activeSelf);
        Assert.Equal(2, Cats.Count(cat => output.Contains(cat.name + " enters Eat")));
        Assert.DoesNotContain("sound Crunch", Do("tap", "wait 1"));
        Assert.Contains("sound Crunch on Food Dish", Do("wait 0.5", "look Food Dish", "tap"));
    }

    [Fact]
    public void TheScratchPostAnswersAgainOnlyWhenEveryCatSentIsDone()
    {
        Do("look Scratch Post", "tap");
        // The post takes two of the three cats, picked out by IsBusy right after the tap.
        CatControl[] sent = Cats.Where(cat => cat.IsBusy).ToArray();
        Assert.Equal(2, sent.Length);
        WaitUntil(o => sent.All(cat => o.Contains(cat.name + " enters Scratch Post")));
        // Waits until the first of the two turns idle; Single then proves the other has not yet.
        string output = WaitUntil(o => sent.Any(cat => o.Contains(cat.name + " enters Idle")));
        Assert.Single(sent, cat => !output.Contains(cat.name + " enters Idle"));
        // With one cat still out, the post does not answer.
        Assert.DoesNotContain("sound Scratch", Do("look Scratch Post", "tap"));
        // Tapped on every frame, it answers only once the last cat has given back its place.
        for (int frame = 0; sent.Any(cat => cat.IsBusy); frame++)
        {
            // After 1200 taps without both cats done, the test fails.
            Assert.True(frame < 1200, "the cats sent are not done");
            Assert.DoesNotContain("sound Scratch", Do("tap"));
        }
        // A tenth of a second after the last cat is done, the post answers again.
        Assert.Contains("sound Scratch on Scratch Post", Do("wait 0.1", "tap"));
    }

    [Fact]
    public void TheDishThePostAndTheBoxSendOnlyFreeCatsAndAnswerAgainWhenThoseAreDone()
    {
        Do("look Scratch Post", "tap");
        CatControl free = Cats.Single(cat => !cat.IsBusy);
        string output = Do("look Food Dish", "tap") + WalkTo(2) + Do("look Box", "tap");
        output += WaitUntil(_ => !Child("Food Dish", "Food").activeSelf);
        // Assert.Equal compares the sequences, so this free cat is the only one that ate, although
        // the dish feeds two when it can.
        Assert.Equal(new[] { free }, Cats.Where(cat => output.Contains(cat.name + " enters Eat")));

        WalkTo(0);
        WaitUntil(_ => Cats.All(cat => !cat.IsBusy));
        // The 1.5 s matches the dish's pause seen in the feeding test. The dish then takes two
        // cats and leaves one free, and the post still sends that single cat.
        Do("wait 1.5", "look Food Dish", "tap");
        free = Cats.Single(cat => !cat.IsBusy);
        Do("look Scratch Post", "tap");
        Assert.True(free.IsBusy);
        WaitUntil(_ => !free.IsBusy);
        Assert.Contains("sound Scratch on Scratch Post", Do("wait 0.1", "look Scratch Post", "tap"));
    }

    [Fact]
    public void TheBoxTakesACatThatJumpsInSitsAndJumpsOut()
    {
        WalkTo(2);
        Do("look Box", "tap");
        CatControl cat = Cats.Single(c => c.IsBusy);
        string output = WaitUntil(o => o.Contains(cat.name + " enters Sit Down"));
        // The cat sits exactly 0.02 above the box's position, within the 1e-5 that == allows.
        Assert.Equal(At("Box") + Vector3.up * 0.02f, cat.transform.position);
        output += WaitUntil(_ => !cat.IsBusy);
        string jump = cat.name + " enters Jump.*sound Thump on " + cat.name + "/";
        // (?s) lets '.' cross line ends. The pattern wants a Jump with a Thump on the cat, then
        // Sit Down, then a second Jump with a Thump: in, sit, out.
        Assert.Matches("(?s)" + jump + ".*" + cat.name + " enters Sit Down.*" + jump, output);
        // Once the cat is free, the box answers with Rustle.
        Assert.Contains("sound Rustle on Box", Do("look Box", "tap"));
    }

    [Fact]
    public void TheCucumberIsHeldThrownWhereThePlayerLooksAndScaresTheCatsNearWhereItLands()
    {
        WalkTo(6);
        // Taking the cucumber throws nothing within half a second. While it is held, its Mesh is
        // hidden and the player cannot interact.
        Assert.DoesNotContain("Whoosh", Do("look Cucumber", "tap", "wait 0.5"));
        Assert.False(Child("Cucumber", "Mesh").activeSelf);
        Assert.False(Player.CanInteract);

        CatControl target = NearestFreeCat(Player.transform.position);
        Vector3 aim = target.transform.position - Player.transform.position;
        Do("look " + target.name);
        string output = Do("tap") + WaitUntil(o => o.Contains("sound Thud"), 3);
        Assert.Contains("sound Whoosh", output);
        Vector3 landed = At("Cucumber Thrown(Clone)");
        // A dot product above 0.99 between unit vectors puts the landing within about 8 degrees of
        // the aim (cos 8° ≈ 0.990).
        Assert.True(Vector3.Dot((landed - Player.transform.position).normalized, aim.normalized) > 0.99f);
        // Each cat within 1.2 of the landing must later hiss and then enter Run.
        CatControl[] near = Cats.Where(cat => Vector3.Distance(cat.transform.position, landed) < 1.2f).ToArray();
        Assert.NotEmpty(near);
        // Allows up to 8 s for the thrown copy to be destroyed, then one more step before the held
        // cucumber's Mesh is checked.
        output += WaitUntil(o => o.Contains("destroyed Cucumber Thrown(Clone)"), 8) + Do("wait 0.1");
        Assert.All(near, cat => Assert.Matches("(?s)sound Hiss on " + cat.name + "/.*" + cat.name + " enters Run", output));
        Assert.True(Child("Cucumber", "Mesh").activeSelf);
        Assert.Contains("sound Pop on Cucumber", Do("look Cucumber", "tap"));
    }

    [Fact]
    public void TheLaserSpotFollowsTheGazeAndNearCatsChaseAndPunchItUntilItGoes()
    {
        WalkTo(4);
        Do("look Laser Pen", "tap");
        CatControl cat = NearestFreeCat(Player.transform.position);
        // beside is one unit from the cat toward the player. The spot goes first one unit to the
        // right of it, then onto it, and each time it sits exactly at the gaze point.
        Vector3 beside = cat.transform.position + (Player.transform.position - cat.transform.position).normalized;
        foreach (Vector3 spot in new[] { beside + Vector3.right, beside })
        {
            Do(Look(spot));
            Assert.Equal(spot, At("Laser Spot(Clone)"));
        }
        // The cat must punch within 3 s, and the spot must be gone within 13 s after that.
        WaitUntil(o => o.Contains(cat.name + " enters Punch"), 3);
        WaitUntil(o => o.Contains("destroyed Laser Spot(Clone)"), 13);
        Do("wait 0.1");
        Assert.True(Child("Laser Pen", "Mesh").activeSelf);
        Assert.True(Player.CanInteract);
    }

    [Fact]
    public void TappingACatInReachThrowsABallThatItChasesAndPunchesAndThatVanishes()
    {
        Do("wait 1");
        CatControl cat = NearestFreeCat(Player.transform.position);
        // Tapping the cat creates a Ball and makes the cat busy, and Punch is printed before the
        // Bonk on the ball, within 8 s.
        Assert.Contains("created Ball(Clone)", Do("look " + cat.name, "tap"));
        Assert.True(cat.IsBusy);
        Assert.Contains(cat.name + " enters Punch", WaitUntil(o => o.Contains("sound Bonk on Ball(Clone)"), 8));
        Vector3 punched = At("Ball(Clone)");
        Do("wait 0.2");
        // Within 0.2 s of the Bonk, the ball has moved by more than the 1e-5 that != allows.
        Assert.NotEqual(punched, At("Ball(Clone)"));
        Assert.Contains("created Puff Of Smoke(Clone)", WaitUntil(o => o.Contains("destroyed Ball(Clone)"), 12));
    }

    [Fact]
    public void WalkingTakesTheShorterWayBothWaysRoundAndAcrossTheWrap()
    {
        // From Node 0, the walk to Node 6 passes Node 7, and the walk back to Node 1 passes Node
        // 0, so the shorter way crosses the wrap in both directions.
        Do("look Node 6", "tap");
        Assert.True(ClosestOnTheWayTo("Node 7") < 0.1f);
        Assert.Equal(At("Node 6"), Player.transform.position);
        Do("look Node 1", "tap");
        Assert.True(ClosestOnTheWayTo("Node 0") < 0.1f);
        Assert.Equal(At("Node 1"), Player.transform.position);
    }

    [Fact]
    public void IdleNodesAreTakenAndGivenBackSoThatNoTwoCatsHoldOne()
    {
        var visited = new HashSet<Vector3>();
        // 240 steps of 0.25 s make 60 s of game time. At every sample no two cats share an idle
        // node, and by the end all six nodes have been used.
        for (int i = 0; i < 240; i++)
        {
            Do("wait 0.25");
            Vector3[] standing = Cats.Select(cat => cat.transform.position).Where(IdleNodes.Contains).ToArray();
            Assert.Equal(standing.Length, standing.Distinct().Count());
            visited.UnionWith(standing);
        }
        Assert.Equal(IdleNodes.Length, visited.Count);
    }

    [Fact]
    public void ElementsOutOfReachAndCatsOutOfReachOrBusyCannotBeTapped()
    {
        // From the start, the Laser Pen is out of reach: no gaze and no Click.
        string output = Do("wait 0.1", "look Laser Pen", "tap");
        Assert.DoesNotContain("gaze on Laser Pen", output);
        Assert.DoesNotContain("sound Click", output);

        CatControl far = null;
        // Waits until some free cat is more than 4.9 away on the ground plane; tapping that cat
        // then creates no ball.
        WaitUntil(_ => (far = Cats.FirstOrDefault(cat => !cat.IsBusy && Flat(cat.transform.position, Player.transform.position) > 4.9f)) != null);
        Assert.DoesNotContain("created Ball", Do("look " + far.name, "tap"));

        Do("look Food Dish", "tap");
        // A cat sent to the dish can be neither gazed at nor given a ball.
        CatControl busy = Cats.First(cat => cat.IsBusy);
        output = Do("look " + busy.name, "tap");
        Assert.DoesNotContain("gaze on " + busy.name, output);
        Assert.DoesNotContain("created Ball", output);
    }

    [Fact]
    public void CatsIgnoreASpotTooHighOrTooFarAndLoseInterestWhenItGoesUp()
    {
        WalkTo(4);
        Vector3 table = new Vector3(-0.8f, 0.75f, 3.7f);
        // A spot at the table's height of 0.75 leaves every cat free within 3 s.
        Do("look Laser Pen", "tap", Look(table));
        WaitUntil(_ => Cats.All(cat => !cat.IsBusy), 3);
        Vector3 floor = new Vector3(3.4f, 0f, 3.4f);
        // Once every cat is more than 2.6 from floor, a spot placed there still leaves them all
        // free after 0.3 s.
        WaitUntil(_ => Cats.All(cat => Vector3.Distance(cat.transform.position, floor) > 2.6f), 5);
        Do(Look(floor), "wait 0.3");
        Assert.All(Cats, cat => Assert.False(cat.IsBusy));

        // The spot leads the nearest cat to the table, then goes up onto it.
        CatControl cat = NearestFreeCat(table);
        while (Flat(cat.transform.position, table) > 1.2f)
        {
            Vector3 way = table - cat.transform.position;
            // Each step puts the spot one unit ahead of the cat on the flat way to the table and
            // waits 0.6 s, and the cat must still be chasing.
            Do(Look(cat.transform.position + new Vector3(way.x, 0f, way.z).normalized), "wait 0.6");
            Assert.True(cat.IsBusy);
        }
        Do(Look(table));
        // Once the spot is on the table, the cat stops chasing within 3 s, ends within 1.9 of the
        // table, and is still free 0.3 s later.
        WaitUntil(_ => !cat.IsBusy, 3);
        Assert.True(Vector3.Distance(cat.transform.position, table) < 1.9f);
        Do("wait 0.3");
        Assert.False(cat.IsBusy);
    }
}
