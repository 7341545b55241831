using UnityEngine;

/// <summary>
/// While flying, the plane rises from _start to _end along a C1CubicCurve over _climbTime seconds,
/// then holds there; Crash sends it off to the right and Reset puts it back at _start.
/// </summary>
public class Airplane : MonoBehaviour
{
    [SerializeField] Vector2 _start, _end;
    [SerializeField] float _climbTime = 5f;
    [SerializeField] float _crashSpeed = 1500f;
    RectTransform _rect;
    C1CubicCurve _path;
    float _time;
    bool _flying, _crashed;

    void Awake()
    {
        _rect = GetComponent<RectTransform>();
        // Starts level and ends level, rising in between.
        _path = new C1CubicCurve(_start.y, 0, _end.y, 0);
        _rect.anchoredPosition = _start;
    }

    void Update()
    {
        if (_flying)
        {
            _time += Time.deltaTime;
            float t = Mathf.Clamp01(_time / _climbTime);
            _rect.anchoredPosition = new Vector2(Mathf.Lerp(_start.x, _end.x, t), _path.GetValAt(t));
        }
        else if (_crashed)
        {
            _rect.anchoredPosition = new Vector2(_rect.anchoredPosition.x + _crashSpeed * Time.deltaTime, _rect.anchoredPosition.y);
        }
    }

    public void TakeOff()
    {
        _time = 0;
        _flying = true;
        _crashed = false;
    }

    public void Crash()
    {
        _flying = false;
        _crashed = true;
    }

    public void Reset()
    {
        _flying = false;
        _crashed = false;
        _rect.anchoredPosition = _start;
    }
}
