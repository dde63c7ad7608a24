// Stand-in for the Unity engine's JsonUtility: public (and [SerializeField]) instance fields of serializable types.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Text.Encodings.Web;
using System.Text.Json;

namespace UnityEngine
{
    public static class JsonUtility
    {
        const BindingFlags Fields = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic;

        public static string ToJson(object obj) => ToJson(obj, false);
        public static string ToJson(object obj, bool prettyPrint)
        {
            if (obj == null) return "";
            var type = obj.GetType();
            if (type.IsPrimitive || obj is string || type.IsArray || obj is IList) return "{}";
            using var ms = new MemoryStream();
            using (var w = new Utf8JsonWriter(ms, new JsonWriterOptions { Indented = prettyPrint, IndentSize = 4, Encoder = JavaScriptEncoder.UnsafeRelaxedJsonEscaping }))
                WriteObject(w, obj, 0);
            return System.Text.Encoding.UTF8.GetString(ms.ToArray());
        }

        static IEnumerable<FieldInfo> SerializedFields(Type t)
        {
            var chain = new List<Type>();
            for (; t != null && t != typeof(object) && t != typeof(ValueType) && t != typeof(Object); t = t.BaseType) chain.Insert(0, t);
            foreach (var c in chain)
                foreach (var f in c.GetFields(Fields | BindingFlags.DeclaredOnly))
                    if (!f.IsLiteral && !f.IsInitOnly && Cloner.IsSerialized(f) && Supported(f.FieldType)) yield return f;
        }

        static bool Supported(Type t)
        {
            if (t.IsPrimitive || t.IsEnum || t == typeof(string)) return true;
            // Fields typed as Object or any subclass are left out of the output here, whereas
            // Unity writes such a reference by recording the referenced object's instance ID.
            if (typeof(Object).IsAssignableFrom(t) || typeof(Delegate).IsAssignableFrom(t) || t.IsAbstract || t.IsInterface) return false;
            var el = Element(t);
            if (el != null) return Element(el) == null && Supported(el);
            return t.IsDefined(typeof(SerializableAttribute), false);
        }

        static Type Element(Type t) =>
            t.IsArray ? t.GetElementType() : t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>) ? t.GetGenericArguments()[0] : null;

        static void WriteObject(Utf8JsonWriter w, object obj, int depth)
        {
            w.WriteStartObject();
            foreach (var f in SerializedFields(obj.GetType()))
            {
                w.WritePropertyName(f.Name);
                WriteValue(w, f.GetValue(obj), f.FieldType, depth + 1);
            }
            w.WriteEndObject();
        }

        static void WriteValue(Utf8JsonWriter w, object v, Type t, int depth)
        {
            if (t == typeof(string)) { w.WriteStringValue((string)v ?? ""); return; }
            if (t == typeof(bool)) { w.WriteBooleanValue((bool)v); return; }
            if (t.IsEnum) { w.WriteNumberValue(Convert.ToInt64(v)); return; }
            if (t == typeof(float) || t == typeof(double))
            {
                var d = Convert.ToDouble(v);
                if (double.IsFinite(d)) { if (t == typeof(float)) w.WriteNumberValue((float)d); else w.WriteNumberValue(d); }
                else w.WriteNumberValue(0);
                return;
            }
            if (t == typeof(char)) { w.WriteNumberValue((char)v); return; }
            if (t.IsPrimitive)
            {
                if (t == typeof(ulong)) w.WriteNumberValue((ulong)v); else w.WriteNumberValue(Convert.ToInt64(v));
                return;
            }
            var el = Element(t);
            if (el != null)
            {
                w.WriteStartArray();
                if (v != null) foreach (var e in (IList)v) WriteValue(w, e, el, depth + 1);
                w.WriteEndArray();
                return;
            }
            if (depth > 10) { w.WriteStartObject(); w.WriteEndObject(); return; }
            WriteObject(w, v ?? Create(t), depth);
        }

        static object Create(Type t)
        {
            if (t.IsValueType) return Activator.CreateInstance(t);
            return t.GetConstructor(Fields, null, Type.EmptyTypes, null) != null ? Activator.CreateInstance(t, true) : RuntimeHelpers.GetUninitializedObject(t);
        }

