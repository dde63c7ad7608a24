/*
 * Singleton kept alive across scene loads. It holds the current mode, scene and GameState and
 * performs the scene switches. Awake keeps the first instance and registers the save, achievement
 * and badge keys with SafePlayerPrefs. It then runs the version check and the rank checks. Saved
 * games are JSON strings in PlayerPrefs, with separate keys for normal and infinite mode.
 * SaveGame, LoadGame and HasSavedGame pick the key from mode, so mode must be set before calling
 * them. The transition overlay is faded with DOTween.
 */
using DG.Tweening;
using UnityEngine;
using UnityEngine.SceneManagement;
using System.Collections.Generic;
using UnityEngine.UI;

public class GameMaster : MonoBehaviour
{
    public static int VERSION = 1;
    public static GameMaster instance;

    public static string SCENE_GAME = "game";
    public static string SCENE_HOME = "home";
    public static string SCENE_LEVEL_SELECT = "levelSelect";

    /// <summary>
    /// Created over four PlayerPrefs keys. Save is called after writes to them, and HasBeenEdited
    /// is checked before a saved game is loaded.
    /// </summary>
    private SafePlayerPrefs spp;

    public GameState currentGame;

    public Mode mode;
    public Scene scene;

    public enum Mode { NORMAL, INFINITE };
    public enum Scene { HOME, LEVEL_SELECT, GAME };

    public Image transitionOverlay;
    public List<Color> transitionOverlayColors;

    private void Awake()
    {
        // The first instance becomes the shared one. A later one destroys its own game object.
        if(instance == null)
        {
            instance = this;
        }
        else if(instance != this)
        {
            Destroy(gameObject);
        }

        DontDestroyOnLoad(gameObject);

        spp = new SafePlayerPrefs(new string[] { PlayerPrefsKeys.GAME_STATE_INFINITE,
                                                 PlayerPrefsKeys.GAME_STATE,
                                                 PlayerPrefsKeys.ACHIEVEMENTS_KEY,
                                                 PlayerPrefsKeys.BADGES_KEY});

        TimeController.AwakeCurrentInterval();
        CheckVersionUpdate();

        CheckLastWeeksRanks();
    }

    private void CheckVersionUpdate()
    {
        // With no stored VERSION, badges and the selected badge are deleted, rebuilt from
        // completed achievements and saved. VERSION is stored afterwards. On later runs only a
        // differing number is overwritten.
        if (!PlayerPrefs.HasKey(PlayerPrefsKeys.VERSION))
        {
            PlayerPrefs.DeleteKey(PlayerPrefsKeys.BADGES_KEY);
            PlayerPrefs.DeleteKey(PlayerPrefsKeys.SELECTED_BADGE_KEY);
            SyncBadgesWithAchievements();
            spp.Save(); //save new badges and selected badge

            PlayerPrefs.SetInt(PlayerPrefsKeys.VERSION, VERSION);
        }
        else
        {
            int version = PlayerPrefs.GetInt(PlayerPrefsKeys.VERSION);
            if (VERSION != version)
            {
                PlayerPrefs.SetInt(PlayerPrefsKeys.VERSION, VERSION);
            }
        }
    }

    /// <summary>
    /// Unlocks the badge of every completed achievement.
    /// </summary>
    private void SyncBadgesWithAchievements()
    {
        List<AchievementController.Achievement> achievements = AchievementController.GetAchievements();
        foreach (AchievementController.Achievement achievement in achievements)
        {
            if(achievement.IsCompleted())
            {
                AchievementController.UnlockBadge(achievement.badge);
            }
        }
    }

    /// <summary>
    /// Deletes both saved games, the achievements, the badges and the selected badge.
    /// </summary>
    private void ResetDebug()
    {
        PlayerPrefs.DeleteKey(PlayerPrefsKeys.GAME_STATE);
        PlayerPrefs.DeleteKey(PlayerPrefsKeys.GAME_STATE_INFINITE);
        PlayerPrefs.DeleteKey(PlayerPrefsKeys.ACHIEVEMENTS_KEY);
        PlayerPrefs.DeleteKey(PlayerPrefsKeys.BADGES_KEY);
        PlayerPrefs.DeleteKey(PlayerPrefsKeys.SELECTED_BADGE_KEY);
    }

