/*
 * Drives the round HUD from GameManager's static events: the pre-game countdown with its cycling
 * panels, the round info line, the multiplier readout, the crashed label and the loading screen.
 * OnTimerChanged handles the Running and Crashed countdowns. OnGameStateChanged sets which pieces
 * are visible for each new state, and OnMultiplierUpdate only rewrites the multiplier text. The
 * loading screen's CanvasGroup is shared between these handlers: it fades in near the end of a
 * countdown and fades out on every state change, and its active flag decides whether a fade
 * starts. Panel crossfades run as coroutines on this component, while loading fades use
 * SprintTask's async helpers.
 */
using System;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class GameInfoManager : MonoBehaviour
{
    /// <summary>
    /// Game Info
    /// </summary>
    [SerializeField] TMP_Text _crashedText;
    [SerializeField] TMP_Text _roundInfoText;
    [SerializeField] TMP_Text _multiplierText;
    [SerializeField] Image _countDownFill;
    /// <summary>
    /// Loading Screen
    /// </summary>
    [Header("Loading Screen")]
    [SerializeField] TMP_Text _loadingScreenStatusText;
    [SerializeField] CanvasGroup _loadingScreenGroup;
    /// <summary>
    /// Pre-Game Screen
    /// </summary>
    [Header("Pre-Game Screen")]
    [SerializeField] GameObject _preGameScreen;
    [SerializeField] CanvasGroup[] _preGameElements;
    /// <summary>
    /// Animation Params
    /// </summary>
    [Header("Animation Params")]
    [SerializeField] float _loadScreenfadeInTime = 1f;
    [SerializeField] float _loadScreenfadeOutTime = 1f;

    /// <summary>
    /// Subscriptions to GameManager's static events are added here and removed in OnDisable in
    /// matching pairs, so a disabled or destroyed HUD is no longer called back.
    /// </summary>
    void OnEnable()
    {
        GameManager.OnTimerChanged += OnTimerChanged;
        GameManager.OnGameStateChanged += OnGameStateChanged;
        GameManager.OnMultiplierUpdate += OnMultiplierUpdate;
    }
    void OnDisable()
    {
        GameManager.OnTimerChanged -= OnTimerChanged;
        GameManager.OnGameStateChanged -= OnGameStateChanged;
        GameManager.OnMultiplierUpdate -= OnMultiplierUpdate;
    }
    /// <summary>
    /// All pre-game panels start inactive, and OnTimerChanged then activates them one at a time.
    /// </summary>
    void Start()
    {
        HidePregameElements();
    }
    void Update()
    {

    }
    /// <summary>
    /// Hide preGameElements
    /// </summary>
    public void HidePregameElements()
    {
        // This only deactivates the panels; their alpha values are left as they were.
        for (int i = 0; i < _preGameElements.Length; i++)
        {
            _preGameElements[i].gameObject.SetActive(false);
        }
    }
    /// <summary>
    /// Switch between preGameElements
    /// </summary>
    /// <param name="index">next idx in preGameElements</param>
    /// <param name="preIndex">pre idx in preGameElements</param>
    void SwitchPreGameElements(int index, int preIndex)
    {
        _preGameScreen.SetActive(true);
        // Returns when the target panel is already active, so the timer, which calls this on every
        // tick, starts a crossfade only when the computed panel changes.
        if (_preGameElements[index].gameObject.activeSelf) return;

        _preGameElements[index].gameObject.SetActive(true);
        // Over 0.5 seconds the new panel's alpha rises from 0 to 1 while the previous panel's
        // alpha falls from 1 to 0.
        StartCoroutine(SprintTask.Run_c(0f, 1f, 0.5f, t =>
        {
            _preGameElements[index].alpha = t;
            _preGameElements[preIndex].alpha = 1f - t;
        }, () =>
        {
            // The previous panel is switched off only after the fade completes, so the active
            // check above lets it fade in again on a later cycle.
            _preGameElements[preIndex].gameObject.SetActive(false);
        }));
    }
    /// <summary>
    /// Handle ontimer changed event
    /// </summary>
    /// <param name="countDownTimer">current count down timer</param>
    /// <param name="expectedTime">expected total time</param>
    /// <param name="state">Game state</param>
    void OnTimerChanged(float countDownTimer, float expectedTime, GameManager.States state)
    {
        switch (state)
        {
            // Handle pre-game screen deactivation
            case GameManager.States.Running:

                // Fraction of the countdown still left: 1 at the start, falling to 0.
                var val = countDownTimer / expectedTime;
                // Clamping to 0.99 keeps the index below the array length when the fraction is 1
                // or more. With 3 panels and 20 of 30 seconds left: 0.667 * 3 = 2.0, floored to 2.
                var i = Mathf.FloorToInt(Mathf.Clamp(val, 0, 0.99f) * _preGameElements.Length);
                // Reversed so that panels show in array order as time runs out: the example above
                // gives 3 - 1 - 2 = 0, and the last seconds give panel 2.
                i = _preGameElements.Length - 1 - i;
                var preI = i - 1;
                // The panel before index 0 wraps to the last one, so the first panel's fade-in
                // fades the last panel out.
                if (preI < 0) preI = _preGameElements.Length - 1;
                SwitchPreGameElements(i, preI);
                _countDownFill.fillAmount = val;
                // Splits whole seconds for the mm:ss label, e.g. 75.4 seconds gives 1 and 15,
                // shown as 01:15.
                int mins = Mathf.FloorToInt(countDownTimer / 60);
                int secs = Mathf.FloorToInt(countDownTimer % 60);
                _roundInfoText.text = "Next round starts in "
                                      + string.Format("{0:00}:{1:00}", mins, secs);

                // In the last two seconds the loading screen shows the closing message with the
                // floored seconds left; the active check keeps the fade-in from restarting on each
                // tick.
                if (countDownTimer <= 2f)
                {
                    _loadingScreenStatusText.text = "Concluding Wagers...\n" +
                                                    "Starting Game in " + Mathf.FloorToInt(countDownTimer);
                    if (!_loadingScreenGroup.gameObject.activeSelf)
                    {
                        FadeLoadingScreenIn();
                    }
                }
                else
                {
                    // Above two seconds the loading screen is hidden at once, without a fade.
                    if (_loadingScreenGroup.gameObject.activeSelf)
                    {
                        _loadingScreenGroup.gameObject.SetActive(false);
                    }
                }

                break;

            // Handle loading text fading in and out
            case GameManager.States.Crashed:
                // During the crash wait the loading screen comes in for the final three seconds,
                // and its message is set through GameManager.Instance's text field.
                if (countDownTimer <= 3f)
                {
                    GameManager.Instance.loadingScreenStatusText.text = "Commencing New Wager...";
                    if (!_loadingScreenGroup.gameObject.activeSelf)
                    {
                        FadeLoadingScreenIn();
                    }
                }
                break;
        }
    }

    /// <summary>
    /// Handle OnMultiplierUpdate event
    /// </summary>
    /// <param name="multiplier"></param>
    void OnMultiplierUpdate(float multiplier)
    {
        // Two decimals plus an x suffix, e.g. 1.5 shows as 1.50x.
        _multiplierText.text = multiplier.ToString("0.00") + "x";
    }
    /// <summary>
    /// Handle OnGameStateChanged event
    /// </summary>
    /// <param name="state"></param>
    void OnGameStateChanged(GameManager.States state)
    {
        // Every state fades the loading screen out, which does nothing when it is already
        // inactive. The multiplier text is hidden only while Running, and the crashed label is
        // shown only in Crashed.
        switch (state)
        {
            case GameManager.States.Running:
                FadeLoadingScreenOut();
                _preGameScreen.SetActive(true);
                _crashedText.gameObject.SetActive(false);
                _multiplierText.gameObject.SetActive(false);
                break;
            case GameManager.States.Flying:
                _preGameScreen.SetActive(false);
                FadeLoadingScreenOut();
                _crashedText.gameObject.SetActive(false);
                _multiplierText.gameObject.SetActive(true);
                // Display masked referenceId
                _roundInfoText.text = MaskString(GameManager.Instance.CrashData.referenceId);
                break;
            case GameManager.States.Crashed:
                _preGameScreen.SetActive(false);
                FadeLoadingScreenOut();
                _crashedText.gameObject.SetActive(true);
                _multiplierText.gameObject.SetActive(true);
                // Display masked referenceId
                _roundInfoText.text = MaskString(GameManager.Instance.CrashData.referenceId);
                break;
        }
    }
    string MaskString(string input)
    {
        // Strings of 13 characters or fewer are returned whole, since 10 leading plus 3 trailing
        // characters would already show all of them.
        if (input.Length <= 13) return input;
        // Keeps the first 10 and the last 3 characters around five asterisks, so a 20-character id
        // shows its first 10 characters, then *****, then its last 3.
        return input[..10] + "*****" + input[^3..];
    }
    public void FadeLoadingScreenIn()
    {
        _loadingScreenGroup.alpha = 0f;
        _loadingScreenGroup.gameObject.SetActive(true);

        // Fire-and-forget: the call returns at once while the fade keeps writing alpha over
        // _loadScreenfadeInTime seconds.
        SprintTask.Run(0f, 1f, _loadScreenfadeInTime, t => { _loadingScreenGroup.alpha = t; });
    }
    public async void FadeLoadingScreenOut()
    {
        // Skipped when the loading screen is already hidden, so state changes that call this
        // repeatedly do not flash it back to full opacity.
        if (!_loadingScreenGroup.gameObject.activeSelf) return;

        // Awaiting the fade delays deactivation until alpha has reached 0.
        await SprintTask.Run_(1f, 0f, _loadScreenfadeOutTime, t => { _loadingScreenGroup.alpha = t; });
        _loadingScreenGroup.gameObject.SetActive(false);
    }
    public void HidePreGameScreenDuringAnimation()
    {
        // Hides the pre-game panels' container, while each panel keeps its own active state.
        _preGameScreen.SetActive(false);
    }
}
