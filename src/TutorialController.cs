/*
 * Walks a new player through the first shots: one message at a time, the next shown when the ball
 * comes to rest and hidden by the next stroke; a stroke taken after the last message completes the
 * tutorial. Also shows the one-off mulligan hint.
 */
using System.Collections.Generic;
using UnityEngine;

public class TutorialController : MonoBehaviour
{
    public static TutorialController instance;

    public List<GameObject> messages;
    public MulliganMessage mulliganMessage;

    private int lastShown = -1;
    private bool showing;

    void Awake()
    {
        instance = this;
    }

    void Start()
    {
        foreach (GameObject message in messages)
        {
            message.SetActive(false);
        }
        if (!IsTutorialCompleted())
        {
            Show(0);
        }
    }

    private void Show(int index)
    {
        if (index < messages.Count)
        {
            messages[index].SetActive(true);
            lastShown = index;
            showing = true;
        }
    }

    public static bool IsTutorialCompleted()
    {
        return PlayerPrefs.GetInt(PlayerPrefsKeys.TUTORIAL_GAME) == 1;
    }

    public static void Stroke()
    {
        if (instance == null || instance.lastShown < 0 || IsTutorialCompleted())
        {
            return;
        }
        instance.messages[instance.lastShown].SetActive(false);
        instance.showing = false;
        if (instance.lastShown == instance.messages.Count - 1)
        {
            PlayerPrefs.SetInt(PlayerPrefsKeys.TUTORIAL_GAME, 1);
            AchievementController.ProgressAchievement(AchievementController.AchievementEnum.TUTORIAL_COMPLETE, 1);
        }
    }

    public static void ShowNextMessage()
    {
        if (instance != null && !IsTutorialCompleted() && !instance.showing)
        {
            instance.Show(instance.lastShown + 1);
        }
    }

    public static bool ShouldShowMulliganMessage()
    {
        return instance != null && instance.mulliganMessage != null
            && PlayerPrefs.GetInt(PlayerPrefsKeys.TUTORIAL_MULLIGAN) != 1
            && GameMaster.CurrentGame().IsMulliganAvailable();
    }

    public static void ShowMulliganMessage()
    {
        if (instance != null && instance.mulliganMessage != null)
        {
            instance.mulliganMessage.Show();
            PlayerPrefs.SetInt(PlayerPrefsKeys.TUTORIAL_MULLIGAN, 1);
        }
    }
}
