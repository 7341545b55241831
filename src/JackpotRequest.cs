/*
 * Pairs an agent id with a game type string.
 */
using UnityEngine;

public struct JackpotRequest
{
    public string agentId;
    public string gameType;
}
