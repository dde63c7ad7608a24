// Small builders the scene builders share: plain GameObjects, UI pieces wired the way a scene
// wires them, colliders on the game's layers, and blank placeholder art.
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

/// <summary>
/// Layer numbers used both for GameObject.layer and for building masks.
/// </summary>
public static class Layers
{
    public const int Default = 0;
    public const int LevelBuilder = 8;
    public const int Level = 9;
    public const int Hole = 10;
    public const int Island = 11;
    public const int IslandCollider = 12;
    public const int Foliage = 13;
    public const int Ball = 14;

    /// <summary>
    /// Mask sets one bit per layer number; for example, Mask(Island, Foliage) is (1 &lt;&lt; 11) |
    /// (1 &lt;&lt; 13) = 10240. No arguments give 0, a repeated layer changes nothing, and the int
    /// converts implicitly to LayerMask.
    /// </summary>
    public static LayerMask Mask(params int[] layers)
    {
        int mask = 0;
        foreach (int layer in layers) mask |= 1 << layer;
        return mask;
    }
}

public static class Make
{
    /// <summary>
    /// SetParent is called with worldPositionStays false before localPosition is set; with no
    /// parent, the local position is also the world position.
    /// </summary>
    public static GameObject Obj(string name, Transform parent = null, Vector3 localPosition = default)
    {
        GameObject go = new GameObject(name);
        if (parent != null) go.transform.SetParent(parent, false);
        go.transform.localPosition = localPosition;
        return go;
    }

    /// <summary>
    /// Each call makes a new GameObject, so every component added this way lives on its own object.
    /// </summary>
    public static T Add<T>(string name, Transform parent = null, Vector3 localPosition = default) where T : Component
    {
        return Obj(name, parent, localPosition).AddComponent<T>();
    }

    public static RectTransform Panel(string name, Transform parent, bool active = true)
    {
        GameObject go = Obj(name, parent);
        RectTransform rect = go.AddComponent<RectTransform>();
        // The size comes from Screen.width and Screen.height at build time and does not follow
        // later screen changes.
        rect.sizeDelta = new Vector2(Screen.width, Screen.height);
        go.SetActive(active);
        return rect;
    }

    /// <summary>
    /// The height is fixed at 50, and only the width varies, 400 by default.
    /// </summary>
    public static Text Text(string name, Transform parent, string text = "", float width = 400)
    {
        Text t = Obj(name, parent).AddComponent<Text>();
        t.text = text;
        t.color = Color.white;
        t.GetComponent<RectTransform>().sizeDelta = new Vector2(width, 50);
        return t;
    }

    public static Image Image(string name, Transform parent, Color? color = null)
    {
        Image i = Obj(name, parent).AddComponent<Image>();
        // A null colour means white, and every Image gets a fresh blank sprite named after its
        // object.
        i.color = color ?? Color.white;
        i.sprite = Assets.Blank(name);
        return i;
    }

    public static TextMesh TextMesh(string name, Transform parent, Vector3 localPosition, string text = "")
    {
        TextMesh t = Add<TextMesh>(name, parent, localPosition);
        t.text = text;
        t.color = Color.white;
        return t;
    }

    /// <summary>A button as the game's scenes hold them: an Image, an icon Image and a label,
    /// with ButtonCustom for the press effect.</summary>
    public static Button Button(string name, Transform parent, UnityAction onClick, string label = null)
    {
        GameObject go = Obj(name, parent);
        go.AddComponent<Image>().sprite = Assets.Blank(name);
        Image(name + "Icon", go.transform);
        // Only a null label skips the Text child; an empty string still creates one that callers
        // can later fill.
        if (label != null) Text(name + "Label", go.transform, label);
        Button button = go.AddComponent<Button>();
        // A null handler leaves the button with no click listener; ButtonCustom is added after the
        // Button on the same object.
        if (onClick != null) button.onClick.AddListener(onClick);
        go.AddComponent<ButtonCustom>();
        return button;
    }

    public static InputField Input(string name, Transform parent)
    {
        GameObject go = Obj(name, parent);
        // The InputField gets only a background Image and no text children here.
        go.AddComponent<Image>();
        return go.AddComponent<InputField>();
    }

    public static Slider Slider(string name, Transform parent, UnityAction<float> onChange)
    {
        Slider slider = Obj(name, parent).AddComponent<Slider>();
        slider.onValueChanged.AddListener(onChange);
        return slider;
    }

    public static BoxCollider Box(GameObject go, Vector3 center, Vector3 size, bool trigger = false)
    {
        BoxCollider box = go.AddComponent<BoxCollider>();
        box.center = center;
        box.size = size;
        box.isTrigger = trigger;
        return box;
    }

    public static MeshRenderer Renderer(GameObject go, params Material[] materials)
    {
        MeshRenderer renderer = go.AddComponent<MeshRenderer>();
        renderer.materials = materials;
        return renderer;
    }

    public static AudioSource Audio(GameObject go, string clip)
    {
        AudioSource source = go.AddComponent<AudioSource>();
        // A null clip name leaves the source without a clip; otherwise it gets a fresh placeholder
        // clip from Assets.Silent.
        source.clip = clip == null ? null : Assets.Silent(clip);
        return source;
    }
}

/// <summary>Placeholder art: blank sprites, silent clips and plain materials, made once.</summary>
public static class Assets
{
    /// <summary>
    /// Materials are cached by name, so every Mat("green") call returns the same Material instance,
    /// while Blank and Silent build a new object on each call.
    /// </summary>
    static readonly Dictionary<string, Material> materials = new Dictionary<string, Material>();

    public static Material Mat(string name)
    {
        if (!materials.TryGetValue(name, out Material material))
        {
            material = new Material(name);
            materials[name] = material;
        }
        return material;
    }

    public static Sprite Blank(string name) => new Sprite(name);

    public static AudioClip Silent(string name) => new AudioClip(name, 1f);
}
