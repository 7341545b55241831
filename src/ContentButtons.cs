/*
 * A menu button that fires its inspector-assigned UnityEvent on demand; its ColorTinter is fetched
 * in Start, so it reads null before then.
 */
using UnityEngine;
using UnityEngine.Events;

[RequireComponent(typeof(ColorTinter))]
public class ContentButtons : MonoBehaviour
{
    [SerializeField]
    UnityEvent _onClick;

    public ColorTinter ColorTinter { get; private set; }

    void Start()
    {
        ColorTinter = GetComponent<ColorTinter>();
    }

    public void DoOnClickEvent()
    {
        _onClick?.Invoke();
    }
}
