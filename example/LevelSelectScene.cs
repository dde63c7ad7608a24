// The "levelSelect" scene: three course islands around a turning camera rig, their signs, and the leaderboard and rate UI.
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Builds the level-select scene: three islands with their signs, then the overlay, panel,
/// leaderboard and rate UI, with the per-course objects shared by LevelSelectController and
/// UIController.
/// </summary>
public static class LevelSelectScene
{
    /// <summary>
    /// Entry i labels the sign of island i + 1, so island 1 is Easy, 2 is Medium and 3 is Hard; the
    /// loop reads indices 0 to 2, so the array must keep three entries.
    /// </summary>
    static readonly string[] difficulties = { "Easy", "Medium", "Hard" };

    public static void Build()
    {
        SceneParts parts = Common.Managers(GameMaster.Scene.LEVEL_SELECT, GameMaster.Mode.NORMAL);
        Transform canvas = parts.canvas;

        LevelSelectController select = Make.Add<LevelSelectController>("LevelSelectController");
        // select.camera holds the rig's Transform, not the Camera, and the Camera is a child at
        // (0, 8, -6) tilted 25 degrees down, so turning the rig swings the view around the rig's
        // origin.
        select.camera = Make.Obj("CameraRig").transform;
        Camera camera = Make.Add<Camera>("Camera", select.camera, new Vector3(0, 8, -6));
        camera.transform.localRotation = Quaternion.Euler(25, 0, 0);
        camera.orthographic = false;

        // The islands root is 10 units below the origin, and each island's position is local to
        // it.
        select.islands = Make.Obj("Islands", null, new Vector3(0, -10, 0));
        select.levelSelectBobs = new List<LevelSelectBob>();
        // These arrays collect each course's objects inside the loop so that both controllers can
        // be assigned the same instances afterwards.
        var displays = new GameObject[3];
        var names = new TextMesh[3];
        var difficultyTexts = new TextMesh[3];
        var bests = new TextMesh[3];
        var leaderTitles = new TextMesh[3];
        var leaderBadges = new SpriteRenderer[3];
        var leaders = new TextMesh[3];
        for (int i = 0; i < 3; i++)
        {
            Quaternion yaw = Quaternion.Euler(0, 120 * i, 0);
            // The islands sit 120 degrees apart on a radius-12 circle: i = 0 gives (0, 0, 12), i =
            // 1 gives about (10.39, 0, -6) and i = 2 about (-10.39, 0, -6).
            Vector3 position = yaw * new Vector3(0, 0, 12);
            LevelSelectBob bob = Make.Add<LevelSelectBob>("Island" + (i + 1), select.islands.transform, position);
            bob.gameObject.AddComponent<SimpleMeshCombine>();
            Make.Renderer(bob.gameObject, Assets.Mat("green"), Assets.Mat("brown"), Assets.Mat("stone"));
            select.levelSelectBobs.Add(bob);
            displays[i] = Make.Obj("Display" + (i + 1), bob.transform, new Vector3(0, -0.5f, 0));
            Make.Renderer(displays[i], Assets.Mat("water"), Assets.Mat("green"), Assets.Mat("tee"));

            // The sign has no parent and reuses the island's local position as a world position
            // plus 4 up, so it sits at world y 4, 14 units above its island at y -10, and faces
            // the island's yaw.
            Transform sign = Make.Obj("Course" + (i + 1) + "Sign", null, position + new Vector3(0, 4, 0)).transform;
            sign.rotation = yaw;
            string prefix = "Course" + (i + 1);
            // Sign rows step down 0.6 each, from the name at y 2 to the leader at y -0.4; the
            // leader badge shares that last row, offset to x -1.
            names[i] = Make.TextMesh(prefix + "Name", sign, new Vector3(0, 2, 0));
            difficultyTexts[i] = Make.TextMesh(prefix + "Difficulty", sign, new Vector3(0, 1.4f, 0), difficulties[i]);
            bests[i] = Make.TextMesh(prefix + "Best", sign, new Vector3(0, 0.8f, 0));
            leaderTitles[i] = Make.TextMesh(prefix + "LeaderTitle", sign, new Vector3(0, 0.2f, 0), "Leader");
            leaderBadges[i] = Make.Add<SpriteRenderer>(prefix + "LeaderBadge", sign, new Vector3(-1, -0.4f, 0));
            leaderBadges[i].sprite = Assets.Blank("leaderPlaceholder");
            leaders[i] = Make.TextMesh(prefix + "Leader", sign, new Vector3(0, -0.4f, 0), "--");
        }
        // Display index 0 to 2 maps to easy, medium and hard, following the same order as the
        // difficulties array.
        select.easyDisplay = displays[0];
        select.mediumDisplay = displays[1];
        select.hardDisplay = displays[2];
        (select.course1_name, select.course2_name, select.course3_name) = (names[0], names[1], names[2]);
        (select.course1_difficulty, select.course2_difficulty, select.course3_difficulty) = (difficultyTexts[0], difficultyTexts[1], difficultyTexts[2]);
        (select.course1_best, select.course2_best, select.course3_best) = (bests[0], bests[1], bests[2]);
        (select.course1_leaderTitle, select.course2_leaderTitle, select.course3_leaderTitle) = (leaderTitles[0], leaderTitles[1], leaderTitles[2]);
        (select.course1_leaderBadge, select.course2_leaderBadge, select.course3_leaderBadge) = (leaderBadges[0], leaderBadges[1], leaderBadges[2]);
        (select.course1_leaderName, select.course2_leaderName, select.course3_leaderName) = (leaders[0], leaders[1], leaders[2]);

        // The leader TextMeshes and badges given to the UI are the same objects given to select,
        // so writes from either controller land on the same signs.
        UIController ui = Make.Add<UIController>("UIController");
        (ui.leaders_easy, ui.leaders_medium, ui.leaders_hard) = (leaders[0], leaders[1], leaders[2]);
        (ui.leadersBadge_easy, ui.leadersBadge_medium, ui.leadersBadge_hard) = (leaderBadges[0], leaderBadges[1], leaderBadges[2]);
        // Assets.Blank returns a new Sprite on every call, so this placeholder is a separate
        // object from the sprites already set on the badges.
        ui.leadersBadgePlaceholder = Assets.Blank("leaderPlaceholder");
        ui.overlay = Make.Image("Overlay", canvas, Color.clear);
        ui.overlayDisabledColor = Color.clear;
        ui.overlayEnabledColor = new Color(0, 0, 0, 0.6f);

        // The level-select panel is created active; only the rate panel below starts hidden.
        RectTransform panel = Make.Panel("LevelSelectPanel", canvas);
        ui.levelSelectPanel = panel.gameObject;
        ui.courseName = Make.Text("CourseName", panel, "", 800);
        Make.Button("Play", panel, select.StartGame, "Play");
        Make.Button("Home", panel, select.Home);
        Make.Button("Leaderboard", panel, select.OpenLeaderboard);
        // The four select methods are passed in the order next page, previous page, own-rank page
        // and close.
        Common.Leaderboard(canvas, ui, select.IncrementLeaderboardPage, select.DecrementLeaderboardPage, select.MyLeadboardRankPage, select.CloseLeaderboard);

        // The rate panel starts inactive while its RateDialog child is active, so activating
        // ratePanel alone shows the dialog.
        RectTransform ratePanel = Make.Panel("RatePanel", canvas, false);
        ui.ratePanel = ratePanel.gameObject;
        ui.rate = Make.Panel("RateDialog", ratePanel).gameObject;
        Make.Text("RateMessage", ui.rate.transform, "Enjoying the game? Please rate it!", 800);
        Make.Button("Rate", ui.rate.transform, ui.RateConfirm, "Rate");
        Make.Button("NoThanks", ui.rate.transform, ui.RateClose, "No Thanks");
        Make.Button("Later", ui.rate.transform, ui.RateLater, "Later");

        Make.Add<TouchController>("TouchController");
    }
}
