/*
 * Plays the game end to end: a first start and a restart from saved data, a chat that branches by
 * answer and by points to an ending, and leaving during a wait before coming back. The in-process
 * tests drive the engine with Do, Run and RunUntilShown and read the text Screen. Play instead
 * launches the built program as a child process with its own home folder and piped commands, so
 * saving and loading go through real exits.
 */
using System.Diagnostics;
using System.IO;
using System.Linq;
using SevenTeensProto;
using UnityEngine;
using Xunit;

/// <summary>Start, chat, answer and branch, reach an ending, leave and come back.</summary>
public class PlayTests : Game
{
    [Fact]
    public void TheStartFillsTheCardsAndOpensTheTutorialOnlyTheFirstTime()
    {
        Start();
        Assert.Equal(2, State.Encounters.Count);
        Assert.Contains("Name: Anna\nInfo: 23, Stockholm", Screen);
        Assert.Contains("Name: Leo\nInfo: 25, Gothenburg", Screen);
        // The tutorial hint appears on a first start, and neither the badge nor the rating
        // question does.
        RunUntilShown("Tap a card to see a profile.");
        Assert.DoesNotContain("Badge", Screen);
        Assert.DoesNotContain("How do you like the game?", Screen);

        OpenChat("Anna");
        RunUntilShown("[Answer1]");
        Do("tap Back", "quit");
        // Seeds a save with one of the four endings completed and presets num_endings to 3; the
        // restart then shows the count 1/4, the badge and the rating question, and skips the
        // tutorial.
        ES2.Save(new[] { 0, 1, 0, 0 }, "CompletedEndings_1.txt?tag=endingsArray");
        PlayerPrefs.SetInt("num_endings", 3);
        Start(1.5f);

        Assert.DoesNotContain("Tap a card", Screen);
        Assert.Contains("Count: 1/4", Screen);
        Assert.Contains("Badge: New messages", Screen);
        Assert.Contains("How do you like the game?", Screen);
    }

    [Fact]
    public void AChatTakesAQueryBranchAndAPointsBranchToAnEnding()
    {
        Start();
        OpenChat("Anna");
        RunUntilShown("Dots: .");
        RunUntilShown("[Answer2] Tea, please.");
        Assert.Contains("Them: Hi friend! I'm Anna, new in town.", Screen);
        Assert.Contains("Waiting: is typing...", Screen);

        Do("tap Answer1");
        RunUntilShown("Them: I know a café by the river.");
        Assert.Contains("You: Coffee, always.\nThem: A coffee person! We'll get along.", Screen);
        // Answer 1 adds one point to the first of the four score slots, and that score is written
        // to the save file straight away.
        Assert.Equal(new float[] { 1, 0, 0, 0 }, ES2.LoadArray<float>("character_ 0_totalScore.txt?tag=floatArray"));
        RunUntilShown("Waiting: Anna is offline. Waiting for an answer...");
        // Turns on the flag that the TimeSkip switch sets, so the long offline wait ends inside
        // this run.
        MainLoop.Instance.isDebug = true;
        RunUntilShown("[Answer1] Yes, let's go!");

        Do("tap Answer1");
        // On reaching the ending, the ending is recorded in slot 0, the scores go back to zeros
        // and the feed is emptied.
        RunUntilShown("Story: Anna and you became regulars at the café by the river.");
        Assert.Contains("Name: Anna\nUnlocked: 1 of 4 endings unlocked", Screen);
        Assert.Equal(new[] { 1, 0, 0, 0 }, ES2.LoadArray<int>("CompletedEndings_0.txt?tag=endingsArray"));
        Assert.Equal(new float[4], MainLoop.Instance.Conversations[0].conversationScore.GetScore());
        Assert.Empty(State.Encounters[0].CurrentFeed.GetAllItems());

        // Holding F reveals the story four times as fast: 1 s of fade, 1 s of reveal, 1 s before Continue.
        Input.SetKey(KeyCode.F, true);
        RunUntilShown("[Continue]", 4.5f);
        Input.SetKey(KeyCode.F, false);
        Do("tap Continue");
        // Continue returns to the card list with the chat closed, and num_endings then reads 1.
        RunUntil(() => MainView.Instance.CharacterList.IsActive && !MainView.Instance.chatIsActive);
        Assert.Equal(1, PlayerPrefs.GetInt("num_endings"));
    }

    /// <summary>Runs the README's start command with the given commands, in this test's home folder.</summary>
    string Play(string commands)
    {
        // Runs the program that sits beside the test binaries, with both streams piped so that
        // commands go in and screen text comes out.
        var start = new ProcessStartInfo("dotnet", Path.Combine(System.AppContext.BaseDirectory, "Example.dll"))
            { RedirectStandardInput = true, RedirectStandardOutput = true };
        // Both Play calls in a test share this home folder, so the second run loads what the first
        // one saved.
        start.Environment["HOME"] = Home;
        start.Environment["GAME_SERVER_URL"] = "http://localhost:1/";
        using var game = Process.Start(start);
        game.StandardInput.Write(commands);
        // Closing standard input ends the command stream.
        game.StandardInput.Close();
        // Reading all of the output before WaitForExit keeps a full output pipe from stalling the
        // child.
        var output = game.StandardOutput.ReadToEnd();
        game.WaitForExit();
        // Strips the leading spaces, as Screen does, so the same text checks apply.
        return System.Text.RegularExpressions.Regex.Replace(output, "(?m)^ +", "");
    }

    [Fact]
    public void LeavingDuringALongWaitSchedulesANoticeAndTheNextStartRestoresTheChatAndClearsIt()
    {
        // The first run closes the tutorial, opens the chat, answers, leaves during the wait and
        // quits; the device notice is then scheduled and its id mapping is stored under the home
        // folder.
        var first = Play("wait 1.5\ntap CloseTutorial\nwait 1.5\ntap Anna\nwait 1\ntap Anna\nwait 3\ntap Answer1\nwait 2.5\ntap Back\nwait 1\nquit\n");
        Assert.Contains("EtceteraAndroid.scheduleNotification: id 1 in 8", first);
        Assert.Contains("\"1=1\"", File.ReadAllText(Path.Combine(Home, ".config/unity3d/Company/ChatStory/lpnIds")));

        // The second run starts from the saved state, so "Create New State" appears only in the
        // first run's output.
        var second = Play("wait 2\ntap Anna\nwait 1\ntap Anna\nwait 1.5\nshow\n");
        Assert.Contains("Create New State", first);
        Assert.DoesNotContain("Create New State", second);
        // Splitting at the show command keeps only what was printed before it, which shows the
        // notice was cancelled by the start and the chat opening.
        Assert.Contains("EtceteraAndroid.cancelNotification: id 1", second.Split("> show")[0]);
        Assert.Contains("You: Coffee, always.\nThem: A coffee person! We'll get along.\nThem: I know a café by the river. Hold on, my bus is here.\nWaiting: Anna is offline.", second);
    }
}
