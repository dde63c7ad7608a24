/*
 * Covers what a player meets before and around play: the home screen and its panels, display
 * names, settings, badges, level select, course generation, resuming saved rounds, week rollover,
 * the rate prompt, the showcase scene and small animations. Tests read the UI through Show, Text
 * and Buttons. Sees checks that each given "Name: text" line appears in the screen dump, and Round
 * builds a GameState for this week, with zeroed stroke and par arrays sized to the hole when none
 * are given. The constructor clears Application.lastOpenedURL, so URL assertions only see what the
 * test itself opened.
 */
using System.Linq;
using System.Text.RegularExpressions;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Xunit;
using static PlayerPrefsKeys;

public class StartTests : GameTest
{
    public StartTests() => Application.lastOpenedURL = null;

    static int Week => TimeController.GetCurrentInterval();
    static string Course(int d) => CourseNameGenerator.GetCourseName(Week, d);
    static T One<T>() where T : Object => Object.FindObjectOfType<T>();
    static MusicController Music => MusicController.instance;
    static Sprite HomeBadge => BadgeSelectorController.instance.homePanelBadgeDisplay.sprite;
    static GameState Round(int d, int hole, int[] strokes = null, int[] par = null) =>
        new GameState(d, Week) { hole = hole, strokes = strokes ?? new int[hole], par = par ?? new int[hole] };

    static void Sees(params string[] lines)
    {
        // Carriage returns are stripped so that splitting on newlines yields exact lines.
        string screen = Show().Replace("\r", "");
        Assert.True(lines.All(screen.Split('\n').Contains), screen);
    }
    /// <summary>
    /// The mode is INFINITE only for the save, so the state is stored as an endless one, kept apart
    /// from the normal save as HomeOpens shows.
    /// </summary>
    static void SaveEndless(GameState s) { GameMaster.instance.mode = GameMaster.Mode.INFINITE; GameMaster.SaveGame(s); GameMaster.instance.mode = 0; }

    /// <summary>
    /// Rewrites the stored hole from 11 to 9 straight in the raw JSON, outside the game's own save.
    /// </summary>
    static void EditSavedHole() => PlayerPrefs.SetString(GAME_STATE, PlayerPrefs.GetString(GAME_STATE).Replace("\"hole\":11", "\"hole\":9"));

    [Fact]
    public void HomeOpens()
    {
        Start("home");
        Assert.Equal(new[] { "NewGame", "Infinite", "DisplayName", "Achievements", "Settings", "About" }, Buttons());
        var rows = HomeController.instance.achievementDisplays.ToDictionary(d => d.title.text, d => d.description.text);
        // Fresh progress reads "(0/100)", a hidden achievement shows "???", and endless mode
        // starts at hole 1.
        Assert.Equal(("Play 100 holes (0/100)", "???", "1"), (rows["Holey Moly"], rows["Give it a Whack!"], Text("InfiniteHole")));
        Assert.Equal((Music.music_tropical, ColorController.instance.course1_green), (Music.audioSource.clip, ColorController.instance.green.color));
        // With no score server set, the marquee ends with the fallback message.
        Assert.True(WaitFor(() => Text("Marquee")?.EndsWith("Couldn't get last week's leaders :(") == true));

        SaveEndless(Round(1, 7));
        GameMaster.SaveGame(Round(2, 5));
        GameMaster.Home();
        EngineHost.Run(0.5f);
        // Once both saves exist, Resume comes first and the endless hole is shown on its button.
        Assert.Equal(new[] { "Resume", "NewGame", "Infinite" }, Buttons().Take(3));
        Sees("ResumeCourse: " + Course(2), "ResumeHole: Hole 5", "InfiniteHole: 7");

        // A save from last week is dropped on start, and its key is deleted.
        GameMaster.SaveGame(new GameState(2, Week - 1) { strokes = new int[1], par = new int[1] });
        Start("home");
        Assert.DoesNotContain("Resume", Buttons());
        Assert.False(PlayerPrefs.HasKey(GAME_STATE));
    }

