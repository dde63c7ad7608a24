// Stands in for Unity's physics colliders: box and sphere shapes with world bounds, ray and overlap tests.
using System;

namespace UnityEngine
{
    public abstract class Collider : Component
    {
        public bool enabled { get; set; } = true;
        public bool isTrigger;

        protected Collider() { Physics.colliders.Add(this); Physics.dirty = true; }

        /// <summary>
        /// The world box is built even for a disabled collider or an inactive object, where Unity
        /// gives an empty box.
        /// </summary>
        public abstract Bounds bounds { get; }
        public Rigidbody attachedRigidbody => GetComponentInParent<Rigidbody>();

        internal abstract bool Raycast(Vector3 origin, Vector3 direction, float maxDistance, out RaycastHit hit);
        // How deep a sphere sinks into this collider and along which normal it leaves; false when apart.
        internal abstract bool Penetration(Vector3 p, float r, out Vector3 normal, out float depth);
        internal abstract bool Overlaps(Bounds box);
    }

    public class BoxCollider : Collider
    {
        public Vector3 center;
        public Vector3 size = Vector3.one;

        // World centre and the radius of a sphere holding the box, for cheap rejects.
        float Reach(out Vector3 c)
        {
            c = transform.TransformPoint(center);
            return 0.5f * Vector3.Scale(size, transform.lossyScale).magnitude;
        }

        // Unit axes and half lengths (axes snapped so boxes turned in right angles stay exact).
        void Axes(out Vector3 ax, out Vector3 ay, out Vector3 az, out Vector3 h)
        {
            Transform t = transform;
            Quaternion q = t.rotation;
            Vector3 s = t.lossyScale;
            ax = Snap(q * Vector3.right);
            ay = Snap(q * Vector3.up);
            az = Snap(q * Vector3.forward);
            h = Physics.Abs(Vector3.Scale(size, s)) * 0.5f;
        }

        static float Snap(float f) => Math.Abs(f) < 1e-6f ? 0 : Math.Abs(f) > 1 - 1e-6f ? Math.Sign(f) : f;
        static Vector3 Snap(Vector3 v) => new Vector3(Snap(v.x), Snap(v.y), Snap(v.z));

        public override Bounds bounds
        {
            get
            {
                Reach(out Vector3 c);
                Axes(out Vector3 ax, out Vector3 ay, out Vector3 az, out Vector3 h);
                return new Bounds { center = c, extents = Physics.Abs(ax) * h.x + Physics.Abs(ay) * h.y + Physics.Abs(az) * h.z };
            }
        }

        internal override bool Raycast(Vector3 o, Vector3 d, float maxDistance, out RaycastHit hit)
        {
            hit = default;
            float reach = Reach(out Vector3 c);
            Vector3 rel = o - c;
            float along = Vector3.Dot(rel, d);
            if (rel.sqrMagnitude - along * along > reach * reach || along > reach || -along - reach > maxDistance) return false;
            Axes(out Vector3 ax, out Vector3 ay, out Vector3 az, out Vector3 h);
            float enter = float.NegativeInfinity, exit = float.PositiveInfinity;
            Vector3 normal = Vector3.zero;
            for (int i = 0; i < 3; i++)
            {
                Vector3 axis = i == 0 ? ax : i == 1 ? ay : az;
                float ol = Vector3.Dot(rel, axis), dl = Vector3.Dot(d, axis), e = h[i];
                if (Math.Abs(dl) < 1e-12f)
                {
                    if (Math.Abs(ol) > e) return false;
                    continue;
                }
                float t1 = (-e - ol) / dl, t2 = (e - ol) / dl;
                if (t1 > t2) (t1, t2) = (t2, t1);
                if (t1 > enter) { enter = t1; normal = dl > 0 ? -axis : axis; }
                if (t2 < exit) exit = t2;
                if (enter > exit) return false;
            }
            if (enter < 0 || enter > maxDistance) return false;
            hit = new RaycastHit { point = o + d * enter, normal = normal, distance = enter, collider = this };
            return true;
        }

