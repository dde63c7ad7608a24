// Per-scene managers, the persistent GameMaster root, and UI pieces several scenes share.
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.EventSystems;
using UnityEngine.UI;

/// <summary>
/// What Managers hands back: the canvas, ColorController and water that a scene builder attaches
/// its own parts to.
/// </summary>
public class SceneParts
{
    public Transform canvas;
    public ColorController colors;
    public LowPolyWater water;
}

public static class Common
{
    /// <summary>
    /// Lives for the whole process and is shared by every scene; each key must always be used with
    /// the same T, or the cast below throws.
    /// </summary>
    static readonly Dictionary<string, UnityEngine.Object> prefabs = new Dictionary<string, UnityEngine.Object>();

    /// <summary>Builds once inside a prefab scope; rebuilt after EngineHost.Reset destroyed it.</summary>
    public static T Prefab<T>(string key, Func<T> build) where T : UnityEngine.Object
    {
        // A cached object that was destroyed compares equal to null under Unity's overloaded ==,
        // so it falls through and is built again.
        if (prefabs.TryGetValue(key, out UnityEngine.Object cached) && cached != null) return (T)cached;
        using (EngineHost.PrefabScope())
        {
            // If build throws, nothing is cached and the next call tries again.
            T made = build();
            prefabs[key] = made;
            return made;
        }
    }

    /// <summary>EventSystem, the per-scene managers, then the GameMaster root (kept across scenes).
    /// water: the scene's LowPolyWater for ColorController, or null to create one.</summary>
    public static SceneParts Managers(GameMaster.Scene scene, GameMaster.Mode mode, LowPolyWater water = null)
    {
        // Layer collision settings are global, so repeating them on every scene build just sets
        // the same pairs again; this Ball layer is the one GameScene gives the ball.
        foreach (int layer in new[] { Layers.Default, Layers.LevelBuilder, Layers.Island, Layers.IslandCollider, Layers.Foliage })
            Physics.IgnoreLayerCollision(Layers.Ball, layer, true);

        // The canvas must exist before the popup that is parented to it.
        Make.Add<EventSystem>("EventSystem");
        Transform canvas = Make.Panel("Canvas", null);

        // Every part of the achievement popup starts fully transparent.
        AchievementUnlockedDisplay popup = Make.Panel("AchievementUnlocked", canvas).gameObject.AddComponent<AchievementUnlockedDisplay>();
        popup.background = Make.Image("AchievementUnlockedBackground", popup.transform, Color.clear);
        popup.badgeBackground = Make.Image("AchievementUnlockedBadgeBackground", popup.transform, Color.clear);
        popup.badge = Make.Image("AchievementUnlockedBadge", popup.transform, Color.clear);
        popup.title = Make.Text("AchievementUnlockedTitle", popup.transform);
        popup.description = Make.Text("AchievementUnlockedDescription", popup.transform, "", 800);
        popup.title.color = popup.description.color = Color.clear;
        Make.Add<AchievementController>("AchievementController").achievementUnlockedDisplay = popup;
        Make.Add<HighScoreService>("HighScoreService");
        Make.Add<Analytics>("Analytics");
        BadgeDictionary badges = Make.Add<BadgeDictionary>("BadgeDictionary");
        badges.badgeDictionary = new List<Sprite>();
        // Fifty blank sprites, badge0 to badge49, so every badge index from 0 to 49 resolves.
        for (int i = 0; i < 50; i++) badges.badgeDictionary.Add(Assets.Blank("badge" + i));
        Make.Add<CourseNameGenerator>("CourseNameGenerator");

        // Without a water from the caller, a Water object is made one unit below the origin.
        if (water == null)
        {
            water = Make.Add<LowPolyWater>("Water", null, new Vector3(0, -1, 0));
            Make.Renderer(water.gameObject, Assets.Mat("water"));
        }
        ColorController colors = Make.Add<ColorController>("ColorController");
        colors.lowPolyWater = water;
        colors.light1 = Make.Add<Light>("Light1");
        colors.light2 = Make.Add<Light>("Light2");
        // Each name must be a public field of ColorController, or GetField returns null and
        // SetValue throws; the same name serves as the material key.
        foreach (string m in new[] { "tee", "water", "waterGradient", "green", "red", "brown", "fall_leafs", "green_leafs", "leafs", "light_wood", "wood", "stone" })
            typeof(ColorController).GetField(m).SetValue(colors, Assets.Mat(m));
        colors.snow = Make.Obj("Snow");
        colors.snow.SetActive(false);
        // Courses 1 to 3 each get a palette; the float is that course's wave scale.
        Palette(colors, 1, 0.3f, new Color(1f, 0.95f, 0.85f), new Color(0.2f, 0.75f, 0.85f), new Color(0.45f, 0.8f, 0.3f));
        Palette(colors, 2, 0.2f, new Color(0.9f, 0.85f, 0.7f), new Color(0.2f, 0.45f, 0.4f), new Color(0.3f, 0.55f, 0.25f));
        Palette(colors, 3, 0.1f, new Color(0.85f, 0.9f, 1f), new Color(0.55f, 0.7f, 0.85f), new Color(0.85f, 0.9f, 0.95f));

        ParticleController particles = Make.Add<ParticleController>("ParticleController");
        particles.particle_confetti = Effect("Confetti", 3);
        particles.particle_smokeRing = Effect("SmokeRing", 1.5f);

        GameMaster master = Make.Add<GameMaster>("GameMaster");
        master.mode = mode;
        master.scene = scene;
        master.transitionOverlayColors = new List<Color> { new Color(0.05f, 0.2f, 0.3f), new Color(0.05f, 0.2f, 0.1f), new Color(0.3f, 0.4f, 0.5f) };
        // The overlay's colour is the first transition colour at alpha 0; it is sized to the
        // screen at build time and starts inactive.
        master.transitionOverlay = Make.Image("TransitionOverlay", Make.Panel("TransitionCanvas", master.transform), new Color(0.05f, 0.2f, 0.3f, 0));
        master.transitionOverlay.GetComponent<RectTransform>().sizeDelta = new Vector2(Screen.width, Screen.height);
        master.transitionOverlay.gameObject.SetActive(false);
        master.gameObject.AddComponent<TimeController>();
        // Music and sound hang under GameMaster, the object kept across scenes, while everything
        // built above belongs to this scene.
        MusicController music = Make.Add<MusicController>("Music", master.transform);
        music.audioSource = Make.Audio(music.gameObject, null);
        // Only the music source loops.
        music.audioSource.loop = true;
        music.music_tropical = Assets.Silent("tropical");
        music.music_forest = Assets.Silent("forest");
        music.music_ice = Assets.Silent("ice");
        SoundController sound = Make.Add<SoundController>("Sound", master.transform);
        sound.audioSource = Make.Audio(sound.gameObject, null);
        sound.sound_achievement = Assets.Silent("achievement");
        sound.sound_button = Assets.Silent("button");

        return new SceneParts { canvas = canvas, colors = colors, water = water };
    }

