// Stand-in for the Unity engine's Instantiate: clones a GameObject hierarchy and remaps internal references.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.CompilerServices;

namespace UnityEngine
{
    internal static class Cloner
    {
        static readonly HashSet<string> engineAssemblies = new HashSet<string> { "UnityCore", "UnityPhysics", "UnityUI", "Plugins" };
        const BindingFlags Fields = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;

        public static Object Instantiate(Object original, Transform parent, bool worldStays, bool hasPose, Vector3 pos, Quaternion rot)
        {
            if (original is null) throw new ArgumentException("The Object you want to instantiate is null.");
            var src = original as GameObject ?? (original as Component)?.go;
            if (src is null) return original.CloneAsset();
            var map = new Dictionary<object, object>(ReferenceEqualityComparer.Instance);
            var pairs = new List<(Component, Component)>();
            GameObject root;
            EngineHost.deferDepth++;
            try
            {
                root = CloneTree(src, map, pairs);
                root.name = src.name + "(Clone)";
                foreach (var (a, b) in pairs) CopyState(a, b, map);
                if (parent is not null)
                {
                    root.tr.SetParent(parent, worldStays);
                    if (!worldStays && !hasPose) { root.tr.lp = src.tr.lp; root.tr.lr = src.tr.lr; root.tr.ls = src.tr.ls; }
                }
                else if (!hasPose) { root.tr.lp = src.tr.position; root.tr.lr = src.tr.rotation; }
                if (hasPose) { root.tr.position = pos; root.tr.rotation = rot; }
                foreach (var (_, b) in pairs) EngineHost.ComponentAdded(b);
            }
            finally { EngineHost.deferDepth--; }
            EngineHost.Flush();
            return original is Component c ? (Object)map[c] : root;
        }

        static GameObject CloneTree(GameObject src, Dictionary<object, object> map, List<(Component, Component)> pairs)
        {
            var g = new GameObject(src.name) { active = src.active, layer = src.layer, tag = src.tag };
            map[src] = g;
            if (src.tr is RectTransform srt)
            {
                g.UseRectTransform();
                var rt = (RectTransform)g.tr;
                rt.sizeDelta = srt.sizeDelta; rt.pivot = srt.pivot; rt.anchorMin = srt.anchorMin; rt.anchorMax = srt.anchorMax;
            }
            g.tr.lp = src.tr.lp; g.tr.lr = src.tr.lr; g.tr.ls = src.tr.ls;
            map[src.tr] = g.tr;
            foreach (var c in src.comps)
            {
                if (c is Transform || c.destroyed) continue;
                var n = (Component)Activator.CreateInstance(c.GetType(), true);
                g.Attach(n);
                map[c] = n;
                pairs.Add((c, n));
            }
            foreach (var k in src.tr.kids)
            {
                var kg = CloneTree(k.go, map, pairs);
                kg.tr.par = g.tr;
                g.tr.kids.Add(kg.tr);
            }
            return g;
        }

        static readonly Dictionary<Type, FieldInfo[]> componentFields = new Dictionary<Type, FieldInfo[]>();
        static readonly Dictionary<Type, FieldInfo[]> valueFields = new Dictionary<Type, FieldInfo[]>();

        static void CopyState(Component a, Component b, Dictionary<object, object> map)
        {
            if (a is Behaviour ba) ((Behaviour)b).en = ba.en;
            var type = a.GetType();
            if (!componentFields.TryGetValue(type, out var fields))
            {
                var list = new List<FieldInfo>();
                for (var t = type; t != typeof(MonoBehaviour) && t != typeof(Behaviour) && t != typeof(Component); t = t.BaseType)
                {
                    // Components whose types come from these engine assemblies get every
                    // non-constant instance field copied, serialized or not, including private
                    // state and delegates. Unity's Instantiate carries over only serialized data.
                    bool engine = engineAssemblies.Contains(t.Assembly.GetName().Name);
                    foreach (var f in t.GetFields(Fields))
                        if (!f.IsLiteral && (engine || IsSerialized(f) && Serializable(f.FieldType))) list.Add(f);
                }
                componentFields[type] = fields = list.ToArray();
            }
            foreach (var f in fields) f.SetValue(b, Copy(f.GetValue(a), map, 0));
        }

