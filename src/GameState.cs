/*
 * Holds one round's data and is serialized to JSON by GameMaster. The strokes and par arrays have
 * one entry per hole reached and are indexed by hole - 1. IncrementHole grows both arrays by one
 * so that index stays valid.
 */
using UnityEngine;

public class GameState
{
    public int hole = 1;
    public int interval;
    public int difficulty;

    public int[] strokes;
    public int[] par;

    public bool mulliganAvailable;
    public Vector3 ballLocation = Ball.spawnPosition;

    /// <summary>
    /// Mulligans allowed per round.
    /// </summary>
    public int mulligansRemaining = 2;

    public Vector3 lastBallLocation = Ball.spawnPosition;

    public GameState(int _difficulty, int _interval)
    {
        interval = _interval;
        difficulty = _difficulty;
        strokes = new int[1];
        par = new int[1];
    }

    public void IncrementStroke()
    {
        strokes[hole - 1]++;
        mulliganAvailable = true;
    }

    /// <summary>
    /// Example: at hole 3 with 3 entries each, it moves to hole 4 with 4 entries, the new ones
    /// starting at 0. It also clears the mulligan and puts the ball back at the spawn point.
    /// </summary>
    public void IncrementHole()
    {
        hole++;
        int[] newStrokes = new int[strokes.Length + 1];
        for (int i = 0; i < strokes.Length; i++)
        {
            newStrokes[i] = strokes[i];
        }
        strokes = newStrokes;

        int[] newPar = new int[par.Length + 1];
        for (int i = 0; i < par.Length; i++)
        {
            newPar[i] = par[i];
        }
        par = newPar;

        mulliganAvailable = false;
        ballLocation = Ball.spawnPosition;
    }

    public int GetStrokes()
    {
        return strokes[hole - 1];
    }

    public void SetPar(int p)
    {
        par[hole - 1] = p;
    }

    /// <summary>
    /// Entries for holes not yet played are 0 and add nothing.
    /// </summary>
    public int TotalStrokes()
    {
        int total = 0;
        for (int i = 0; i < strokes.Length; i++)
        {
            total += strokes[i];
        }
        return total;
    }

    public int TotalPar()
    {
        int total = 0;
        for (int i = 0; i < par.Length; i++)
        {
            total += par[i];
        }
        return total;
    }

    /// <summary>
    /// Requires a stroke since the last reset and at least one mulligan left.
    /// </summary>
    public bool IsMulliganAvailable()
    {
        return mulliganAvailable && mulligansRemaining > 0;
    }
}
