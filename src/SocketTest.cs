/*
 * Sets up the same Socket.IO connection as SocketManager, but logs decrypted crash payloads
 * instead of forwarding them; jackpot drops still go to GameManager, and the client joins with the
 * agent id once connected.
 */
using System.Collections;
using System.Collections.Generic;
using Firesplash.GameDevAssets.SocketIO;
using Newtonsoft.Json.Linq;
using UnityEngine;

public class SocketTest : MonoBehaviour
{
    SocketIOInstance socket;

    void Start()
    {
        socket = GetComponent<SocketIOCommunicator>().Instance;

        StartCoroutine(Join());

        socket.On("crash", (string data) =>
        {

            if (!string.IsNullOrEmpty(data))
            {
                JObject.Parse(Crypto.Decrypt(data));

                Debug.Log("Decrypted data: " + Crypto.Decrypt(data));

            }

        });

        socket.On("drop-jackpot", (string data) =>
        {
            Jackpot result = JsonUtility.FromJson<Jackpot>(data);

            GameManager.Instance.DropJackpot(result);

        });
        socket.Connect("https://websocket.platform.example", true);
    }

    public IEnumerator Join()
    {
        // Connect is called after this coroutine starts, so the join waits for the connection.
        if (!socket.IsConnected())
            yield return new WaitUntil(() => socket.IsConnected());
        socket.Emit("join", GameManager.Id, true);
    }
}