        internal static bool IsSerialized(FieldInfo f) =>
            !f.IsNotSerialized && (f.IsPublic || f.IsDefined(typeof(SerializeField), false));

        static bool Serializable(Type t)
        {
            if (t.IsPrimitive || t.IsEnum || t == typeof(string) || typeof(Object).IsAssignableFrom(t)) return true;
            if (t.IsArray) return t.GetArrayRank() == 1 && Serializable(t.GetElementType());
            // A list or one-dimensional array whose elements are themselves lists or arrays passes
            // here and is deep-copied. Unity does not serialize such nested collections.
            if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>)) return Serializable(t.GetGenericArguments()[0]);
            if (typeof(Delegate).IsAssignableFrom(t) || t.IsAbstract || t.IsInterface) return false;
            return t.IsSerializable || t.IsDefined(typeof(SerializableAttribute), false);
        }

        static object Copy(object v, Dictionary<object, object> map, int depth)
        {
            if (v is null) return null;
            if (v is Object o) return map.TryGetValue(o, out var m) ? m : o;
            var type = v.GetType();
            if (type.IsPrimitive || type.IsEnum || v is string) return v;
            if (!type.IsValueType && map.TryGetValue(v, out var done)) return done;
            if (depth > 10) return v;
            if (v is Delegate d) return CopyDelegate(d, map);
            if (v is Array arr)
            {
                var na = Array.CreateInstance(type.GetElementType(), arr.Length);
                map[v] = na;
                for (int i = 0; i < arr.Length; i++) na.SetValue(Copy(arr.GetValue(i), map, depth + 1), i);
                return na;
            }
            if (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>) || v is IDictionary)
            {
                var n = Activator.CreateInstance(type);
                map[v] = n;
                if (v is IDictionary dict)
                    foreach (DictionaryEntry e in dict) ((IDictionary)n)[Copy(e.Key, map, depth + 1)] = Copy(e.Value, map, depth + 1);
                else
                    foreach (var e in (IList)v) ((IList)n).Add(Copy(e, map, depth + 1));
                return n;
            }
            if (type.IsValueType && !HasReferences(type)) return v;
            if (!type.IsValueType && !type.IsSerializable) return v;
            var copy = RuntimeHelpers.GetUninitializedObject(type);
            if (!type.IsValueType) map[v] = copy;
            if (!valueFields.TryGetValue(type, out var fields))
            {
                var list = new List<FieldInfo>();
                for (var t = type; t != null && t != typeof(object) && t != typeof(ValueType); t = t.BaseType)
                    foreach (var f in t.GetFields(Fields)) if (!f.IsLiteral) list.Add(f);
                valueFields[type] = fields = list.ToArray();
            }
            foreach (var f in fields) f.SetValue(copy, Copy(f.GetValue(v), map, depth + 1));
            return copy;
        }

        static readonly Dictionary<Type, bool> refCache = new Dictionary<Type, bool>();
        static bool HasReferences(Type t) { if (!refCache.TryGetValue(t, out var r)) refCache[t] = r = ContainsRefs(t, 0); return r; }
        static bool ContainsRefs(Type t, int depth)
        {
            if (!t.IsValueType) return true;
            if (t.IsPrimitive || t.IsEnum || depth > 5) return false;
            foreach (var f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic))
                if (ContainsRefs(f.FieldType, depth + 1)) return true;
            return false;
        }

        static Delegate CopyDelegate(Delegate d, Dictionary<object, object> map)
        {
            Delegate result = null;
            bool changed = false;
            foreach (var part in d.GetInvocationList())
            {
                var p = part;
                if (part.Target is Object o && map.TryGetValue(o, out var nt))
                {
                    p = Delegate.CreateDelegate(part.GetType(), nt, part.Method);
                    changed = true;
                }
                result = Delegate.Combine(result, p);
            }
            return changed ? result : d;
        }
    }
}
