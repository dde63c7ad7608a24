/*
 * Serializable record of unlocked badge numbers, for saving and loading.
 */
using UnityEngine;

[System.Serializable]
public class Badges
{
    public int[] unlockedBadges;
}
