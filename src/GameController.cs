/*
 * Runs a round in the game scene, one hole at a time. It loads a course, animates it into place
 * and hands control to the player. It then counts strokes and mulligans, and once the ball is
 * holed it sinks the course and loads the next one or ends the game. The transitions are a chain
 * of coroutines, each started by the one before it after a delay: BallHole, DropLevel, LoadLevel,
 * FinishLoadLevel, RaiseLevel, StartPlay. Start enters the chain at LoadLevelInitial. All progress
 * lives in the GameState from GameMaster.CurrentGame, which is saved after each stroke, each
 * mulligan and each level load.
 */
using DG.Tweening;
using System.Collections;
using UnityEngine;

public class GameController : MonoBehaviour
{
    public LevelBuilder levelBuilder;
    public Ball ball;
    public CameraFollow cameraFollow;
    /// <summary>
    /// Point the finished course sinks to in DropLevel. RaiseLevel then tweens the newly built
    /// course to the origin.
    /// </summary>
    public static Vector3 COURSE_SPAWN = new Vector3(0, -35, 0);
    public GameObject background_water;
    public GameObject background_reflections;
    public GameObject background_gradient;

    /// <summary>
    /// Cleared in BallHole when the ball is holed and set again only at the end of StartPlay.
    /// </summary>
    public bool playerControl;
    /// <summary>
    /// Par of the current hole, copied from levelBuilder.par in LoadCurrentLevel and passed to the
    /// stroke display.
    /// </summary>
    public int par;

    /// <summary>
    /// Root of the course now in the scene. It is tweened down, destroyed and replaced by
    /// LoadCurrentLevel on every hole.
    /// </summary>
    private Transform courseParent;

    // Use this for initialization
    void Start()
    {
        // Global DOTween setting that applies to every tween here that does not pass its own
        // overshoot or amplitude. The elastic raise in RaiseLevel passes its own.
        DOTween.defaultEaseOvershootOrAmplitude = 0.1f;

        UIController.SetHole(GameMaster.CurrentGame().hole);
        // The initial variant of the load chain also tweens the ball to the saved ballLocation, so
        // a resumed game puts the ball back where it was.
        StartCoroutine(LoadLevelInitial(0f));

        UIController.SetHighScore(LocalScoresController.GetScore(GameMaster.CurrentGame().interval, GameMaster.CurrentGame().difficulty));
        UIController.SetCourseName(CourseNameGenerator.GetCourseName(GameMaster.CurrentGame().interval, GameMaster.CurrentGame().difficulty));

        // The mulligan button starts disabled and is enabled only by StartPlay or Stroke.
        UIController.SetMulligan(false, GameMaster.CurrentGame().mulligansRemaining);
    }

    private void Update()
    {
    }

