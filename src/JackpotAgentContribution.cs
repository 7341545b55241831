/*
 * Serializable contribution record with an active flag, ids, and timestamps kept as strings.
 */
using UnityEngine;

[System.Serializable]
public struct JackpotAgentContribution
{
    public float jackpotContributions;
    public bool active;
    public string _id;
    public string jackpotType;
    public string deviceId;
    public string gameType;

    public string createdAt;
    public string updatedAt;
    public float __v;
}
