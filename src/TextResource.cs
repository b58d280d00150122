using System.Collections.Generic;
using Newtonsoft.Json;
using UnityEngine;

/// <summary>
/// The game's strings, read once from Resources/Text/en_us; a missing key reads as itself.
/// </summary>
public static class TextResource
{
    static Dictionary<string, string> strings;

    public static string GetString(string key)
    {
        if (strings == null)
            strings = JsonConvert.DeserializeObject<Dictionary<string, string>>(Resources.Load<TextAsset>("Text/en_us").text);
        string text;
        return strings.TryGetValue(key, out text) ? text : key;
    }
}