    /// <summary>
    /// Reads the stroke and par counts at hole - 1 before DropLevel calls IncrementHole, so the
    /// index still points at the hole just finished.
    /// </summary>
    public void BallHole()
    {
        playerControl = false;

        {   // Achievements
            AchievementController.ProgressAchievement(AchievementController.AchievementEnum.HOLES_100, 1);

            int strokesOnHole = GameMaster.CurrentGame().strokes[GameMaster.CurrentGame().hole - 1];
            int parOnHole = GameMaster.CurrentGame().par[GameMaster.CurrentGame().hole - 1];

            // Example: 3 strokes on a par 5 gives -2, which progresses EAGLE. Results outside -4
            // to 1 progress none of these.
            int offPar = strokesOnHole - parOnHole;

            // Counts in addition to the switch below. For example, one stroke on a par 3 also
            // progresses EAGLE.
            if (strokesOnHole == 1)
            {
                AchievementController.ProgressAchievement(AchievementController.AchievementEnum.HOLE_IN_ONE, 1);
            }

            switch(offPar)
            {
                case -4:
                    AchievementController.ProgressAchievement(AchievementController.AchievementEnum.CONDOR, 1);
                    break;
                case -3:
                    AchievementController.ProgressAchievement(AchievementController.AchievementEnum.ALBATROSS, 1);
                    break;
                case -2:
                    AchievementController.ProgressAchievement(AchievementController.AchievementEnum.EAGLE, 1);
                    break;
                case -1:
                    AchievementController.ProgressAchievement(AchievementController.AchievementEnum.BIRDIE, 1);
                    break;
                case 0:
                    AchievementController.ProgressAchievement(AchievementController.AchievementEnum.PAR, 1);
                    break;
                case 1:
                    AchievementController.ProgressAchievement(AchievementController.AchievementEnum.BOGEY, 1);
                    break;
            }
            // Only the highest threshold reached is progressed. For example, completing hole 120
            // progresses INFINITE_100 only.
            if (GameMaster.GetMode() == GameMaster.Mode.INFINITE)
            {
                if (GameMaster.CurrentGame().hole >= 1000)
                {
                    AchievementController.ProgressAchievement(AchievementController.AchievementEnum.INFINITE_1000, 1);
                }
                else if (GameMaster.CurrentGame().hole >= 500)
                {
                    AchievementController.ProgressAchievement(AchievementController.AchievementEnum.INFINITE_500, 1);
                }
                else if (GameMaster.CurrentGame().hole >= 100)
                {
                    AchievementController.ProgressAchievement(AchievementController.AchievementEnum.INFINITE_100, 1);
                }
                else if (GameMaster.CurrentGame().hole >= 50)
                {
                    AchievementController.ProgressAchievement(AchievementController.AchievementEnum.INFINITE_50, 1);
                }
                else if (GameMaster.CurrentGame().hole >= 10)
                {
                    AchievementController.ProgressAchievement(AchievementController.AchievementEnum.INFINITE_10, 1);
                }
                else if (GameMaster.CurrentGame().hole >= 5)
                {
                    AchievementController.ProgressAchievement(AchievementController.AchievementEnum.INFINITE_5, 1);
                }
            }
        }

        // In normal mode hole 18 is the last. It gets a 4 second delay, and DropLevel then reaches
        // EndGame because hole is not below 18.
        if ((GameMaster.GetMode() == GameMaster.Mode.NORMAL && GameMaster.CurrentGame().hole == 18))
        {
            cameraFollow.GameEnd();
            StartCoroutine(DropLevel(4f));
            UIController.DisableGamePanel();
        }
        else
        {
            cameraFollow.HoleEnd();
            StartCoroutine(DropLevel(0.5f));
        }

        // Disables the mulligan button and closes any open confirm dialog once the ball is holed.
        UIController.SetMulligan(false, GameMaster.CurrentGame().mulligansRemaining);
        UIController.CloseMulliganConfirm();
    }

    /// <summary>
    /// After waitTime it disables the ball and logs the hole. It then either advances to the next
    /// hole or ends the game.
    /// </summary>
    private IEnumerator DropLevel(float waitTime)
    {
        yield return new WaitForSeconds(waitTime);

        ball.Disable();

        if (GameMaster.GetMode() != GameMaster.Mode.INFINITE)
        {
            Analytics.LogHoleComplete(TimeController.GetCurrentInterval(), GameMaster.CurrentGame().difficulty, GameMaster.CurrentGame().hole, GameMaster.CurrentGame().GetStrokes());
        }
        else
        {
            // Infinite mode logs interval and difficulty as 0.
            Analytics.LogHoleComplete(0, 0, GameMaster.CurrentGame().hole, GameMaster.CurrentGame().GetStrokes());
        }

        // Infinite mode never reaches EndGame from here.
        if (GameMaster.GetMode() == GameMaster.Mode.INFINITE || GameMaster.CurrentGame().hole < 18)
        {
            // Must run before LoadLevel. LoadCurrentLevel builds the course from hole, and SetPar
            // writes par[hole - 1], which exists only after IncrementHole has grown the arrays.
            GameMaster.CurrentGame().IncrementHole();
            UIController.SetHole(GameMaster.CurrentGame().hole);

            UIController.ShowHole();

            UIController.ShowLoadingIndicator(true);

            // The sink and the LoadLevel delay both last 2 seconds, so the old course is destroyed
            // as it reaches COURSE_SPAWN.
            courseParent.transform.DOMove(COURSE_SPAWN, 2).SetEase(Ease.InQuad);
            StartCoroutine(LoadLevel(2f));
        }
        else
        {
            EndGame();
        }
    }

