/*
 * Pairs a player id with a jackpot amount and type string.
 */
using UnityEngine;

public struct Jackpot
{
	public int playerId;
	public float jackpotAmount;
	public string jackpotType;
}
