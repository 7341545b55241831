using System;
using System.Linq;
using System.Security.Cryptography;
using System.Text;
using System.Diagnostics;
using System.Threading;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// Plays the engine's part as the example does: loads the example's scenes and runs frames.
/// </summary>
static class Play
{
    const float FrameTime = 1 / 30f;

    public static void Scene(int index)
    {
        Scenes.Register();
        SceneManager.LoadScene(index);
        Frames(2);
    }

    public static void Frames(int count)
    {
        for (int i = 0; i < count; i++) Engine.Frame(FrameTime);
    }

    public static void Keys(params KeyCode[] keys)
    {
        foreach (var key in keys)
        {
            Engine.Press(key);
            Frames(1);
        }
    }

    public static bool Until(Func<bool> done, double seconds = 40)
    {
        var clock = Stopwatch.StartNew();
        while (!done())
        {
            if (clock.Elapsed.TotalSeconds > seconds) return false;
            Frames(1);
            Thread.Sleep(10);
        }
        return true;
    }

    /// <summary>
    /// Types the username and password on the login scene, as the example's console does, and
    /// returns the error text (empty once the game scene is open).
    /// </summary>
    public static string LogIn(string username, string password)
    {
        Scene(0);
        Scenes.LoginManager.EnterUsername(username);
        Scenes.LoginManager.EnterPassword(password);
        Scenes.LoginManager.Login();
        Until(() => Engine.Scene == 1 || Scenes.LoginError.text != "");
        return Scenes.LoginError.text;
    }

    /// <summary>
    /// Encrypts as the game server does, with the game's own key.
    /// </summary>
    public static string Encrypt(string json)
    {
        using var aes = Aes.Create();
        aes.Key = Encoding.UTF8.GetBytes((string)typeof(Crypto).GetField("Key", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Static).GetValue(null));
        return Convert.ToBase64String(aes.IV.Concat(aes.EncryptCbc(Encoding.UTF8.GetBytes(json), aes.IV)).ToArray());
    }
}