    [Fact]
    public void DisplayNameRules()
    {
        Start("home");
        Do("tap DisplayName", "type NameInput Hello-*7abcd", "tap NameDone");
        // "hell" inside the name is starred and the rest kept.
        Sees("Name: ****o-*7abcd");
        // A 13-character name is not taken and the earlier 12-character one stays.
        Do("tap DisplayName", "type NameInput abcdefghijklm", "tap NameDone");
        Sees("Name: ****o-*7abcd");
        Assert.Equal("****o-*7abcd", HighScoreService.GetDisplayName());
        // Empty input clears the name altogether.
        Do("tap DisplayName", "type NameInput ", "tap NameDone");
        Assert.Null(Text("Name"));
        Assert.False(HighScoreService.HasDisplayName());
    }

    [Fact]
    public void HomePanels()
    {
        Start("home");
        HomeController home = HomeController.instance;
        Image title = home.title.GetComponent<Image>();
        foreach (var (button, panel, titled) in new[] { ("Achievements", home.achievementsPanel, true), ("Settings", home.settingsPanel, false), ("About", home.aboutPanel, false), ("DisplayName", home.displayNamePanel, true) })
        {
            Do("tap " + button, "wait 0.5");
            // Each panel opens over an overlay with alpha above 0.5; the title stays only for
            // Achievements and Display Name.
            Assert.Equal((true, false, true, titled, true), (panel.activeSelf, home.homePanel.activeSelf, UIController.OverlayEnabled(), title.enabled, UIController.instance.overlay.color.a > 0.5f));
            Do("tap Back");
            Assert.Equal((false, true, false, true), (panel.activeSelf, home.homePanel.activeSelf, UIController.OverlayEnabled(), title.enabled));
        }

        (bool last, bool first) Ends(string screen) => (screen.Contains("AchievementTitle: Mulligan 50"), screen.Contains("AchievementTitle: Get Good"));
        // The upward drag scrolls the achievement list to its end, and RebuildAchievements brings
        // it back to the top; Ends reports whether the last and the first entries are on screen.
        Do("tap Achievements", "drag 540 400 540 1600", "wait 3");
        Assert.Equal((true, false), Ends(Show()));
        HomeController.RebuildAchievements();
        Assert.Equal((false, true), Ends(Show()));
    }

    [Fact]
    public void SettingsApplyAndAreKept()
    {
        Start("home");
        Do("tap Settings", "slide Volume 0.3", "tap MusicToggle", "tap BatterySaver", "tap Back", "tap About", "tap Privacy");
        Assert.Equal("https://example.com/privacy", Application.lastOpenedURL);
        (AudioListener.volume, Application.targetFrameRate) = (1, -1);
        Restart("home");
        // Battery Saver caps the frame rate at 30.
        Assert.Equal((0.3f, true, 30), (AudioListener.volume, Music.audioSource.mute, Application.targetFrameRate));
        Do("tap Settings");
        Sees("MusicToggleLabel: Music: Off", "BatterySaverLabel: Battery Saver: On");
        Assert.Equal(0.3f, One<Slider>().value);
    }

    [Fact]
    public void BadgePickIsKeptAndALockedOneFallsBack()
    {
        Start("home");
        AchievementController.UnlockBadge(7);
        // The second selector picks badge 7, unlocked just before.
        Do("tap DisplayName", "tap Badge(Clone) 2", "tap NameDone");
        Assert.Equal(BadgeDictionary.GetBadgeSprite(7), HomeBadge);
        Restart("home");
        Assert.Equal(BadgeDictionary.GetBadgeSprite(7), HomeBadge);
        Assert.Equal(new[] { false, true }, BadgeSelectorController.instance.badgeSelectors.Select(b => b.selectedIndicator.activeSelf));
        // Stores a badge that is not unlocked, which falls back to badge 0 on the next start.
        PlayerPrefs.SetInt(SELECTED_BADGE_KEY, 12);
        Restart("home");
        Assert.Equal(BadgeDictionary.GetBadgeSprite(0), HomeBadge);
    }

