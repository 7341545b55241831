/*
 * Keeps amounts and odds as strings, so they need parsing before arithmetic.
 */
using UnityEngine;

[System.Serializable]
public struct RoundBet
{
	public string ticketId;
	public string amountPlaced;
	public string cashoutAmount;
	public string roundId;
	public string selectedOdd;
	public string id;
}