    /// <summary>
    /// Checks the rank for difficulties 1, 2 and 3.
    /// </summary>
    private void CheckLastWeeksRanks()
    {
        HighScoreService.CheckRank(1);
        HighScoreService.CheckRank(2);
        HighScoreService.CheckRank(3);
    }

    public static Mode GetMode()
    {
        return instance.mode;
    }

    public static Scene GetScene()
    {
        return instance.scene;
    }

    /// <summary>
    /// Deletes the normal saved game only and leaves the infinite save untouched. It then notifies
    /// the active scene. In the game scene only a normal round is expired.
    /// </summary>
    public static void IntervalRollover()
    {
        ClearSavedGame();
        switch (instance.scene)
        {
            case Scene.HOME:
                HomeController.IntervalRollover();
                break;
            case Scene.LEVEL_SELECT:
                LevelSelectController.IntervalRollover();
                break;
            case Scene.GAME:
                if (GetMode() != Mode.INFINITE)
                {
                    UIController.GameExpired();
                }
                break;
            default:
                break;
        }
    }

    /// <summary>
    /// With no instance it loads the home scene and returns a throwaway difficulty-1 state that is
    /// stored nowhere. Otherwise it creates the state on first use.
    /// </summary>
    public static GameState CurrentGame()
    {
        if(instance == null)
        {
            SceneManager.LoadScene(SCENE_HOME);            
            return new GameState(1, TimeController.GetCurrentInterval());
        }
        if (instance.currentGame == null)
        {
            instance.currentGame = new GameState(1, TimeController.GetCurrentInterval());
        }
        return instance.currentGame;
    }

    /// <summary>
    /// Mode is set before LoadGame so the infinite key is read.
    /// </summary>
    public static void Infinite()
    {
        instance.mode = Mode.INFINITE;
        instance.scene = Scene.GAME;

        AchievementController.SaveAchievementsExternal();

        instance.currentGame = LoadGame();
        SceneManager.LoadScene(SCENE_GAME);
    }

    /// <summary>
    /// Any difficulty outside 1 to 3 becomes 1, so both 0 and 4 give 1. The new state is not saved
    /// here.
    /// </summary>
    public static void NewGame(int difficulty)
    {
        if(difficulty < 1 || difficulty > 3)
        {
            difficulty = 1;
        }

        instance.mode = Mode.NORMAL;
        instance.scene = Scene.GAME;

        AchievementController.SaveAchievementsExternal();

        instance.currentGame = new GameState(difficulty, TimeController.GetCurrentInterval());
        SceneManager.LoadScene(SCENE_GAME);
    }

    /// <summary>
    /// Sets NORMAL before LoadGame so the normal save is read. The music is chosen from the loaded
    /// difficulty.
    /// </summary>
    public static void Resume()
    {
        instance.mode = Mode.NORMAL;
        instance.scene = Scene.GAME;
        instance.currentGame = LoadGame();
        AchievementController.SaveAchievementsExternal();

        if (instance.currentGame.difficulty == 3)
        {
            MusicController.PlayMusic(MusicController.Music.ICE);
        }
        else if (instance.currentGame.difficulty == 2)
        {
            MusicController.PlayMusic(MusicController.Music.FOREST);
        }
        else
        {
            //easy and inf resume on easy
            MusicController.PlayMusic(MusicController.Music.TROPICAL);
        }

        SceneManager.LoadScene(SCENE_GAME);
    }

    public static void Home()
    {
        instance.mode = Mode.NORMAL;
        instance.scene = Scene.HOME;

        AchievementController.SaveAchievementsExternal();

        SceneManager.LoadScene(SCENE_HOME);
        GameMaster.FadeTransitionOverlayOut(0.5f);
    }

    public static void LevelSelect()
    {
        instance.mode = Mode.NORMAL;
        instance.scene = Scene.LEVEL_SELECT;

        AchievementController.SaveAchievementsExternal();

        SceneManager.LoadScene(SCENE_LEVEL_SELECT);
    }

