// Stands in for Unity's Physics: ray and overlap queries over the live colliders, the layer collision table and the fixed step.
using System;
using System.Collections.Generic;
using System.Runtime.CompilerServices;

namespace UnityEngine
{
    public struct RaycastHit
    {
        public Vector3 point, normal;
        public float distance;
        public Collider collider;
    }

    public static class Physics
    {
        public const int DefaultRaycastLayers = -5, AllLayers = -1;
        public static Vector3 gravity = new Vector3(0, -9.81f, 0);

        // Shapes must overlap deeper than this to count, so boxes that only share a face do not.
        internal const float Touch = 1e-4f;
        // Rolling on a floor loses RollingDeceleration units/s² plus RollingDamping per second of the speed.
        internal const float RollingDeceleration = 2.5f, RollingDamping = 0.4f;
        // Impacts faster than BounceMinSpeed keep Bounce of the speed into the surface.
        internal const float Bounce = 0.3f, BounceMinSpeed = 1f;
        // Slower impacts lose all but a solver's residual of that speed, so an awake body at rest still
        // moves a little until it falls asleep, as it does in Unity.
        internal const float ContactAbsorb = 0.99f;
        // A grounded body slower than SleepSpeed for SleepSteps steps stops exactly.
        internal const float SleepSpeed = 0.15f;
        internal const int SleepSteps = 5;

        internal static readonly List<Collider> colliders = new List<Collider>();
        internal static readonly List<Rigidbody> bodies = new List<Rigidbody>();
        internal static bool dirty;
        static readonly List<Collider>[] byLayer = new List<Collider>[32];
        static readonly int[] ignored = new int[32];
        static HashSet<(Collider, Collider)> touching = new HashSet<(Collider, Collider)>(), current = new HashSet<(Collider, Collider)>();
        static readonly List<(Collider, Collider)> entered = new List<(Collider, Collider)>();

#pragma warning disable CA2255
        [ModuleInitializer]
#pragma warning restore CA2255
        internal static void Init()
        {
            EngineHost.FixedStepped += Step;
            EngineHost.Resetting += () => touching.Clear();
        }

        public static void IgnoreLayerCollision(int layer1, int layer2, bool ignore = true)
        {
            if (ignore) { ignored[layer1] |= 1 << layer2; ignored[layer2] |= 1 << layer1; }
            else { ignored[layer1] &= ~(1 << layer2); ignored[layer2] &= ~(1 << layer1); }
        }

        static bool Collides(int a, int b) => (ignored[a] & (1 << b)) == 0;

        // The colliders on the layers of a mask, bucketed by layer again (dropping destroyed ones) whenever colliders came.
        static IEnumerable<Collider> InMask(int mask)
        {
            if (dirty)
            {
                dirty = false;
                colliders.RemoveAll(c => !Object.IsAlive(c));
                for (int l = 0; l < 32; l++) (byLayer[l] ??= new List<Collider>()).Clear();
                foreach (Collider c in colliders) byLayer[c.gameObject.layer].Add(c);
            }
            for (int l = 0; l < 32; l++)
                if ((mask & (1 << l)) != 0 && byLayer[l] != null)
                    for (int i = 0; i < byLayer[l].Count; i++) yield return byLayer[l][i];
        }

        internal static bool Live(Component c) => Object.IsAlive(c) && !EngineHost.IsPrefab(c) && c.gameObject.activeInHierarchy;

        static bool Usable(Collider c, int mask) => (mask & (1 << c.gameObject.layer)) != 0 && c.enabled && Live(c);

        internal static Vector3 Abs(Vector3 v) => new Vector3(Math.Abs(v.x), Math.Abs(v.y), Math.Abs(v.z));

        public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hitInfo, float maxDistance = Mathf.Infinity, int layerMask = DefaultRaycastLayers)
        {
            hitInfo = default;
            Vector3 d = direction.normalized;
            if (d.sqrMagnitude == 0) return false;
            bool found = false;
            foreach (Collider c in InMask(layerMask))
                if (Usable(c, layerMask) && c.Raycast(origin, d, maxDistance, out RaycastHit hit) && (!found || hit.distance < hitInfo.distance))
                {
                    hitInfo = hit;
                    maxDistance = hit.distance;
                    found = true;
                }
            return found;
        }

