/*
 * Forwards an animation event call to a UnityEvent set in the Inspector.
 */
using UnityEngine;
using UnityEngine.Events;

public class AnimationEventHelper : MonoBehaviour
{
    [SerializeField] UnityEvent _event;

    public void CallAnimationEventHelper()
    {
        _event.Invoke();
    }
}
