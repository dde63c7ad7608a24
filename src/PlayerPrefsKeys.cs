/*
 * Holds the string names under which settings, progress and score data are saved in PlayerPrefs;
 * MusicController, SoundController and SettingsController read and write through these fields.
 * Changing a value leaves data saved under the old name unreachable, because lookups match the
 * string exactly.
 */
using DG.Tweening;
using UnityEngine;

///<summary>
/// Store all keys used by the Unity Engine Player Preferences data store
///</summary>
public class PlayerPrefsKeys : MonoBehaviour {

    public static string VERSION = "version";
    public static string PREVIOUS_INTERVAL = "previousInterval";

    public static string GAME_STATE = "gameState";
    public static string GAME_STATE_INFINITE = "gameStateInfinite";

    public static string ACHIEVEMENTS_KEY = "achievements";

    public static string BADGES_KEY = "badges";
    public static string SELECTED_BADGE_KEY = "selectedBadge";

    public static string SETTINGS_MUTE_MUSIC = "muteMusic";
    public static string SETTINGS_MUTE_SOUND = "muteSound";

    public static string SETTINGS_PERFORMANCE_MODE = "performanceMode";
    public static string SETTINGS_MASTER_VOLUME = "masterVolume";

    public static string TUTORIAL_GAME = "tutorialGame";
    public static string TUTORIAL_MULLIGAN = "tutorialMulligan";
    public static string RATED = "rated";

    public static string LOCAL_SCORE = "localScore";
    public static string SAFE_CHECKSUM = "safeChecksum";
}
