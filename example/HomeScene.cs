// The "home" scene: home panel and its sub-panels (display name with badges, achievements, settings, about).
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Builds the home scene in one pass; every created object is stored in a controller field, and
/// each controller is created before the buttons that take its methods as click handlers.
/// </summary>
public static class HomeScene
{
    public static void Build()
    {
        // Only the canvas from the returned parts is used, and every UI object below is parented
        // to it or to a panel under it.
        SceneParts parts = Common.Managers(GameMaster.Scene.HOME, GameMaster.Mode.NORMAL);
        Transform canvas = parts.canvas;

        UIController ui = Make.Add<UIController>("UIController");
        // The overlay starts as Color.clear, matching its disabled colour, while its enabled
        // colour is black at alpha 0.6.
        ui.overlay = Make.Image("Overlay", canvas, Color.clear);
        ui.overlayDisabledColor = Color.clear;
        ui.overlayEnabledColor = new Color(0, 0, 0, 0.6f);
        Text marquee = Make.Text("Marquee", canvas, "", 1600);
        ui.homeMarquee = marquee.gameObject.AddComponent<Marquee>();
        // The canvas Transform is cast to RectTransform, so this cast throws InvalidCastException
        // if the canvas is not a RectTransform.
        ui.homeMarquee.parentRect = (RectTransform)canvas;

        HomeController home = Make.Add<HomeController>("HomeController");
        home.title = Make.Image("Title", canvas).gameObject;

        RectTransform homePanel = Make.Panel("HomePanel", canvas);
        home.homePanel = homePanel.gameObject;
        home.homePanelNameDisplay = Make.Text("Name", homePanel);
        home.resumeButton = Make.Button("Resume", homePanel, home.Resume, "Resume");
        home.resumeDisplay_course = Make.Text("ResumeCourse", homePanel);
        home.resumeDisplay_hole = Make.Text("ResumeHole", homePanel);
        // The small and big new-game buttons share the object name "NewGame" and the same handler,
        // but each is kept in its own field.
        home.newGameButton_small = Make.Button("NewGame", homePanel, home.NewGame, "New Game");
        home.newGameButton_big = Make.Button("NewGame", homePanel, home.NewGame, "New Game");
        Make.Button("Infinite", homePanel, home.Infinite, "Endless");
        home.infiniteHole = Make.Text("InfiniteHole", homePanel);
        // These four buttons pass no label, so Make.Button gives them a background and an icon but
        // no Text child.
        Make.Button("DisplayName", homePanel, home.OpenDisplayName);
        Make.Button("Achievements", homePanel, home.OpenAchievements);
        Make.Button("Settings", homePanel, home.OpenSettings);
        Make.Button("About", homePanel, home.OpenAbout);

        // The badge controller's home-panel Image sits on the home panel, while its scroll list is
        // built later inside the display-name panel.
        BadgeSelectorController badges = Make.Add<BadgeSelectorController>("BadgeSelectorController");
        badges.homePanelBadgeDisplay = Make.Image("HomeBadge", homePanel);
        badges.badgePrefab = Common.BadgePrefab();

        // SubPanel returns an inactive panel with a Back button wired to home.OpenHome, so at
        // build time only the home panel and the loose canvas items are active.
        RectTransform namePanel = SubPanel("DisplayNamePanel", canvas, home);
        home.displayNamePanel = namePanel.gameObject;
        Make.Text("DisplayNameTitle", namePanel, "Display Name");
        home.displayNameInput = Make.Input("NameInput", namePanel);
        Make.Button("NameDone", namePanel, home.CloseDisplayName, "Done");
        // The mask area goes straight into the badge field through the out argument; the content
        // RectTransform comes back separately so its GameObject can be stored.
        badges.badgeScrollRect = Scroll("Badges", namePanel, out badges.badgeContentMaskArea, out RectTransform badgeContent);
        badges.badgeContentParent = badgeContent.gameObject;

        RectTransform achievementsPanel = SubPanel("AchievementsPanel", canvas, home);
        home.achievementsPanel = achievementsPanel.gameObject;
        home.achievementDisplayPrefab = Common.AchievementDisplayPrefab();
        home.achievementScrollRect = Scroll("Achievements", achievementsPanel, out home.achievementContentMaskArea, out RectTransform achievementContent);
        home.achievementContentParent = achievementContent.gameObject;
        achievementContent.pivot = new Vector2(0.5f, 1); // its rows hang down from its top

        RectTransform settingsPanel = SubPanel("SettingsPanel", canvas, home);
        home.settingsPanel = settingsPanel.gameObject;
        SettingsController settings = Make.Add<SettingsController>("SettingsController");
        // The slider's float argument is discarded, so each change only calls AdjustMasterVolume.
        settings.masterVolumeSlider = Make.Slider("Volume", settingsPanel, v => settings.AdjustMasterVolume());
        // An empty label still creates a Text child, and GetComponentInChildren<Text>(true) finds
        // it even if it is inactive; a null label would leave no Text, and this field would be
        // null.
        settings.musicText = Make.Button("MusicToggle", settingsPanel, settings.ToggleMuteMusic, "").GetComponentInChildren<Text>(true);
        settings.performanceModeText = Make.Button("BatterySaver", settingsPanel, settings.TogglePerformanceMode, "").GetComponentInChildren<Text>(true);

        RectTransform aboutPanel = SubPanel("AboutPanel", canvas, home);
        home.aboutPanel = aboutPanel.gameObject;
        Make.Text("AboutText", aboutPanel, "A mini golf game with new courses every week.", 800);
        Make.Button("Privacy", aboutPanel, () => home.OpenURL("https://example.com/privacy"), "Privacy Policy");
        Make.Button("Website", aboutPanel, () => home.OpenURL("https://example.com"), "Website");
    }

    /// <summary>
    /// Each sub-panel is built hidden with its own Back button that calls home.OpenHome.
    /// </summary>
    static RectTransform SubPanel(string name, Transform canvas, HomeController home)
    {
        RectTransform panel = Make.Panel(name, canvas, false);
        Make.Button("Back", panel, home.OpenHome, "Back");
        return panel;
    }

    /// <summary>
    /// The mask area is resized to a fixed 500 by 1000, overriding the screen-sized default from
    /// Make.Panel, while the content child keeps the screen size; the caller receives both through
    /// out parameters.
    /// </summary>
    static ScrollRect Scroll(string name, Transform parent, out RectTransform maskArea, out RectTransform content)
    {
        maskArea = Make.Panel(name + "Mask", parent);
        maskArea.sizeDelta = new Vector2(500, 1000);
        ScrollRect scroll = maskArea.gameObject.AddComponent<ScrollRect>();
        content = Make.Panel(name + "Content", maskArea);
        scroll.content = content;
        return scroll;
    }
}
