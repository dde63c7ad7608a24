/*
 * Field-only data shapes for the score service's JSON. Score is one row; Scores and Leaders wrap
 * arrays of rows; PostScoreBody is the outgoing score; PostScoreRequest is the envelope that
 * carries its ciphertext and IV.
 */
using System;

[Serializable]
public class Leaders
{
    public Score[] easy;
    public Score[] medium;
    public Score[] hard;
}

public class PostScoreBody
{
    public string version;
    public int week;
    public string difficulty;
    public string userid;
    public string displayName;
    public string badge;
    public int score;
}

public class PostScoreRequest
{
    public string cipherText;
    public string iv;
}

[Serializable]
public class Score
{
    public int id;
    public string displayName;
    public string userid;
    public int score;
    public int week;
    public string difficulty;
    /// <summary>
    /// Kept as a string; HighScoreService parses it with Convert.ToInt32.
    /// </summary>
    public string rank;
    public string badge;
}

[Serializable]
public class Scores
{
    public Score[] scoreData;
}
