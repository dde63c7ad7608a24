/*
 * Plays short UI and achievement sounds through one shared AudioSource, so starting a sound cuts
 * off whichever one is playing. The sound-mute setting is stored in PlayerPrefs as 1 or 0 and
 * reads back as false when the key is absent.
 */
using DG.Tweening;
using UnityEngine;

public class SoundController : MonoBehaviour {

    public static SoundController instance;

    public AudioSource audioSource;

    public AudioClip sound_achievement;
    public AudioClip sound_button;


    public enum Sound { ACHIEVEMENT, BUTTON_DOWN, BUTTON_UP }

    void Awake() {
        // Only the first instance to wake registers; later ones are ignored.
        if (instance == null) instance = this;
    }

    public static void PlaySound(Sound sound) {
        switch(sound) {
            case Sound.ACHIEVEMENT:
                instance.audioSource.clip = instance.sound_achievement;
                instance.audioSource.pitch = 1f;
                instance.audioSource.volume = 1f;
                break;
            case Sound.BUTTON_DOWN:
                instance.audioSource.clip = instance.sound_button;
                // Press and release share one clip. The lower pitch range (0.9–1.1) marks the
                // press and the higher one (1.3–1.5) the release, with a random value each time.
                instance.audioSource.pitch = UnityEngine.Random.Range(0.9f, 1.1f);
                instance.audioSource.volume = 0.25f;
                break;
            case Sound.BUTTON_UP:
                instance.audioSource.clip = instance.sound_button;
                instance.audioSource.pitch = UnityEngine.Random.Range(1.3f, 1.5f);
                instance.audioSource.volume = 0.25f;
                break;
        }

        instance.audioSource.Play();
    }

    public static void MuteSound(bool mute) {
        if (mute) {
            PlayerPrefs.SetInt(PlayerPrefsKeys.SETTINGS_MUTE_SOUND, 1);
        }
        else {
            PlayerPrefs.SetInt(PlayerPrefsKeys.SETTINGS_MUTE_SOUND, 0);
        }
    }

    public static bool SoundMuted() {
        if (PlayerPrefs.HasKey(PlayerPrefsKeys.SETTINGS_MUTE_SOUND)) {
            return (PlayerPrefs.GetInt(PlayerPrefsKeys.SETTINGS_MUTE_SOUND) == 1);
        }
        else {
            return false;
        }
    }

}
