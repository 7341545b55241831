/*
 * Serializable pair of device id and game type strings.
 */
using UnityEngine;

[System.Serializable]
public struct JackpotAgentContributionRequest
{
    public string deviceId;
    public string gameType;
}
