/*
 * Each case tries one failing login and checks the error text, that scene 0 is still loaded and
 * that the loading screen is hidden again. The failures are an empty username, a blank password, a
 * wrong password, or a platform address where no server answers.
 */
using System;
using Xunit;

public class LoginTests
{
    [Theory]
    [InlineData("", "aviata123", null, "Please enter username")]
    [InlineData("player1", "  ", null, "Please enter password")]
    [InlineData("player1", "wrong", null, "Incorrect username or password")]
    [InlineData("player1", "aviata123", "http://127.0.0.1:9", "Connection error")]
    public void LoginErrorsShowAndTheLoginSceneStays(string username, string password, string platform, string error)
    {
        string saved = Environment.GetEnvironmentVariable("PLATFORM_URL");
        if (platform != null) Environment.SetEnvironmentVariable("PLATFORM_URL", platform);
        try
        {
            Assert.Equal(error, Play.LogIn(username, password));
            Assert.Equal(0, UnityEngine.Engine.Scene);
            Assert.False(Scenes.LoginManager.transform.GetChild(0).gameObject.activeSelf, "the loading screen is hidden again");
        }
        finally
        {
            // Passing null removes the variable if it had not been set before.
            Environment.SetEnvironmentVariable("PLATFORM_URL", saved);
        }
    }
}