    /// <summary>
    /// Writes the state as JSON under the key for the current mode, then calls spp.Save.
    /// </summary>
    public static void SaveGame(GameState gameState)
    {
        if(instance.mode == Mode.NORMAL)
        {
            string json = JsonUtility.ToJson(gameState);
            PlayerPrefs.SetString(PlayerPrefsKeys.GAME_STATE, json);
            instance.spp.Save();
        }
        else if(instance.mode == Mode.INFINITE)
        {
            string json = JsonUtility.ToJson(gameState);
            PlayerPrefs.SetString(PlayerPrefsKeys.GAME_STATE_INFINITE, json);
            instance.spp.Save();
        }
    }

    /// <summary>
    /// Returns a new difficulty-1 state unless a save exists and spp reports no edit. In normal
    /// mode an edited save is also deleted. In infinite mode it is left in place. A loaded state
    /// always has mulliganAvailable cleared.
    /// </summary>
    public static GameState LoadGame()
    {
        GameState output = new GameState(1, TimeController.GetCurrentInterval());

        Debug.Log("LOADING " + instance.mode);

        if(instance.mode == Mode.NORMAL)
        {
            if (HasSavedGame() && !instance.spp.HasBeenEdited())
            {
                string gameStateJson = PlayerPrefs.GetString(PlayerPrefsKeys.GAME_STATE);
                output = JsonUtility.FromJson<GameState>(gameStateJson);
                output.mulliganAvailable = false;
            }
            else if(instance.spp.HasBeenEdited())
            {
                ClearSavedGame();
            }
        }
        else if(instance.mode == Mode.INFINITE)
        {
            if (HasSavedGame() && !instance.spp.HasBeenEdited())
            {
                string gameStateJson = PlayerPrefs.GetString(PlayerPrefsKeys.GAME_STATE_INFINITE);
                output = JsonUtility.FromJson<GameState>(gameStateJson);
                output.mulliganAvailable = false;
            }
        }

        return output;
    }

    public static bool HasSavedGame()
    {
        if (instance.mode == Mode.NORMAL)
        {
            return PlayerPrefs.HasKey(PlayerPrefsKeys.GAME_STATE);
        }
        else if (instance.mode == Mode.INFINITE)
        {
            return PlayerPrefs.HasKey(PlayerPrefsKeys.GAME_STATE_INFINITE);
        }

        return false;
    }

    /// <summary>
    /// Deletes the normal-mode key only.
    /// </summary>
    public static void ClearSavedGame()
    {
        PlayerPrefs.DeleteKey(PlayerPrefsKeys.GAME_STATE);
        instance.spp.Save();
    }

    /// <summary>
    /// Reads the infinite save whatever the current mode and without the edit check. Returns 1 when
    /// there is none.
    /// </summary>
    public static int GetInfiniteHole()
    {
        if (PlayerPrefs.HasKey(PlayerPrefsKeys.GAME_STATE_INFINITE))
        {
            string gameStateJson = PlayerPrefs.GetString(PlayerPrefsKeys.GAME_STATE_INFINITE);
            GameState tempSavedGame = JsonUtility.FromJson<GameState>(gameStateJson);

            return tempSavedGame.hole;
        }

        return 1;
    }

    /// <summary>
    /// colorIndex must be within transitionOverlayColors.
    /// </summary>
    public static void FadeTransitionOverlayIn(int colorIndex, float time)
    {
        instance.transitionOverlay.gameObject.SetActive(true);
        instance.transitionOverlay.DOColor(instance.transitionOverlayColors[colorIndex], time);
    }

    /// <summary>
    /// Fades alpha to 0 and then deactivates the overlay through DisableOverlay.
    /// </summary>
    public static void FadeTransitionOverlayOut(float time)
    {
        Color c = instance.transitionOverlay.color;
        c.a = 0;
        instance.transitionOverlay.DOColor(c, time).OnComplete(instance.DisableOverlay);
    }

    /// <summary>
    /// Applies the chosen colour at zero alpha, so the overlay stays invisible until it is faded
    /// in.
    /// </summary>
    public static void SetTransitionColor(int colorIndex)
    {
        Color c = instance.transitionOverlayColors[colorIndex];
        c.a = 0;
        instance.transitionOverlay.color = c;
    }

    public void DisableOverlay()
    {
        transitionOverlay.gameObject.SetActive(false);
    }

    public static void SetMasterVolume(float volume)
    {
        AudioListener.volume = volume;
    }
}
