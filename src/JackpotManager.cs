/*
 * Fetches the agent's jackpot contributions and shows them as three labeled jackpot displays.
 * GetJackpot awaits the static GetJackpotContribution, which posts GameManager's id and game type
 * as JSON and polls the request once per frame. GetJackpot then picks the bronze, silver and gold
 * entries by type, ignoring case, and passes their amounts to UpdateJackpots. UpdateJackpots
 * creates the display prefabs on first use and writes each amount, raising it to its minimum when
 * it is lower.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using UnityEngine;
using UnityEngine.Networking;
using UnityEngine.UI;

public class JackpotManager : MonoBehaviour
{
    public static string JackpotContributionApi => "https://cashier-service.platform.example/cashier/v1/game/jackpot/agentContribution";
    public static string JackpotApi => "https://cashier-service.platform.example/cashier/v1/game/jackpot";

    [SerializeField]
    private GameObject _jackpotPrefab;

    [SerializeField]
    private Color[] _colors;

    private List<JackpotUI> _jackpots = new();

    void UpdateJackpots(float[] value, float[] min)
    {
        Debug.Log("jackpotCount: " + value.Length);
        // The first call creates three displays; later calls compute zero and reuse them.
        int jackpotsNeeded = 3 - _jackpots.Count;

        for (int i = 0; i < jackpotsNeeded; i++)
        {
            var obj = Instantiate(_jackpotPrefab, this.transform);
            JackpotUI jackpot = obj.GetComponent<JackpotUI>();
            // A display whose index is past the end of _colors keeps the prefab's own text color.
            jackpot.Label.color = i < _colors.Length ? _colors[i] : jackpot.Label.color;
            jackpot.Amount.color = i < _colors.Length ? _colors[i] : jackpot.Amount.color;
            _jackpots.Add(jackpot);
        }

        // Each shown amount is the larger of value and min; for example, value 12.5 with min 20
        // shows 20.00.
        _jackpots[0].SetDetails("Bronze Jackpot", value[0] < min[0] ? min[0] : value[0]);
        _jackpots[1].SetDetails("Silver Jackpot", value[1] < min[1] ? min[1] : value[1]);
        _jackpots[2].SetDetails("Gold Jackpot", value[2] < min[2] ? min[2] : value[2]);
    }

    /// <summary>
    /// Returns null when no agent id is set, the request fails or its response cannot be parsed.
    /// </summary>
    public async static Task<List<JackpotAgentContribution>> GetJackpotContribution()
    {
        if (string.IsNullOrEmpty(GameManager.Id))
            return null;

        JackpotAgentContributionRequest reqBody = new JackpotAgentContributionRequest
        {
            deviceId = GameManager.Id,
            gameType = GameManager.GameType
        };

        Debug.Log("jackpot request: " + JsonUtility.ToJson(reqBody));

        // The using declaration disposes the request when the method returns, after its text has
        // been read.
        using var request = SocketManager.CreateRequest(JackpotContributionApi, JsonUtility.ToJson(reqBody), "POST");
        request.SendWebRequest();

        // Polls once per frame until the request finishes.
        while (!request.isDone)
            await Task.Yield();

        Debug.Log("JackpotAgentContribution: " + request.downloadHandler.text);
        if (request.result != UnityWebRequest.Result.Success)
            return null;
        List<JackpotAgentContribution> contributions = null;
        try
        {
            contributions = Wrapper<JackpotAgentContribution>.DeserializeRawJsonList(request.downloadHandler.text);
        }
        catch (Exception ex)
        {
            Debug.LogWarning("Jackpot Agent Contribution failed" + ex);
        }
        return contributions;
    }

    /// <summary>
    /// async void runs fire-and-forget, so callers cannot await it; it returns without updating
    /// anything when the contributions are null.
    /// </summary>
    public async void GetJackpot()
    {
        var contributions = await GetJackpotContribution();
        if (contributions == null)
            return;

        // ToLower makes the match ignore case, so "Gold" and "GOLD" both match; the bronze,
        // silver, gold order becomes indices 0..2 in UpdateJackpots.
        var value = new float[] {
            contributions.Find(x => x.jackpotType.ToLower() == "bronze").jackpotContributions,
            contributions.Find(x => x.jackpotType.ToLower() == "silver").jackpotContributions,
            contributions.Find(x => x.jackpotType.ToLower() == "gold").jackpotContributions
        };

        // With every minimum at zero, only a negative contribution gets raised (to 0).
        var min = new float[] { 0, 0, 0 };

        UpdateJackpots(value, min);
    }
}
