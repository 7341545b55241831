/*
 * Shows one jackpot's name and its amount to two decimals, e.g. 1234.5 as "1234.50".
 */
using TMPro;
using UnityEngine;

public class JackpotUI : MonoBehaviour
{
    public TMP_Text Label, Amount;

    public void SetDetails(string label, float amount)
    {
        Label.text = label;
        Amount.text = amount.ToString("0.00");
    }
}