    /// <summary>
    /// Writes each value to the field named course{N}_{key}: course 2's "light" goes to
    /// course2_light. A missing field makes GetField return null and SetValue throw.
    /// </summary>
    static void Palette(ColorController colors, int course, float waveScale, Color light, Color water, Color green)
    {
        // Scales red, green and blue and resets alpha to 1: course 1's light (1, 0.95, 0.85)
        // shaded by 0.6 gives light2 (0.6, 0.57, 0.51).
        Color Shade(Color c, float f) => new Color(c.r * f, c.g * f, c.b * f);
        var values = new Dictionary<string, Color>
        {
            ["light"] = light, ["light2"] = Shade(light, 0.6f), ["tee"] = Shade(green, 1.2f), ["water"] = water,
            ["waterTop"] = Shade(water, 1.3f), ["green"] = green, ["red"] = new Color(0.8f, 0.25f, 0.2f),
            ["brown"] = new Color(0.5f, 0.35f, 0.2f), ["fall_leafs"] = new Color(0.9f, 0.5f, 0.15f),
            ["green_leafs"] = Shade(green, 0.8f), ["leafs"] = Shade(green, 0.7f), ["light_wood"] = new Color(0.75f, 0.6f, 0.4f),
            ["wood"] = new Color(0.45f, 0.3f, 0.2f), ["stone"] = Shade(light, 0.55f),
        };
        foreach (var pair in values) typeof(ColorController).GetField("course" + course + "_" + pair.Key).SetValue(colors, pair.Value);
        // The wave scale goes to course{N}_waveScale the same way.
        typeof(ColorController).GetField("course" + course + "_waveScale").SetValue(colors, waveScale);
    }

    /// <summary>
    /// Cached under its own name, so each effect prefab is built once, with its lifetime stored on
    /// DestroyAfterTime.
    /// </summary>
    static GameObject Effect(string name, float lifetime) => Prefab(name, () =>
    {
        GameObject go = Make.Obj(name);
        go.AddComponent<ParticleSystem>();
        go.AddComponent<DestroyAfterTime>().destroyTime = lifetime;
        return go;
    });