    [Fact]
    public void LevelSelectTurnsAndPlayStartsTheFacingCourse()
    {
        TimeController.AwakeCurrentInterval();
        LocalScoresController.SubmitScore(Week, 1, 61);
        Start("levelSelect", 2);
        Sees("Course1Name: " + Course(1), "CourseName: " + Course(1), "Course1Best: My Best: 61");
        // With no score server, the course leader reads "??".
        Assert.True(WaitFor(() => Text("Course1Leader") == "??"));
        Do("tap Home", "wait 1.5");
        Assert.Equal("home", EngineHost.ActiveScene);

        // A leftward swipe turns to course 2, which brings the forest music.
        Do("tap NewGame", "wait 3", "drag 800 1000 200 1000", "wait 1.5");
        Sees("Course2Name: " + Course(2), "CourseName: " + Course(2), "Course2Best: My Best: --");
        Assert.Equal(Music.music_forest, Music.audioSource.clip);
        // The swipe after Play does not change which course starts: a round at difficulty 2, hole
        // 1, normal mode.
        Do("tap Play", "drag 800 1000 200 1000", "wait 2");
        GameState round = GameMaster.CurrentGame();
        Assert.Equal((2, 1, GameMaster.Mode.NORMAL), (round.difficulty, round.hole, GameMaster.GetMode()));
        Sees("HoleNumber: 1", "Par: Par " + round.par[0], "CourseName: " + Course(2), "HighScore: Best: --");
    }

    [Fact]
    public void CourseGeneration()
    {
        string[] Layout()
        {
            Start("game", 4);
            Tile[] tiles = Object.FindObjectsOfType<CourseParent>().Last().GetComponentsInChildren<Tile>();
            for (int i = 1; i < tiles.Length; i++)
            {
                // Each tile must share a connector position, to within 0.01, with the tile before
                // it.
                Assert.Contains(tiles[i].connectors, c => tiles[i - 1].connectors.Any(p => (p.transform.position - c.transform.position).magnitude < 0.01f));
                for (int j = 0; j < i; j++)
                    Assert.False(tiles[i].GetComponent<BoxCollider>().bounds.Intersects(tiles[j].GetComponent<BoxCollider>().bounds));
            }
            int par = GameMaster.CurrentGame().par[0];
            Assert.True(par >= 3);
            return tiles.Select(t => t.name + t.transform.localPosition + t.transform.eulerAngles).Append("par " + par).ToArray();
        }
        // Two loads of the same week's course must give the same fingerprint of names, positions,
        // angles and par.
        Assert.Equal(Layout(), Layout());

        GameMaster.Infinite();
        EngineHost.Run(4);
        LevelBuilder builder = One<GameController>().levelBuilder;
        // Averages the tile count over four endless holes from the given one, hiding each built
        // course so they do not stack up in the scene.
        double Size(int from) => Enumerable.Range(from, 4).Average(h =>
        {
            Transform course = builder.LoadLevel(0, 0, h);
            course.gameObject.SetActive(false);
            return course.GetComponentsInChildren<Tile>(true).Length;
        });
        // Holes 300 to 303 must average more than 5 tiles above holes 1 to 4.
        Assert.True(Size(300) > Size(1) + 5);
        // Hole 1129 is built on a background thread, so a hang ends the test at the 60 s join
        // instead of blocking it.
        var hole1129 = new System.Threading.Thread(() => builder.LoadLevel(0, 0, 1129)) { IsBackground = true };
        hole1129.Start();
        Assert.True(hole1129.Join(60000), "endless hole 1129 never finished");
    }

