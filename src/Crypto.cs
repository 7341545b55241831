using System;
using System.Security.Cryptography;
using System.Text;

/// <summary>
/// Decrypts the game server's payloads: Base64 of a 16-byte IV followed by AES-256-CBC (PKCS7)
/// ciphertext of the UTF-8 JSON. The platform stand-in reads Key from this file.
/// </summary>
public static class Crypto
{
    const string Key = "q7Lr2xVb9NcT4mWz8KpE3sYh6JdF1uGa";

    public static string Decrypt(string data)
    {
        byte[] raw = Convert.FromBase64String(data);
        using Aes aes = Aes.Create();
        aes.Key = Encoding.UTF8.GetBytes(Key);
        return Encoding.UTF8.GetString(aes.DecryptCbc(raw.AsSpan(16), raw.AsSpan(0, 16)));
    }
}
