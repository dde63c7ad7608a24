/*
 * Runs the settings screen. Start restores the saved performance mode, the music label and the
 * master volume from PlayerPrefs. The public methods toggle or adjust those settings, apply them
 * at once and save them again; music muting is handed to MusicController and volume to GameMaster.
 */
using UnityEngine;
using UnityEngine.UI;

public class SettingsController : MonoBehaviour {

    public Slider masterVolumeSlider;

    public Text musicText;
    public Text performanceModeText;

    void Start() {
        SetPerformanceMode(IsPerformanceMode());
        
        if (MusicController.MusicMuted()) {
            musicText.text = "Music: Off";
        }
        else {
            musicText.text = "Music: On";
        }

        masterVolumeSlider.value = GetMasterVolume();
        // The stored volume is also applied to GameMaster on load, so it takes effect without the
        // player touching the slider.
        AdjustMasterVolume();
    }

    public void AdjustMasterVolume() {
        float newVolume = masterVolumeSlider.value;

        GameMaster.SetMasterVolume(masterVolumeSlider.value);

        PlayerPrefs.SetFloat(PlayerPrefsKeys.SETTINGS_MASTER_VOLUME, newVolume);
    }

    public float GetMasterVolume() {
        if (PlayerPrefs.HasKey(PlayerPrefsKeys.SETTINGS_MASTER_VOLUME)) {
            return PlayerPrefs.GetFloat(PlayerPrefsKeys.SETTINGS_MASTER_VOLUME);
        }

        // Default used when nothing has been saved yet.
        return 0.5f;
    }

    public void ToggleMuteMusic() {
        MusicController.MuteMusic(!MusicController.MusicMuted());
        // The label is set from the saved flag after the toggle, so it shows what MuteMusic
        // stored.
        if (MusicController.MusicMuted()) {
            musicText.text = "Music: Off";
        }
        else {
            musicText.text = "Music: On";
        }
    }

    public void TogglePerformanceMode() {
        SetPerformanceMode(!IsPerformanceMode());
    }

    public void SetPerformanceMode(bool performanceMode) {
        if (performanceMode) {
            PlayerPrefs.SetInt(PlayerPrefsKeys.SETTINGS_PERFORMANCE_MODE, 1);
            // Battery saver caps the frame rate at 30 fps; turning it off restores 60.
            Application.targetFrameRate = 30;
            performanceModeText.text = "Battery Saver: On";
        }
        else {
            PlayerPrefs.SetInt(PlayerPrefsKeys.SETTINGS_PERFORMANCE_MODE, 0);
            Application.targetFrameRate = 60;
            performanceModeText.text = "Battery Saver: Off";
        }
    }

    public static bool IsPerformanceMode() {
        if (PlayerPrefs.HasKey(PlayerPrefsKeys.SETTINGS_PERFORMANCE_MODE)) {
            return (PlayerPrefs.GetInt(PlayerPrefsKeys.SETTINGS_PERFORMANCE_MODE) == 1);
        }
        else {
            return false;
        }
    }
}
