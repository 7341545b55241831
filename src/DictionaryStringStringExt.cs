/*
 * Adds lookups that read a string from a string dictionary and parse it as a double or int,
 * returning the caller's default when the key is missing or the text fails to parse. The invariant
 * culture fixes the decimal point as '.'.
 */
using System.Collections.Generic;
using System.Globalization;
using UnityEngine;

public static class DictionaryStringStringExt
{
    public static double GetDouble(this Dictionary<string, string> aDict, string aKey, double aDefault)
    {
        string result;
        if (!aDict.TryGetValue(aKey, out result))
            return aDefault;

        // Float accepts a sign, decimal point and exponent but no group separators, so "1.5e3"
        // gives 1500 while "1,500" gives the default.
        var style = NumberStyles.Float;
        double v;
        if (!double.TryParse(result, style, CultureInfo.InvariantCulture, out v))
            return aDefault;
        return v;
    }

    public static int GetInt(this Dictionary<string, string> aDict, string aKey, int aDefault)
    {
        string result;
        if (!aDict.TryGetValue(aKey, out result))
            return aDefault;

        var style = NumberStyles.Integer;
        int v;
        if (!int.TryParse(result, style, CultureInfo.InvariantCulture, out v))
            return aDefault;
        return v;
    }
}
