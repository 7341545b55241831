/*
 * Holds jackpot settings in a serializable struct, with limits and amounts as floats and times as
 * plain strings.
 */
using UnityEngine;

[System.Serializable]
public struct ApiJackpot
{
    public float percentageContributions;
    public float lowLimitAmount;
    public float highLimitAmount;
    public float minDisplayAmount;
    public float minStakeToWin;
    public string gameType;
    public string _id;
    public string jackpotName;
    public float __v;
    public string agentId;
    /// <summary>
    /// Nothing here parses these times.
    /// </summary>
    public string endTime;
    public string startTime;
}
