/*
 * Tweens a value from min to max over duration seconds. runFunc gets the lerp of elapsed time over
 * duration at each step, then max once more at the end. Three forms are offered: a coroutine with
 * a completion callback, a fire-and-forget async void, and an awaitable Task.
 */
using System.Collections;
using System.Threading.Tasks;
using UnityEngine;

/// <summary>
/// Coroutine That Runs For a cetain duration.
/// </summary>
public class SprintTask : MonoBehaviour
{
    public delegate void RunTemplate(float val);
    public static IEnumerator Run_c(float min, float max, float duration, RunTemplate runFunc, System.Action OnCompleted)
    {
        float time = 0f;
        // A duration of zero or less skips the loop, so only the final max call happens.
        while (time < duration)
        {
            runFunc(Mathf.Lerp(min, max, time / duration));
            time += Time.deltaTime;
            yield return null;
        }

        runFunc(Mathf.Lerp(min, max, 1));
        OnCompleted();
    }
    public static async void Run(float min, float max, float duration, RunTemplate runFunc)
    {
        float time = 0f;
        while (time < duration)
        {
            runFunc(Mathf.Lerp(min, max, time / duration));
            time += Time.deltaTime;
            await Task.Yield();
        }

        runFunc(Mathf.Lerp(min, max, 1));
    }

    public static async Task Run_(float min, float max, float duration, RunTemplate runFunc)
    {
        float time = 0f;
        while (time < duration)
        {
            runFunc(Mathf.Lerp(min, max, time / duration));
            time += Time.deltaTime;
            await Task.Yield();
        }

        runFunc(Mathf.Lerp(min, max, 1));
    }
}
