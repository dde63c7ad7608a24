/*
 * Plays real holes through simulated screen drags and checks scoring, the hole changeover, the
 * mulligan hint, the drag dead zone, returns from off the course, round completion with its
 * achievements and saved best, camera gestures and the first-play tutorial. Shoot turns a world
 * direction and a force into a screen drag across the ball. Stroke picks its aim by walking the
 * tile route from Route, tests each target with Clear and sizes the force with ForceFor, which
 * inverts a rolling-distance formula by bisection. PlayHole repeats Stroke until player control is
 * lost, which here means the ball dropped. Shoot and Stroke both pass through Ready first, so
 * shots are only issued while the ball rests under control.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;
using Ach = AchievementController.AchievementEnum;

/// <summary>Holes played by drags aimed along the course.</summary>
public class PlayTests : GameTest
{
    static GameController Game => UnityEngine.Object.FindObjectOfType<GameController>();
    static Ball TheBall => Game.ball;
    static GameState Round => GameMaster.CurrentGame();
    /// <summary>
    /// The camera-follow transform; the camera tests read its position and yaw.
    /// </summary>
    static Transform Rig => Game.cameraFollow.transform;

    static bool Until(Func<bool> condition, float seconds)
    {
        // Steps the engine 60 times per second of budget, e.g. 0.5 s allows up to 30 steps, and
        // stops early once the condition holds.
        for (int i = 0; i < seconds * 60 && !condition(); i++) EngineHost.Step();
        // The condition is checked once more, so the caller can tell success from timing out.
        return condition();
    }

    /// <summary>Waits until the ball has lain still under the player's control for 10 frames.</summary>
    static void Ready()
    {
        int calm = 0;
        // calm counts consecutive steps with both control and a sleeping ball, and resets to 0
        // otherwise, so a ball that sleeps for a moment mid-roll does not count. Ten in a row must
        // occur within 20 s.
        Assert.True(Until(() => (calm = Game.playerControl && TheBall.Sleeping() ? calm + 1 : 0) >= 10, 20), "the ball never came to rest under control");
    }

    /// <summary>Drags across the ball so it flies along dir with force (drag = 3 dead-zone units + force / 5), then lets it run out.</summary>
    static void Shoot(Vector3 dir, float force)
    {
        Ready();
        // Flattening keeps the drag horizontal whatever the slope between ball and target.
        dir.y = 0;
        // half is half the drag length along dir; e.g. force 5 gives 3 + 1 = 4 units, so the drag
        // runs from 2 units ahead of the ball to 2 units behind it.
        Vector3 b = TheBall.transform.position, half = dir.normalized * (3 + force / 5) / 2;
        Camera cam = TouchController.instance.gameCamera;
        Vector3 down = cam.WorldToScreenPoint(b + half), up = cam.WorldToScreenPoint(b - half);
        // Invariant formatting writes decimal points as dots whatever the machine's culture, so
        // the drag command parses the same everywhere.
        Do(FormattableString.Invariant($"drag {down.x} {down.y} {up.x} {up.y}"));
        // The result is ignored because a drag inside the dead zone never wakes the ball.
        Until(() => !TheBall.Sleeping(), 0.5f);
        // Ends on rest, or on loss of control when the ball has dropped.
        Until(() => TheBall.Sleeping() || !Game.playerControl, 20);
    }

    /// <summary>Tile centres and the joins between them in playing order, then the hole; here = the point of the tile the ball is on.</summary>
    static List<Vector3> Route(out int here)
    {
        Transform course = UnityEngine.Object.FindObjectsOfType<CourseParent>().Last().transform;
        Tile[] tiles = course.GetComponentsInChildren<Tile>();
        var points = new List<Vector3>();
        here = 0;
        for (int i = 0; i < tiles.Length; i++)
        {
            Vector3 p = tiles[i].transform.position;
            // Adds the midpoint between this tile and the previous point, at this tile's height;
            // e.g. centres at x 0 and x 4 give a join at x 2. Tile i's centre therefore sits at
            // index 2i.
            if (i > 0) points.Add(new Vector3((p.x + points.Last().x) / 2, p.y, (p.z + points.Last().z) / 2));
            Bounds box = tiles[i].GetComponent<BoxCollider>().bounds;
            // The box grows by 0.2 on every side, so a ball resting on a tile's edge or just above
            // it still counts.
            box.extents += Vector3.one * 0.2f;
            // here takes the index this tile's centre is about to get; it stays 0 if the ball is
            // in no box, and a later overlapping tile overrides an earlier one.
            if (box.Contains(TheBall.transform.position)) here = points.Count;
            points.Add(p);
        }
        // The last point is the hole, found by its collider's layer.
        points.Add(course.GetComponentsInChildren<Collider>().First(c => c.gameObject.layer == Layers.Hole).transform.position);
        return points;
    }

    /// <summary>Force that rolls the example's ball (mass 0.05, Δv = 0.4 a unit of force) the distance on a flat floor.</summary>
    static float ForceFor(float distance)
    {
        // Bisects the force between 0 and 50 over 30 rounds, which narrows it to about 50/2^30.
        float lo = 0, hi = 50;
        for (int i = 0; i < 30; i++)
        {
            float f = (lo + hi) / 2, v = 0.4f * f;
            // Predicted distance is 2v − 10 ln(1 + v/5), which rises with v; e.g. f = 25 gives v =
            // 10 and about 20 − 10.99 = 9.01. A short prediction raises lo, and lo is returned, so
            // the force errs slightly short; distances beyond what 50 reaches come back near 50.
            if (2 * v - 10 * (float)Math.Log(1 + v / 5) < distance) lo = f; else hi = f;
        }
        return lo;
    }

    static float Flat(Vector3 v) => new Vector2(v.x, v.z).magnitude;

    /// <summary>No wall across the line and floor under all of it.</summary>
    static bool Clear(Vector3 from, Vector3 to)
    {
        int level = Layers.Mask(Layers.Level);
        // Any hit on the level layer along the line, within its horizontal length, counts as a
        // wall in the way.
        if (Physics.Raycast(from, to - from, out _, Flat(to - from), level)) return false;
        // Probes the floor every 0.3 units of horizontal distance, casting down from 1 unit above
        // over 2 units; a miss means a gap.
        for (float t = 0; t <= 1; t += 0.3f / Flat(to - from))
            if (!Physics.Raycast(Vector3.Lerp(from, to, t) + Vector3.up, Vector3.down, out _, 2, level)) return false;
        return true;
    }

    /// <summary>One stroke to the farthest point along the course in clear sight on the ball's level (past the hole to make sure).</summary>
    static void Stroke()
    {
        Ready();
        Vector3 b = TheBall.transform.position;
        List<Vector3> route = Route(out int here);
        // The next route point is the fallback even if it is not clear, capped at the hole.
        int pick = Math.Min(here + 1, route.Count - 1);
        // Searches from the hole back toward the ball's tile and takes the farthest point that
        // passes.
        for (int i = route.Count - 1; i > here; i--)
        {
            // The target is lifted to the ball's height so the wall ray runs level.
            Vector3 target = new Vector3(route[i].x, b.y, route[i].z);
            // The route point raised by 0.75 must lie within 1 unit of the ball's height, which
            // keeps targets on the ball's own level.
            if (Mathf.Abs(route[i].y + 0.75f - b.y) < 1 && Clear(b, target)) { pick = i; break; }
        }
        // Aiming at the hole adds 1.5 units to the distance; other points get the exact distance.
        Shoot(route[pick] - b, ForceFor(Flat(route[pick] - b) + (pick == route.Count - 1 ? 1.5f : 0)));
    }

    /// <summary>Plays the hole until the ball drops, checking the stroke count shown after each stroke; returns the strokes.</summary>
    static int PlayHole()
    {
        // At most 25 strokes; if the ball is still out after that the test fails.
        for (int strokes = 1; strokes <= 25; strokes++)
        {
            Stroke();
            // Loss of control ends the hole, and the count is returned before the HUD is read.
            if (!Game.playerControl) return strokes;
            Assert.Equal(strokes.ToString(), Text("Strokes"));
        }
        throw new Xunit.Sdk.XunitException("the ball never dropped");
    }

    static void NoTutorial() => PlayerPrefs.SetInt(PlayerPrefsKeys.TUTORIAL_GAME, 1);

    [Fact]
    public void AHoleIsPlayedByDragsThenTheNextRisesWithItsPar()
    {
        NoTutorial();
        Start("game");
        Assert.Equal("1", Text("HoleNumber"));
        int strokes = PlayHole();
        Flag flag = UnityEngine.Object.FindObjectOfType<Flag>();
        // The flag must stand more than 1 unit above its hole.
        Assert.True(flag.transform.position.y > flag.transform.parent.Find("Hole").position.y + 1, "the flag did not rise near the hole");
        Do("wait 1.2");
        // The zoomed-out size is checked to 2 decimal places, 3 above the default zoom.
        Assert.Equal(Game.cameraFollow.defaultZoom + 3, TouchController.instance.gameCamera.orthographicSize, 2);
        Assert.Equal("2", Text("HoleNumber"));

        Ready();
        // The new tee sits at the origin horizontally.
        Assert.True(Flat(TheBall.transform.position) < 0.1f, "the ball is not on the new tee");
        Assert.Equal("0", Text("Strokes"));
        Assert.Equal("Par " + Round.par[1], Text("Par"));
        Do("tap Pause");
        Assert.Equal(strokes.ToString(), Text("Strokes1"));
        // Over/under for hole 1 is strokes minus that hole's par.
        Assert.Equal((strokes - Round.par[0]).ToString(), Text("OverUnder1"));
        Assert.Equal(1, AchievementController.GetProgress(Ach.HOLES_100));
    }

    [Fact]
    public void TheFirstOvershootShowsTheMulliganHintOnce()
    {
        NoTutorial();
        Start("game");
        // A first shot moves play off the tee before the ball is placed by hand.
        Shoot(Vector3.forward, 5);
        Flag flag = UnityEngine.Object.FindObjectOfType<Flag>();
        MulliganMessage hint = TutorialController.instance.mulliganMessage;
        foreach (bool first in new[] { true, false })
        {
            Ready();
            // Puts the ball 1.5 units to the side of the flag and 0.3 up, beside the hole, and
            // lets it lie there for 1 s.
            TheBall.transform.position = flag.transform.position + flag.transform.parent.right * 1.5f + Vector3.up * 0.3f;
            TheBall.Reset();
            Do("wait 1");
            TheBall.transform.position = Ball.spawnPosition;
            TheBall.Reset();
            Do("wait 0.5");
            // On the first pass the hint shows and the overshoot achievement is still 0; on the
            // second the hint stays hidden and the achievement reads 1.
            Assert.Equal((first, first ? 0 : 1), (hint.showing, AchievementController.GetProgress(Ach.OVERSHOOT)));
            Do("wait 6");
        }
        Assert.Equal(1, PlayerPrefs.GetInt(PlayerPrefsKeys.TUTORIAL_MULLIGAN));
    }

    [Fact]
    public void ADragInsideTheDeadZoneShootsNothing()
    {
        NoTutorial();
        Start("game");
        // Force −2.5 gives 3 − 0.5 = 2.5 drag units, short of the 3-unit dead zone, so nothing is
        // shot and no stroke is counted.
        Shoot(Vector3.forward, -2.5f);
        Assert.Equal(0, Round.GetStrokes());
        Assert.True(TheBall.Sleeping() && Flat(TheBall.transform.position) < 0.01f, "the ball moved");

        // Force 5 gives 4 units, past the dead zone.
        Shoot(Vector3.forward, 5);
        Assert.Equal("1", Text("Strokes"));
        Assert.True(TheBall.transform.position.z > 0.3f, "a drag past the dead zone did not shoot");
    }

    [Fact]
    public void AShotOffTheCourseComesBackAndStuckGoesBackToTheTee()
    {
        NoTutorial();
        Start("home");
        Do("tap Infinite", "wait 2");
        // The state is saved after a first visit to endless mode, then the mode is entered again
        // so hole 10 loads from the save.
        GameMaster.SaveGame(new GameState(1, 0) { hole = 10, strokes = new int[10], par = new int[10] });
        Start("home");
        Do("tap Infinite", "wait 2");
        Ready();
        // Endless hole 10 is the same for everyone: a bridge without walls right after the tee.
        Tile bridge = UnityEngine.Object.FindObjectsOfType<CourseParent>().Last().GetComponentsInChildren<Tile>()[1];
        Assert.StartsWith("BridgeTile", bridge.name);
        Vector3 tee = TheBall.transform.position, along = bridge.transform.position - tee;
        // Aims 1 unit past the bridge's centre so the ball ends on the bridge.
        Shoot(along, ForceFor(Flat(along) + 1));
        Vector3 spot = TheBall.transform.position;
        Assert.True(Flat(spot - tee) > 5, "the ball did not roll onto the bridge");
        // Cross(up, along) is horizontal and square to the bridge, so full force 50 drives the
        // ball off the side.
        Shoot(Vector3.Cross(Vector3.up, along), 50);
        Do("wait 0.5");
        // The ball must come back to where it was hit from, and the shot still counts as stroke 2.
        Assert.True(Vector3.Distance(spot, TheBall.transform.position) < 0.1f, "the ball did not come back to where it was hit from");
        Assert.Equal("2", Text("Strokes"));
        Assert.Equal("Plop Plop, Fizz Fizz", Text("AchievementUnlockedTitle"));

        // Stuck returns the ball to the tee without adding a stroke.
        Do("tap Stuck", "wait 1");
        Assert.True(Flat(TheBall.transform.position - tee) < 0.01f, "Stuck did not put the ball back on the tee");
        Assert.Equal("2", Text("Strokes"));
    }

    [Fact]
    public void TheLastHoleEndsTheRoundKeepsTheBestAndUnlocksOneAtATimeForGood()
    {
        NoTutorial();
        Start("home");
        int week = TimeController.GetCurrentInterval();
        // Holes(n) gives 17 entries of n and a 0 for the unplayed hole 18.
        int[] Holes(int each) => Enumerable.Repeat(each, 17).Append(0).ToArray();
        GameMaster.SaveGame(new GameState(1, week) { hole = 18, strokes = Holes(2), par = Holes(4) });
        Start("home");
        Assert.Equal("Hole 18", Text("ResumeHole"));
        Do("tap Resume", "wait 2");
        Assert.Equal("18", Text("HoleNumber"));
        // 17 holes of 2 strokes give 34, plus the strokes taken on the last hole.
        int total = 34 + PlayHole();

        var popups = new List<string>();
        float turned = 0;
        // Steps 20 s at 60 steps per second, i.e. 1200 steps.
        for (int i = 0; i < 60 * 20; i++)
        {
            // Every 6th step the popup title is read, and a title differing from the last one
            // recorded is added, so each popup is logged once.
            if (i % 6 == 0 && Text("AchievementUnlockedTitle") is string title && title != popups.LastOrDefault())
            {
                popups.Add(title);
                AudioSource sound = SoundController.instance.audioSource;
                Assert.True(sound.isPlaying && sound.clip == SoundController.instance.sound_achievement, "no achievement sound with " + title);
            }
            float y = Rig.eulerAngles.y;
            EngineHost.Step();
            // DeltaAngle gives the signed change wrapped across 360°, so yaw accumulates without
            // jumps.
            turned += Mathf.DeltaAngle(y, Rig.eulerAngles.y);
        }
        // The camera must turn on average 1 to 10 degrees per second over the 20 s.
        Assert.InRange(turned / 20, 1, 10);
        int complete = popups.IndexOf("Course Complete! (Easy)");
        // Course Complete must appear, and Course Par must come after it.
        Assert.True(complete >= 0 && popups.IndexOf("Course Par (Easy)") > complete, "popups: " + string.Join(" | ", popups));
        Assert.Contains(44, BadgeSelectorController.instance.badgeSelectors.Select(b => b.badgeIndex));

        Assert.Equal("Pick a display name and badge", Text("DisplayNameTitle"));
        // The round total is stored as this week's best for difficulty 1.
        Assert.Equal(total, LocalScoresController.GetScore(week, 1));
        Assert.Equal("Best: " + total, UIController.instance.highScore.text);
        Do("type NameInput Ace", "tap ConfirmName");
        Assert.Equal(total.ToString(), Text("CurrentScore"));

        Do("tap Home", "wait 3");
        Restart("home");
        Assert.Equal(1, AchievementController.GetProgress(Ach.COMPLETE_EASY));
        // Both the achievement and badge 44 must survive a restart.
        Assert.Contains(44, BadgeSelectorController.instance.badgeSelectors.Select(b => b.badgeIndex));
    }

    [Fact]
    public void TheCameraFollowsPinchZoomsWithin14To30AndTwistTurns()
    {
        NoTutorial();
        Start("game");
        Shoot(Vector3.forward, 8);
        // The rig must sit exactly on the ball after the shot.
        Assert.True(TheBall.transform.position.z > 1 && Rig.position == TheBall.transform.position, "the camera does not follow the ball");
        Camera cam = TouchController.instance.gameCamera;
        // Spreading from 200 to 1200 zooms in to the lower bound 14; pinching from 1200 to 100
        // zooms out to the upper bound 30; the camera size eases toward each within 4 s.
        Do("pinch 200 1200", "wait 4");
        Assert.Equal(14, Game.cameraFollow.zoom);
        Assert.InRange(cam.orthographicSize, 14, 14.5f);
        Do("pinch 1200 100", "wait 4");
        Assert.Equal(30, Game.cameraFollow.zoom);
        Assert.InRange(cam.orthographicSize, 29.5f, 30);
        Do("twist 90", "wait 2");
        Assert.InRange(Rig.eulerAngles.y, 88, 92);
        // Camera gestures add no strokes; only the one shot counts.
        Assert.Equal(1, Round.GetStrokes());
    }

    [Fact]
    public void TheFirstPlayTutorialShowsOneMessageAtATimeAndEndsWithGetGood()
    {
        // The tutorial pref is not set here, so the tutorial runs.
        Start("game");
        for (int n = 1; n <= 4; n++)
        {
            Ready();
            // Exactly one line of the screen dump may start with "Tutorial", and its name must be
            // TutorialN for this step.
            Assert.Equal(new[] { "Tutorial" + n }, Show().Split('\n').Where(l => l.StartsWith("Tutorial")).Select(l => l.Split(':')[0]));
            Shoot(Vector3.forward, 5);
        }
        Ready();
        Assert.DoesNotContain("Tutorial", Show());
        Assert.True(TutorialController.IsTutorialCompleted());
        Assert.Equal("Get Good", Text("AchievementUnlockedTitle"));
        // Finishing the tutorial also unlocks badge 42.
        Assert.True(AchievementController.IsBadgeUnlocked(42));
    }
}
