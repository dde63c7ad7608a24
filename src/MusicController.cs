/*
 * A singleton background-music player that crossfades between three clips on one AudioSource using
 * DOTween. Every volume tween carries the id musicFade and is killed before a new one starts, so
 * only one fade runs at a time. PlayMusic fades out and then calls FadeInMusic when the track
 * changes, or fades back up when the track is the same. CycleMusic steps an index through the
 * tracks with wraparound. The mute flag is stored in PlayerPrefs and applied again in Start.
 */
using DG.Tweening;
using UnityEngine;

public class MusicController : MonoBehaviour {

    public static MusicController instance;

    public AudioSource audioSource;

    public AudioClip music_tropical;
    public AudioClip music_forest;
    public AudioClip music_ice;

    protected Music currentMusic;

    protected float maxVolume = 0.5f;

    protected int infiniteMusicIndex;

    public enum Music {TROPICAL, FOREST, ICE};

    void Awake() {
        // Only the first instance to wake registers.
        if (instance == null) instance = this;
    }

    void Start() {
        instance.audioSource.mute = MusicMuted();
    }

    public static void CycleMusic(bool right) {
        if (right) {
            instance.infiniteMusicIndex += 1;
            // Wraps at both ends: stepping right from ICE (2) gives 3, which resets to TROPICAL
            // (0), and stepping left from TROPICAL gives ICE.
            if (instance.infiniteMusicIndex > (int) Music.ICE) instance.infiniteMusicIndex = (int) Music.TROPICAL;
        }
        else {
            instance.infiniteMusicIndex -= 1;
            if (instance.infiniteMusicIndex < (int) Music.TROPICAL) instance.infiniteMusicIndex = (int) Music.ICE;
        }

        switch(instance.infiniteMusicIndex) {
            case (int) Music.TROPICAL:
                MusicController.PlayMusic(Music.TROPICAL);
                break;
            case (int) Music.FOREST:
                MusicController.PlayMusic(Music.FOREST);
                break;
            case (int) Music.ICE:
                MusicController.PlayMusic(Music.ICE);
                break;
        }
    }

    public static int GetInfiniteMusicIndex() {
        return instance.infiniteMusicIndex;
    }

    public static void StopMusic() {
        if (instance.audioSource.clip != null) {
            // Passing false kills the running fade without completing it, so a pending OnComplete
            // from PlayMusic does not fire.
            DOTween.Kill("musicFade", false);
            // Only the volume drops to zero while the clip keeps playing, which lets a later
            // PlayMusic with the same track fade it back in.
            DOTween.To(() => instance.audioSource.volume, x => instance.audioSource.volume = x, 0f, 0.5f).SetId("musicFade");
        }
    }

    public static void PlayMusic(Music music) {
        if (instance.audioSource.clip != null) {
            if (music != instance.currentMusic) {
                DOTween.Kill("musicFade", false);
                DOTween.To(() => instance.audioSource.volume, x => instance.audioSource.volume = x, 0f,0.5f).OnComplete(() => instance.FadeInMusic(music)).SetId("musicFade");
            }
            else {
                DOTween.Kill("musicFade", false);
                // For the same track there is no restart, only a 3-second fade back to maxVolume,
                // for example after StopMusic.
                DOTween.To(() => instance.audioSource.volume, x => instance.audioSource.volume = x, instance.maxVolume, 3f).SetId("musicFade");
            }
        }
        else {
            // No clip has been assigned yet, so there is nothing to fade out first.
            instance.FadeInMusic(music);
        }
    }

    protected void FadeInMusic(Music music) {
        DOTween.Kill("musicFade", false);
        instance.audioSource.volume = 0f;

        currentMusic = music;

        switch(music) {
            case Music.TROPICAL:
                audioSource.clip = music_tropical;
                break;
            case Music.FOREST:
                audioSource.clip = music_forest;
                break;
            case Music.ICE:
                audioSource.clip = music_ice;
                break;
        }

        audioSource.Play();

        DOTween.To(() => audioSource.volume, x => audioSource.volume = x, instance.maxVolume,3f).SetId("musicFade");
    }

    public static void MuteMusic(bool mute) {
        instance.audioSource.mute = mute;

        if (mute) {
            PlayerPrefs.SetInt(PlayerPrefsKeys.SETTINGS_MUTE_MUSIC, 1);
        }
        else {
            PlayerPrefs.SetInt(PlayerPrefsKeys.SETTINGS_MUTE_MUSIC, 0);
        }
    }

    public static bool MusicMuted() {
        if (PlayerPrefs.HasKey(PlayerPrefsKeys.SETTINGS_MUTE_MUSIC)) {
            return (PlayerPrefs.GetInt(PlayerPrefsKeys.SETTINGS_MUTE_MUSIC) == 1);
        }
        else {
            return false;
        }
    }
}
