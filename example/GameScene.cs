// The "game" scene: backgrounds, level builder, ball with its aim pieces, camera rig, the game UI
// and the controllers that join them, wired as the scene holds them.
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public static class GameScene
{
    /// <summary>
    /// Builds the backgrounds first so their LowPolyWater goes to Managers instead of a new Water
    /// object, then the game controller, ball, camera rig, touch input, foliage dimmer and UI; the
    /// strength text made with the ball reaches the UI through the out parameter.
    /// </summary>
    public static void Build()
    {
        var (water, reflections, gradient) = Backgrounds();
        // Only the canvas of the returned parts is used here.
        Transform canvas = Common.Managers(GameMaster.Scene.GAME, GameMaster.Mode.NORMAL, water.GetComponent<LowPolyWater>()).canvas;

        // GameController gets the level builder from Prefabs and references to all three
        // background objects.
        GameController game = Make.Add<GameController>("GameController");
        game.levelBuilder = Prefabs.LevelBuilder();
        game.background_water = water;
        game.background_reflections = reflections;
        game.background_gradient = gradient;

        // Ball and GameController point at each other: MakeBall sets ball.gameController, and this
        // line sets game.ball.
        Ball ball = game.ball = MakeBall(game, out TextMesh strength);
        // One CameraFollow is shared by game and ball; the rig starts at the ball's spawn position
        // with no parent, and follow.parent only stores the ball rather than parenting the rig to
        // it.
        CameraFollow follow = game.cameraFollow = ball.cameraFollow = Make.Add<CameraFollow>("CameraRig", null, Ball.spawnPosition);
        follow.gameController = game;
        follow.parent = ball.gameObject;
        follow.rotationReference = Make.Obj("CameraRotationReference");
        // The MainCamera tag makes this camera the one Camera.main returns.
        Camera camera = Camera("Main Camera", follow.transform);
        camera.gameObject.tag = "MainCamera";
        // The overlay camera sits under its own rig object, which the ball holds, and both cameras
        // go into follow.cameras.
        ball.overlayCamera = Make.Obj("OverlayCameraRig", follow.transform);
        Camera overlay = Camera("Overlay Camera", ball.overlayCamera.transform);
        follow.cameras = new List<Camera> { camera, overlay };
        follow.audioZoomIn = Make.Audio(follow.gameObject, "zoomIn");
        follow.audioZoomOut = Make.Audio(follow.gameObject, "zoomOut");
        follow.audioRotate = Make.Audio(follow.gameObject, "rotate");

        TouchController touch = Make.Add<TouchController>("TouchController");
        touch.ball = ball;
        touch.cameraFollow = follow;
        // Commands.Show reads this camera through TouchController.instance to print ball and hole
        // positions.
        touch.gameCamera = camera;
        touch.overlayCamera = overlay;

        FoliageDimmer dimmer = Make.Add<FoliageDimmer>("FoliageDimmer");
        // The dimmer looks only at the Foliage layer, one of the layers Managers stops the ball
        // colliding with.
        dimmer.foliageLayer = Layers.Mask(Layers.Foliage);
        dimmer.ball = ball;
        dimmer.cam = camera;

        // UI returns the UIController so the strength text can be attached after the UI is built.
        UI(canvas, game).strength = strength;
    }

    public static (GameObject water, GameObject reflections, GameObject gradient) Backgrounds()
    {
        // Only the water gets a LowPolyWater; all three get a renderer with their own material.
        GameObject water = Make.Obj("background_water"), reflections = Make.Obj("background_reflections"), gradient = Make.Obj("background_gradient");
        water.AddComponent<LowPolyWater>();
        Make.Renderer(water, Assets.Mat("water"));
        Make.Renderer(reflections, Assets.Mat("reflections"));
        Make.Renderer(gradient, Assets.Mat("waterGradient"));
        return (water, reflections, gradient);
    }

    public static Camera Camera(string name, Transform rig)
    {
        // Both cameras made here share this offset and a 50-degree downward tilt relative to their
        // rig; an orthographic size of 30 shows 30 world units above and below the view centre.
        Camera camera = Make.Add<Camera>(name, rig, new Vector3(0, 23, -19.3f));
        camera.transform.localRotation = Quaternion.Euler(50, 0, 0);
        camera.orthographic = true;
        camera.orthographicSize = 30;
        return camera;
    }

    static Ball MakeBall(GameController game, out TextMesh strength)
    {
        GameObject go = Make.Obj("Ball", null, Ball.spawnPosition);
        // This is the layer Managers set to ignore Default, LevelBuilder, Island, IslandCollider
        // and Foliage.
        go.layer = Layers.Ball;
        Ball ball = go.AddComponent<Ball>();
        ball.gameController = game;
        ball.body = go.AddComponent<Rigidbody>();
        ball.body.mass = 0.05f;
        ball.body.drag = 0.1f;
        ball.collider = go.AddComponent<SphereCollider>();
        ball.collider.radius = 0.25f;
        ball.renderer = Make.Renderer(go, Assets.Mat("ball"));
        ball.trailRenderer = go.AddComponent<TrailRenderer>();
        ball.audioBounce = Make.Audio(go, "bounce");
        ball.audioHole = Make.Audio(go, "hole");
        ball.audioHit = Make.Audio(go, "hit");
        ball.audioReset = Make.Audio(go, "reset");
        ball.dustParticle = Make.Add<ParticleSystem>("Dust", go.transform);
        // One mask covers only the Hole layer, the other only the Level layer.
        ball.nextLevelLayermask = Layers.Mask(Layers.Hole);
        ball.levelLayermask = Layers.Mask(Layers.Level);
        // The shot indicator and shadow start shown; the crosshair pieces start hidden, each under
        // its own parent object.
        ball.shotIndicator = Piece("ShotIndicator", null, true);
        ball.shadow = Piece("Shadow", null, true);
        ball.crosshairCenter = Piece("CrosshairCenter", Make.Obj("CrosshairCenterParent").transform, false);
        ball.crosshairRangeIndicator = Piece("CrosshairRangeIndicator", Make.Obj("CrosshairRangeParent").transform, false);
        Transform cap = Make.Obj("CrosshairCapParent").transform;
        ball.crosshairCap = Piece("CrosshairCap", cap, false);
        // The strength text hangs one unit above the crosshair cap's parent and starts hidden.
        strength = Make.TextMesh("Strength", cap, Vector3.up);
        strength.gameObject.SetActive(false);
        Transform aim = Make.Obj("AimLine").transform;
        ball.lineProjector = Make.Add<Projector>("LineProjector", aim);
        ball.tipProjector = Make.Add<Projector>("TipProjector", aim);
        // Both projectors are orthographic, take the material named after themselves, and start
        // hidden under one AimLine object.
        foreach (Projector p in new[] { ball.lineProjector, ball.tipProjector })
        {
            p.orthographic = true;
            p.material = Assets.Mat(p.name);
            p.gameObject.SetActive(false);
        }
        return ball;
    }

    /// <summary>
    /// The material key is the piece's own name, so each piece needs a material of that name.
    /// </summary>
    static GameObject Piece(string name, Transform parent, bool active)
    {
        GameObject go = Make.Obj(name, parent);
        Make.Renderer(go, Assets.Mat(name));
        go.SetActive(active);
        return go;
    }

    static UIController UI(Transform canvas, GameController game)
    {
        UIController ui = Make.Add<UIController>("UIController");
        // The overlay starts clear and takes no raycasts, so it never blocks taps on the UI
        // beneath it.
        ui.overlay = Make.Image("Overlay", canvas, Color.clear);
        ui.overlay.raycastTarget = false;
        ui.overlayDisabledColor = Color.clear;
        ui.overlayEnabledColor = new Color(0, 0, 0, 0.5f);

        // The in-game HUD; the panels built below with a false argument start inactive, like the
        // leaderboard panel.
        Transform panel = Make.Panel("GamePanel", canvas);
        ui.gamePanel = panel.gameObject;
        ui.holeSquare = Make.Panel("HoleSquare", panel);
        Make.Text("HoleLabel", ui.holeSquare, "Hole");
        ui.holeSquareText = Make.Text("HoleNumber", ui.holeSquare);
        ui.strokesSquare = Make.Panel("StrokesSquare", panel, false);
        Make.Text("StrokesLabel", ui.strokesSquare, "Strokes");
        ui.strokes = Make.Text("Strokes", ui.strokesSquare);
        ui.par = Make.Text("Par", panel);
        ui.totalStrokes = Make.Text("TotalStrokes", panel);
        ui.highScore = Make.Text("HighScore", panel);
        ui.courseName = Make.Text("CourseName", panel);
        ui.loadingIndicator = Make.Image("LoadingIndicator", panel);
        ui.loadingIndicatorEnabledColor = Color.white;
        ui.loadingIndicatorDisabledColor = new Color(1, 1, 1, 0);
        // Pause and Unpause both go through SetPause, with true and false.
        Make.Button("Pause", panel, () => ui.SetPause(true));
        ui.mulliganButton = Make.Button("Mulligan", panel, game.RequestMulligan);
        ui.mulliganDisabledButton = Make.Image("MulliganDisabled", panel, Color.gray).gameObject;
        ui.mulligansRemaining = Make.Text("MulligansRemaining", panel);
        Make.Button("Stuck", panel, game.RequestStuck);

        panel = Make.Panel("Scorecard", canvas, false);
        ui.scorecard = panel.gameObject;
        ui.scoreCard_par = new List<Text>();
        ui.scoreCard_strokes = new List<Text>();
        ui.scoreCard_overUnder = new List<Text>();
        ui.currentHoleIndicators = new List<GameObject>();
        // Eighteen holes with four elements each, named Par1 to Par18 and so on; list index 0 is
        // hole 1.
        for (int i = 1; i <= 18; i++)
        {
            ui.scoreCard_par.Add(Make.Text("Par" + i, panel));
            ui.scoreCard_strokes.Add(Make.Text("Strokes" + i, panel));
            ui.scoreCard_overUnder.Add(Make.Text("OverUnder" + i, panel));
            ui.currentHoleIndicators.Add(Make.Image("CurrentHole" + i, panel).gameObject);
        }
        // Totals for holes 1 to 9, holes 10 to 18, and all 18.
        ui.scoreCard_parTotal_front9 = Make.Text("ParFront9", panel);
        ui.scoreCard_strokeTotal_front9 = Make.Text("StrokesFront9", panel);
        ui.scoreCard_overUnderTotal_front9 = Make.Text("OverUnderFront9", panel);
        ui.scoreCard_parTotal_back9 = Make.Text("ParBack9", panel);
        ui.scoreCard_strokeTotal_back9 = Make.Text("StrokesBack9", panel);
        ui.scoreCard_overUnderTotal_back9 = Make.Text("OverUnderBack9", panel);
        ui.scoreCard_parTotal_final = Make.Text("ParTotal", panel);
        ui.scoreCard_strokeTotal_final = Make.Text("StrokesTotal", panel);
        ui.scoreCard_overUnderTotal_final = Make.Text("OverUnderTotal", panel);

        panel = Make.Panel("PausePanel", canvas, false);
        ui.pausePanel = panel.gameObject;
        // Unpause and Home also appear on the infinite panel, and Leaderboard and Home on the end
        // panel; Commands' tap reaches whichever copy is on screen and interactable, and its index
        // picks among several.
        Make.Button("Unpause", panel, () => ui.SetPause(false));
        Make.Button("Home", panel, ui.Home);
        Make.Button("Leaderboard", panel, ui.OpenLeaderboard);

        panel = Make.Panel("InfinitePanel", canvas, false);
        ui.infinitePanel = panel.gameObject;
        ui.infinite_hole = Make.Text("InfiniteHole", panel);
        ui.infinite_par = Make.Text("InfinitePar", panel);
        ui.infinite_strokes = Make.Text("InfiniteStrokes", panel);
        ui.infinite_overUnder = Make.Text("InfiniteOverUnder", panel);
        ui.infinite_trackName = Make.Text("TrackName", panel, "Tropical Beach");
        // The two music buttons call CycleInfiniteMusic backwards and forwards; the track name
        // starts as Tropical Beach.
        Make.Button("MusicPrevious", panel, () => ui.CycleInfiniteMusic(false));
        Make.Button("MusicNext", panel, () => ui.CycleInfiniteMusic(true));
        Make.Button("Unpause", panel, () => ui.SetPause(false));
        Make.Button("Home", panel, ui.Home);

        panel = Make.Panel("EndPanel", canvas, false);
        ui.endPanel = panel.gameObject;
        ui.currentScore = Make.Text("CurrentScore", panel);
        ui.postingScoreProgress = Make.Text("PostingScore", panel, "Posting score...").gameObject;
        ui.postingScoreSuccess = Make.Text("PostingScoreSuccess", panel, "Score posted!").gameObject;
        ui.postingScoreFailure = Make.Text("PostingScoreFailure", panel, "Couldn't post your score").gameObject;
        ui.postingScoreRetry = Make.Button("Retry", panel, ui.RetryPostScore).gameObject;
        // The four score-posting messages all start hidden.
        foreach (GameObject go in new[] { ui.postingScoreProgress, ui.postingScoreSuccess, ui.postingScoreFailure, ui.postingScoreRetry })
            go.SetActive(false);
        Make.Button("Leaderboard", panel, ui.OpenLeaderboard);
        Make.Button("Home", panel, ui.HomeFromEnd);
        ui.screenshotShare = Make.Button("Share", panel, ui.TakeScreenshot).gameObject;

        panel = Make.Panel("DisplayNamePanel", canvas, false);
        ui.displayNamePanel = panel.gameObject;
        Make.Text("DisplayNameTitle", panel, "Pick a display name and badge");
        ui.displayNameInput = Make.Input("NameInput", panel);
        Make.Button("ConfirmName", panel, ui.SetDisplayName);
        // The badge list nests BadgeScroll, BadgeMask and BadgeContent, with badgeContentParent
        // pointing at BadgeContent, the scroll rect's content; when on screen this ScrollRect can
        // receive Commands' drag.
        BadgeSelectorController badges = Make.Add<BadgeSelectorController>("BadgeSelectorController");
        badges.homePanelBadgeDisplay = Make.Image("SelectedBadge", panel);
        RectTransform scroll = Make.Panel("BadgeScroll", panel);
        badges.badgeScrollRect = scroll.gameObject.AddComponent<ScrollRect>();
        badges.badgeContentMaskArea = Make.Panel("BadgeMask", scroll);
        badges.badgeScrollRect.content = Make.Panel("BadgeContent", badges.badgeContentMaskArea);
        badges.badgeContentParent = badges.badgeScrollRect.content.gameObject;
        // Badge slots come from the shared, cached badge prefab.
        badges.badgePrefab = Common.BadgePrefab();

        // Fills every leaderboard field of ui, with its own paging and close methods as the button
        // actions.
        Common.Leaderboard(canvas, ui, ui.IncrementLeadboardPage, ui.DecrementLeadboardPage, ui.MyLeadboardRankPage, ui.CloseLeaderboard);

        panel = Make.Panel("ConfirmMulliganPanel", canvas, false);
        ui.confirmMulliganPanel = panel.gameObject;
        Transform confirm = Make.Panel("ConfirmMulligan", panel);
        ui.confirmMulligan = confirm.gameObject;
        Make.Text("MulliganQuestion", confirm, "Watch an ad to take back your last stroke?");
        AdController ads = Make.Add<AdController>("AdController");
        ads.gameController = game;
        // The confirm button calls the game's ConfirmMulligan directly; the AdController holds it
        // along with the loading and error texts.
        ads.adButton = Make.Button("MulliganConfirm", confirm, game.ConfirmMulligan).gameObject;
        ads.adLoading = Make.Text("AdLoading", confirm, "Loading ad...").gameObject;
        ads.adError = Make.Text("AdError", confirm, "No ad available right now").gameObject;
        Make.Button("MulliganClose", confirm, game.CloseMulligan);

        // The rate window is an empty panel inside the inactive rate panel.
        ui.ratePanel = Make.Panel("RatePanel", canvas, false).gameObject;
        ui.rate = Make.Panel("RateWindow", ui.ratePanel.transform).gameObject;

        TutorialController tutorial = Make.Add<TutorialController>("TutorialController");
        tutorial.messages = new List<GameObject>();
        string[] lessons =
        {
            "Drag anywhere and let go to shoot the other way",
            "The longer the drag, the harder the shot",
            "Pinch to zoom, twist two fingers to turn the view",
            "Sink the ball in as few strokes as you can",
        };
        // One panel per lesson, TutorialMessage1 to TutorialMessage4, kept in lesson order in
        // tutorial.messages.
        for (int i = 0; i < lessons.Length; i++)
        {
            RectTransform message = Make.Panel("TutorialMessage" + (i + 1), canvas);
            Make.Text("Tutorial" + (i + 1), message, lessons[i]);
            tutorial.messages.Add(message.gameObject);
        }
        MulliganMessage hint = tutorial.mulliganMessage = Make.Panel("MulliganMessage", canvas).gameObject.AddComponent<MulliganMessage>();
        // White at alpha 0, so every part of the mulligan hint starts invisible.
        Color hidden = new Color(1, 1, 1, 0);
        hint.background = Make.Image("MulliganHintBackground", hint.transform, hidden);
        hint.buttonImage = Make.Image("MulliganHintButton", hint.transform, hidden);
        hint.buttonIcon = Make.Image("MulliganHintIcon", hint.transform, hidden);
        hint.text = Make.Text("MulliganHint", hint.transform, "Overshot it?");
        hint.text2 = Make.Text("MulliganHint2", hint.transform, "Take the stroke back with a mulligan");
        hint.text.color = hint.text2.color = hidden;
        return ui;
    }
}
