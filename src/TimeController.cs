/*
 * Weekly course intervals: week 1 starts Monday 2018-01-01 00:00 UTC. The current week is stored
 * in PlayerPrefs, and Update rolls the game over when the clock enters a new week.
 */
using System;
using UnityEngine;

public class TimeController : MonoBehaviour
{
    private static readonly DateTime START = new DateTime(2018, 1, 1, 0, 0, 0, DateTimeKind.Utc);

    private static int ClockInterval()
    {
        return (int)Math.Floor((DateTime.UtcNow - START).TotalDays / 7) + 1;
    }

    public static void AwakeCurrentInterval()
    {
        PlayerPrefs.SetInt(PlayerPrefsKeys.PREVIOUS_INTERVAL, ClockInterval());
    }

    public static int GetCurrentInterval()
    {
        return PlayerPrefs.GetInt(PlayerPrefsKeys.PREVIOUS_INTERVAL, ClockInterval());
    }

    void Update()
    {
        int interval = ClockInterval();
        if (interval != GetCurrentInterval())
        {
            PlayerPrefs.SetInt(PlayerPrefsKeys.PREVIOUS_INTERVAL, interval);
            GameMaster.IntervalRollover();
        }
    }
}
