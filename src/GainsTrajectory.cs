using UnityEngine;

/// <summary>
/// The trajectory drawn behind the plane: shown for a round, hidden at the crash.
/// </summary>
public class GainsTrajectory : MonoBehaviour
{
    public void Activate()
    {
        gameObject.SetActive(true);
    }

    public void Deactivate()
    {
        gameObject.SetActive(false);
    }
}
