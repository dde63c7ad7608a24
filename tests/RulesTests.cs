/*
 * Checks game rules that need no scene: the prefs checksum, local best scores, week numbering, the
 * word censor, connector rotation and seeded shuffles. Each test gets a fresh engine and its own
 * prefs file in the temp folder, deleted afterwards. The assembly attribute turns off parallel
 * test runs, since EngineHost and PlayerPrefs are reached statically and shared.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

public class RulesTests : IDisposable
{
    public RulesTests()
    {
        EngineHost.Reset();
        // A Guid file name gives each test its own prefs, so stored values cannot leak between
        // tests.
        PlayerPrefs.FilePath = Path.Combine(Path.GetTempPath(), Guid.NewGuid() + ".prefs");
    }

    public void Dispose()
    {
        EngineHost.Reset();
        File.Delete(PlayerPrefs.FilePath);
    }

    [Fact]
    public void ChecksumPassesUntouchedValuesAndCatchesChangedOrDeletedOnes()
    {
        string[] keys = { PlayerPrefsKeys.GAME_STATE, PlayerPrefsKeys.BADGES_KEY };
        PlayerPrefs.SetString(PlayerPrefsKeys.GAME_STATE, "{\"hole\":3}");
        new SafePlayerPrefs(keys).Save();
        // This instance lists the keys in another order yet accepts the first one's save, so the
        // checksum does not depend on key order.
        var other = new SafePlayerPrefs(new[] { PlayerPrefsKeys.BADGES_KEY, PlayerPrefsKeys.GAME_STATE });
        Assert.False(other.HasBeenEdited());

        PlayerPrefs.SetString(PlayerPrefsKeys.GAME_STATE, "{\"hole\":4}");
        // Changing a covered value is flagged until Save is called again.
        Assert.True(other.HasBeenEdited());
        other.Save();
        Assert.False(other.HasBeenEdited());

        PlayerPrefs.SetString(PlayerPrefsKeys.BADGES_KEY, "{}");
        Assert.True(other.HasBeenEdited());
        other.Save();
        PlayerPrefs.DeleteKey(PlayerPrefsKeys.GAME_STATE);
        // Deleting a covered key counts as an edit too.
        Assert.True(other.HasBeenEdited());
    }

    [Fact]
    public void BestScoreKeepsTheLowestAndSaysSo()
    {
        // −1 means no score stored.
        Assert.Equal(-1, LocalScoresController.GetScore(400, 2));
        Assert.True(LocalScoresController.SubmitScore(400, 2, 70));
        // A higher score than the stored best is refused and returns false; a lower one replaces
        // it.
        Assert.False(LocalScoresController.SubmitScore(400, 2, 75));
        Assert.True(LocalScoresController.SubmitScore(400, 2, 64));
        Assert.Equal(64, LocalScoresController.GetScore(400, 2));
        // Scores are kept apart by both week and difficulty.
        Assert.Equal(-1, LocalScoresController.GetScore(400, 3));
        Assert.Equal(-1, LocalScoresController.GetScore(401, 2));
    }

    [Fact]
    public void WeekIsCountedFromTheStartDate()
    {
        TimeController.AwakeCurrentInterval();
        // Week number is whole weeks since the start date plus 1, so the first week is 1; e.g. 20
        // days in gives floor(20/7) + 1 = 3.
        int expected = (int)Math.Floor((DateTime.UtcNow - new DateTime(2018, 1, 1, 0, 0, 0, DateTimeKind.Utc)).TotalDays / 7) + 1;
        Assert.Equal(expected, TimeController.GetCurrentInterval());
        Assert.Equal(expected, PlayerPrefs.GetInt(PlayerPrefsKeys.PREVIOUS_INTERVAL));
    }

    [Fact]
    public void CensorStarsListedWordsInAnyCaseAndKeepsTheLength()
    {
        var censor = new Censor(new List<string> { "hell", "Goddamn" });
        // Matching ignores case and each matched letter becomes one star, so "HeLLo" keeps only
        // its "o".
        Assert.Equal("****o-****", censor.CensorText("HeLLo-hell"));
        // A listed word inside a longer run of letters is starred as well.
        Assert.Equal("x*******y", censor.CensorText("xgoddamny"));
        Assert.Equal("Eagle", censor.CensorText("Eagle"));
    }

    [Fact]
    public void ConnectorsTurnWithTheTileAndPairOppositeSides()
    {
        Connector north = new GameObject("n").AddComponent<Connector>();
        Connector south = new GameObject("s").AddComponent<Connector>();
        north.direction = Connector.Direction.NORTH;
        south.direction = Connector.Direction.SOUTH;
        Assert.True(north.IsOpposite(south));

        north.Rotate(true);
        // Rotate(true) turns one quarter clockwise, from NORTH to EAST, and four turns bring it
        // back.
        Assert.Equal(Connector.Direction.EAST, north.direction);
        Assert.False(north.IsOpposite(south));
        north.Rotate(true);
        north.Rotate(true);
        north.Rotate(true);
        Assert.Equal(Connector.Direction.NORTH, north.direction);
        south.Rotate(false);
        Assert.Equal(Connector.Direction.EAST, south.direction);
        // Rotate(false) turns the other way, so NORTH becomes WEST, which is opposite to south's
        // new EAST.
        north.Rotate(false);
        Assert.True(north.IsOpposite(south));
    }

    [Fact]
    public void TheSameSeedShufflesTheSame()
    {
        var a = new List<int> { 1, 2, 3, 4, 5, 6, 7, 8, 9, 10 };
        var b = new List<int>(a);
        Functions.Shuffle(a, 42);
        Functions.Shuffle(b, 42);
        Assert.Equal(a, b);
        Assert.NotEqual(new List<int> { 1, 2, 3, 4, 5, 6, 7, 8, 9, 10 }, a);
        // The sum of 55 shows that the shuffle only reorders and loses no element.
        Assert.Equal(55, a.Sum());
    }
}
