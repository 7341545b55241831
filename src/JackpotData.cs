/*
 * Holds three jackpot amounts with a minimum display amount for each.
 */
using UnityEngine;

public struct JackpotData
{
	public float bronzeJackpot;
	public float silverJackpot;
	public float goldJackpot;
	public float bronzeMinDisplayAmount;
	public float silverMinDisplayAmount;
	public float goldMinDisplayAmount;

}
