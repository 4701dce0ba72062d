// Runs the room for the engine's host: frames at 60 a second of game time, the headset's gaze and
// tap, and the typed commands look, tap and wait, each answered with a short status.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Text;
using UnityEngine;
using UnityEngine.EventSystems;

/// <summary>
/// The headset: every frame the gaze ray from the head finds what it is on, and pointer exit,
/// enter and down go to those objects' EventTriggers, as the engine's event system does.
/// </summary>
public class Gaze : MonoBehaviour
{
    public GameObject Target { get; private set; }

    public bool Tapped { get; set; }

    void Update()
    {
        RaycastHit hit;
        GameObject target = Physics.Raycast(transform.position, transform.forward, out hit) ? hit.collider.gameObject : null;

        if (target != Target)
        {
            Send(Target, trigger => trigger.OnPointerExit(new BaseEventData()));
            Target = target;
            Send(Target, trigger => trigger.OnPointerEnter(new BaseEventData()));
        }
        if (Tapped)
        {
            Tapped = false;
            Send(Target, trigger => trigger.OnPointerDown(new BaseEventData()));
        }
    }

    static void Send(GameObject obj, Action<EventTrigger> send)
    {
        EventTrigger trigger = obj == null ? null : obj.GetComponent<EventTrigger>();
        if (trigger != null)
        {
            send(trigger);
        }
    }
}

public class Game
{
    const float FrameTime = 1f / 60f;

    readonly Player player;
    readonly Gaze gaze;
    readonly List<CatControl> cats;

    public Game(Player player, Gaze gaze, List<CatControl> cats)
    {
        this.player = player;
        this.gaze = gaze;
        this.cats = cats;
    }

    public void Run(string line)
    {
        string[] words = line.Trim().Split(' ', 2);
        string argument = words.Length > 1 ? words[1].Trim() : "";
        float seconds;

        if (words[0] == "look" && Look(argument))
        {
            Frames(1);
        }
        else if (words[0] == "tap" && argument == "")
        {
            Input.PressMouseButton();
            gaze.Tapped = true;
            Frames(1);
        }
        else if (words[0] == "wait" && float.TryParse(argument, NumberStyles.Float, CultureInfo.InvariantCulture, out seconds))
        {
            Frames((int)MathF.Round(seconds / FrameTime));
        }
        else
        {
            Console.WriteLine("not understood: " + line);
            return;
        }
        Console.WriteLine(Status());
    }

    // Turns the head towards a point, or towards a named object.
    bool Look(string target)
    {
        string[] words = target.Split(' ', StringSplitOptions.RemoveEmptyEntries);
        float[] xyz = new float[3];
        bool isPoint = words.Length == 3;
        for (int i = 0; isPoint && i < 3; i++)
        {
            isPoint = float.TryParse(words[i], NumberStyles.Float, CultureInfo.InvariantCulture, out xyz[i]);
        }
        GameObject obj = isPoint ? null : GameObject.Find(target);
        if (!isPoint && obj == null)
        {
            return false;
        }
        gaze.transform.LookAt(isPoint ? new Vector3(xyz[0], xyz[1], xyz[2]) : obj.transform.position);
        return true;
    }

    static void Frames(int count)
    {
        for (int i = 0; i < count; i++)
        {
            Engine.Step(FrameTime);
        }
    }

    string Status()
    {
        var status = new StringBuilder(string.Format(CultureInfo.InvariantCulture, "{0:0.00}s player {1} {2}, gaze on {3}",
            Time.time, player.transform.position, player.Moving ? "moving" : player.CanInteract ? "can interact" : "hands full", Describe(gaze.Target)));
        foreach (CatControl cat in cats)
        {
            status.Append($"\n  {cat.name} {cat.transform.position} {cat.GetComponent<Animator>().CurrentState} {(cat.IsBusy ? "busy" : "free")}");
        }
        return status.ToString();
    }

    static string Describe(GameObject obj)
    {
        if (obj == null)
        {
            return "nothing";
        }
        return obj.transform.parent == null ? obj.name : obj.transform.parent.name + "/" + obj.name;
    }
}