        public static T FromJson<T>(string json) => (T)FromJson(json, typeof(T));
        public static object FromJson(string json, Type type)
        {
            if (string.IsNullOrEmpty(json)) return null;
            JsonDocument doc;
            try { doc = JsonDocument.Parse(json, new JsonDocumentOptions { AllowTrailingCommas = true }); }
            catch (JsonException e) { throw new ArgumentException("JSON parse error: " + e.Message, e); }
            using (doc)
            {
                if (doc.RootElement.ValueKind != JsonValueKind.Object) throw new ArgumentException("JSON must represent an object type.");
                // Any type gets an instance and is filled here, including types derived from
                // Object such as MonoBehaviour; Unity's FromJson accepts only plain classes and
                // structs and throws an ArgumentException for those.
                var obj = Create(type);
                Fill(obj, doc.RootElement, 0);
                return obj;
            }
        }

        static void Fill(object obj, JsonElement e, int depth)
        {
            if (e.ValueKind != JsonValueKind.Object) return;
            var fields = new Dictionary<string, FieldInfo>();
            foreach (var f in SerializedFields(obj.GetType())) fields[f.Name] = f;
            foreach (var p in e.EnumerateObject())
                if (fields.TryGetValue(p.Name, out var f) && Read(p.Value, f.FieldType, depth + 1, out var v)) f.SetValue(obj, v);
        }

        static bool Read(JsonElement e, Type t, int depth, out object value)
        {
            value = null;
            var k = e.ValueKind;
            if (t == typeof(string))
            {
                if (k == JsonValueKind.String) value = e.GetString();
                else if (k == JsonValueKind.Number || k == JsonValueKind.True || k == JsonValueKind.False) value = e.GetRawText();
                else if (k != JsonValueKind.Null) return false;
                return true;
            }
            if (t == typeof(bool))
            {
                if (k == JsonValueKind.True || k == JsonValueKind.False) value = k == JsonValueKind.True;
                else if (k == JsonValueKind.Number) value = e.GetDouble() != 0;
                else if (k == JsonValueKind.String && bool.TryParse(e.GetString(), out var b)) value = b;
                return value != null;
            }
            if (t.IsPrimitive || t.IsEnum)
            {
                double d;
                if (k == JsonValueKind.Number) d = e.GetDouble();
                else if (k == JsonValueKind.String && double.TryParse(e.GetString(), NumberStyles.Float, CultureInfo.InvariantCulture, out var pd)) d = pd;
                else if (k == JsonValueKind.String && t.IsEnum && Enum.TryParse(t, e.GetString(), true, out var ev)) { value = ev; return true; }
                else return false;
                if (t.IsEnum) value = Enum.ToObject(t, (long)d);
                else if (t == typeof(float) || t == typeof(double)) value = Convert.ChangeType(d, t, CultureInfo.InvariantCulture);
                else if (t == typeof(long) && k == JsonValueKind.Number && e.TryGetInt64(out var l)) value = l;
                else value = Convert.ChangeType(Math.Truncate(d), t, CultureInfo.InvariantCulture);
                return true;
            }
            var el = Element(t);
            if (el != null)
            {
                if (k != JsonValueKind.Array) return false;
                var items = new List<object>();
                foreach (var item in e.EnumerateArray())
                    items.Add(Read(item, el, depth + 1, out var iv) ? iv : (el.IsValueType ? Activator.CreateInstance(el) : null));
                if (t.IsArray)
                {
                    var a = Array.CreateInstance(el, items.Count);
                    for (int i = 0; i < items.Count; i++) a.SetValue(items[i], i);
                    value = a;
                }
                else
                {
                    var list = (IList)Activator.CreateInstance(t);
                    foreach (var i in items) list.Add(i);
                    value = list;
                }
                return true;
            }
            if (k != JsonValueKind.Object || depth > 10) return false;
            value = Create(t);
            Fill(value, e, depth);
            return true;
        }
    }
}
