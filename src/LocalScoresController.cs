/*
 * The player's own best (lowest) course total for each week and difficulty, kept in PlayerPrefs.
 */
using UnityEngine;

public static class LocalScoresController
{
    private static string Key(int interval, int difficulty)
    {
        return PlayerPrefsKeys.LOCAL_SCORE + "_" + interval + "_" + difficulty;
    }

    public static int GetScore(int interval, int difficulty)
    {
        return PlayerPrefs.GetInt(Key(interval, difficulty), -1);
    }

    public static bool SubmitScore(int interval, int difficulty, int score)
    {
        int best = GetScore(interval, difficulty);
        if (best != -1 && best <= score)
        {
            return false;
        }
        PlayerPrefs.SetInt(Key(interval, difficulty), score);
        return true;
    }
}
