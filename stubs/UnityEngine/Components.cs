// A stand-in for the Unity engine, not the engine: navigation without a navmesh, an animator that
// enters states and sends their events, and sound and renderers that only say what they do.
using System.Collections.Generic;

namespace UnityEngine
{
    public class NavMeshPath { }

    // There is no navmesh: while it has a destination the agent walks straight to it, facing the way.
    public class NavMeshAgent : Behaviour
    {
        public float speed = 3.5f;

        bool hasPath;

        public Vector3 destination { get; private set; }

        public Vector3 velocity { get; private set; }

        public bool SetDestination(Vector3 target)
        {
            destination = target;
            hasPath = true;
            return true;
        }

        public void ResetPath()
        {
            hasPath = false;
            velocity = Vector3.zero;
        }

        internal void Move(float dt)
        {
            if (!hasPath)
            {
                return;
            }
            Vector3 way = destination - transform.position;
            Vector3 level = new Vector3(way.x, 0f, way.z);
            if (level.magnitude > 1e-3f)
            {
                transform.rotation = Quaternion.LookRotation(level);
            }
            velocity = way.normalized * speed;
            transform.position = Vector3.MoveTowards(transform.position, destination, speed * dt);
            if (transform.position == destination)
            {
                ResetPath();
            }
        }
    }

    public class AnimationEvent
    {
        public string functionName;
        public int intParameter;
        public float time;
    }

    public class Animator : Behaviour
    {
        // The animation events of each state, by state name: the scene's data.
        public Dictionary<string, AnimationEvent[]> events = new Dictionary<string, AnimationEvent[]>();

        float stateTime;

        public string CurrentState { get; private set; }

        public void CrossFade(string stateName, float transitionDuration)
        {
            if (string.IsNullOrEmpty(stateName))
            {
                Engine.Log(Engine.Path(transform) + " has no state without a name");
                return;
            }
            CurrentState = stateName;
            stateTime = 0f;
            Engine.Log(Engine.Path(transform) + " enters " + stateName);
        }

        // Sends each event of the state to the object's behaviours once the state has played that long.
        internal void Advance(float dt)
        {
            string state = CurrentState;
            float from = stateTime;
            stateTime += dt;
            if (state == null || !events.TryGetValue(state, out AnimationEvent[] due))
            {
                return;
            }
            foreach (AnimationEvent e in due)
            {
                if (e.time >= from && e.time < stateTime && CurrentState == state)
                {
                    Engine.Send(gameObject, e.functionName, e.intParameter);
                }
            }
        }
    }

    public class AudioClip : Object { }

    public class AudioSource : Behaviour
    {
        public AudioClip clip;

        public void Play() => Engine.Log("sound " + (clip is null ? "(none)" : clip.name) + " on " + Engine.Path(transform));
    }

    // Nothing is drawn: particles and colours go nowhere.
    public class ParticleSystem : Component
    {
        public void Play() { }

        public void Stop() { }
    }

    public class Texture2D : Object { }

    public class Material : Object
    {
        public void SetColor(string propertyName, Color value) { }
    }

    public class Renderer : Component
    {
        [SerializeField] bool shown = true;
        Material own;

        public bool enabled
        {
            get => shown;
            set
            {
                if (shown != value)
                {
                    Engine.Log(Engine.Path(transform) + (value ? " shown" : " hidden"));
                }
                shown = value;
            }
        }

        // Each renderer its own material, made on first use.
        public Material material => own ??= new Material();
    }

    public class MeshRenderer : Renderer { }
}
