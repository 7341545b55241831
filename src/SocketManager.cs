/*
 * Connects a Socket.IO client, joins with the agent id once connected, and forwards server events
 * to GameManager: decrypted crash data and jackpot drops. It also adds simulated bet activity
 * while a round runs. GameManager's timer event calls SimulateBets, which starts a coroutine while
 * the timer ratio is inside a window. The isSimulating flag allows one batch per wait of 1 or 2
 * seconds. CreateRequest builds the JSON requests that other classes send.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Text;
using Firesplash.GameDevAssets.SocketIO;
using Newtonsoft.Json.Linq;
using UnityEngine;
using UnityEngine.Networking;

public class SocketManager : MonoBehaviour
{
    SocketIOInstance socket;
    bool allowSimulatedBets = true;
    /// <summary>
    /// Set for the length of one batch, so coroutines started by timer ticks in between exit at
    /// once.
    /// </summary>
    bool isSimulating;
    bool canSimulate;
    void OnEnable()
    {
        GameManager.OnTimerChanged += SimulateBets;
    }

    void OnDisable()
    {
        GameManager.OnTimerChanged -= SimulateBets;
    }

    void Start()
    {
        socket = GetComponent<SocketIOCommunicator>().Instance;
        StartCoroutine(Join());
        socket.On("crash", (string data) =>
        {
            if (!string.IsNullOrEmpty(data))
            {
                JObject.Parse(Crypto.Decrypt(data));
                CrashData result = JsonUtility.FromJson<CrashData>(Crypto.Decrypt(data));

                // A result equal to default(CrashData) is dropped instead of reaching GameManager.
                if (result.Equals(default(CrashData)))
                    return;

                GameManager.Instance.OnCrashData(result);
            }
        });

        socket.On("drop-jackpot", (string data) =>
        {
            Jackpot result = JsonUtility.FromJson<Jackpot>(data);
            GameManager.Instance.DropJackpot(result);
        });
        socket.Connect("https://websocket.platform.example", true);
    }

    void SimulateBets(float countDownTimer, float totalTime, GameManager.States state)
    {
        if (state != GameManager.States.Running) return;
        if (!allowSimulatedBets) return;
        // Example: countDownTimer 6 with totalTime 10 gives 0.6, inside 0.15..0.95, so a batch may
        // start; 1 of 10 gives 0.1 and clears canSimulate.
        float ratio = countDownTimer / totalTime;
        if (ratio <= 0.95f && ratio >= 0.15)
        {
            canSimulate = true;
            StartCoroutine(SimulateRoundBets());
        }
        else
            canSimulate = false;
    }

    public IEnumerator Join()
    {
        // Start runs this coroutine before calling Connect, so the join waits until the socket
        // reports connected.
        if (!socket.IsConnected())
            yield return new WaitUntil(() => socket.IsConnected());
        socket.Emit("join", GameManager.Id, true);
    }

    IEnumerator SimulateRoundBets()
    {
        if (isSimulating || !canSimulate) yield break;
        isSimulating = true;
        // Random.Range with ints excludes its upper bound, so each batch has 1 or 2 bets and then
        // waits 1 or 2 seconds.
        GameManager.Instance.PopulateBetActivity(DemoBets(UnityEngine.Random.Range(1, 3)));
        yield return new WaitForSeconds(UnityEngine.Random.Range(1, 3));
        isSimulating = false;
    }

    public List<RoundBet> DemoBets(int howMany)
    {
        List<RoundBet> roundBets = new List<RoundBet>();
        string[] amountPlaced = new string[] { "10", "50", "100", "200", "500", "1000", "1500", "2000", "5000", "10000" };
        string[] selectedOdds = new string[] { "1.2", "1.5", "2", "2.5", "3", "5", "10", "15", "20", "50" };
        for (int i = 0; i < howMany; i++)
        {
            var roundBet = new RoundBet
            {
                ticketId = DateTime.Now.ToString("ddMMyyHHmmss") + i,
                roundId = GameManager.Instance.roundId,
                amountPlaced = amountPlaced[UnityEngine.Random.Range(0, amountPlaced.Length)],
                selectedOdd = selectedOdds[UnityEngine.Random.Range(0, selectedOdds.Length)],
                id = "1"
            };
            roundBets.Add(roundBet);
        }
        return roundBets;
    }

    public void ToggleBetSimulation(GameObject checkbox)
    {
        allowSimulatedBets = !allowSimulatedBets;
        // The checkbox object's visibility follows the new setting.
        checkbox.SetActive(allowSimulatedBets);
    }

    public static UnityWebRequest CreateRequest(string url, string data, string type)
    {
        UnityWebRequest request = new UnityWebRequest(url, type);
        // The body is the UTF-8 bytes of data, sent as JSON; the buffer handler makes the reply
        // readable through downloadHandler.text.
        request.uploadHandler = new UploadHandlerRaw(Encoding.UTF8.GetBytes(data));
        request.downloadHandler = new DownloadHandlerBuffer();
        request.SetRequestHeader("Content-Type", "application/json");
        return request;
    }
}
