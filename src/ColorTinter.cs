/*
 * Recolors the sibling Image relative to the color it had in Awake: multiplied by TintColor,
 * restored, or blended toward another color.
 */
using UnityEngine;
using UnityEngine.UI;

[RequireComponent(typeof(Image))]
public class ColorTinter : MonoBehaviour
{
    public Color TintColor;
    [HideInInspector]
    public Color OriginalColor;
    Image image;

    void Awake()
    {
        image = GetComponent<Image>();
        OriginalColor = image.color;
    }
    public void Tint()
    {
        image.color = OriginalColor * TintColor;
    }

    public void UnTint()
    {
        image.color = OriginalColor;
    }

    public void Tint(Color color, float val)
    {
        // Color.Lerp clamps val to 0..1, so a negative val shows the original color and 1 shows
        // the given color.
        image.color = Color.Lerp(OriginalColor, color, val);
    }
}
