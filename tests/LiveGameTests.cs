/*
 * A single fixture instance, built once for this class, logs in, follows live rounds and then
 * detaches, so the tests only read what it collected. That is the login error, the whole engine
 * output, and one snapshot per game-state change. A snapshot holds the state, the plane's anchored
 * position, whether the trajectory is shown, and one text line for each active activity bar. Tests
 * check log lines and the last snapshot of a given state.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using UnityEngine;
using Xunit;

/// <summary>
/// Logs in with a user of the platform stand-in and follows its rounds (tests/rounds.json: a 2.50x
/// round with bets TK-1 at 2.00x and TK-2 at 3.00x and a gold jackpot drop) until one whole round,
/// from its countdown to its crash, has been seen.
/// </summary>
public sealed class LiveGame
{
    /// <summary>
    /// Error is the login error text and is empty on success.
    /// </summary>
    public readonly string Error, Log;
    public readonly List<(GameManager.States state, Vector2 plane, bool trajectory, string[] bars)> Changes = new();

    public LiveGame()
    {
        var log = new StringWriter();
        // Synchronized so that writes from more than one thread cannot interleave in the captured
        // log.
        Engine.Output = TextWriter.Synchronized(log);
        Scenes.SocketTest = true;
        Error = Play.LogIn("player1", "aviata123");
        Scenes.SocketTest = false;
        var manager = GameManager.Instance;
        var plane = (RectTransform)GameObject.FindObjectOfType<Airplane>().transform;
        var trajectory = GameObject.FindObjectOfType<GainsTrajectory>().gameObject;
        // Each active bar becomes "ticket win outline-shown multiplier-colour" in child order, for
        // example "TK-1 (A) 20 True RGBA(0.60, 0.30, 1.00, 1.00)".
        Action<GameManager.States> record = s => Changes.Add((s, plane.anchoredPosition, trajectory.activeSelf,
            manager.ActivityContent.transform.Children().Select(t => t.gameObject.GetComponent<ActivityBar>()).Where(b => b.gameObject.activeSelf)
                .Select(b => $"{b.ticketNumber.text} {b.win.text} {b.winOutline.gameObject.activeSelf} {b.multiplier.color}").ToArray()));
        GameManager.OnGameStateChanged += record;
        // The state numbers are joined in order, so "0120" needs four successive changes, 0, 1, 2,
        // 0: a round seen whole rather than joined midway. Until stops after 60 seconds of wall
        // time without failing, and the tests then fail on what is missing.
        Play.Until(() => string.Concat(Changes.Select(c => (int)c.state)).Contains("0120"), 60);
        // Detached so that later state changes no longer add to Changes.
        GameManager.OnGameStateChanged -= record;
        Engine.Output = Console.Out;
        Log = log.ToString();
    }
}

static class TransformExt
{
    public static IEnumerable<Transform> Children(this Transform t) => Enumerable.Range(0, t.childCount).Select(t.GetChild);
}

public class LiveGameTests : IClassFixture<LiveGame>
{
    readonly LiveGame game;
    public LiveGameTests(LiveGame game) => this.game = game;

    (GameManager.States state, Vector2 plane, bool trajectory, string[] bars) At(GameManager.States state) =>
        game.Changes.Last(c => c.state == state);

    [Fact]
    public void LoginKeepsTheAgentIdAndOpensTheGame()
    {
        Assert.Equal("", game.Error);
        Assert.Equal("agent-1001", GameManager.Id);
        Assert.Contains("AgentId: agent-1001", game.Log);
    }

    [Fact]
    public void RoundsGoThroughCountdownFlightAndCrash()
    {
        Assert.Matches(@"Round info: Next round starts in 00:0[0-4]", game.Log);
        Assert.Matches(@"Loading status: Concluding Wagers...\nStarting Game in [0-2]", game.Log);
        Assert.Matches(@"Multiplier: 1\.\d\dx", game.Log);
        // The round id is shown masked as ten hex digits, five asterisks and three hex digits, and
        // the line ends there.
        Assert.Matches(@"Round info: [0-9A-F]{10}\*{5}[0-9A-F]{3}\n", game.Log);
        Assert.Contains("Crashed: Flew away!", game.Log);
        Assert.Contains("Loading status: Commencing New Wager...", game.Log);
        var crashed = At(GameManager.States.Crashed);
        var running = At(GameManager.States.Running);
        // When the flight starts, the plane sits at (-800, -400) with the trajectory shown. By the
        // crash it has climbed above -400 and the trajectory is hidden.
        Assert.True(crashed.plane.y > -400, "the plane climbed during the flight");
        Assert.False(crashed.trajectory);
        Assert.Equal(new Vector2(-800, -400), running.plane);
        Assert.True(running.trajectory);
    }

    [Fact]
    public void RoundHistoryShowsPastCrashPointsInTheirColour()
    {
        var history = GameManager.Instance.OddsHistory[0];
        Assert.Equal("2.50x", history.text);
        Assert.Equal(new Color(0.6f, 0.3f, 1f), history.color);
    }

    [Fact]
    public void BetsWinOrLoseAtTheCrashAndArePooledForTheNextRound()
    {
        // Newest on top: TK-2 (3.00x) lost and greyed, TK-1 (2.00x) won 10 x 2 with its outline.
        Assert.Equal(new[] { "TK-2 (B) 0 False RGBA(0.50, 0.50, 0.50, 1.00)", "TK-1 (A) 20 True RGBA(0.60, 0.30, 1.00, 1.00)" },
            At(GameManager.States.Crashed).bars.Where(b => b.StartsWith("TK")));
        Assert.Contains("Target: 2.00x", game.Log);
        Assert.NotEmpty(GameManager.Instance.parachuteSpawn.Children());
        Assert.Contains(GameManager.Instance.OddFrequencies, f => f.fillAmount == 1f);
        // No activity bar is active in the snapshot taken when the flight starts.
        Assert.Empty(At(GameManager.States.Running).bars);
    }

    [Fact]
    public void SimulatedBetsJoinWhileBettingIsOpen()
    {
        Assert.Matches(@"Ticket: \d{13} \(1\)", game.Log);
    }

    [Fact]
    public void JackpotsShowTheAgentsContributionsInThreeWidgets()
    {
        var widgets = GameObject.FindObjectOfType<JackpotManager>().transform.Children().Select(t => t.gameObject.GetComponent<JackpotUI>()).ToList();
        Assert.Equal(new[] { "Bronze Jackpot", "Silver Jackpot", "Gold Jackpot" }, widgets.Select(w => w.Label.text));
        Assert.Equal(new[] { "1234.50", "5678.25", "25000.00" }, widgets.Select(w => w.Amount.text));
        Assert.Equal(new Color(1f, 0.84f, 0f), widgets[2].Amount.color);
    }

    [Fact]
    public void JackpotDropIsLogged()
    {
        // The jackpot line has no separators between its parts, so it is matched run together.
        Assert.Contains("jackpot win: 500player id: 7jackpot type: gold", game.Log);
    }

    [Fact]
    public void SocketTestLogsDecryptedUpdates()
    {
        Assert.Matches("Decrypted data: {.*\"roundId\"", game.Log);
    }
}