    /// <summary>
    /// Replaces the sunk course with the one for the current hole, saves, fades the overlay out and
    /// continues the chain.
    /// </summary>
    private IEnumerator LoadLevel(float waitTime)
    {
        yield return new WaitForSeconds(waitTime);

        if (courseParent != null)
        {
            // Destroy takes effect at the end of the frame, so the course is deactivated first to
            // hide it at once.
            courseParent.gameObject.SetActive(false);
            GameObject.Destroy(courseParent.gameObject);
        }
        // Passing false makes LoadCurrentLevel shift the ball by the change in water height.
        LoadCurrentLevel(false);

        // This save stores the par that SetPar wrote for the new hole.
        GameMaster.SaveGame(GameMaster.CurrentGame());

        GameMaster.FadeTransitionOverlayOut(1);

        StartCoroutine(FinishLoadLevel(0f));
    }

    /// <summary>
    /// Same steps as LoadLevel, but it passes initial as true, so the ball is not shifted. It also
    /// moves the ball to the saved ballLocation over 1 second.
    /// </summary>
    private IEnumerator LoadLevelInitial(float waitTime)
    {
        yield return new WaitForSeconds(waitTime);

        if(courseParent != null)
        {
            courseParent.gameObject.SetActive(false);
            GameObject.Destroy(courseParent.gameObject);
        }
        LoadCurrentLevel(true);
        ball.transform.DOMove(GameMaster.CurrentGame().ballLocation, 1).SetEase(Ease.InOutSine);
        GameMaster.SaveGame(GameMaster.CurrentGame());

        GameMaster.FadeTransitionOverlayOut(1);

        StartCoroutine(FinishLoadLevel(0f));
    }

    /// <summary>
    /// Zero-delay step whose only job is to start RaiseLevel.
    /// </summary>
    private IEnumerator FinishLoadLevel(float waitTime)
    {
        yield return new WaitForSeconds(waitTime);

        float raiseLevelTime = 0f;
        StartCoroutine(RaiseLevel(raiseLevelTime));
    }

    /// <summary>
    /// For 3 seconds it turns the camera back to zero rotation, zooms out to maxZoom, moves the
    /// ball to ballLocation and raises the course to the origin. StartPlay begins after raiseTime
    /// plus pauseTime, which is 3 seconds.
    /// </summary>
    private IEnumerator RaiseLevel(float waitTime)
    {
        yield return new WaitForSeconds(waitTime);

        float cameraResetTime = 3;
        float raiseTime = 3;
        float pauseTime = 0f;

        UIController.ShowLoadingIndicator(false);

        cameraFollow.rotationReference.transform.DORotate(Vector3.zero, cameraResetTime).SetEase(Ease.InOutQuad);
        DOTween.To(() => cameraFollow.zoom, x => cameraFollow.zoom = x, cameraFollow.maxZoom, cameraResetTime).SetEase(Ease.InOutQuad);

        // After IncrementHole, ballLocation is Ball.spawnPosition. On the first load it is the
        // saved position.
        ball.transform.DOMove(GameMaster.CurrentGame().ballLocation, cameraResetTime).SetEase(Ease.InOutQuad);

        // Passes amplitude 0.05 and period 3, overriding the global 0.1 set in Start.
        courseParent.transform.DOMove(Vector3.zero, raiseTime).SetEase(Ease.OutElastic, 0.05f, 3);

        StartCoroutine(StartPlay(raiseTime + pauseTime));
    }

