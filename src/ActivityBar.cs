using TMPro;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// One row of the bet activity list; GameManager fills its texts and resolves it.
/// </summary>
public class ActivityBar : MonoBehaviour
{
    public TMP_Text ticketNumber, stake, multiplier, win;
    public bool resolved;
    public Image indicator;
    public Image winOutline;
    [SerializeField] Color _loseColor = new Color(0.5f, 0.5f, 0.5f);

    public void DoWinEffect()
    {
        winOutline.gameObject.SetActive(true);
    }

    /// <summary>
    /// Greys out the target; GameManager.ResetBetActivity sets it back to white for pooled rows.
    /// </summary>
    public void DoLoseEffect()
    {
        multiplier.color = _loseColor;
    }
}
