/*
 * Newtonsoft.Json models for the login response: the user record with its wallets, each wallet's
 * currency and that currency's countries, plus the access and refresh tokens. JsonProperty
 * attributes map the server's key names to these properties. LoginManager reads only User.AgentId
 * from them.
 */
using System;
using System.Collections.Generic;
using Newtonsoft.Json;

public class UserData
{
    [JsonProperty("user")]
    public User User { get; set; }

    [JsonProperty("tokens")]
    public Tokens Tokens { get; set; }
}

public class User
{
    [JsonProperty("wallets")]
    public List<Wallet> Wallets { get; set; }

    [JsonProperty("role")]
    public string Role { get; set; }

    [JsonProperty("isEmailVerified")]
    public bool IsEmailVerified { get; set; }

    [JsonProperty("name")]
    public string Name { get; set; }

    [JsonProperty("username")]
    public string Username { get; set; }

    [JsonProperty("email")]
    public string Email { get; set; }

    [JsonProperty("mobile")]
    public string Mobile { get; set; }

    /// <summary>
    /// The one field the login flow reads; it becomes GameManager.Id.
    /// </summary>
    [JsonProperty("agentId")]
    public string AgentId { get; set; }

    [JsonProperty("superAgentId")]
    public string SuperAgentId { get; set; }

    /// <summary>
    /// Mapped from the all-lowercase "lastlogin" key, unlike the camelCase keys around it.
    /// </summary>
    [JsonProperty("lastlogin")]
    public DateTime LastLogin { get; set; }

    [JsonProperty("id")]
    public string Id { get; set; }
}

public class Wallet
{
    [JsonProperty("balance")]
    public long Balance { get; set; }

    [JsonProperty("primaryWallet")]
    public bool PrimaryWallet { get; set; }

    /// <summary>
    /// The "currencyId" key maps to a whole Currency object, so that key must hold an object when
    /// deserializing.
    /// </summary>
    [JsonProperty("currencyId")]
    public Currency Currency { get; set; }

    [JsonProperty("userId")]
    public string UserId { get; set; }

    [JsonProperty("id")]
    public string Id { get; set; }
}

public class Currency
{
    [JsonProperty("decimals")]
    public int Decimals { get; set; }

    [JsonProperty("exchangeRate")]
    public float ExchangeRate { get; set; }

    [JsonProperty("updateType")]
    public string UpdateType { get; set; }

    [JsonProperty("status")]
    public string Status { get; set; }

    [JsonProperty("countryId")]
    public string CountryId { get; set; }

    [JsonProperty("country")]
    public List<Country> Country { get; set; }

    [JsonProperty("id")]
    public string Id { get; set; }
}

public class Country
{
    /// <summary>
    /// Country reads its id from "_id", while the other types use "id".
    /// </summary>
    [JsonProperty("_id")]
    public string Id { get; set; }

    [JsonProperty("name")]
    public string Name { get; set; }

    [JsonProperty("currencyCode")]
    public string CurrencyCode { get; set; }

    [JsonProperty("currencySymbol")]
    public string CurrencySymbol { get; set; }
}


public class Tokens
{
    [JsonProperty("access")]
    public Token Access { get; set; }

    [JsonProperty("refresh")]
    public Token Refresh { get; set; }
}

public class Token
{
    [JsonProperty("token")]
    public string TokenValue { get; set; }

    /// <summary>
    /// Newtonsoft converts the "expires" string to a DateTime while deserializing.
    /// </summary>
    [JsonProperty("expires")]
    public DateTime Expires { get; set; }
}