    /// <summary>
    /// Resets the ball and camera, returns control to the player, shows the stroke count and
    /// enables the mulligan button if a mulligan is available.
    /// </summary>
    private IEnumerator StartPlay(float waitTime)
    {
        yield return new WaitForSeconds(waitTime);

        ball.Reset();
        ball.cameraFollow.Reset();

        playerControl = true;

        UIController.ShowStrokes();

        UIController.SetMulligan(GameMaster.CurrentGame().IsMulliganAvailable(), GameMaster.CurrentGame().mulligansRemaining);
    }

    /// <summary>
    /// Reached from DropLevel after the final hole of a normal game.
    /// </summary>
    public void EndGame()
    {
        int totalStrokes = GameMaster.CurrentGame().TotalStrokes();

        Analytics.LogCourseComplete(TimeController.GetCurrentInterval(), GameMaster.CurrentGame().difficulty, totalStrokes);

        // The appended stroke and par entries start at 0, so the totals used below stay the same.
        GameMaster.CurrentGame().IncrementHole();
        UIController.SetCurrentScore(totalStrokes);

        UIController.SetScoreCard(GameMaster.CurrentGame());
        UIController.SetEnd(true);

        // SubmitScore returns true for a new best. The label is refreshed 2 seconds later with the
        // stored score.
        bool newBest = LocalScoresController.SubmitScore(GameMaster.CurrentGame().interval, GameMaster.CurrentGame().difficulty, totalStrokes);
        if (newBest)
        {
            StartCoroutine(UpdateHighScore(2f));
        }

        {   // Achievements
            AchievementController.ProgressAchievement(AchievementController.AchievementEnum.GAMES_100, 1);

            // A score of -1 means the course was not played. Each earlier interval is checked only
            // if every later one has all three difficulties, and these checks use the current
            // interval rather than the game's. Example: all three courses in this interval and the
            // previous one, but not two back, progresses ALL_COURSES and ALL_COURSES_TWO_WEEKS
            // only.
            if(LocalScoresController.GetScore(TimeController.GetCurrentInterval(), 1) != -1 &&
                LocalScoresController.GetScore(TimeController.GetCurrentInterval(), 2) != -1 &&
                LocalScoresController.GetScore(TimeController.GetCurrentInterval(), 3) != -1
                )
            {
                AchievementController.ProgressAchievement(AchievementController.AchievementEnum.ALL_COURSES, 1);

                if (LocalScoresController.GetScore(TimeController.GetCurrentInterval() - 1, 1) != -1 &&
                    LocalScoresController.GetScore(TimeController.GetCurrentInterval() - 1, 2) != -1 &&
                    LocalScoresController.GetScore(TimeController.GetCurrentInterval() - 1, 3) != -1
                    )
                {
                    AchievementController.ProgressAchievement(AchievementController.AchievementEnum.ALL_COURSES_TWO_WEEKS, 1);

                    if (LocalScoresController.GetScore(TimeController.GetCurrentInterval() - 2, 1) != -1 &&
                        LocalScoresController.GetScore(TimeController.GetCurrentInterval() - 2, 2) != -1 &&
                        LocalScoresController.GetScore(TimeController.GetCurrentInterval() - 2, 3) != -1
                        )
                    {
                        AchievementController.ProgressAchievement(AchievementController.AchievementEnum.ALL_COURSES_THREE_WEEKS, 1);

                        if (LocalScoresController.GetScore(TimeController.GetCurrentInterval() - 3, 1) != -1 &&
                            LocalScoresController.GetScore(TimeController.GetCurrentInterval() - 3, 2) != -1 &&
                            LocalScoresController.GetScore(TimeController.GetCurrentInterval() - 3, 3) != -1
                            )
                        {
                            AchievementController.ProgressAchievement(AchievementController.AchievementEnum.ALL_COURSES_FOUR_WEEKS, 1);
                        }
                    }
                }
            }

            // The par achievement counts when total strokes are at or under total par. Example: 72
            // strokes on a par 72 course qualifies.
            switch (GameMaster.CurrentGame().difficulty)
            {
                case 1:
                    AchievementController.ProgressAchievement(AchievementController.AchievementEnum.COMPLETE_EASY, 1);
                    if(totalStrokes <= GameMaster.CurrentGame().TotalPar())
                    {
                        AchievementController.ProgressAchievement(AchievementController.AchievementEnum.PAR_EASY, 1);
                    }
                    break;
                case 2:
                    AchievementController.ProgressAchievement(AchievementController.AchievementEnum.COMPLETE_MEDIUM, 1);
                    if (totalStrokes <= GameMaster.CurrentGame().TotalPar())
                    {
                        AchievementController.ProgressAchievement(AchievementController.AchievementEnum.PAR_MEDIUM, 1);
                    }
                    break;
                case 3:
                    AchievementController.ProgressAchievement(AchievementController.AchievementEnum.COMPLETE_HARD, 1);
                    if (totalStrokes <= GameMaster.CurrentGame().TotalPar())
                    {
                        AchievementController.ProgressAchievement(AchievementController.AchievementEnum.PAR_HARD, 1);
                    }
                    break;
            }

            BadgeSelectorController.RebuildBadges();
        }
    }

