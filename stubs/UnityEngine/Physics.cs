// Stand-in for the Unity engine (not the engine itself): every collider is a sphere around its
// transform; rays and contacts, with no rigid-body simulation.
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public class Collider : Component
    {
        public bool enabled = true;
        public bool isTrigger;

        internal virtual float Radius => 0.5f;
    }

    public class SphereCollider : Collider
    {
        public float radius = 0.5f;

        internal override float Radius => radius;
    }

    public class BoxCollider : Collider
    {
    }

    public class MeshCollider : Collider
    {
        public bool convex;
    }

    public enum ForceMode
    {
        Force,
        Acceleration,
        Impulse,
        VelocityChange
    }

    public class Rigidbody : Component
    {
        public bool isKinematic;

        // No rigid-body simulation: the force moves nothing.
        public void AddForce(Vector3 force, ForceMode mode)
        {
        }
    }

    public struct RaycastHit
    {
        public Collider collider;
        public Vector3 point;
        public float distance;

        public Transform transform => collider.transform;
    }

    public class Collision
    {
        public Collider collider;

        public GameObject gameObject => collider.gameObject;
        public Transform transform => collider.transform;
    }

    public static class Physics
    {
        static HashSet<(Collider, Collider)> touching = new HashSet<(Collider, Collider)>();

        static List<Collider> Colliders() => SceneDriver.Live<Collider>().Where(c => c.enabled).ToList();

        // The nearest solid collider that the ray enters; one whose sphere holds the origin is passed over.
        public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hitInfo, float maxDistance)
        {
            hitInfo = default;
            Vector3 d = direction.normalized;
            // Triggers are never hit here, while Unity's raycasts hit triggers by default unless
            // Queries Hit Triggers is turned off.
            foreach (Collider c in Colliders().Where(c => !c.isTrigger))
            {
                Vector3 o = origin - c.transform.position;
                float b = Vector3.Dot(o, d);
                float q = o.sqrMagnitude - c.Radius * c.Radius;
                if (q <= 0f || b * b < q)
                {
                    continue;
                }
                float t = -b - System.MathF.Sqrt(b * b - q);
                if (t >= 0f && t <= maxDistance && (hitInfo.collider == null || t < hitInfo.distance))
                {
                    hitInfo = new RaycastHit { collider = c, point = origin + d * t, distance = t };
                }
            }
            return hitInfo.collider != null;
        }

        // Colliders of different root objects that newly overlap: OnTriggerEnter when either is a
        // trigger, else OnCollisionEnter, on both sides.
        internal static void Contacts()
        {
            HashSet<(Collider, Collider)> now = new HashSet<(Collider, Collider)>();
            List<Collider> all = Colliders();
            for (int i = 0; i < all.Count; i++)
            {
                for (int j = i + 1; j < all.Count; j++)
                {
                    Collider a = all[i];
                    Collider b = all[j];
                    // Pairs here need no Rigidbody, while Unity sends trigger and collision
                    // messages only when at least one collider of the pair has a Rigidbody.
                    if (a.transform.root == b.transform.root || Vector3.Distance(a.transform.position, b.transform.position) >= a.Radius + b.Radius)
                    {
                        continue;
                    }
                    now.Add((a, b));
                    if (!touching.Contains((a, b)))
                    {
                        Tell(a, b);
                        Tell(b, a);
                    }
                }
            }
            touching = now;
        }

        static void Tell(Collider self, Collider other)
        {
            foreach (Component c in self.gameObject.components.ToList())
            {
                if (!self.enabled || !self.gameObject.activeInHierarchy)
                {
                    return;
                }
                if (self.isTrigger || other.isTrigger)
                {
                    SceneDriver.Send(c, "OnTriggerEnter", other);
                }
                else
                {
                    SceneDriver.Send(c, "OnCollisionEnter", new Collision { collider = other });
                }
            }
        }

        internal static void Clear()
        {
            touching.Clear();
        }
    }
}