        public static RaycastHit[] RaycastAll(Ray ray, float maxDistance = Mathf.Infinity, int layerMask = DefaultRaycastLayers)
        {
            var hits = new List<RaycastHit>();
            if (ray.direction.sqrMagnitude == 0) return hits.ToArray();
            foreach (Collider c in InMask(layerMask))
                if (Usable(c, layerMask) && c.Raycast(ray.origin, ray.direction, maxDistance, out RaycastHit hit)) hits.Add(hit);
            return hits.ToArray();
        }

        public static Collider[] OverlapSphere(Vector3 position, float radius, int layerMask = AllLayers)
        {
            var found = new List<Collider>();
            foreach (Collider c in InMask(layerMask))
                if (Usable(c, layerMask) && c.Penetration(position, radius, out _, out float depth) && depth > Touch) found.Add(c);
            return found.ToArray();
        }

        public static Collider[] OverlapBox(Vector3 center, Vector3 halfExtents, Quaternion orientation, int layerMask = AllLayers)
        {
            Vector3 h = halfExtents;
            var box = new Bounds
            {
                center = center,
                extents = Abs(orientation * new Vector3(h.x, 0, 0)) + Abs(orientation * new Vector3(0, h.y, 0)) + Abs(orientation * new Vector3(0, 0, h.z)),
            };
            var found = new List<Collider>();
            foreach (Collider c in InMask(layerMask))
                if (Usable(c, layerMask) && c.Overlaps(box)) found.Add(c);
            return found.ToArray();
        }

        static void Step(float dt)
        {
            bodies.RemoveAll(b => !Object.IsAlive(b));
            current.Clear();
            entered.Clear();
            for (int i = 0; i < bodies.Count; i++)
                if (Live(bodies[i])) bodies[i].Step(dt);
            (touching, current) = (current, touching);
            foreach (var (sphere, other) in entered.ToArray())
            {
                if (!Object.IsAlive(sphere) || !Object.IsAlive(other)) continue;
                sphere.gameObject.SendMessage("OnTriggerEnter", other);
                if (Object.IsAlive(sphere) && Object.IsAlive(other)) other.gameObject.SendMessage("OnTriggerEnter", sphere);
            }
        }

        static bool Solid(Collider o, Rigidbody body) =>
            !o.isTrigger && o.enabled && Collides(body.gameObject.layer, o.gameObject.layer) && Live(o);

        // Pushes a sphere at c out of every solid collider it sinks into and takes the speed into each surface away.
        internal static bool Collide(Rigidbody body, ref Vector3 c, float r, ref Vector3 v, ref Vector3 ground)
        {
            bool grounded = false;
            foreach (Collider o in InMask(~ignored[body.gameObject.layer]))
            {
                if (!Solid(o, body) || !o.Penetration(c, r, out Vector3 n, out float depth) || o.transform.IsChildOf(body.transform)) continue;
                c += n * depth;
                float vn = Vector3.Dot(v, n);
                if (vn < 0) v -= n * (vn * (-vn > BounceMinSpeed ? 1 + Bounce : ContactAbsorb));
                if (n.y > 0.7f)
                {
                    grounded = true;
                    ground = n;
                }
            }
            return grounded;
        }

        // Whether a resting sphere still has a floor just below it, and how deep anything has pushed into it.
        internal static void Probe(Rigidbody body, Vector3 c, float r, out bool supported, out float deepest)
        {
            const float margin = 0.02f;
            supported = false;
            deepest = 0;
            foreach (Collider o in InMask(~ignored[body.gameObject.layer]))
            {
                if (!Solid(o, body) || !o.Penetration(c, r + margin, out Vector3 n, out float depth) || o.transform.IsChildOf(body.transform)) continue;
                if (n.y > 0.7f) supported = true;
                deepest = Math.Max(deepest, depth - margin);
            }
        }

        internal static void Triggers(SphereCollider sphere, Vector3 c, float r)
        {
            GameObject self = sphere.gameObject;
            foreach (Collider o in InMask(~ignored[self.layer]))
            {
                if (!o.isTrigger || !o.enabled || !Collides(self.layer, o.gameObject.layer) || !Live(o) || o.transform.IsChildOf(self.transform)) continue;
                var pair = ((Collider)sphere, o);
                if (o.Penetration(c, r, out _, out _) && current.Add(pair) && !touching.Contains(pair)) entered.Add(pair);
            }
        }
    }
}
