/*
 * Runs score posting, leaderboard paging, weekly leader displays, leaderboard-based achievements
 * and analytics events against a local ScoreServerHost. Serve starts the host, points the game at
 * its URL and counts each POST to the scores endpoint from the host's log, so Seed can wait until
 * exactly the posts it sent have arrived. FinishRound reaches the end of a round by saving a game
 * at hole 18 and sinking the ball directly. Dispose disposes the base fixture, stops the host if
 * one was started and sets HighScoreService.versionIndex back to 1, because one test changes that
 * static field.
 */
using System.Linq;
using System.Threading;
using UnityEngine;
using Xunit;
using static AchievementController;

public class ScoresTests : GameTest
{
    ScoreServerHost host;
    /// <summary>
    /// posts is raised from the host's log callback, which may run on another thread, hence the
    /// Interlocked increment; expected is the running total Seed has sent across calls.
    /// </summary>
    int posts, expected;

    static int Week => TimeController.GetCurrentInterval();
    static UIController UI => UIController.instance;

    void Serve()
    {
        host = new ScoreServerHost { Log = l => { if (l.StartsWith("POST /scores")) Interlocked.Increment(ref posts); } };
        UseServer(host.Url);
    }

    public override void Dispose()
    {
        base.Dispose();
        host?.Dispose();
        HighScoreService.versionIndex = 1;
    }

    /// <summary>Posts scores as the game does (from the game scene, whose end panel takes the replies) and waits for them.</summary>
    void Seed(int week, int difficulty, string prefix, params int[] scores)
    {
        for (int i = 0; i < scores.Length; i++)
        {
            // Local-player posts use the game's own id and name so they count as the player's;
            // others get numbered names and ids built from name, week and difficulty, e.g. P3 in
            // week 12 on difficulty 1 gets "P3-12-1".
            string name = prefix == "Me" ? "Me" : prefix + (i + 1);
            string id = prefix == "Me" ? HighScoreService.GetPlayerId() : name + "-" + week + "-" + difficulty;
            HighScoreService.PostScoreDebug(week, difficulty, scores[i], id, name, i + 1);
            expected++;
        }
        // Waits until the host's count catches up with every score sent so far.
        Assert.True(WaitFor(() => posts == expected));
    }

    /// <summary>A round of this week saved at hole 18 (17 holes of 3), resumed, and its last hole sunk.</summary>
    static void FinishRound(bool stroke = false)
    {
        PlayerPrefs.SetInt(PlayerPrefsKeys.TUTORIAL_GAME, 1);
        Start("game", 0.1f);
        // 18 holes of par 3 with 3 strokes each; the last hole is then zeroed, so 17 × 3 = 51
        // strokes stand before it.
        var state = new GameState(2, Week) { hole = 18, strokes = Enumerable.Repeat(3, 18).ToArray(), par = Enumerable.Repeat(3, 18).ToArray() };
        state.strokes[17] = 0;
        GameMaster.SaveGame(state);
        GameMaster.Resume();
        Do("wait 4");
        // With stroke set, one shot is taken and undone by a mulligan, which needs an ad, then one
        // more shot, so the last hole ends with 1 stroke and the total is 52.
        if (stroke) Do("drag 540 960 540 760", "wait 4", "tap Mulligan", "tap MulliganConfirm", "drag 540 960 540 760", "wait 4");
        // Sinking directly adds no stroke, so without a shot the round total stays 51.
        Object.FindObjectOfType<Ball>().BallHole();
        Do("wait 5");
    }

    /// <summary>
    /// Either result panel being active means the post has finished.
    /// </summary>
    static bool PostDone() => UI.postingScoreSuccess.activeSelf || UI.postingScoreFailure.activeSelf;

    /// <summary>
    /// Loaded means the loading indicator is off and the rank text has been replaced; the extra
    /// second lets the rows fill in, and that wait must also report nothing.
    /// </summary>
    static void LeaderboardLoaded() => Assert.True(WaitFor(() => !UI.leaderboardLoading.activeSelf && UI.leaderboardRank.text != "My Rank: --") && Do("wait 1") == "");

