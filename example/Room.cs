// Builds the room scene and the prefabs that the game's scripts load, as the game's Unity project
// holds them, with blank placeholder art: named sound clips and plain materials.
using System;
using System.Collections.Generic;
using System.Reflection;
using UnityEditor.Events;
using UnityEngine;
using UnityEngine.EventSystems;

public static class Room
{
    const float ActiveDistance = 2f;

    /// <summary>
    /// Builds the room, seeds Random so that a run can be played again, and wakes the scene.
    /// </summary>
    public static Game Build(int seed)
    {
        Engine.Reset();
        UnityEngine.Random.InitState(seed);

        Resources.Add(PathFinder.ForParticlePrefab(Constants.Prefabs.Particles.PuffOfSmoke), ShortLived(Constants.Prefabs.Particles.PuffOfSmoke));
        Resources.Add(PathFinder.ForParticlePrefab(Constants.Prefabs.Particles.ScaredFX), ShortLived(Constants.Prefabs.Particles.ScaredFX));
        Resources.Add(PathFinder.ForParticlePrefab(Constants.Prefabs.Particles.InteractFX), Make(Constants.Prefabs.Particles.InteractFX, null, 0f, 0f, typeof(ParticleSystem)));
        Resources.Add(PathFinder.ForEffectPrefab(Constants.Prefabs.Effects.ObjectHighlight), Make(Constants.Prefabs.Effects.ObjectHighlight, null, 0f, 0f, typeof(MeshRenderer), typeof(ObjectHighlight)));

        GameObject catSounds = Make(Constants.Prefabs.Cats.CatSounds, null, 0f, 0f, typeof(AudioSource));
        Set(catSounds.AddComponent<CatSounds>(), "MeowSounds", Clips("Meow", "Mew"), "SatisfiedSounds", Clips("Purr"), "ShockedSounds", Clips("Hiss"), "BounceSound", Clips("Thump")[0]);
        Resources.Add(PathFinder.ForCatPrefab(Constants.Prefabs.Cats.CatSounds), catSounds);
        GameObject catCollider = Make(Constants.Prefabs.Cats.CatInteractCollider, null, 0f, 0f, typeof(EventTrigger));
        Box(catCollider, 0.3f, 0.3f, 0.5f);
        Resources.Add(PathFinder.ForCatPrefab(Constants.Prefabs.Cats.CatInteractCollider), catCollider);

        GameObject ball = Make(Constants.Prefabs.Objects.Ball, null, 0f, 0f, typeof(AudioSource), typeof(MeshRenderer));
        ball.AddComponent<Rigidbody>().mass = 0.2f;
        ball.AddComponent<SphereCollider>().radius = 0.06f;
        AudioClip[] ballClips = Clips("Throw", "Bounce", "Bonk");
        Set(ball.AddComponent<Ball>(), "ColourSelection", new[] { new Color(1f, 0.3f, 0.3f, 1f), new Color(0.3f, 0.5f, 1f, 1f) }, "ThrowSound", ballClips[0], "BounceSound", ballClips[1], "HitSound", ballClips[2]);
        Resources.Add(PathFinder.ForObjectPrefab(Constants.Prefabs.Objects.Ball), ball);

        GameObject waypointObj = Make("Waypoint", null, 0f, 0f);
        CapsuleCollider capsule = waypointObj.AddComponent<CapsuleCollider>();
        capsule.center = new Vector3(0f, 1f, 0f);
        capsule.radius = 0.3f;
        Make("PTFX", waypointObj.transform, 0f, 0f, typeof(ParticleSystem), typeof(Renderer));
        Waypoint waypoint = waypointObj.AddComponent<Waypoint>();
        Wire(waypointObj, waypoint.Highlight, waypoint.UnHighlight, waypoint.Touched);

        GameObject player = Make("Player", null, 0f, 0f);
        player.tag = "Player";
        GameObject head = Make("Head", player.transform, 0f, 0f, typeof(Gaze));
        head.transform.localPosition = new Vector3(0f, 1.6f, 0f);
        Set(player.AddComponent<Player>(), "Head", head.transform);

        GameObject stage = Make("Stage", null, 0f, 0f, typeof(AudioSource));
        stage.tag = "GameController";
        // A ring of eight nodes round the room, node 0 at the front and the rest clockwise seen from above.
        Transform[] nodes = new Transform[8];
        for (int i = 0; i < nodes.Length; i++)
        {
            nodes[i] = Make("Node " + i, stage.transform, 3f * MathF.Sin(i * MathF.PI / 4f), -3f * MathF.Cos(i * MathF.PI / 4f)).transform;
        }

        FoodDish dish = Element<FoodDish>("Food Dish", -1.4f, -3.6f, 0.15f, "Crunch");
        Make("Food", dish.transform, 0f, 0f);
        ScratchPost post = Element<ScratchPost>("Scratch Post", 1.4f, -3.6f, 0.9f, "Scratch");
        Box box = Element<Box>("Box", 3.7f, 0.8f, 0.45f, "Rustle");
        Make("Jump From Node", box.transform, -0.6f, 0f);

        Cucumber cucumber = Element<Cucumber>("Cucumber", -3.7f, -0.8f, 0.1f, "Pop");
        Make("Mesh", cucumber.transform, 0f, 0f);
        GameObject thrown = Make("Cucumber Thrown", null, 0f, 0f, typeof(AudioSource));
        thrown.AddComponent<Rigidbody>().mass = 0.1f;
        AudioClip[] thrownClips = Clips("Whoosh", "Thud");
        Set(thrown.AddComponent<CucumberThrown>(), "ThrowSound", thrownClips[0], "BounceSound", thrownClips[1]);
        Set(cucumber, "CucumberThrown", thrown);

        LaserPen pen = Element<LaserPen>("Laser Pen", 0.8f, 3.8f, 0.05f, "Click");
        Make("Mesh", pen.transform, 0f, 0f);
        GameObject held = Make("Laser Pen Held", null, 0f, 0f);
        Set(held.AddComponent<LaserPenHeld>(), "LaserSpotObj", Make("Laser Spot", null, 0f, 0f, typeof(MeshRenderer), typeof(LaserSpot)));
        Set(pen, "LaserPenHeld", held);

        GameObject floor = Make("Floor", null, 0f, 0f);
        floor.transform.position = new Vector3(0f, -0.2f, 0f);
        Box(floor, 12f, 0.2f, 12f);
        GameObject table = Make("Table", null, -1.2f, 3.9f);
        Box(table, 1.2f, 0.75f, 0.6f);

        // The jump into the box starts 0.8 s into Jump, after the 0.75 s that a scared cat jumps
        // before it runs; the punches land well inside their 0.55 s cooldown.
        var events = new Dictionary<string, AnimationEvent[]>
        {
            [Constants.Animations.Jump] = Event("AE_JumpStart", 0, 0.8f),
            [Constants.Animations.Punch_L] = Event("AE_Punch", -1, 0.15f),
            [Constants.Animations.Punch_M] = Event("AE_Punch", 0, 0.15f),
            [Constants.Animations.Punch_R] = Event("AE_Punch", 1, 0.15f),
        };
        var cats = new List<CatControl>();
        var scene = new List<GameObject> { player, stage, floor, table, dish.gameObject, post.gameObject, box.gameObject, cucumber.gameObject, pen.gameObject };
        for (int i = 1; i <= 3; i++)
        {
            GameObject cat = Make("Cat " + i, null, 0f, 0f, typeof(NavMeshAgent));
            cat.AddComponent<Animator>().events = events;
            cats.Add(cat.AddComponent<CatControl>());
            scene.Add(cat);
        }

        Set(stage.AddComponent<Stage>(),
            "WaypointObj", waypointObj,
            "Nodes", nodes,
            "WaypointsAt", nodes,
            "StartNode", nodes[0],
            "RandomCatMovementNodes", Points(stage, "Idle", -1f, -0.8f, 0.9f, -1f, 1.3f, 0.6f, 0f, 2f, -1.4f, 0.6f, 0.2f, 0.3f),
            "FoodDishNodes", Points(stage, "Food", -1.85f, -3.3f, -0.95f, -3.3f),
            "ScratchPostNodes", Points(stage, "Scratch", 0.95f, -3.3f, 1.85f, -3.3f),
            "AllCats", cats,
            "AudioSource", stage.GetComponent<AudioSource>(),
            "AudioClips", Clips("Footsteps"));

        Engine.Load(scene.ToArray());
        return new Game(player.GetComponent<Player>(), head.GetComponent<Gaze>(), cats);
    }

