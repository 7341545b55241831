/*
 * Tests helpers that run without a server: a cubic curve fitted to end values and slopes,
 * invariant-culture number lookups with defaults, a JSON list wrapper, a value sweep spread over
 * engine frames (as a coroutine and as a Task), and decryption of payloads built by Play.Encrypt.
 */
using System.Collections.Generic;
using System.Security.Cryptography;
using System.Threading.Tasks;
using UnityEngine;
using Xunit;

public class LibraryTests
{
    [Fact]
    public void CubicPassesThroughBothPointsWithTheirSlopes()
    {
        // The arguments act as start value, start slope, end value and end slope, plus start and
        // end x, which default to 0 and 1. With values 0 and 1 and both slopes 0, the curve is
        // -2t³ + 3t², and its slope -6t² + 6t is 0 at both ends.
        var curve = new C1CubicCurve(0, 0, 1, 0);
        Assert.Equal((-2f, 3f, 0f, 0f), (curve.A, curve.B, curve.C, curve.D));
        curve = new C1CubicCurve(2, 1, 5, -1, 1, 3);
        Assert.Equal(2f, curve.GetValAt(1), 3);
        Assert.Equal(5f, curve.GetValAt(3), 3);
        // A central difference over ±0.001 estimates the slope at each end, checked to one
        // decimal.
        Assert.Equal(1f, (curve.GetValAt(1.001f) - curve.GetValAt(0.999f)) / 0.002f, 1);
        Assert.Equal(-1f, (curve.GetValAt(3.001f) - curve.GetValAt(2.999f)) / 0.002f, 1);
    }

    [Fact]
    public void DictionaryReadsNumbersInvariantlyOrGivesTheDefault()
    {
        var values = new Dictionary<string, string> { ["odds"] = "1.5", ["comma"] = "1,5", ["count"] = "12", ["text"] = "x" };
        Assert.Equal(1.5, values.GetDouble("odds", -1));
        // "1,5" is refused rather than read as 1.5, and GetInt refuses "1.5" below, so each lookup
        // falls back to the default it is given.
        Assert.Equal(-1, values.GetDouble("comma", -1));
        Assert.Equal(-1, values.GetDouble("missing", -1));
        Assert.Equal(12, values.GetInt("count", -1));
        Assert.Equal(-1, values.GetInt("odds", -1));
        Assert.Equal(-1, values.GetInt("text", -1));
    }

    [Fact]
    public void WrapperReadsAndWritesJsonLists()
    {
        var list = Wrapper<JackpotAgentContribution>.DeserializeRawJsonList("[{\"jackpotType\":\"gold\",\"jackpotContributions\":12.5},{\"jackpotType\":\"silver\"}]");
        Assert.Equal(new[] { "gold", "silver" }, list.ConvertAll(c => c.jackpotType));
        Assert.Equal(12.5f, list[0].jackpotContributions);
        var json = Wrapper<JackpotAgentContribution>.WrapAndSerializeRawList(list);
        Assert.Equal("silver", Wrapper<JackpotAgentContribution>.DeserializeWrappedList(json)[1].jackpotType);
        // An empty string gives null rather than an exception.
        Assert.Null(Wrapper<JackpotAgentContribution>.DeserializeWrappedList(""));
    }

    [Fact]
    public void SprintTaskRunsValuesOverFrames()
    {
        Engine.Frame(0.05f);
        var values = new List<float>();
        bool completed = false;
        // The sweep goes from 0 to 1 over 0.1 s with 0.05 s frames. The start value comes at once,
        // then 0.5 and 1 come one per frame, and the completion callback runs after the last
        // value.
        new GameObject("Sprint").AddComponent<SprintTask>().StartCoroutine(SprintTask.Run_c(0, 1, 0.1f, values.Add, () => completed = true));
        Assert.Equal(new[] { 0f }, values);
        Engine.Frame(0.05f);
        Engine.Frame(0.05f);
        Assert.Equal(new[] { 0f, 0.5f, 1f }, values);
        Assert.True(completed);

        values.Clear();
        Task task = SprintTask.Run_(10, 20, 0.1f, values.Add);
        Assert.Equal(new[] { 10f }, values);
        Engine.Frame(0.05f);
        // The Task form gives its first value synchronously and completes only on the frame that
        // reaches the end value.
        Assert.False(task.IsCompleted);
        Engine.Frame(0.05f);
        Assert.True(task.IsCompleted);
        Assert.Equal(new[] { 10f, 15f, 20f }, values);
    }

    [Fact]
    public void CryptoDecryptsTheServersPayloadAndRefusesOthers()
    {
        Assert.Equal("{\"roundId\":\"R1\"}", Crypto.Decrypt(Play.Encrypt("{\"roundId\":\"R1\"}")));
        // Forty-eight zero bytes are valid base64 but not a payload made by Play.Encrypt, so
        // decryption must throw.
        Assert.ThrowsAny<CryptographicException>(() => Crypto.Decrypt(System.Convert.ToBase64String(new byte[48])));
        Assert.Throws<System.FormatException>(() => Crypto.Decrypt("not base64!"));
    }
}
