/*
 * xUnit builds a new instance for every test, so each test starts from the constructor. That gives
 * an unreachable platform, a new prefs file, the display settings loaded under Scenes.FirstRunKey,
 * and a freshly loaded game scene. The tests then drive the settings menu with Play.Keys, one
 * frame per key, and find objects by name under the game manager's parent. They also feed crash
 * updates to GameManager directly or through the socket's Dispatch. Dispose restores only
 * PLATFORM_URL.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using Firesplash.GameDevAssets.SocketIO;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using Xunit;

/// <summary>
/// The game scene with no server to reach: the settings menu, display settings and the socket
/// handlers fed by hand.
/// </summary>
public class SceneTests : IDisposable
{
    /// <summary>
    /// A field initializer runs before the constructor body overwrites PLATFORM_URL, so the earlier
    /// value is kept for Dispose.
    /// </summary>
    readonly string platform = Environment.GetEnvironmentVariable("PLATFORM_URL");

    public SceneTests()
    {
        Environment.SetEnvironmentVariable("PLATFORM_URL", "http://127.0.0.1:9");
        // A new file name for each test means no file exists yet, so every PlayerPrefs.GetInt
        // returns 0 and no saved choice carries over between tests.
        Environment.SetEnvironmentVariable("PLAYERPREFS_FILE", Path.Combine(Path.GetTempPath(), Guid.NewGuid() + ".json"));
        // This runs before the scene loads, and the display test expects 1366x768 windowed right
        // after it.
        Resolutions.LoadResolutionSettings(Scenes.FirstRunKey);
        Play.Scene(1);
    }

    public void Dispose() => Environment.SetEnvironmentVariable("PLATFORM_URL", platform);

    /// <summary>
    /// Returns the first match in a depth-first walk that visits each parent before its children.
    /// First throws if no object has that name.
    /// </summary>
    static GameObject Find(string name) => Descendants(GameManager.Instance.transform.parent).First(t => t.gameObject.name == name).gameObject;

    static IEnumerable<Transform> Descendants(Transform t) => t.Children().SelectMany(c => Descendants(c).Prepend(c));

    [Fact]
    public void SettingsMenuOpensMovesRunsAndCloses()
    {
        var info = Find("Settings info").GetComponent<Image>();
        Play.Keys(KeyCode.Escape);
        Assert.True(Find("Settings panel").activeSelf);
        Assert.Equal(new Color(1f, 0.85f, 0.2f), info.color);
        // Down past the end stops at Quit; the list scrolls to centre it (3 rows of 60: 60).
        Play.Keys(KeyCode.DownArrow, KeyCode.DownArrow, KeyCode.DownArrow, KeyCode.DownArrow);
        // Sixty frames of 1/30 s give the scroll two seconds to settle before its position is
        // read.
        Play.Frames(60);
        Assert.Equal(60f, ((RectTransform)Find("Settings menu").transform).anchoredPosition.y, 1);
        Play.Keys(KeyCode.Return);
        Assert.True(Engine.Quitting);
        // Up past the start stops at Display, whose submenu opens on top; Esc pops it, then closes.
        Play.Keys(KeyCode.UpArrow, KeyCode.UpArrow, KeyCode.UpArrow, KeyCode.UpArrow, KeyCode.Return);
        Play.Frames(1);
        Assert.True(Find("Display settings").activeSelf);
        Play.Keys(KeyCode.Escape);
        Assert.False(Find("Display settings").activeSelf);
        Assert.True(Find("Settings panel").activeSelf);
        Play.Keys(KeyCode.Escape);
        Assert.False(Find("Settings panel").activeSelf);
        Assert.Equal(Color.white, info.color);

        // A submenu button that goes back one level: the rest of its frame runs on the root.
        var back = new UnityEvent();
        back.AddListener(Find("Settings").GetComponent<SettingsMenu>().Escape);
        // The Fullscreen button's private click event is replaced with one that calls
        // SettingsMenu.Escape, so pressing that button leaves the submenu. Output is captured
        // because Debug.LogException writes lines that start with "Exception: ".
        typeof(ContentButtons).GetField("_onClick", BindingFlags.Instance | BindingFlags.NonPublic).SetValue(Find("Fullscreen").GetComponent<ContentButtons>(), back);
        var log = new StringWriter();
        Engine.Output = log;
        Play.Keys(KeyCode.Escape, KeyCode.Return, KeyCode.Return);
        Engine.Output = Console.Out;
        Assert.False(Find("Display settings").activeSelf);
        Assert.DoesNotContain("Exception", log.ToString());
    }

    [Fact]
    public void BetsOfANewRoundAreListedAtOnceAndCountedOnce()
    {
        RoundBet Bet(string ticket, string odd) => new RoundBet { ticketId = ticket, id = "A", roundId = "R2", amountPlaced = "10", selectedOdd = odd };
        CrashData Update(params RoundBet[] bets) => new CrashData { canPlaceBet = true, timerCountdown = 10, timerCountdownValue = 10, roundId = "R2", roundBets = bets.ToList(), pastOdds = new float[0] };
        GameManager.Instance.OnCrashData(Update(Bet("TK-1", "2")));
        Assert.Single(GameManager.Instance.betActivity);
        GameManager.Instance.OnCrashData(Update(Bet("TK-1", "2"), Bet("TK-2", "3")));
        // The second update repeats TK-1 and adds TK-2, leaving one count at index 1 and one at
        // index 2, so the repeated ticket is not counted again.
        Assert.Equal(new[] { 0, 1, 1, 0, 0, 0, 0, 0, 0, 0 }, GameManager.Instance.frequencies);
    }

    [Fact]
    public void SimulatedBetsToggleWithTheirCheckbox()
    {
        var checkbox = Find("Simulated bets").transform.GetChild(1).gameObject;
        // Opens the menu, moves down one row and presses Return, which switches simulated bets
        // off.
        Play.Keys(KeyCode.Escape, KeyCode.DownArrow, KeyCode.Return);
        Assert.False(checkbox.activeSelf);
        GameManager.Instance.OnCrashData(new CrashData { canPlaceBet = true, timerCountdown = 5, timerCountdownValue = 10, roundId = "R1", roundBets = new(), pastOdds = new float[0] });
        Assert.Empty(GameManager.Instance.betActivity);
        Play.Keys(KeyCode.Return);
        GameManager.Instance.OnCrashData(new CrashData { canPlaceBet = true, timerCountdown = 5, timerCountdownValue = 10, roundId = "R1", roundBets = new(), pastOdds = new float[0] });
        Assert.True(checkbox.activeSelf);
        // With simulated bets switched on again, the count is only bounded, not fixed.
        Assert.InRange(GameManager.Instance.betActivity.Count, 1, 2);
    }

    [Fact]
    public void DisplaySettingsApplyAndAreKeptAcrossRuns()
    {
        Assert.Equal((1366, 768, false), (Screen.width, Screen.height, Screen.fullScreen));
        bool? ratio = null;
        // Keeps the last value the ratio event reported, which is false once the ratio row has
        // been toggled.
        ResolutionSettings.playerCardRatioBehaviourChanged += value => ratio = value;
        Play.Keys(KeyCode.Escape, KeyCode.Return);
        Play.Frames(1);
        // Fullscreen, then the player card ratio, then 1152x618 (the fourth row).
        Play.Keys(KeyCode.Return, KeyCode.DownArrow, KeyCode.Return, KeyCode.DownArrow, KeyCode.DownArrow, KeyCode.Return);
        var checkboxes = Find("Display settings").GetComponent<Content>().Buttons.Select(b => b.transform.GetChild(1).gameObject.GetComponent<Image>()).ToArray();
        Assert.Equal((1152, 618, true), (Screen.width, Screen.height, Screen.fullScreen));
        // The rows in order are Fullscreen on, player card ratio off, a resolution row off, and
        // 1152x618 on. The next assert checks that only one row from index 2 onwards is ticked.
        Assert.Equal(new[] { true, false, false, true }, checkboxes.Take(4).Select(c => c.enabled));
        Assert.Equal(1, checkboxes.Skip(2).Count(c => c.enabled));
        Assert.False(ratio);

        // A restart: the first-run defaults don't undo the choice, and the checkboxes show it.
        Screen.SetResolution(1920, 1080, false);
        Resolutions.LoadResolutionSettings(Scenes.FirstRunKey);
        Play.Scene(1);
        Assert.Equal((1152, 618, true), (Screen.width, Screen.height, Screen.fullScreen));
        Assert.True(Find("1152x618").transform.GetChild(1).gameObject.GetComponent<Image>().enabled);
    }

    [Fact]
    public void AnimationEventHidesThePreGameScreen()
    {
        Find("Pre-game").GetComponent<AnimationEventHelper>().CallAnimationEventHelper();
        Assert.False(Find("Pre-game").activeSelf);
    }

    [Fact]
    public void CrashPayloadsThatAreEmptyAreIgnored()
    {
        var socket = GameObject.FindObjectOfType<SocketIOCommunicator>().Instance;
        // Neither an empty payload nor an encrypted empty object sets CrashData's round id.
        socket.Dispatch("crash", "");
        socket.Dispatch("crash", Play.Encrypt("{}"));
        Play.Frames(2);
        Assert.Null(GameManager.Instance.CrashData.roundId);
        // A full update then sets the round id, and its single pastOdds entry, 1.5, shows as
        // "1.50x" at the top of the history.
        socket.Dispatch("crash", Play.Encrypt("{\"roundId\":\"R9\",\"canPlaceBet\":true,\"timerCountdown\":3,\"timerCountdownValue\":4,\"roundBets\":[],\"pastOdds\":[1.5]}"));
        Play.Frames(2);
        Assert.Equal("R9", GameManager.Instance.roundId);
        Assert.Equal("1.50x", GameManager.Instance.OddsHistory[0].text);
    }
}
