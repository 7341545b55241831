/*
 * Moves a content RectTransform so that a chosen element of an evenly divided list is centered,
 * either jumping there or easing part of the way on each call. Each element's size is the rect's
 * height or width divided by _elementCount. SetListVariables or the two-argument update must
 * therefore set the count and axis before scrolling. SetListVariables also makes the sibling
 * ContentSizeFitter grow only along the scroll axis.
 */
using UnityEngine;
using UnityEngine.UI;

[RequireComponent(typeof(ContentSizeFitter))]
public class ScrollList : MonoBehaviour
{
    [SerializeField]
    int _elementCount;
    [SerializeField]
    ScrollListAxis _axis;
    [SerializeField]
    float _scrollSpeed = 5f;
    RectTransform _scrollRect;
    void Awake()
    {
        _scrollRect = GetComponent<RectTransform>();
    }

    public void ScrollToElement(int index)
    {
        Vector2 target = GetTargetPos(index);
        _scrollRect.anchoredPosition = target;
    }

    public void ScrollToElement_Update(int index)
    {
        Vector2 target = GetTargetPos(index);
        // Meant to be called every frame: each call covers _scrollSpeed * deltaTime of the
        // remaining distance, e.g. 5 * 0.016 = 8% per frame at 60 fps.
        _scrollRect.anchoredPosition = Vector2.Lerp(_scrollRect.anchoredPosition, target, _scrollSpeed * Time.deltaTime);
    }

    public void ScrollToElement_Update(int index, int ElementCount)
    {
        this._elementCount = ElementCount;
        ScrollToElement_Update(index);
    }

    Vector2 GetTargetPos(int index)
    {
        Vector2 target = Vector2.zero;
        float height, elementHeight, width, elementWidth;
        switch (_axis)
        {
            case ScrollListAxis.Vertical:
                height = _scrollRect.rect.height;
                // Example: height 400 with 4 elements gives 100 each, and index 2 yields 200 + 50
                // - 200 = 50.
                elementHeight = height / _elementCount;
                target = new Vector2(_scrollRect.anchoredPosition.x, (index * elementHeight) + (elementHeight / 2) - (height / 2));
                break;

            case ScrollListAxis.Horizontal:
                width = _scrollRect.rect.width;
                elementWidth = width / _elementCount;
                // The sign is flipped from the vertical case: width 600 with 3 elements gives 200
                // each, and index 0 yields 300 - 100 = 200.
                target = new Vector2((width / 2) - ((index * elementWidth) + (elementWidth / 2)), _scrollRect.anchoredPosition.y);
                break;
        }
        return target;
    }

    public void SetListVariables(ScrollListAxis axis, int elementCount)
    {
        this._axis = axis;
        this._elementCount = elementCount;
        ContentSizeFitter fitter = GetComponent<ContentSizeFitter>();
        switch (_axis)
        {
            case ScrollListAxis.Vertical:
                // The fitter sizes the rect to its preferred length along the scroll axis only,
                // which is the length GetTargetPos divides.
                fitter.verticalFit = ContentSizeFitter.FitMode.PreferredSize;
                fitter.horizontalFit = ContentSizeFitter.FitMode.Unconstrained;
                break;

            case ScrollListAxis.Horizontal:
                fitter.verticalFit = ContentSizeFitter.FitMode.Unconstrained;
                fitter.horizontalFit = ContentSizeFitter.FitMode.PreferredSize;
                break;
        }
    }
}