    // A root waits inactive: a prefab for good, a scene object until the scene loads.
    static GameObject Make(string name, Transform parent, float x, float z, params Type[] components)
    {
        GameObject obj = new GameObject(name);
        if (parent == null)
        {
            obj.SetActive(false);
        }
        obj.transform.SetParent(parent, false);
        obj.transform.localPosition = new Vector3(x, 0f, z);
        foreach (Type type in components)
        {
            obj.AddComponent(type);
        }
        return obj;
    }

    static GameObject ShortLived(string name)
    {
        GameObject effect = Make(name, null, 0f, 0f, typeof(ParticleSystem));
        Set(effect.AddComponent<ParticleLife>(), "Lifespan", 1.5f);
        return effect;
    }

    static T Element<T>(string name, float x, float z, float height, string sound) where T : InteractiveElement
    {
        GameObject obj = Make(name, null, x, z, typeof(AudioSource));
        Box(obj, 0.4f, height, 0.4f);
        obj.GetComponent<AudioSource>().clip = Clips(sound)[0];
        T element = obj.AddComponent<T>();
        Set(element, "ActiveDistance", ActiveDistance);
        Wire(obj, element.Highlight, element.UnHighlight, element.Touched);
        return element;
    }

    // A box collider standing on the object's origin.
    static void Box(GameObject obj, float x, float y, float z)
    {
        BoxCollider collider = obj.AddComponent<BoxCollider>();
        collider.size = new Vector3(x, y, z);
        collider.center = new Vector3(0f, y / 2f, 0f);
    }

