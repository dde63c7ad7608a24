/*
 * Small helpers for the level builder: box overlap queries and seeded shuffles.
 */
using System.Collections.Generic;
using UnityEngine;

public static class Functions
{
    /// <summary>
    /// The query box is axis-aligned, uses half-sizes as extents, and its results are copied into a
    /// new list.
    /// </summary>
    public static List<Collider> OverlapBox(Bounds bounds, LayerMask mask)
    {
        return new List<Collider>(Physics.OverlapBox(bounds.center, bounds.extents, Quaternion.identity, mask));
    }

    /// <summary>
    /// This is a Fisher-Yates shuffle with a seeded System.Random, so the same seed and count
    /// always produce the same order.
    /// </summary>
    public static void Shuffle<T>(List<T> list, int seed)
    {
        System.Random random = new System.Random(seed);
        for (int i = list.Count - 1; i > 0; i--)
        {
            int j = random.Next(i + 1);
            T swap = list[i];
            list[i] = list[j];
            list[j] = swap;
        }
    }
}
