using UnityEngine;

/// <summary>
/// Colours by multiplier range: a multiplier below _ranges[i] (and not below the ranges before it)
/// gets _colors[i]; one at or above every range gets the last colour.
/// </summary>
public class BackgroundHighlight : MonoBehaviour
{
    [SerializeField] float[] _ranges;
    [SerializeField] Color[] _colors;

    public Color GetColor(float multiplier)
    {
        for (int i = 0; i < _ranges.Length; i++)
        {
            if (multiplier < _ranges[i]) return _colors[i];
        }
        return _colors[_colors.Length - 1];
    }
}
