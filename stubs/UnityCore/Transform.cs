// Stand-in for the Unity engine's Transform hierarchy and RectTransform.
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    public class Transform : Component, IEnumerable
    {
        internal Vector3 lp, ls = Vector3.one;
        internal Quaternion lr = Quaternion.identity;
        internal Transform par;
        internal readonly List<Transform> kids = new List<Transform>();

        protected internal Transform() { }

        public Vector3 localPosition { get => lp; set => lp = value; }
        public Quaternion localRotation { get => lr; set => lr = value; }
        public Vector3 localScale { get => ls; set => ls = value; }
        public Vector3 localEulerAngles { get => lr.eulerAngles; set => lr = Quaternion.Euler(value); }

        public Vector3 position
        {
            get => par is null ? lp : par.TransformPoint(lp);
            set => lp = par is null ? value : par.InverseTransformPoint(value);
        }
        public Quaternion rotation
        {
            get
            {
                var r = lr;
                for (var t = par; t is not null; t = t.par) r = t.lr * r;
                return r;
            }
            set => lr = par is null ? value : Quaternion.Inverse(par.rotation) * value;
        }
        public Vector3 eulerAngles { get => rotation.eulerAngles; set => rotation = Quaternion.Euler(value); }
        public Vector3 lossyScale => par is null ? ls : Vector3.Scale(par.lossyScale, ls);

        public Vector3 forward => rotation * Vector3.forward;
        public Vector3 right => rotation * Vector3.right;
        public Vector3 up => rotation * Vector3.up;

        public Vector3 TransformPoint(Vector3 p)
        {
            for (var t = this; t is not null; t = t.par) p = t.lp + t.lr * Vector3.Scale(t.ls, p);
            return p;
        }
        public Vector3 InverseTransformPoint(Vector3 p)
        {
            if (par is not null) p = par.InverseTransformPoint(p);
            var q = Quaternion.Inverse(lr) * (p - lp);
            return new Vector3(Div(q.x, ls.x), Div(q.y, ls.y), Div(q.z, ls.z));
        }
        static float Div(float a, float b) => b == 0 ? 0 : a / b;
        public Vector3 TransformDirection(Vector3 d) => rotation * d;
        public Vector3 InverseTransformDirection(Vector3 d) => Quaternion.Inverse(rotation) * d;

        public Transform parent { get => par; set => SetParent(value, true); }
        public void SetParent(Transform p) => SetParent(p, true);
        public void SetParent(Transform p, bool worldPositionStays)
        {
            if (ReferenceEquals(p, par)) return;
            if (p is not null && p.IsChildOf(this)) { Debug.LogError("Cannot make a transform a child of itself or its descendants."); return; }
            Vector3 wp = position, ws = lossyScale;
            Quaternion wr = rotation;
            bool was = go.activeInHierarchy;
            par?.kids.Remove(this);
            par = p;
            p?.kids.Add(this);
            if (worldPositionStays)
            {
                rotation = wr;
                position = wp;
                var ps = p is null ? Vector3.one : p.lossyScale;
                ls = new Vector3(Div(ws.x, ps.x), Div(ws.y, ps.y), Div(ws.z, ps.z));
            }
            if (was != go.activeInHierarchy) EngineHost.ActiveChanged(go, !was);
        }

        public int childCount => kids.Count;
        public Transform GetChild(int index) => kids[index];
        public Transform root { get { var t = this; while (t.par is not null) t = t.par; return t; } }
        public bool IsChildOf(Transform p)
        {
            for (var t = this; t is not null; t = t.par) if (ReferenceEquals(t, p)) return true;
            return false;
        }
        public Transform Find(string n)
        {
            var t = this;
            foreach (var part in n.Split('/'))
            {
                Transform hit = null;
                foreach (var k in t.kids) if (k.go.name == part) { hit = k; break; }
                if (hit is null) return null;
                t = hit;
            }
            return t;
        }

        public void Rotate(float xAngle, float yAngle, float zAngle) => Rotate(new Vector3(xAngle, yAngle, zAngle), Space.Self);
        public void Rotate(Vector3 eulers) => Rotate(eulers, Space.Self);
        public void Rotate(Vector3 eulers, Space relativeTo)
        {
            var q = Quaternion.Euler(eulers);
            if (relativeTo == Space.Self) lr = lr * q;
            else rotation = q * rotation;
        }
        public void Rotate(Vector3 axis, float angle, Space relativeTo = Space.Self)
        {
            var q = Quaternion.AngleAxis(angle, axis);
            if (relativeTo == Space.Self) lr = lr * q;
            else rotation = q * rotation;
        }

        public IEnumerator GetEnumerator()
        {
            for (int i = 0; i < kids.Count; i++) yield return kids[i];
        }
    }

    public sealed class RectTransform : Transform
    {
        public Vector2 sizeDelta = new Vector2(100, 100);
        public Vector2 pivot = new Vector2(0.5f, 0.5f);
        public Vector2 anchorMin = new Vector2(0.5f, 0.5f);
        public Vector2 anchorMax = new Vector2(0.5f, 0.5f);

        public Vector2 anchoredPosition
        {
            get => new Vector2(lp.x, lp.y);
            // In Unity, anchoredPosition is the pivot's offset from the anchor reference point
            // inside the parent's rect. This stub reads and writes the x and y of localPosition
            // directly, ignoring anchorMin, anchorMax, pivot and the parent's size, and keeps z.
            set => lp = new Vector3(value.x, value.y, lp.z);
        }
        /// <summary>
        /// In Unity the rect's size is sizeDelta plus the parent rect's size scaled by (anchorMax -
        /// anchorMin). This stub uses sizeDelta alone and ignores the anchors and the parent, so
        /// stretched anchors give the wrong size here.
        /// </summary>
        public Rect rect => new Rect(-pivot.x * sizeDelta.x, -pivot.y * sizeDelta.y, sizeDelta.x, sizeDelta.y);
    }
}