    [Fact]
    public void PostedScoreComesBackWithItsRankAndName()
    {
        Serve();
        FinishRound();
        Assert.Contains("ConfirmName", Buttons());
        Do("type NameInput Ace", "tap ConfirmName");
        Assert.True(WaitFor(PostDone));
        Assert.Equal("Score posted!", Text("PostingScoreSuccess"));
        Assert.Null(Text("PostingScore"));
        Assert.DoesNotContain("Retry", Buttons());

        Do("tap Leaderboard");
        LeaderboardLoaded();
        Assert.Equal("My Rank: 1", Text("LeaderboardRank"));
        // A round with no shot on the last hole posts 51.
        Assert.Equal(("1", "Ace", "51"), (Text("Rank"), Text("Player"), Text("Score")));
    }

    [Fact]
    public void FailedPostOffersRetryWhichWorksOnceTheServerIsUp()
    {
        // No server is started yet, so this first post fails.
        FinishRound();
        Do("type NameInput Ace", "tap ConfirmName");
        Assert.True(WaitFor(PostDone));
        Assert.Equal("Couldn't post your score", Text("PostingScoreFailure"));
        Assert.Contains("Retry", Buttons());

        Serve();
        Do("tap Retry");
        Assert.True(WaitFor(() => UI.postingScoreSuccess.activeSelf));
        // Exactly one post arrives, the retried one.
        Assert.True(WaitFor(() => posts == 1));
        Assert.Equal("Score posted!", Text("PostingScoreSuccess"));
        Assert.Null(Text("PostingScoreFailure"));
        Assert.DoesNotContain("Retry", Buttons());
    }

    [Fact]
    public void LeaderboardPagesByTensForwardAndBack()
    {
        Serve();
        Start("game");
        // P1 to P12 score 60 to 71 and the local player posts 80, ranking 13th; pages of ten leave
        // 3 rows on page 2.
        Seed(Week, 1, "P", Enumerable.Range(60, 12).ToArray());
        Seed(Week, 1, "Me", 80);
        Do("tap Pause", "tap Leaderboard");
        LeaderboardLoaded();
        Assert.Equal(("1", "P1", "1"), (Text("LeaderboardPageNumber"), Text("Player"), Text("Rank")));
        Assert.Contains("LeaderboardNext", Buttons());
        Assert.DoesNotContain("LeaderboardPrevious", Buttons());

        Do("tap LeaderboardNext");
        LeaderboardLoaded();
        Assert.Equal(("2", "P11", "11"), (Text("LeaderboardPageNumber"), Text("Player"), Text("Rank")));
        Assert.Equal(3, Show().Split('\n').Count(l => l.StartsWith("Player: ")));
        Assert.Contains("LeaderboardPrevious", Buttons());
        Assert.DoesNotContain("LeaderboardNext", Buttons());

        Do("tap LeaderboardPrevious");
        LeaderboardLoaded();
        Assert.Equal(("1", "P1"), (Text("LeaderboardPageNumber"), Text("Player")));
    }

    [Fact]
    public void MyRankJumpsToMyPageInLevelSelect()
    {
        Serve();
        Start("game");
        // The nine scores of 50 to 58 rank ahead of the player's 60, giving rank 10; P10 and P11
        // at 70 and 71 follow.
        Seed(Week, 1, "P", 50, 51, 52, 53, 54, 55, 56, 57, 58, 70, 71);
        Seed(Week, 1, "Me", 60);
        Start("levelSelect", 3);
        Do("tap Leaderboard");
        LeaderboardLoaded();
        Assert.Equal("My Rank: 10", Text("LeaderboardRank"));
        // A leftward swipe turns to page 2, which opens at rank 11 with P10.
        Do("drag 900 1000 300 1000");
        LeaderboardLoaded();
        Assert.Equal(("2", "P10"), (Text("LeaderboardPageNumber"), Text("Player")));

        Do("tap MyRank");
        LeaderboardLoaded();
        Assert.Equal(("1", "P1"), (Text("LeaderboardPageNumber"), Text("Player")));
        // The player's row is found among the active rows of both panels by its rank, 10.
        Assert.Equal("Me", UI.leaderboardPanel1.leaderboardRows.Concat(UI.leaderboardPanel2.leaderboardRows).First(r => r.rank.text == "10" && r.gameObject.activeInHierarchy).displayName.text);
    }