    private IEnumerator UpdateHighScore(float waitTime)
    {
        yield return new WaitForSeconds(waitTime);

        UIController.SetHighScore(LocalScoresController.GetScore(GameMaster.CurrentGame().interval, GameMaster.CurrentGame().difficulty));
    }

    /// <summary>
    /// Builds the course for the current hole, records its par, and updates the UI. It then moves
    /// the water, gradient and reflection backgrounds to just above the course's minY.
    /// </summary>
    public void LoadCurrentLevel(bool initial)
    {
        courseParent = levelBuilder.LoadLevel( GameMaster.CurrentGame().interval, GameMaster.CurrentGame().difficulty, GameMaster.CurrentGame().hole);
        ColorController.SetColor(GameMaster.CurrentGame().difficulty);

        par = levelBuilder.par;
        // Writes par[hole - 1], which must already exist in the GameState arrays.
        GameMaster.CurrentGame().SetPar(par);

        MeshRenderer[] meshRenderers = courseParent.GetComponentsInChildren<MeshRenderer>();
        foreach (Renderer m in meshRenderers)
        {
            // Turns off reflection and light probes on every mesh renderer of the course.
            m.reflectionProbeUsage = UnityEngine.Rendering.ReflectionProbeUsage.Off;
            m.lightProbeUsage = UnityEngine.Rendering.LightProbeUsage.Off;
        }

        UIController.SetPar(par);

        UIController.SetStrokes(GameMaster.CurrentGame().GetStrokes(), par);
        UIController.SetScoreCard(GameMaster.CurrentGame());

        {  // Water
            // Old water height, used below to work out how far the ball must move.
            Vector3 prevPos = background_water.transform.position;

            background_gradient.transform.position = new Vector3(0, levelBuilder.minY + 1, 0);
            background_water.transform.position = new Vector3(0, levelBuilder.minY + 1, 0);
            background_reflections.transform.position = new Vector3(0, levelBuilder.minY + 0.75f, 0);

            // Example: minY going from 2 to 5 moves the water from 3 to 6, so the ball is raised
            // by 3.
            if (!initial)
            {
                float yAdjust = background_water.transform.position.y - prevPos.y;
                ball.transform.position += new Vector3(0, yAdjust, 0);
            }
        }

        // Passes the new course's minY on to the ball.
        ball.minY = levelBuilder.minY;
    }

    /// <summary>
    /// Opens the confirm dialog only when a mulligan can be taken.
    /// </summary>
    public void RequestMulligan()
    {
        if (GameMaster.CurrentGame().IsMulliganAvailable())
        {
            UIController.OpenMulliganConfirm();
        }
    }

