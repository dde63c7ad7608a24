// Stand-in for the Unity engine's rendering and audio components: plain state, nothing is drawn or played aloud.
using System;
using System.Collections.Generic;
using UnityEngine.Rendering;

namespace UnityEngine.Rendering
{
    public enum ReflectionProbeUsage { Off, BlendProbes, BlendProbesAndSkybox, Simple }
    public enum LightProbeUsage { Off = 0, BlendProbes = 1, UseProxyVolume = 2, CustomProvided = 4 }
}

namespace UnityEngine
{
    public sealed class Camera : Behaviour
    {
        /// <summary>
        /// New cameras start orthographic here, whereas a new Unity camera starts in perspective
        /// mode.
        /// </summary>
        public bool orthographic = true;
        public float orthographicSize = 5f, fieldOfView = 60f, nearClipPlane = 0.3f, farClipPlane = 1000f;
        public int cullingMask = -1;
        public Color backgroundColor = new Color(0.19f, 0.3f, 0.47f, 0f);
        public float aspect => (float)Screen.width / Screen.height;

        public static Camera main
        {
            get
            {
                Camera first = null;
                foreach (var o in EngineHost.Find(typeof(Camera)))
                {
                    var c = (Camera)o;
                    if (!c.enabled) continue;
                    if (c.CompareTag("MainCamera")) return c;
                    first ??= c;
                }
                // With no enabled camera tagged MainCamera, this falls back to the first enabled
                // camera found; Unity returns null in that case.
                return first;
            }
        }

        float Scale(float depth) => orthographic ? orthographicSize : depth * (float)Math.Tan(fieldOfView * Mathf.Deg2Rad / 2f);
        Vector2 ToView(Vector3 p) { float h = Screen.height / 2f; return new Vector2((p.x - Screen.width / 2f) / h, (p.y - h) / h); }

        public Ray ScreenPointToRay(Vector3 position)
        {
            var t = transform; var v = ToView(position);
            Vector3 r = t.right, u = t.up, f = t.forward;
            if (orthographic) return new Ray(t.position + (r * v.x + u * v.y) * orthographicSize + f * nearClipPlane, f);
            var d = (f + (r * v.x + u * v.y) * Scale(1f)).normalized;
            return new Ray(t.position + d * (nearClipPlane / Vector3.Dot(d, f)), d);
        }

        public Vector3 WorldToScreenPoint(Vector3 position)
        {
            var t = transform; var d = position - t.position;
            float z = Vector3.Dot(d, t.forward), s = Scale(z), h = Screen.height / 2f;
            return new Vector3(Screen.width / 2f + Vector3.Dot(d, t.right) / s * h, h + Vector3.Dot(d, t.up) / s * h, z);
        }

        public Vector3 ScreenToWorldPoint(Vector3 position)
        {
            var t = transform; var v = ToView(position); var s = Scale(position.z);
            return t.position + (t.right * v.x + t.up * v.y) * s + t.forward * position.z;
        }
    }

    public sealed class Light : Behaviour
    {
        public Color color = Color.white;
        public float intensity = 1f;
    }

    public class Material : Object
    {
        readonly Dictionary<string, Color> colors = new Dictionary<string, Color>();
        public Material(string name) { this.name = name; colors["_Color"] = Color.white; }
        public Material(Material source)
        {
            name = source.name;
            foreach (var kv in source.colors) colors[kv.Key] = kv.Value;
        }
        public Color color { get => GetColor("_Color"); set => SetColor("_Color", value); }
        public void SetColor(string name, Color value) => colors[name] = value;
        public Color GetColor(string name) => colors.TryGetValue(name, out var c) ? c : new Color(0, 0, 0, 0);
        public bool HasProperty(string name) => colors.ContainsKey(name);
        internal override Object CloneAsset() { var m = new Material(this); m.name = name + "(Clone)"; return m; }
    }

    public class Renderer : Component
    {
        public bool enabled = true;
        Material[] mats = new Material[0];
        public ReflectionProbeUsage reflectionProbeUsage = ReflectionProbeUsage.BlendProbes;
        public LightProbeUsage lightProbeUsage = LightProbeUsage.BlendProbes;
        /// <summary>
        /// The getter hands back the shared material itself, so color changes reach every renderer
        /// holding it; Unity's material getter first gives this renderer its own copy.
        /// </summary>
        public Material material { get => mats.Length > 0 ? mats[0] : null; set => mats = new[] { value }; }
        public Material sharedMaterial { get => material; set => material = value; }
        public Material[] materials { get => mats; set => mats = value ?? new Material[0]; }
        public Material[] sharedMaterials { get => mats; set => materials = value; }
    }

    public class MeshRenderer : Renderer { }
    public class SpriteRenderer : Renderer
    {
        public Sprite sprite;
        public Color color = Color.white;
    }
    public class TrailRenderer : Renderer
    {
        public float time = 5f;
        public void Clear() { }
    }

    public sealed class Projector : Behaviour
    {
        public float orthographicSize = 10f, aspectRatio = 1f, fieldOfView = 60f;
        public bool orthographic;
        public Material material;
    }

    public sealed class ParticleSystem : Component
    {
        bool playing;
        public bool isPlaying => playing;
        /// <summary>
        /// Play keeps isPlaying true until Stop is called, while a Unity system that does not loop
        /// stops by itself once its duration ends.
        /// </summary>
        public void Play() => playing = true;
        public void Stop() => playing = false;
    }

    public class Texture : Object
    {
        public virtual int width { get; set; }
        public virtual int height { get; set; }
    }
    public sealed class Texture2D : Texture
    {
        public Texture2D(int width, int height) { this.width = width; this.height = height; }
    }

    public sealed class Sprite : Object
    {
        public Sprite(string name) { this.name = name; }
    }

    public sealed class TextMesh : Component
    {
        public string text = "";
        public Color color = Color.white;
        public int fontSize;
    }

    public sealed class AudioClip : Object
    {
        public float length { get; }
        public AudioClip(string name, float length) { this.name = name; this.length = length; }
    }

    public sealed class AudioSource : Behaviour
    {
        public AudioClip clip;
        public float volume = 1f, pitch = 1f;
        public bool mute, loop;
        double endsAt = -1;
        public bool isPlaying => endsAt >= 0 && (loop || Time.t < endsAt);
        public void Play() => endsAt = clip == null ? -1 : Time.t + clip.length / Math.Max(Math.Abs(pitch), 0.01f);
        public void Stop() => endsAt = -1;
    }
}