    [Fact]
    public void ResumeRestoresTheRoundPauseShowsItsScorecardAndAnEditedSaveIsDropped()
    {
        Start("home");
        // Front nine par is 3+3+3+4+3+3+3+3+3 = 28 and strokes 3+4+2+5+3+4+3+2+4 = 30, so +2; all
        // 11 holes of strokes total 38. Hole 4 is 5 on par 4 (+1) and hole 3 is 2 on par 3 (−1).
        GameState round = Round(1, 11, new[] { 3, 4, 2, 5, 3, 4, 3, 2, 4, 6, 2 }, new[] { 3, 3, 3, 4, 3, 3, 3, 3, 3, 4, 0 });
        round.ballLocation = new Vector3(1.5f, 1, 1.5f);
        GameMaster.SaveGame(round);
        Restart("home");
        Do("tap Resume", "wait 2");
        Sees("HoleNumber: 11");
        Do("wait 3");
        Sees("Strokes: 2", "TotalStrokes: 38", "Par: Par " + GameMaster.CurrentGame().par[10]);
        Vector3 ball = One<Ball>().transform.position;
        // The ball must be put back within 0.1 of the saved spot horizontally.
        Assert.True(new Vector2(ball.x - 1.5f, ball.z - 1.5f).magnitude < 0.1f, "ball at " + ball);

        Do("tap Pause");
        Sees("Par4: 4", "Strokes4: 5", "OverUnder4: 1", "OverUnder3: -1", "Strokes10: 6", "ParFront9: 28", "StrokesFront9: 30", "OverUnderFront9: 2");
        Do("tap Unpause");
        Assert.Null(Text("Par4"));
        Do("tap Pause", "tap Home", "wait 1.5");
        EngineHost.Reset();
        EditSavedHole();
        // Also raises Holey Moly's stored progress from 0 to 40, keeping the rest of the entry
        // through group $1.
        PlayerPrefs.SetString(ACHIEVEMENTS_KEY, Regex.Replace(PlayerPrefs.GetString(ACHIEVEMENTS_KEY), "\"progress\":0(,[^}]*Holey Moly)", "\"progress\":40$1"));
        Start("home");
        Assert.DoesNotContain("Resume", Buttons());
        Assert.False(PlayerPrefs.HasKey(GAME_STATE));
        // The edited save is dropped, and the progress shown stays 0/100.
        Assert.Contains(HomeController.instance.achievementDisplays, d => d.description.text == "Play 100 holes (0/100)");
    }

    [Fact]
    public void EndlessResumesAndPauseShowsTotalsAndTracks()
    {
        Start("home");
        SaveEndless(Round(2, 7, new[] { 2, 3, 4, 2, 3, 5, 0 }, new[] { 3, 3, 3, 3, 3, 3, 0 }));
        Do("tap Infinite", "wait 5", "tap Pause");
        // Endless totals are par 6 × 3 = 18 and strokes 2+3+4+2+3+5 = 19, so +1.
        Sees("InfiniteHole: Hole 7", "InfinitePar: 18", "InfiniteStrokes: 19", "InfiniteOverUnder: 1", "TrackName: Tropical Beach");
        // MusicNext cycles through all three tracks and wraps back to the first.
        foreach (var (name, clip) in new[] { ("Misty Forest", Music.music_forest), ("Winter Quiet", Music.music_ice), ("Tropical Beach", Music.music_tropical) })
        {
            Do("tap MusicNext", "wait 1");
            Assert.Equal((name, clip), (Text("TrackName"), Music.audioSource.clip));
        }
    }

    [Fact]
    public void WeekRollover()
    {
        // Pretends the stored week is last week, which the game reads as a new week having
        // started.
        static void Rollover() => PlayerPrefs.SetInt(PREVIOUS_INTERVAL, Week - 1);
        Start("home");
        GameMaster.SaveGame(Round(1, 4));
        Start("home");
        var home = HomeController.instance;
        Rollover();
        Do("wait 1.5");
        // Home is reloaded as a new instance and the old save is gone.
        Assert.NotSame(home, home = HomeController.instance);
        Assert.DoesNotContain("Resume", Buttons());
        Assert.False(PlayerPrefs.HasKey(GAME_STATE));
        Do("wait 3");
        // After that one reload nothing more happens.
        Assert.Same(home, HomeController.instance);

        Do("tap NewGame", "wait 3");
        var select = LevelSelectController.instance;
        Rollover();
        Do("wait 2");
        // Level select reloads in place.
        Assert.Equal(("levelSelect", false), (EngineHost.ActiveScene, select == LevelSelectController.instance));

        Do("wait 1", "tap Play", "wait 3");
        Rollover();
        Do("wait 1.5");
        // During play a rollover sends the player home.
        Assert.Equal("home", EngineHost.ActiveScene);
    }

