// The start: does the engine's part for the game's scripts. It applies the first-run display
// defaults, builds the login scene, asks for a username and password, then runs the game scene's
// frames at a steady rate. Typed lines press a key for one frame (esc, up, down, enter); "show"
// prints the whole scene; the end of input quits. --socket-test adds SocketTest to the socket object.
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Threading;
using UnityEngine;
using UnityEngine.SceneManagement;

const float FrameTime = 1 / 30f;
Scenes.SocketTest = args.Contains("--socket-test");
Scenes.Register();
Resolutions.LoadResolutionSettings(Scenes.FirstRunKey);

var lines = new BlockingCollection<string>();
new Thread(() =>
{
    for (string line; (line = Console.ReadLine()) != null;) lines.Add(line.Trim());
    lines.CompleteAdding();
}) { IsBackground = true }.Start();

var clock = Stopwatch.StartNew();
double next = 0;
void Frame()
{
    Engine.Frame(FrameTime);
    next += FrameTime;
    double wait = next - clock.Elapsed.TotalSeconds;
    if (wait > 0) Thread.Sleep(TimeSpan.FromSeconds(wait));
}
string Ask(string prompt)
{
    Console.Write(prompt);
    return lines.TryTake(out var line, Timeout.Infinite) ? line : null;
}

SceneManager.LoadScene(0);
Frame();
while (Engine.Scene == 0)
{
    string username = Ask("Username: "), password = username == null ? null : Ask("Password: ");
    if (password == null) return;
    Scenes.LoginManager.EnterUsername(username);
    Scenes.LoginManager.EnterPassword(password);
    Scenes.LoginManager.Login();
    while (Engine.Scene == 0 && Scenes.LoginError.text == "") Frame();
}

Console.WriteLine("Keys: esc, up, down, enter; show prints the scene.");
var keys = new Dictionary<string, KeyCode> { ["esc"] = KeyCode.Escape, ["up"] = KeyCode.UpArrow, ["down"] = KeyCode.DownArrow, ["enter"] = KeyCode.Return };
while (!Engine.Quitting && !lines.IsCompleted)
{
    if (lines.TryTake(out var line))
    {
        if (keys.TryGetValue(line.ToLowerInvariant(), out var key)) Engine.Press(key);
        else if (line == "show") Engine.Show();
    }
    Frame();
}