    // The inspector's wiring of an EventTrigger: pointer enter, exit and down.
    static void Wire(GameObject obj, Action enter, Action exit, Action down)
    {
        EventTrigger trigger = obj.AddComponent<EventTrigger>();
        EventTriggerType[] types = { EventTriggerType.PointerEnter, EventTriggerType.PointerExit, EventTriggerType.PointerDown };
        Action[] calls = { enter, exit, down };
        for (int i = 0; i < types.Length; i++)
        {
            EventTrigger.Entry entry = new EventTrigger.Entry { eventID = types[i] };
            UnityEventTools.AddVoidPersistentListener(entry.callback, calls[i]);
            trigger.triggers.Add(entry);
        }
    }

    // Sets serialized fields as Unity's loader does: by name, private and inherited ones too.
    static void Set(object target, params object[] namesAndValues)
    {
        for (int i = 0; i < namesAndValues.Length; i += 2)
        {
            FieldInfo field = null;
            for (Type type = target.GetType(); field == null; type = type.BaseType)
            {
                field = type.GetField((string)namesAndValues[i], BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
            }
            field.SetValue(target, namesAndValues[i + 1]);
        }
    }

    static Transform[] Points(GameObject parent, string name, params float[] xz)
    {
        Transform[] points = new Transform[xz.Length / 2];
        for (int i = 0; i < points.Length; i++)
        {
            points[i] = Make(name + " " + i, parent.transform, xz[2 * i], xz[2 * i + 1]).transform;
        }
        return points;
    }

    static AudioClip[] Clips(params string[] names) => Array.ConvertAll(names, name => new AudioClip { name = name });

    static AnimationEvent[] Event(string functionName, int intParameter, float time) =>
        new[] { new AnimationEvent { functionName = functionName, intParameter = intParameter, time = time } };
}
