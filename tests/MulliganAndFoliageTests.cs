/*
 * Drives the game scene through scripted drags and taps to check two features. A mulligan after a
 * finished ad puts the ball and the stroke count back, and only two are allowed. A skipped or
 * unavailable ad undoes nothing while the panel shows the ad's state. Foliage standing between the
 * camera and the ball swaps to its transparent materials and later back. Play skips the tutorial
 * before loading, Stroke fires one shot and waits for the ball to settle under player control, and
 * Saved reads the persisted state so on-screen values can be compared with what was stored.
 */
using System.Linq;
using UnityEngine;
using UnityEngine.Advertisements;
using Xunit;

public class MulliganAndFoliageTests : GameTest
{
    static Ball Ball => Object.FindObjectOfType<Ball>();

    static void Play()
    {
        // A value of 1 here makes the scene open without the tutorial, so taps reach the game
        // controls.
        PlayerPrefs.SetInt(PlayerPrefsKeys.TUTORIAL_GAME, 1);
        Start("game", 4);
    }

    /// <summary>A short drag down from the ball (it flies up the screen); runs until it rests.</summary>
    static Vector3 Stroke()
    {
        Vector3 from = Ball.transform.position;
        Do("drag 540 960 540 760");
        // Waiting for the ball to wake first matters: otherwise the next wait could pass at once,
        // before the shot has started.
        Assert.True(WaitFor(() => !Ball.Sleeping()));
        Assert.True(WaitFor(() => Ball.Sleeping() && Object.FindObjectOfType<GameController>().playerControl));
        // Confirms the drag really shot the ball, so the later mulligan checks have a stroke to
        // undo.
        Assert.True(Vector3.Distance(from, Ball.transform.position) > 1);
        // Returns the spot the ball was hit from, which a mulligan must restore.
        return from;
    }

    static GameState Saved() => JsonUtility.FromJson<GameState>(PlayerPrefs.GetString(PlayerPrefsKeys.GAME_STATE));

    [Fact]
    public void MulliganUndoesTheStrokeTwiceARoundForAFinishedAd()
    {
        Play();
        Assert.DoesNotContain("Mulligan", Buttons());
        Vector3 from = Vector3.zero;
        // Each pass expects one fewer mulligan left, "1/2" after the first and "0/2" after the
        // second.
        foreach (string left in new[] { "1/2", "0/2" })
        {
            from = Stroke();
            Do("tap Mulligan");
            Assert.Contains("MulliganConfirm", Buttons());
            Assert.Null(Text("AdLoading"));
            Do("tap MulliganConfirm", "wait 0.5");
            Assert.Equal("0", Text("Strokes"));
            Assert.Equal(left, Text("MulligansRemaining"));
            Assert.True(Vector3.Distance(from, Ball.transform.position) < 0.01f);
            Assert.DoesNotContain("MulliganConfirm", Buttons());
            // left[0] - '0' turns the leading digit into a number, e.g. '1' - '0' = 1, which is
            // compared with the saved count; the saved strokes for hole 1 must be back to 0.
            Assert.Equal((0, left[0] - '0'), (Saved().strokes[0], Saved().mulligansRemaining));
        }
        // The saved ball spot must match where the last undone stroke started.
        Assert.True(Vector3.Distance(from, Saved().ballLocation) < 0.01f, "saved ball spot " + Saved().ballLocation);
        Stroke();
        Assert.Equal("1", Text("Strokes"));
        // With none left, the Mulligan button stays hidden even after a fresh stroke.
        Assert.DoesNotContain("Mulligan", Buttons());
        Assert.Equal("0/2", Text("MulligansRemaining"));
    }

    [Fact]
    public void SkippedAdUndoesNothingAndAdStateIsShown()
    {
        Play();
        Stroke();
        Vector3 rest = Ball.transform.position;
        Do("tap Mulligan");
        // The ad flags are switched while the panel is open to walk it through its states: not
        // ready shows the loading text and hides confirm, then not initialized swaps that for an
        // error, then both true brings confirm back.
        Advertisement.ready = false;
        Do("wait 0.1");
        Assert.Equal("Loading ad...", Text("AdLoading"));
        Assert.DoesNotContain("MulliganConfirm", Buttons());
        Advertisement.initialized = false;
        Do("wait 0.1");
        Assert.Equal("No ad available right now", Text("AdError"));
        Assert.Null(Text("AdLoading"));
        Advertisement.initialized = Advertisement.ready = true;
        // A skipped ad still lets confirm be tapped, but the stroke, the remaining count and the
        // ball spot stay as they were.
        Advertisement.result = ShowResult.Skipped;
        Do("wait 0.1");
        Assert.Null(Text("AdError"));
        Do("tap MulliganConfirm", "wait 0.5");
        Assert.Equal("1", Text("Strokes"));
        Assert.Equal("2/2", Text("MulligansRemaining"));
        Assert.Equal(rest, Ball.transform.position);
        Assert.Contains("Mulligan", Buttons());
    }

    [Fact]
    public void FoliageBetweenCameraAndBallTurnsSeeThroughAndBack()
    {
        Play();
        FoliageDimmer dimmer = Object.FindObjectOfType<FoliageDimmer>();
        // Picks a foliage whose renderer currently shows its normal materials, so the swap can be
        // seen.
        Foliage foliage = Object.FindObjectsOfType<Foliage>().First(f => f.mr.materials.SequenceEqual(f.materials));
        Vector3 mid = (dimmer.cam.transform.position + Ball.transform.position) / 2;
        // Places it at the midpoint of the camera-to-ball line, lowered by its own vertical scale.
        foliage.transform.position = mid - Vector3.up * foliage.transform.localScale.y;
        Do("wait 0.05");
        Assert.Equal(foliage.transparentMaterials, foliage.mr.materials);
        // Moving it 20 units sideways takes it off the line of sight.
        foliage.transform.position = mid + Vector3.right * 20;
        Do("wait 0.1");
        // It is still transparent 0.1 s later and back to normal after another 0.2 s, so restoring
        // is delayed rather than immediate.
        Assert.Equal(foliage.transparentMaterials, foliage.mr.materials);
        Do("wait 0.2");
        Assert.Equal(foliage.materials, foliage.mr.materials);
    }
}