        internal override bool Penetration(Vector3 p, float r, out Vector3 normal, out float depth)
        {
            normal = default;
            depth = 0;
            float reach = Reach(out Vector3 c);
            Vector3 rel = p - c;
            if (rel.sqrMagnitude > (reach + r) * (reach + r)) return false;
            Axes(out Vector3 ax, out Vector3 ay, out Vector3 az, out Vector3 h);
            Vector3 l = new Vector3(Vector3.Dot(rel, ax), Vector3.Dot(rel, ay), Vector3.Dot(rel, az));
            Vector3 q = new Vector3(Mathf.Clamp(l.x, -h.x, h.x), Mathf.Clamp(l.y, -h.y, h.y), Mathf.Clamp(l.z, -h.z, h.z));
            Vector3 off = l - q;
            if (off.x != 0 || off.y != 0 || off.z != 0)
            {
                float dist = off.magnitude;
                depth = r - dist;
                normal = (ax * off.x + ay * off.y + az * off.z) / dist;
                return depth > 0;
            }
            int k = 0;
            float least = float.PositiveInfinity;
            for (int i = 0; i < 3; i++)
                if (h[i] - Math.Abs(l[i]) < least) { least = h[i] - Math.Abs(l[i]); k = i; }
            Vector3 axis = k == 0 ? ax : k == 1 ? ay : az;
            normal = l[k] < 0 ? -axis : axis;
            depth = r + least;
            return true;
        }

        internal override bool Overlaps(Bounds box)
        {
            float reach = Reach(out Vector3 c);
            if ((box.ClosestPoint(c) - c).sqrMagnitude > reach * reach) return false;
            // Compares this box's world-axis bounds with the query box rather than its turned
            // shape, so a rotated box counts wherever its bounding box meets the query; Unity's
            // OverlapBox tests the exact shapes.
            Bounds b = bounds;
            Vector3 lo = Vector3.Max(b.min, box.min), hi = Vector3.Min(b.max, box.max);
            return hi.x - lo.x > Physics.Touch && hi.y - lo.y > Physics.Touch && hi.z - lo.z > Physics.Touch;
        }
    }

    public class SphereCollider : Collider
    {
        public Vector3 center;
        public float radius = 0.5f;

        internal Vector3 worldCenter => transform.TransformPoint(center);
        internal float worldRadius
        {
            get
            {
                Vector3 s = transform.lossyScale;
                return radius * Math.Max(Math.Abs(s.x), Math.Max(Math.Abs(s.y), Math.Abs(s.z)));
            }
        }

        public override Bounds bounds => new Bounds(worldCenter, Vector3.one * (2 * worldRadius));

        internal override bool Raycast(Vector3 o, Vector3 d, float maxDistance, out RaycastHit hit)
        {
            hit = default;
            Vector3 c = worldCenter, m = o - c;
            float r = worldRadius, b = Vector3.Dot(m, d), cc = Vector3.Dot(m, m) - r * r;
            if (cc <= 0 || b > 0) return false;
            float disc = b * b - cc;
            if (disc < 0) return false;
            float t = -b - (float)Math.Sqrt(disc);
            if (t < 0 || t > maxDistance) return false;
            Vector3 point = o + d * t;
            hit = new RaycastHit { point = point, normal = (point - c) / r, distance = t, collider = this };
            return true;
        }

        internal override bool Penetration(Vector3 p, float r, out Vector3 normal, out float depth)
        {
            Vector3 off = p - worldCenter;
            float dist = off.magnitude;
            depth = r + worldRadius - dist;
            normal = dist > 1e-6f ? off / dist : Vector3.up;
            return depth > 0;
        }

        internal override bool Overlaps(Bounds box) => (box.ClosestPoint(worldCenter) - worldCenter).magnitude < worldRadius - Physics.Touch;
    }
}
