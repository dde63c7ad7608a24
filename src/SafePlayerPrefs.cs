/*
 * Detects hand edits of the saved game, achievements and badges: Save stores a salted SHA-256 of
 * the watched keys under one shared key, and HasBeenEdited compares the current values against it.
 */
using System;
using System.Security.Cryptography;
using System.Text;
using UnityEngine;

public class SafePlayerPrefs
{
    private const string SECRET = "spp-7c2e91d4a0b35f68";

    private string[] keys;

    public SafePlayerPrefs(string[] keys)
    {
        this.keys = (string[])keys.Clone();
        Array.Sort(this.keys, StringComparer.Ordinal);
    }

    public void Save()
    {
        PlayerPrefs.SetString(PlayerPrefsKeys.SAFE_CHECKSUM, Checksum());
    }

    public bool HasBeenEdited()
    {
        if (PlayerPrefs.HasKey(PlayerPrefsKeys.SAFE_CHECKSUM))
        {
            return PlayerPrefs.GetString(PlayerPrefsKeys.SAFE_CHECKSUM) != Checksum();
        }
        foreach (string key in keys)
        {
            if (PlayerPrefs.HasKey(key))
            {
                return true;
            }
        }
        return false;
    }

    private string Checksum()
    {
        StringBuilder data = new StringBuilder(SECRET);
        foreach (string key in keys)
        {
            data.Append('|').Append(key.Length).Append(':').Append(key);
            if (PlayerPrefs.HasKey(key))
            {
                string value = PlayerPrefs.GetString(key);
                data.Append('+').Append(value.Length).Append(':').Append(value);
            }
            else
            {
                data.Append('-');
            }
        }
        return Convert.ToHexString(SHA256.HashData(Encoding.UTF8.GetBytes(data.ToString()))).ToLowerInvariant();
    }
}
