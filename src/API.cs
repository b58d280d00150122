using Newtonsoft.Json.Linq;
using UnityEngine;
using UnityEngine.Networking;

/// <summary>
/// The game's server: JSON posted to paths under BaseUrl.
/// </summary>
public static class API
{
    /// <summary>The server's base address, a setting; it points at this machine unless GAME_SERVER_URL names another.</summary>
    public static string BaseUrl = System.Environment.GetEnvironmentVariable("GAME_SERVER_URL") ?? "http://localhost:5080/";

    public static string DeviceToken
    {
        get { return SystemInfo.deviceUniqueIdentifier; }
    }

    public static UnityWebRequestAsyncOperation Post(string path, JObject json)
    {
        return UnityWebRequest.Post(BaseUrl + path, json.ToString(), "application/json").SendWebRequest();
    }
}