    [Fact]
    public void LastWeeksLeadersOnTheMarqueeAndThisWeeksInLevelSelect()
    {
        Serve();
        Start("game");
        // Two scores tie for last week's lead on difficulty 1, so the marquee shows a draw naming
        // both, and the third score is left out.
        Seed(Week - 1, 1, "Ann", 60, 60, 61);
        Seed(Week - 1, 2, "Cy", 55);
        Seed(Week, 1, "Dee", 40, 40);
        Seed(Week, 2, "Eve", 45, 46);

        Start("home");
        var marquee = Object.FindObjectOfType<Marquee>().GetComponent<UnityEngine.UI.Text>();
        Assert.True(WaitFor(() => marquee.text.Contains("Congratulations")));
        string cyan = "<color=\"#00ffffff\">";
        Assert.Contains(CourseNameGenerator.GetCourseName(Week - 1, 1) + ": Draw! " + cyan + "Ann", marquee.text);
        Assert.All(new[] { "Ann1", "Ann2" }, n => Assert.Contains(cyan + n + "</color>", marquee.text));
        Assert.DoesNotContain("Ann3", marquee.text);
        Assert.Contains(CourseNameGenerator.GetCourseName(Week - 1, 2) + ": " + cyan + "Cy1</color>", marquee.text);
        // Difficulty 3 had no scores last week, so it gets no marquee line.
        Assert.DoesNotContain(CourseNameGenerator.GetCourseName(Week - 1, 3), marquee.text);

        Start("levelSelect");
        LevelSelectController select = LevelSelectController.instance;
        Assert.True(WaitFor(() => select.course1_leaderName.text != "--"));
        // This week a two-way tie reads "Draw (2)", a single lowest score shows its name, and a
        // course with no scores shows "--".
        Assert.Equal(("Draw (2)", "Eve1", "--"), (select.course1_leaderName.text, select.course2_leaderName.text, select.course3_leaderName.text));
        Assert.Equal(BadgeDictionary.GetBadgeSprite(1), select.course2_leaderBadge.sprite);
        // The sole leader's badge sprite is shown, while a draw shows the placeholder badge.
        Assert.Equal(UI.leadersBadgePlaceholder, select.course1_leaderBadge.sprite);
    }

    [Fact]
    public void ATopTenPlaceLastWeekUnlocksItsAchievementAtStart()
    {
        Serve();
        Start("game");
        // Alone on difficulty 1, the player leads and is in the top ten; on difficulty 2 a lower
        // score beats the player's 50, so only the top-ten achievement is earned there.
        Seed(Week - 1, 1, "Me", 50);
        Seed(Week - 1, 2, "P", 40);
        Seed(Week - 1, 2, "Me", 50);
        PlayerPrefs.SetInt(PlayerPrefsKeys.TUTORIAL_GAME, 1);
        Restart("home");
        Assert.True(WaitFor(() => AchievementUnlocked(AchievementEnum.TOP10_MEDIUM)));
        Assert.True(AchievementUnlocked(AchievementEnum.TOP10_EASY));
        Assert.True(AchievementUnlocked(AchievementEnum.LEADER_EASY));
        Assert.False(AchievementUnlocked(AchievementEnum.LEADER_MEDIUM));
        Assert.False(AchievementUnlocked(AchievementEnum.TOP10_HARD));
    }

    [Fact]
    public void AnalyticsEventsArriveWithTheirFields()
    {
        Serve();
        // With versionIndex at 2 the host collects analytics events; Dispose sets it back.
        HighScoreService.versionIndex = 2;
        FinishRound(stroke: true);
        Assert.True(WaitFor(() => host.Collected.Count >= 3));
        var events = host.Collected.ToDictionary(e => e["ea"]);
        // Every event must carry the same protocol version, the hit type "event" and the player's
        // id.
        Assert.All(events.Values, e => Assert.Equal(("1", "event", HighScoreService.GetPlayerId()), (e["v"], e["t"], e["cid"])));
        Assert.Equal("Ad", events["Ad Complete"]["ec"]);
        Assert.False(events["Ad Complete"].ContainsKey("el"));
        // Hole Complete is labelled week-difficulty:hole and carries the last hole's single stroke
        // as its value.
        Assert.Equal(("Game Action", Week + "-2:18", "1"), (events["Hole Complete"]["ec"], events["Hole Complete"]["el"], events["Hole Complete"]["ev"]));
        // Course Complete carries the round total, 51 + 1 = 52.
        Assert.Equal((Week + "-2", "52"), (events["Course Complete"]["el"], events["Course Complete"]["ev"]));
    }
}
