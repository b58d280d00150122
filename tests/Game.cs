using System;
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>Each test plays in a home folder of its own, so saved files and preferences start empty.</summary>
public abstract class Game
{
    protected readonly string Home = Directory.CreateTempSubdirectory("game").FullName;

    protected Game()
    {
        Environment.SetEnvironmentVariable("HOME", Home);
        Engine.Clear();
        LocalPushWrapper.ClearAll();
        SetSurveyIndex(0);
    }

    /// <summary>The survey's index is read once a run, so each test sets the one its fresh home folder would give.</summary>
    protected static void SetSurveyIndex(int index) { typeof(Survey).GetProperty("CurrentIndex").SetValue(null, index); }

    /// <summary>Starts the game as the program does; again, it starts from what was saved.</summary>
    protected static void Start(float seconds = 0.2f)
    {
        Engine.Clear();
        GameScene.Build();
        Engine.Run(seconds);
    }

    protected static void Do(params string[] commands)
    {
        foreach (var command in commands) Program.Do(command);
    }

    /// <summary>What the screen shows, a line an object, without the indentation.</summary>
    protected static string Screen { get { return System.Text.RegularExpressions.Regex.Replace(Program.Show(), "(?m)^ +", ""); } }

    protected static T Get<T>(string name)
    {
        return Engine.Objects().Last(g => g.name == name).GetComponent<T>();
    }

    protected static void RunUntil(Func<bool> done, float seconds = 10)
    {
        var end = DateTime.Now.AddSeconds(seconds);
        while (!done() && DateTime.Now < end) Engine.Run(0);
        Assert.True(done(), "Timed out; the screen shows:\n" + Screen);
    }

    protected static void RunUntilShown(string text, float seconds = 10)
    {
        RunUntil(() => Screen.Contains(text), seconds);
    }

    /// <summary>Taps the card twice: the profile fades in, then the chat opens.</summary>
    protected static void OpenChat(string name)
    {
        Do("tap " + name);
        Engine.Run(0.5f);
        // A panel that is animating ignores a new request.
        RunUntil(() => !UnityEngine.Object.FindObjectsOfType<AnimationElement>().Any(e => e.isAnimating));
        Do("tap " + name);
        RunUntil(() => SevenTeensProto.MainView.Instance.ChatView.IsActive);
    }

    protected static string DeviceNotices
    {
        get
        {
            var file = Path.Combine(Application.persistentDataPath, "device_notifications.json");
            return File.Exists(file) ? File.ReadAllText(file) : "";
        }
    }
}