    /// <summary>
    /// Shows an ad only if a mulligan is available. The stroke rollback itself is in Mulligan,
    /// which this method does not call.
    /// </summary>
    public void ConfirmMulligan()
    {
        if (GameMaster.CurrentGame().IsMulliganAvailable())
        {
            AdController.ShowAd();
        }

        UIController.CloseMulliganConfirm();
        UIController.SetPanel(UIController.Panel.GAME);
    }

    public void CloseMulligan()
    {
        UIController.CloseMulliganConfirm();
    }

    /// <summary>
    /// Undoes the last stroke. Example: 4 strokes and 2 mulligans left becomes 3 strokes and 1
    /// left, with no further mulligan until Stroke sets mulliganAvailable again.
    /// </summary>
    public void Mulligan()
    {
        if (GameMaster.CurrentGame().IsMulliganAvailable())
        {
            GameMaster.CurrentGame().mulliganAvailable = false;
            GameMaster.CurrentGame().mulligansRemaining--;
            GameMaster.CurrentGame().strokes[GameMaster.CurrentGame().hole - 1]--;

            // lastBallLocation is set in Stroke, so the ball returns to where the undone stroke
            // was taken.
            ball.transform.position = GameMaster.CurrentGame().lastBallLocation;

            GameMaster.SaveGame(GameMaster.CurrentGame());
            ball.Reset();

            UIController.SetMulligan(GameMaster.CurrentGame().IsMulliganAvailable(), GameMaster.CurrentGame().mulligansRemaining);
            UIController.SetStrokes(GameMaster.CurrentGame().GetStrokes(), par);

            // Every mulligan progresses all three counters by one.
            AchievementController.ProgressAchievement(AchievementController.AchievementEnum.MULLIGAN_1, 1);
            AchievementController.ProgressAchievement(AchievementController.AchievementEnum.MULLIGAN_10, 1);
            AchievementController.ProgressAchievement(AchievementController.AchievementEnum.MULLIGAN_50, 1);
        }
    }

    public void RequestStuck()
    {
        Stuck();
    }

    /// <summary>
    /// Moves the ball to the spawn point without adding a stroke and without saving.
    /// </summary>
    public void Stuck()
    {
        ball.transform.position = Ball.spawnPosition;
        ball.Reset();
    }

    /// <summary>
    /// Records ballPosition as both the mulligan return point and the saved position, then saves
    /// after every stroke.
    /// </summary>
    public void Stroke(Vector3 ballPosition)
    {
        GameMaster.CurrentGame().IncrementStroke();
        GameMaster.CurrentGame().mulliganAvailable = true;
        GameMaster.CurrentGame().lastBallLocation = ballPosition;
        GameMaster.CurrentGame().ballLocation = ballPosition;

        GameMaster.SaveGame(GameMaster.CurrentGame());

        int strokes = GameMaster.CurrentGame().GetStrokes();

        // Progresses on every stroke from the tenth onward, so a hole of 12 strokes progresses it
        // 3 times.
        if (strokes >= 10)
        {
            AchievementController.ProgressAchievement(AchievementController.AchievementEnum.STROKES_HOLE_10, 1);
        }

        UIController.SetStrokes(strokes, par);
        UIController.SetMulligan(GameMaster.CurrentGame().IsMulliganAvailable(), GameMaster.CurrentGame().mulligansRemaining);

        TutorialController.Stroke();
    }

    /// <summary>
    /// Updates only ballLocation. lastBallLocation is left alone, so a mulligan still returns to
    /// the spot where the last stroke was taken.
    /// </summary>
    public void SaveGame(Vector3 ballPosition)
    {
        GameMaster.CurrentGame().ballLocation = ballPosition;
        GameMaster.SaveGame(GameMaster.CurrentGame());
    }

    public Vector3 GetPreviousPosition()
    {
        return GameMaster.CurrentGame().ballLocation;
    }

    public void Reset()
    {
        ball.Reset();
        ball.cameraFollow.Reset();
    }
}
