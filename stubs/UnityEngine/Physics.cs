// Stand-in for the engine's physics, kept plain: colliders have world bounds; each fixed step,
// overlapping pairs in which one is a trigger and one has a Rigidbody get OnTriggerEnter, Stay and
// Exit; Raycast finds the nearest non-trigger collider whose bounds the ray crosses. Nothing falls
// or moves by itself.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public enum RigidbodyInterpolation { None, Interpolate, Extrapolate }
    public enum CollisionDetectionMode { Discrete, Continuous, ContinuousDynamic }
    public enum ForceMode { Force, Acceleration, Impulse, VelocityChange }

    public class Rigidbody : Component
    {
        public Vector3 velocity;
        public float mass = 1f;
        public bool isKinematic;
        public bool useGravity = true;
        public RigidbodyInterpolation interpolation;
        public CollisionDetectionMode collisionDetectionMode;

        /// <summary>
        /// An impulse changes the velocity by force / mass; a force acts over one fixed step.
        /// </summary>
        public void AddForce(Vector3 force, ForceMode mode = ForceMode.Force)
        {
            if (isKinematic) return;
            switch (mode)
            {
                case ForceMode.Impulse: velocity += force / mass; break;
                case ForceMode.VelocityChange: velocity += force; break;
                // The velocity changes at once. Unity applies the force during the next simulation
                // step, so velocity read right after AddForce is still unchanged there.
                case ForceMode.Force: velocity += force * (Time.fixedDeltaTime / mass); break;
                case ForceMode.Acceleration: velocity += force * Time.fixedDeltaTime; break;
            }
        }
    }

    public class Collision
    {
        public GameObject gameObject;
        public Collider collider;
    }

    public abstract class Collider : Component
    {
        [SerializeField] bool m_Enabled = true;
        public bool isTrigger;

        public bool enabled { get => m_Enabled; set => m_Enabled = value; }

        public Rigidbody attachedRigidbody => GetComponentInParent<Rigidbody>();

        /// <summary>
        /// World-space box around the collider, after the transform's scale and rotation.
        /// </summary>
        public Bounds bounds
        {
            get
            {
                var (center, size) = LocalBox();
                var t = transform;
                Vector3 min = new Vector3(float.MaxValue, float.MaxValue, float.MaxValue), max = -min;
                for (int i = 0; i < 8; i++)
                {
                    var corner = center + Vector3.Scale(size * 0.5f, new Vector3((i & 1) == 0 ? -1 : 1, (i & 2) == 0 ? -1 : 1, (i & 4) == 0 ? -1 : 1));
                    var p = t.TransformPoint(corner);
                    min = Vector3.Min(min, p);
                    max = Vector3.Max(max, p);
                }
                return new Bounds((min + max) * 0.5f, max - min);
            }
        }

        internal abstract (Vector3 center, Vector3 size) LocalBox();

        internal bool Live => !destroyed && m_Enabled && gameObject.activeInHierarchy;
    }

    public class BoxCollider : Collider
    {
        public Vector3 center;
        public Vector3 size = Vector3.one;
        internal override (Vector3, Vector3) LocalBox() => (center, size);
    }

    public class SphereCollider : Collider
    {
        public Vector3 center;
        public float radius = 0.5f;
        /// <summary>
        /// A sphere is tested as its box, rotated and scaled per axis with the transform, where
        /// Unity keeps a true sphere whose radius is scaled by the largest axis.
        /// </summary>
        internal override (Vector3, Vector3) LocalBox() => (center, Vector3.one * (2 * radius));
    }

    public class CapsuleCollider : Collider
    {
        public Vector3 center;
        public float radius = 0.5f;
        public float height = 2f;
        /// <summary>
        /// The capsule always stands along local Y, while Unity's CapsuleCollider has a direction
        /// that can also pick X or Z.
        /// </summary>
        internal override (Vector3, Vector3) LocalBox() => (center, new Vector3(2 * radius, Math.Max(height, 2 * radius), 2 * radius));
    }

    public struct RaycastHit
    {
        public Vector3 point;
        public float distance;
        public Collider collider;
        public Transform transform => collider == null ? null : collider.transform;
    }

    public static class Physics
    {
        public const int DefaultRaycastLayers = ~(1 << 2);

        static HashSet<(Collider, Collider)> touching = new HashSet<(Collider, Collider)>();

        internal static void Reset() => touching.Clear();

        public static bool Raycast(Ray ray, out RaycastHit hitInfo, float maxDistance) =>
            Raycast(ray, out hitInfo, maxDistance, DefaultRaycastLayers);

        public static bool Raycast(Ray ray, out RaycastHit hitInfo, float maxDistance, int layerMask)
        {
            hitInfo = new RaycastHit();
            float best = float.MaxValue;
            foreach (var c in Engine.colliders)
            {
                // Triggers are never hit, whatever the mask, while Unity's raycasts hit triggers
                // by default (Physics.queriesHitTriggers).
                if (!c.Live || c.isTrigger || ((1 << c.gameObject.layer) & layerMask) == 0) continue;
                if (c.bounds.IntersectRay(ray, out float d) && d <= maxDistance && d < best)
                {
                    best = d;
                    hitInfo = new RaycastHit { collider = c, distance = d, point = ray.GetPoint(d) };
                }
            }
            return hitInfo.collider != null;
        }

        /// <summary>
        /// One fixed step of trigger contacts. A pair whose collider is disabled, deactivated or
        /// destroyed is dropped without OnTriggerExit, as in the engine.
        /// </summary>
        internal static void Step()
        {
            var live = Engine.colliders.Where(c => c.Live).ToList();
            var bounds = live.ToDictionary(c => c, c => c.bounds);
            var bodies = live.ToDictionary(c => c, c => c.attachedRigidbody);
            var now = new HashSet<(Collider, Collider)>();
            for (int i = 0; i < live.Count; i++)
                for (int j = i + 1; j < live.Count; j++)
                {
                    Collider a = live[i], b = live[j];
                    // Pairs with no trigger are skipped, so OnCollisionEnter, Stay and Exit are
                    // never sent, unlike Unity.
                    if (!a.isTrigger && !b.isTrigger) continue;
                    Rigidbody ra = bodies[a], rb = bodies[b];
                    if (ra == null && rb == null || ra == rb) continue;
                    if (bounds[a].Intersects(bounds[b])) now.Add((a, b));
                }
            var before = touching;
            touching = now;
            foreach (var pair in now) Send(pair, before.Contains(pair) ? "OnTriggerStay" : "OnTriggerEnter");
            foreach (var pair in before)
                if (!now.Contains(pair) && pair.Item1.Live && pair.Item2.Live) Send(pair, "OnTriggerExit");
        }

        /// <summary>
        /// To both colliders' objects and to the object of a Rigidbody on a parent, each with the
        /// other collider.
        /// </summary>
        static void Send((Collider a, Collider b) pair, string message)
        {
            foreach (var (self, other) in new[] { (pair.a, pair.b), (pair.b, pair.a) })
            {
                if (!self.Live || !other.Live) continue;
                var body = self.attachedRigidbody;
                self.gameObject.SendMessage(message, other);
                if (body != null && body.gameObject != self.gameObject && other.Live) body.gameObject.SendMessage(message, other);
            }
        }
    }
}
