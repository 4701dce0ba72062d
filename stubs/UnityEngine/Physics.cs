// A stand-in for the Unity engine, not the engine: rigidbodies over a ground plane at y = 0, and
// colliders as axis-aligned boxes around their objects, for raycasts.
namespace UnityEngine
{
    public class Collision { }

    public class Collider : Component
    {
        public bool enabled = true;
        public Vector3 center;

        internal virtual Vector3 Extents => Vector3.zero;
    }

    public class BoxCollider : Collider
    {
        public Vector3 size = Vector3.one;

        internal override Vector3 Extents => size * 0.5f;
    }

    public class SphereCollider : Collider
    {
        public float radius = 0.5f;

        internal override Vector3 Extents => new Vector3(radius, radius, radius);
    }

    public class CapsuleCollider : Collider
    {
        public float radius = 0.5f;
        public float height = 2f;

        internal override Vector3 Extents => new Vector3(radius, height / 2f, radius);
    }

    public struct RaycastHit
    {
        public Vector3 point;
        public Collider collider;
    }

    public static class Physics
    {
        // The nearest enabled collider of an active object in front of the origin.
        public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hitInfo)
        {
            hitInfo = default;
            float nearest = float.PositiveInfinity;
            foreach (Collider collider in Engine.Live<Collider>())
            {
                Vector3 centre = collider.transform.position + collider.center;
                // The box ignores the object's rotation and scale, unlike a Unity collider, which
                // turns and scales with its transform.
                Vector3 extents = collider.Extents;
                float enter = float.NegativeInfinity, exit = float.PositiveInfinity;
                for (int axis = 0; axis < 3; axis++)
                {
                    float offset = origin[axis] - centre[axis];
                    if (direction[axis] == 0f)
                    {
                        enter = System.MathF.Abs(offset) > extents[axis] ? float.PositiveInfinity : enter;
                        continue;
                    }
                    float t1 = (-extents[axis] - offset) / direction[axis];
                    float t2 = (extents[axis] - offset) / direction[axis];
                    enter = System.MathF.Max(enter, System.MathF.Min(t1, t2));
                    exit = System.MathF.Min(exit, System.MathF.Max(t1, t2));
                }
                if (collider.enabled && enter >= 0f && enter <= exit && enter < nearest)
                {
                    nearest = enter;
                    hitInfo = new RaycastHit { point = origin + direction * enter, collider = collider };
                }
            }
            return hitInfo.collider != null;
        }
    }

    public class Rigidbody : Component
    {
        const float PhysicsStep = 0.02f;
        const float Gravity = 9.81f;
        const float Bounce = 0.3f;
        const float Friction = 6f;

        public float mass = 1f;
        public bool isKinematic;

        Vector3 velocity;
        bool touching;

        // A force over one physics step.
        public void AddForceAtPosition(Vector3 force, Vector3 position)
        {
            // position is ignored, so unlike Unity the force adds no spin.
            if (!isKinematic)
            {
                velocity += force * (PhysicsStep / mass);
            }
        }

        // Falls, bounces on the ground and slows on it; touching the ground sends OnCollisionEnter.
        internal void Simulate(float dt)
        {
            if (isKinematic)
            {
                return;
            }
            velocity.y -= Gravity * dt;
            Vector3 next = transform.position + velocity * dt;
            bool ground = next.y <= 0f;
            if (ground)
            {
                next.y = 0f;
                float slowing = Mathf.Clamp(1f - Friction * dt, 0f, 1f);
                velocity = new Vector3(velocity.x * slowing, velocity.y < -1f ? -velocity.y * Bounce : 0f, velocity.z * slowing);
            }
            transform.position = next;
            if (ground && !touching)
            {
                Engine.Send(gameObject, "OnCollisionEnter", new Collision());
            }
            touching = ground;
        }
    }
}
