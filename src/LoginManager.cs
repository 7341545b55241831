/*
 * Drives a login form. The input handlers record the username and password and whether each is
 * non-blank, and Login checks both before starting the RequestLogin coroutine behind a loading
 * screen. RequestLogin posts the credentials as form fields and stores the returned agent id in
 * GameManager.Id. It then posts that id and the game type to the jackpot endpoint, and only when
 * both requests succeed does it load scene index 1. On either failure it shows "Connection error"
 * or the server's message field, and falls back to the raw response body.
 */
using System.Collections;
using TMPro;
using UnityEngine;
using UnityEngine.Networking;
using UnityEngine.SceneManagement;
using Newtonsoft.Json;
using UnityEngine.Assertions;
using Newtonsoft.Json.Linq;
using System;

public class LoginManager : MonoBehaviour
{
    private string _username;
    private string _password;

    [SerializeField]
    private GameObject loadingScreen;
    [SerializeField]
    private TextMeshProUGUI errorMessageText;
    /// <summary>
    /// Login checks these flags rather than the strings, which keep their last non-blank value
    /// after a field is cleared.
    /// </summary>
    private bool hasEnteredUsername;
    private bool hasEnteredPassword;

    void Awake()
    {
    }

    void Start()
    {
        loadingScreen.SetActive(false);
        _username = string.Empty;
        _password = string.Empty;
        hasEnteredPassword = false;
        hasEnteredUsername = false;
        errorMessageText.text = "";
    }

    public void EnterUsername(string username)
    {
        // Any edit clears an earlier error message.
        errorMessageText.text = "";
        // Only spaces are removed for this check, so "   " counts as empty, but the stored value
        // keeps its spaces.
        if (!string.IsNullOrEmpty(username.Replace(" ", "")))
        {
            _username = username;
            hasEnteredUsername = true;
        }
        else
        {
            hasEnteredUsername = false;
        }
    }

    public void EnterPassword(string password)
    {
        errorMessageText.text = "";
        if (!string.IsNullOrEmpty(password.Replace(" ", "")))
        {
            _password = password;
            hasEnteredPassword = true;
        }
        else
        {
            hasEnteredPassword = false;
        }
    }

    public void Login()
    {
        errorMessageText.text = "";

        if (!hasEnteredUsername)
        {
            errorMessageText.text = "Please enter username";
            return;
        }

        if (!hasEnteredPassword)
        {
            errorMessageText.text = "Please enter password";
            return;
        }

        // The loading screen covers the form while the requests run; RequestLogin hides it again
        // when they end, so an error shows and the user can retry.
        loadingScreen.SetActive(true);

        StartCoroutine(RequestLogin()); //Request user-information
    }

    IEnumerator RequestLogin()
    {
        WWWForm form = new WWWForm();
        form.AddField("username", _username);
        form.AddField("password", _password);

        string url = "https://auth-service.platform.example/v1/auth/login";

        UnityWebRequest webRequest = UnityWebRequest.Post(url, form);

        yield return webRequest.SendWebRequest();

        if (webRequest.result == UnityWebRequest.Result.Success)
        {
            // Only user.agentId is kept from the response; it becomes the id for the jackpot
            // request here and for later jackpot and socket calls.
            GameManager.Id = JsonConvert.DeserializeObject<UserData>(webRequest.downloadHandler.text).User.AgentId;
            Debug.Log("AgentId: " + GameManager.Id);

            form = new WWWForm();
            form.AddField("agentId", GameManager.Id);
            form.AddField("gameType", GameManager.GameType);

            url = JackpotManager.JackpotApi;

            // The first request is disposed before the variable is reused, because the Dispose at
            // the end only reaches the last request.
            webRequest.Dispose();
            webRequest = UnityWebRequest.Post(url, form);
            yield return webRequest.SendWebRequest();

            if (webRequest.result == UnityWebRequest.Result.Success)
            {
                // Both requests succeeded: the form is uncovered and the scene at build index 1
                // loads.
                loadingScreen.SetActive(false);
                SceneManager.LoadScene(1);
            }
            else if (webRequest.result == UnityWebRequest.Result.ConnectionError)
            {
                errorMessageText.text = "Connection error";
            }
            else
            {
                try
                {
                    // The error body is read as JSON with a message field; bad JSON or a missing
                    // field throws, and the raw text is shown instead.
                    JObject keyValuePairs = JObject.Parse(webRequest.downloadHandler.text);

                    errorMessageText.text = keyValuePairs["message"].ToString();
                }
                catch
                {
                    errorMessageText.text = webRequest.downloadHandler.text;
                }
            }

        }
        else if (webRequest.result == UnityWebRequest.Result.ConnectionError)
        {
            errorMessageText.text = "Connection error";
            Debug.Log("Communication failed");
        }
        else
        {
            // The same message extraction as for a failed jackpot request.
            try
            {
                JObject keyValuePairs = JObject.Parse(webRequest.downloadHandler.text);

                errorMessageText.text = keyValuePairs["message"].ToString();
            }
            catch
            {
                errorMessageText.text = webRequest.downloadHandler.text;
            }
        }
        // Runs after every branch, success included, before the request is released.
        loadingScreen.SetActive(false);
        webRequest.Dispose();
    }
}