    /// <summary>The badge slot Button prefab (BadgeSelector + ButtonCustom) BadgeSelectorController instantiates.</summary>
    public static Button BadgePrefab() => Prefab("badge", () =>
    {
        Button button = Make.Button("Badge", null, null);
        button.GetComponent<RectTransform>().sizeDelta = new Vector2(90, 90);
        BadgeSelector selector = button.gameObject.AddComponent<BadgeSelector>();
        // The button's first child is taken as the badge image, so that child must carry an Image.
        selector.display = button.transform.GetChild(0).GetComponent<Image>();
        selector.selectedIndicator = Make.Image("BadgeSelected", button.transform).gameObject;
        selector.selectedIndicator.SetActive(false);
        selector.button = button;
        selector.enabledColor = Color.white;
        selector.disabledColor = new Color(0.3f, 0.3f, 0.3f, 0.5f);
        return button;
    });

    /// <summary>One row of the achievements list HomeController instantiates.</summary>
    public static AchievementDisplay AchievementDisplayPrefab() => Prefab("achievement", () =>
    {
        // Built with no parent; each row is a 500 by 100 panel holding a badge, a title and a
        // description.
        RectTransform rect = Make.Panel("Achievement", null);
        rect.sizeDelta = new Vector2(500, 100);
        AchievementDisplay display = rect.gameObject.AddComponent<AchievementDisplay>();
        display.rectTransform = rect;
        display.badge = Make.Image("AchievementBadge", rect);
        display.title = Make.Text("AchievementTitle", rect);
        display.description = Make.Text("AchievementDescription", rect, "", 800);
        display.enabledColor = Color.white;
        display.disabledColor = new Color(0.3f, 0.3f, 0.3f, 0.6f);
        return display;
    });

    /// <summary>Builds the leaderboard panel (inactive) under parent and sets every leaderboard field of ui.</summary>
    public static GameObject Leaderboard(Transform parent, UIController ui, UnityAction next, UnityAction previous, UnityAction myRank, UnityAction close)
    {
        // The panel starts inactive; its close button is wired to the action but not stored on ui.
        RectTransform panel = Make.Panel("LeaderboardPanel", parent, false);
        ui.leaderboardPanel = panel.gameObject;
        ui.leaderboardCourseName = Make.Text("LeaderboardCourseName", panel);
        // Both pages share the same next and previous actions.
        ui.leaderboardPanel1 = Page("LeaderboardPage1", panel, next, previous);
        ui.leaderboardPanel2 = Page("LeaderboardPage2", panel, next, previous);

        ui.leaderboardLoading = Make.Obj("LeaderboardLoading", panel);
        ui.leaderboardLoading.SetActive(false);
        LoadingDots dots = ui.leaderboardLoading.AddComponent<LoadingDots>();
        dots.dots = new List<GameObject>();
        // Three dot images, Dot0 to Dot2, under the hidden loading object.
        for (int i = 0; i < 3; i++) dots.dots.Add(Make.Image("Dot" + i, ui.leaderboardLoading.transform).gameObject);

        GameObject error = Make.Obj("LeaderboardError", panel);
        Make.Text("LeaderboardErrorMessage", error.transform, "Couldn't load the leaderboard", 600);
        error.SetActive(false);
        ui.leaderboardError = error;

        ui.leaderboardRank = Make.Text("LeaderboardRank", panel, "My Rank: --");
        ui.leaderboardRankButton = Make.Button("MyRank", panel, myRank);
        // The rank button starts hidden.
        ui.leaderboardRankButton.gameObject.SetActive(false);
        Make.Button("LeaderboardClose", panel, close);
        return panel.gameObject;
    }

    static LeaderboardPanel Page(string name, Transform parent, UnityAction next, UnityAction previous)
    {
        RectTransform rect = Make.Panel(name, parent);
        rect.sizeDelta = new Vector2(900, 1200);
        LeaderboardPanel page = rect.gameObject.AddComponent<LeaderboardPanel>();
        page.rect = rect;
        page.leaderboardPanel_incrementPage = Make.Button("LeaderboardNext", rect, next);
        page.leaderboardPanel_decrementPage = Make.Button("LeaderboardPrevious", rect, previous);
        page.leaderboardPanel_pageNumber = Make.Text("LeaderboardPageNumber", rect);
        page.leaderboardRows = new List<LeaderboardRow>();
        for (int i = 0; i < 10; i++)
        {
            // Rows sit 100 apart from y = 450 down, Row1 at 450 and Row10 at -450, so the ten rows
            // are centred on the 1200-high page.
            LeaderboardRow row = Make.Add<LeaderboardRow>("Row" + (i + 1), rect, new Vector3(0, 450 - 100 * i, 0));
            row.rank = Make.Text("Rank", row.transform, "", 100);
            row.displayName = Make.Text("Player", row.transform);
            row.score = Make.Text("Score", row.transform, "", 150);
            row.badge = Make.Image("RowBadge", row.transform);
            // Row badges start hidden.
            row.badge.gameObject.SetActive(false);
            page.leaderboardRows.Add(row);
        }
        return page;
    }
}
