/*
 * Keeps the display settings in PlayerPrefs and shows them as checkbox images. The static
 * Resolutions class maps the stored preset index to a pixel size. It applies that size together
 * with the stored fullscreen flag whenever either one changes. ResolutionSettings reads that state
 * in Awake and switches the checkbox images when the user changes the resolution, fullscreen or
 * the player-card ratio option. It broadcasts the ratio option through a static event.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

public class ResolutionSettings : MonoBehaviour
{
    public static string ResKey => "AviataRes";
    public static string FullScreenKey => "AviataFullScreen";

    [SerializeField]
    private Image _fullscreenCheckbox;

    [SerializeField]
    private Image _cPCBCheckbox;

    [HideInInspector]
    [SerializeField]
    private Image[] _checkBoxes = new Image[Enum.GetNames(typeof(Resolutions.Res)).Length];

    /// <summary>
    /// Starts true each time the component loads; this value is not stored in PlayerPrefs.
    /// </summary>
    private bool _constantPlayerCardRatio = true;

    public bool ConstantPlayerCardRatio
    {
        get { return _constantPlayerCardRatio; }
    }

    private void Awake()
    {
        RenderFullScreenState();
        RenderResolutionState(Resolutions.Resolution);
    }

    private void RenderFullScreenState()
    {
        if (!Resolutions.FullScreenMode)
        {
            _fullscreenCheckbox.enabled = false;
            return;
        }
        _fullscreenCheckbox.enabled = true;
    }

    public void ToggleFullscreen()
    {
        Resolutions.SetFullScreenMode(!Resolutions.FullScreenMode);
        RenderFullScreenState();
    }

    private void RenderResolutionState(int state)
    {
        foreach (var item in _checkBoxes)
            item.enabled = false;
        // state is the stored preset index, so it must be within 0..8 or this indexing throws.
        _checkBoxes[state].enabled = true;
    }

    public void SetResolution(int res)
    {
        Resolutions.SetResolution((Resolutions.Res)res);
        RenderResolutionState(res);
    }

    public void SetPlayerCardRatioBehaviour()
    {
        _constantPlayerCardRatio = !_constantPlayerCardRatio;
        _cPCBCheckbox.enabled = _constantPlayerCardRatio;
        // Listeners receive the new value; because the event is static, they hear the toggle from
        // any instance.
        playerCardRatioBehaviourChanged?.Invoke(_constantPlayerCardRatio);
    }

    public static event Action<bool> playerCardRatioBehaviourChanged;
}

public static class Resolutions
{
    public enum Res
    {
        _1024x576 = 0,
        _1152x618 = 1,
        _1280x720 = 2,
        _1366x768 = 3,
        _1600x900 = 4,
        _1920x1080 = 5,
        _2560x1440 = 6,
        _3840x2160 = 7,
        _7680x4320 = 8,
    }

    /// <summary>
    /// Indexed by the Res value, so the entries must stay in the same order as the enum.
    /// </summary>
    private static Vector2Int[] ResolutionVal = new Vector2Int[]
    {
        new Vector2Int(1024, 576),
        new Vector2Int(1152, 618),
        new Vector2Int(1280, 720),
        new Vector2Int(1366, 768),
        new Vector2Int(1600, 900),
        new Vector2Int(1920, 1080),
        new Vector2Int(2560, 1440),
        new Vector2Int(3840, 2160),
        new Vector2Int(7680, 4320)
    };

    /// <summary>
    /// PlayerPrefs.GetInt returns 0 for a missing key, so until something is stored, fullscreen
    /// reads false and the resolution reads preset 0 (1024x576).
    /// </summary>
    public static bool FullScreenMode => PlayerPrefs.GetInt(ResolutionSettings.FullScreenKey) != 0;
    public static int Resolution => PlayerPrefs.GetInt(ResolutionSettings.ResKey);
    public static void SetResolution(Res res)
    {
        PlayerPrefs.SetInt(ResolutionSettings.ResKey, (int)res);
        LoadResolutionSettings();
    }
    public static void SetFullScreenMode(bool val)
    {
        if (val)
            PlayerPrefs.SetInt(ResolutionSettings.FullScreenKey, 1);
        else
            PlayerPrefs.SetInt(ResolutionSettings.FullScreenKey, 0);
        LoadResolutionSettings();
    }
    public static void LoadResolutionSettings()
    {
        int res = Resolution;
        // Applies the size and fullscreen flag at once; a stored index outside 0..8 throws here.
        Screen.SetResolution(ResolutionVal[res].x, ResolutionVal[res].y, FullScreenMode);
    }
    /// <summary>
    /// A stored 0 under fsKey triggers first-run defaults: resolution 1366x768 and fsKey
    /// set to 1. If fsKey is FullScreenKey, choosing windowed later resets the resolution here.
    /// </summary>
    public static void LoadResolutionSettings(string fsKey)
    {
        if (PlayerPrefs.GetInt(fsKey) == 0)
        {
            PlayerPrefs.SetInt(ResolutionSettings.ResKey, (int)Res._1366x768);
            PlayerPrefs.SetInt(fsKey, 1);
        }
        LoadResolutionSettings();
    }
}