    [Fact]
    public void RatePrompt()
    {
        Start("home");
        PlayerPrefs.SetInt(TUTORIAL_GAME, 1);
        AchievementController.ProgressAchievement(AchievementController.AchievementEnum.GAMES_100, 1);
        // With one game recorded and saved, level select starts asking for a rating.
        AchievementController.SaveAchievementsExternal();
        string[] prompt = { "Rate", "NoThanks", "Later" };
        void Visit(bool asks, string answer = null)
        {
            Start("levelSelect", 2);
            Assert.Equal(asks, prompt.All(Buttons().Contains));
            if (answer != null) Do("tap " + answer);
            Assert.Empty(Buttons().Intersect(prompt));
        }
        // Later keeps asking, while NoThanks stops it until RATED is deleted.
        Visit(true, "Later");
        Visit(true, "NoThanks");
        Visit(false);
        PlayerPrefs.DeleteKey(RATED);
        Visit(true, "Rate");
        // Rate opens the store page, after which the prompt is not shown again.
        Assert.Equal("market://details?id=com.example.vistagolf", Application.lastOpenedURL);
        Visit(false);
    }

    [Fact]
    public void ShowcaseCyclesCourses()
    {
        Start("spin", 0.1f);
        var spin = One<InfiniteSpinController>();
        var colors = ColorController.instance;
        for (int i = 1; i <= 3; i++, EngineHost.Run(2))
        {
            // Exactly course i is active, and the green colour matches the field for its
            // difficulty, read by reflection.
            Assert.Equal(new[] { i }, spin.courseParents.Select((c, n) => c.activeSelf ? n : -1).Where(n => n >= 0));
            Assert.Equal(typeof(ColorController).GetField($"course{spin.difficulties[i]}_green").GetValue(colors), colors.green.color);
        }
        // Calling NextLevel up to the 49th level brings the first course back.
        for (int i = 4; i < 50; i++) spin.NextLevel();
        Assert.True(spin.courseParents[0].activeSelf);
    }

    [Fact]
    public void SmallEffects()
    {
        Start("home");
        var press = HomeController.instance.newGameButton_big.GetComponent<EventTrigger>();
        press.OnPointerDown(null);
        Do("wait 0.3");
        // A pressed button shrinks to 0.9 and plays the button sound.
        Assert.Equal((0.9f, "button"), (press.transform.localScale.x, SoundController.instance.audioSource.clip.name));
        press.OnPointerUp(null);
        Object.FindObjectsOfType<Button>().First(b => b.name == "DisplayName").GetComponent<EventTrigger>().OnPointerDown(null);
        Assert.True(WaitFor(() => Text("Marquee") != null));
        Do("wait 0.3");
        var marquee = UIController.instance.homeMarquee.GetComponent<RectTransform>();
        float x = marquee.anchoredPosition.x;
        Do("wait 1");
        // The button is back to full size after release, and the marquee has scrolled 50 units in
        // 1 s.
        Assert.Equal((1f, 50f), (press.transform.localScale.x, Mathf.Round(x - marquee.anchoredPosition.x)));

        Start("levelSelect", 3);
        Transform island = LevelSelectController.instance.levelSelectBobs[0].transform;
        Transform dot = UIController.instance.leaderboardLoading.GetComponent<LoadingDots>().dots[0].transform;
        float y = island.localPosition.y, top = 0;
        Do("wait 1", "tap Leaderboard");
        // The island has bobbed from its start height.
        Assert.NotEqual(y, island.localPosition.y);
        for (int i = 0; i < 30; i++, EngineHost.Step()) top = Mathf.Max(top, dot.localPosition.y);
        // A loading dot peaks at height 10 within 30 steps.
        Assert.Equal(10, top, 0);

        Start("game", 0.1f);
        Transform bar = Object.Instantiate(One<GameController>().levelBuilder.tilePrefabsIn[4]).GetComponentInChildren<Rotate>().transform;
        Quaternion turn = bar.rotation;
        ParticleController.SpawnConfetti(Vector3.zero);
        var confetti = One<DestroyAfterTime>();
        Do("wait 0.5");
        // The rotating piece of tile prefab 4 must turn more than 10° in 0.5 s.
        Assert.True(Quaternion.Angle(turn, bar.rotation) > 10);
        Do("wait 2.4");
        Assert.True(confetti);
        Do("wait 0.2");
        // Confetti still exists after 2.9 s and is destroyed by 3.1 s, and a destroyed Unity
        // object tests as false.
        Assert.False(confetti);
    }
}
