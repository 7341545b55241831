/*
 * Groups round state in one serializable struct: countdowns, odds, bets and identifiers.
 */
using System.Collections.Generic;
using UnityEngine;

[System.Serializable]
public struct CrashData
{
    public int timerCountdown;
    public int timerCountdownValue;

    public bool canPlaceBet;
    public float currentOdds;
    public float generatedOdds;

    public float roundWaitTime;
    public float roundWaitTimeValue;

    /// <summary>
    /// In a default CrashData this list and the arrays below are null.
    /// </summary>
    public List<RoundBet> roundBets;

    public float[] allBets;

    public float[] pastOdds;

    public string roundId;
    public string referenceId;
    public string[] roundIds;

    public float rtp;
    public float randomRound;

    /// <summary>
    /// A float, not an enum, so state checks compare numbers.
    /// </summary>
    public float gameState;
    public int connectedUsers;
}
