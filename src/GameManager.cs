/*
 * Runs the crash-round loop from server snapshots. OnCrashData stores each CrashData, fills the
 * odds history and the bet list, and derives the state: Running while bets may be placed, Flying
 * until current odds reach the generated odds, then Crashed. It then raises the static events that
 * GameInfoManager listens to. State changes drive the airplane, trajectory and graph scrollers and
 * the bet list's life cycle. Bars are added per bet, resolved as wins when the multiplier passes
 * their odds or as losses at the crash, and pooled when the next round starts. betActivity and
 * activityBars are parallel lists indexed together.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Serializable record of one bet as shown in the activity list; win stays 0 until Cashout or
/// ShowLosingBets sets it.
/// </summary>
[System.Serializable]
public class BetData
{
    public string ticketNumber;
    public string id;
    public float multiplier;
    public float win;
    public float stake;
    [Newtonsoft.Json.JsonConstructor]
    public BetData()
    {

    }

}

public class GameManager : MonoBehaviour
{
    private static GameManager _instance;
    public int[] frequencies;
    public Image countDownFiller;
    public bool deployedShutes;
    public bool isLoadingScene;
    public bool shouldBackgroundScroll;
    public GameObject potraitBlockScreen;

    public static string GameType { get; } = "aviata";

    [SerializeField] Airplane airplane;
    [SerializeField] GainsTrajectory trajectory;
    [SerializeField] GraphCoord vertGraphCoord, horzGraphCoord;
    [SerializeField] JackpotManager jackpotManager;
    public GameObject ActivityContent, betActivityPrefab, parachutePrefab;
    public Transform parachuteSpawn;
    /// <summary>
    /// Static events let listeners subscribe without a reference to the instance; OnTimerChanged
    /// carries the remaining time, the total time and the state.
    /// </summary>
    public static event Action<States> OnGameStateChanged;
    public static event Action<float> OnMultiplierUpdate;
    public static event Action<float, float, States> OnTimerChanged;
    public TextMeshProUGUI loadingScreenStatusText;
    public static GameManager Instance
    {
        get => _instance;
        private set => _instance = value;
    }

    /// <summary>
    /// Defaults to Running, the enum's zero value, before any data arrives.
    /// </summary>
    public States State { get; private set; }
    public CrashData CrashData { get; private set; }

    public BackgroundHighlight backHighlight;
    public Image[] OddFrequencies;
    public TextMeshProUGUI[] OddsHistory;
    public List<BetData> betActivity;
    public List<ActivityBar> activityBars;
    /// <summary>
    /// Inactive bars are kept here for reuse by the next round's bets instead of being destroyed.
    /// </summary>
    List<ActivityBar> activityBarPool;
    public List<string> ticketIds;
    public string roundId;
    public static string Id;

    /// <summary>
    /// Only logs the jackpot details.
    /// </summary>
    public void DropJackpot(Jackpot jackpot)
    {
        Debug.Log("jackpot win: " + jackpot.jackpotAmount.ToString() + "player id: " 
            + jackpot.playerId.ToString() + "jackpot type: " + jackpot.jackpotType);
    }

    void Awake()
    {
        // Whichever instance ran Awake most recently becomes Instance.
        Instance = this;
    }
    void OnEnable()
    {
        OnGameStateChanged += OnStateChanged;
    }
    void OnDisable()
    {
        OnGameStateChanged -= OnStateChanged;
    }
    void Start()
    {
        // Shows the blocking overlay when the screen is taller than it is wide; this is checked
        // only once, at start.
        if (Screen.height > Screen.width)
        {
            potraitBlockScreen.SetActive(true);
        }
        else
        {
            potraitBlockScreen.SetActive(false);
        }
        // Ten buckets that match the multiplier ranges counted in PopulateBetActivity;
        // OddFrequencies needs at least as many images.
        frequencies = new int[10];
        foreach (Image frequency in OddFrequencies)
        {
            frequency.fillAmount = 0;
        }
        isLoadingScene = false;
        jackpotManager.GetJackpot();
    }

    public void OnCrashData(CrashData crashData)
    {
        // CrashData is stored before the state change because the Crashed handler and
        // GameInfoManager read it; roundId before the bets, which are listed for this round only.
        this.CrashData = crashData;
        PopulateOddHistory(crashData.pastOdds);
        roundId = crashData.roundId;
        PopulateBetActivity(crashData.roundBets);

        // For disconnection After start
        if (crashData.canPlaceBet)
        {
            ChangeGameState(States.Running);
        }
        else
        {
            // With betting closed, the round is still flying while current odds are below the
            // generated crash point, and it has crashed once they reach it.
            if (crashData.currentOdds < crashData.generatedOdds)
            {
                ChangeGameState(States.Flying);
            }
            else if (crashData.currentOdds >= crashData.generatedOdds)
            {
                ChangeGameState(States.Crashed);
            }
        }
        // State is read after ChangeGameState, so the events below match the state just set. On
        // the first call State already defaults to Running, so a Running snapshot raises no
        // state-change event and ResetGame does not run.
        if (State == States.Running)
        {
            OnTimerChanged?.Invoke(crashData.timerCountdown,
                                   crashData.timerCountdownValue, State);
        }
        else if (State == States.Flying)
        {
            OnMultiplierUpdate?.Invoke(crashData.currentOdds);
            // Catches up on bets whose odds were already passed before this snapshot, e.g. when
            // rejoining mid-flight.
            Cashout(crashData.currentOdds);
        }
        else if (State == States.Crashed)
        {
            // In Crashed the countdown values are the wait until the next round, and the
            // multiplier shown is the final generated odds.
            OnTimerChanged?.Invoke(crashData.roundWaitTime,
                                   crashData.roundWaitTimeValue, State);
            OnMultiplierUpdate?.Invoke(crashData.generatedOdds);
        }
    }

    public enum States
    {
        Running = 0,
        Flying = 1,
        Crashed = 2,
    }
    /// <summary>
    /// Repeated snapshots in the same state are ignored. The event is raised before State is
    /// assigned, so handlers that read State still see the previous value.
    /// </summary>
    void ChangeGameState(States newState)
    {
        if (newState == State) return;
        OnGameStateChanged?.Invoke(newState);
        State = newState;
    }
    void OnStateChanged(States state)
    {
        switch (state)
        {
            case States.Running:
                ResetGame();
                break;
            case States.Flying:
                StartGame();
                break;
            case States.Crashed:
                // OnCrash stops the visuals first. Cashout at the generated odds then marks as
                // wins the bets whose odds the final multiplier reached, and only the bets still
                // unresolved after that are marked as losses.
                OnCrash();
                Cashout(CrashData.generatedOdds);
                ShowLosingBets();
                break;
        }
    }

    /// <summary>
    /// Fills only as many labels as both arrays allow; extra odds or extra labels are left
    /// untouched.
    /// </summary>
    public void PopulateOddHistory(float[] pastOdds)
    {
        for (int i = 0; i < pastOdds.Length && i < OddsHistory.Length; i++)
        {
            OddsHistory[i].text = pastOdds[i].ToString("0.00") + "x";
            OddsHistory[i].color = backHighlight.GetColor(pastOdds[i]);
        }
    }

    /// <summary>
    /// The four lists are created lazily on first use. The same bet can arrive again in later
    /// snapshots, so entries already listed are skipped and only new ones create bars.
    /// </summary>
    public void PopulateBetActivity(List<RoundBet> data)
    {
        if (betActivity == null)
        {
            betActivity = new List<BetData>();
        }
        if (activityBars == null)
        {
            activityBars = new List<ActivityBar>();
        }
        if (ticketIds == null)
        {
            ticketIds = new List<string>();
        }
        if (activityBarPool == null)
        {
            activityBarPool = new List<ActivityBar>();
        }
        for (int i = 0; i < data.Count; i++)
        {
            // Processing stops at the first bet from another round, so any entries after it are
            // not read.
            if (data[i].roundId != roundId)
            {
                return;
            }
            // The key joins ticketId and id, so each bet is listed once per round;
            // ResetBetActivity clears the keys.
            if (!ticketIds.Contains(data[i].ticketId + data[i].id))
            {
                ticketIds.Add(data[i].ticketId + data[i].id);
                // Amounts and odds are parsed with the invariant culture, so a dot is the decimal
                // separator whatever the device locale.
                BetData betdata = new BetData()
                {
                    stake = float.Parse(data[i].amountPlaced, CultureInfo.InvariantCulture),
                    multiplier = float.Parse(data[i].selectedOdd, CultureInfo.InvariantCulture),
                    ticketNumber = data[i].ticketId,
                    id = data[i].id,
                };
                betActivity.Add(betdata);

                ActivityBar activityBar = null;
                // Get from pool;
                if (activityBarPool.Count > 0)
                {
                    activityBar = activityBarPool[0];
                    activityBarPool.RemoveAt(0);
                    activityBar.gameObject.SetActive(true);
                }
                else
                {
                    activityBar = Instantiate(betActivityPrefab, ActivityContent.transform).GetComponent<ActivityBar>();
                }
                // Newest bets go to the top of the list.
                activityBar.gameObject.transform.SetAsFirstSibling();
                activityBar.ticketNumber.text = betdata.ticketNumber + " (" + betdata.id + ")";
                activityBar.stake.text = betdata.stake.ToString(CultureInfo.InvariantCulture);
                activityBar.multiplier.text = betdata.multiplier.ToString("f2", CultureInfo.InvariantCulture) + "x";
                activityBar.win.text = "-";
                // A reused bar is reset to unresolved so that Cashout and ShowLosingBets treat it
                // as new.
                activityBar.resolved = false;
                activityBar.indicator.gameObject.SetActive(false);

                activityBars.Add(activityBar);

                // Counted again from all of this round's bets, so each bet is in its bucket once.
                Array.Clear(frequencies, 0, frequencies.Length);
                foreach (BetData betD in betActivity)
                {
                    // Buckets by selected odds with inclusive upper bounds: up to 1.5, 2, 3, 4, 5,
                    // 7, 10, 15, 20, and above 20. For example, 2.5 lands in bucket 2 and exactly
                    // 2 lands in bucket 1.
                    if (betD.multiplier <= 1.5)
                    {
                        frequencies[0]++;
                    }
                    else if (betD.multiplier > 1.5 && betD.multiplier <= 2)
                    {
                        frequencies[1]++;
                    }
                    else if (betD.multiplier > 2 && betD.multiplier <= 3)
                    {
                        frequencies[2]++;
                    }
                    else if (betD.multiplier > 3 && betD.multiplier <= 4)
                    {
                        frequencies[3]++;
                    }
                    else if (betD.multiplier > 4 && betD.multiplier <= 5)
                    {
                        frequencies[4]++;
                    }
                    else if (betD.multiplier > 5 && betD.multiplier <= 7)
                    {
                        frequencies[5]++;
                    }
                    else if (betD.multiplier > 7 && betD.multiplier <= 10)
                    {
                        frequencies[6]++;
                    }
                    else if (betD.multiplier > 10 && betD.multiplier <= 15)
                    {
                        frequencies[7]++;
                    }
                    else if (betD.multiplier > 15 && betD.multiplier <= 20)
                    {
                        frequencies[8]++;
                    }
                    else if (betD.multiplier > 20)
                    {
                        frequencies[9]++;
                    }
                }
                for (int x = 0; x < frequencies.Length; x++)
                {
                    // Bars are scaled to the fullest bucket, which is at least 1 here because a
                    // bet was just added. For example, counts 4, 2 and 0 give fills of 1, 0.5 and
                    // 0.
                    OddFrequencies[x].fillAmount = (float)frequencies[x] / frequencies.Max();
                }
            }
        }
    }



    /// <summary>
    /// Index i refers to the same bet in betActivity and activityBars. The resolved flag pays each
    /// bet out once, however often this is called during flight.
    /// </summary>
    public void Cashout(float currentMultiplier)
    {
        for (int i = 0; i < betActivity.Count; i++)
        {
            if (!activityBars[i].resolved && currentMultiplier >= betActivity[i].multiplier)
            {
                activityBars[i].resolved = true;
                // The win is the stake times the bet's own odds, not the current multiplier: a
                // stake of 10 at 2.00 wins 20 even when called at 3.5.
                betActivity[i].win = betActivity[i].stake * betActivity[i].multiplier;
                activityBars[i].indicator.gameObject.SetActive(true);
                // The indicator and the odds text take the highlight color of the multiplier at
                // cashout.
                Color color = backHighlight.GetColor(currentMultiplier);
                activityBars[i].indicator.color = color;
                activityBars[i].multiplier.color = color;
                activityBars[i].win.text = betActivity[i].win.ToString(CultureInfo.InvariantCulture);
                activityBars[i].DoWinEffect();

                // Deploy a parachute
                DeployParachute();
            }
        }
    }

    /// <summary>
    /// Marks every bet not yet resolved as lost with a win of 0; this is called after the
    /// crash-time Cashout.
    /// </summary>
    public void ShowLosingBets()
    {
        for (int i = 0; i < betActivity.Count; i++)
        {
            if (!activityBars[i].resolved)
            {
                activityBars[i].resolved = true;
                betActivity[i].win = 0;
                activityBars[i].win.text = betActivity[i].win.ToString(CultureInfo.InvariantCulture);
                activityBars[i].DoLoseEffect();
            }
        }
    }

    void DeployParachute()
    {
        // Spawns at most one parachute per second, so several bets cashing out together spawn one;
        // WaitForNextShute clears the flag.
        if (deployedShutes) return;

        deployedShutes = true;
        var p = Instantiate(parachutePrefab, parachuteSpawn);
        p.GetComponent<Rigidbody2D>().AddForce(p.transform.right * -5, ForceMode2D.Impulse);
        StartCoroutine(WaitForNextShute());

    }
    IEnumerator WaitForNextShute()
    {
        yield return new WaitForSeconds(1);
        deployedShutes = false;
    }

    /// <summary>
    /// Entering Flying launches the plane, starts the vertical graph scroller and refreshes the
    /// jackpot.
    /// </summary>
    void StartGame()
    {
        airplane.TakeOff();
        vertGraphCoord.Run();
        jackpotManager.GetJackpot();
    }
    public void OnCrash()
    {
        airplane.Crash();
        trajectory.Deactivate();

        horzGraphCoord.Halt();
        vertGraphCoord.Halt();
    }
    /// <summary>
    /// Entering Running restores the plane and trajectory, restarts horizontal scrolling, zeroes
    /// the vertical scroller's offset and clears the previous round's bets.
    /// </summary>
    void ResetGame()
    {
        airplane.Reset();
        trajectory.Activate();

        horzGraphCoord.Run();
        vertGraphCoord.Reset();

        ResetBetActivity();
        jackpotManager.GetJackpot();
    }

    /// <summary>
    /// Walks backwards so that RemoveAt does not shift the bars still to be visited. Each bar is
    /// hidden, its win outline and odds color are reset, and it goes back to the pool before the
    /// bet list and the dedup keys are cleared.
    /// </summary>
    void ResetBetActivity()
    {
        for (int i = activityBars.Count - 1; i >= 0; i--)
        {
            activityBars[i].gameObject.SetActive(false);
            activityBars[i].winOutline.gameObject.SetActive(false);
            activityBars[i].multiplier.color = Color.white;
            activityBarPool.Add(activityBars[i]);
            activityBars.RemoveAt(i);
        }
        betActivity.Clear();
        ticketIds.Clear();
    }
}
