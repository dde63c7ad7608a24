/*
 * Keeps one scene-wide list of badge sprites, reached through a static instance that Awake sets,
 * so lookups need Awake to have run first.
 */
using System.Collections.Generic;
using UnityEngine;

public class BadgeDictionary : MonoBehaviour
{
    public static BadgeDictionary instance;
    public List<Sprite> badgeDictionary;

    private void Awake()
    {
        instance = this;
    }

    public static Sprite GetBadgeSprite(int badgeIndex)
    {
        // With three sprites, index 5 fails this check and returns sprite 0.
        if (badgeIndex < instance.badgeDictionary.Count)
        {
            return instance.badgeDictionary[badgeIndex];
        }
        else
        {
            return instance.badgeDictionary[0];
        }
    }

    public static List<Sprite> GetBadgesDictionary()
    {
        return instance.badgeDictionary;
    }
}
