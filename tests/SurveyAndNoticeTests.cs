/*
 * Drives the game through its test harness: each test calls Start, acts on controls by name, then
 * checks the Screen text, saved ES2 values or device notices. The survey test points API.BaseUrl
 * at a local SurveyServer and reads the JSON bodies it receives. The second test pins when
 * Survey.ShouldShow returns true. The third follows the lpnIds record as notices are cleared or
 * delivered.
 */
using System;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using Newtonsoft.Json.Linq;
using UnityEngine;
using Xunit;

/// <summary>The survey against the server stand-in, and the reminder notices.</summary>
public class SurveyAndNoticeTests : Game
{
    [Fact]
    public void SurveyAnswersReachTheServerAndTheNextQuestionShows()
    {
        // Port 0 lets the OS choose a free port; the listener stops at once so SurveyServer can
        // take that port.
        var listener = new TcpListener(IPAddress.Loopback, 0);
        listener.Start();
        API.BaseUrl = "http://localhost:" + ((IPEndPoint)listener.LocalEndpoint).Port + "/";
        listener.Stop();
        using var server = new SurveyServer(API.BaseUrl);
        // Three endings is past the two-ending threshold, so the survey shows as soon as the game
        // starts.
        PlayerPrefs.SetInt("num_endings", 3);
        Start();
        RunUntilShown("Text: How do you like the game?\n[Option1: off]\nText: A lot");
        Engine.Run(0.5f);

        // Submitting with no option chosen sends nothing.
        Do("tap Submit");
        Engine.Run(0.5f);
        Assert.Empty(server.Bodies);
        Do("tap Option2", "tap Submit");
        RunUntilShown("Text: How often do you play?");
        // Single fails unless exactly one answer was posted; Option2 arrives as response 2, and
        // the saved index moves from 0 to 1.
        var answer = JObject.Parse(server.Bodies.Single());
        Assert.Equal(0, (int)answer["QuestionID"]);
        Assert.Equal(2, (int)answer["QuestionResponse"]);
        Assert.Equal(API.DeviceToken, (string)answer["DeviceToken"]);
        Assert.Equal(1, ES2.Load<int>("survey.txt?tag=index"));

        Do("tap Option3", "tap Submit");
        RunUntilShown("Text: How likely are you to recommend the game?\nPrefix: Not likely\nScore: 0\nValue: 0\nSuffix: Very likely");
        // The slider value 7.6 is shown and sent rounded to 8.
        Do("slide Score 7.6");
        Assert.Contains("Value: 8", Screen);
        Do("tap Submit");
        RunUntil(() => server.Bodies.Count == 3 && MainLoop.Instance.SurveyPopup.IsDone);
        Assert.Equal(8, (int)JObject.Parse(server.Bodies[2])["QuestionResponse"]);
        Assert.False(MainLoop.Instance.SurveyPopup.gameObject.activeSelf);
        // With all three questions answered, the survey stays hidden even with a start date thirty
        // days back.
        Assert.False(Survey.ShouldShow(DateTime.Now.AddDays(-30)));
    }

    [Fact]
    public void TheSurveyShowsAfterTwoEndingsOrTenDaysWhileOnlineAndUnfinished()
    {
        Start();
        SetSurveyIndex(2);
        PlayerPrefs.SetInt("num_endings", 1);
        // With one ending the day rule decides: nine days back is too soon, eleven is enough.
        Assert.False(Survey.ShouldShow(DateTime.Now.AddDays(-9)));
        Assert.True(Survey.ShouldShow(DateTime.Now.AddDays(-11)));
        PlayerPrefs.SetInt("num_endings", 2);
        Assert.True(Survey.ShouldShow(DateTime.Now));
        Application.internetReachability = NetworkReachability.NotReachable;
        Assert.False(Survey.ShouldShow(DateTime.Now));
        // Reachability is restored first, so the finished survey alone causes the last false.
        Application.internetReachability = NetworkReachability.ReachableViaLocalAreaNetwork;
        SetSurveyIndex(3);
        Assert.False(Survey.ShouldShow(DateTime.Now));
    }

    [Fact]
    public void NoticesAreClearedByCustomIdByTypeAndWhenOneIsReceived()
    {
        Start();
        LocalPushWrapper.ScheduleNotice(NoticeType.NOTICE_WAIT, DateTime.Now.AddMinutes(5), "wait");
        LocalPushWrapper.ScheduleNotice(NoticeType.NOTICE_GENERIC, DateTime.Now.AddMinutes(5), "generic", "push42");
        // Each scheduled notice adds one pair to lpnIds, joined by a bar; custom id push42 is
        // stored as 42.
        Assert.Equal("1=1|0=42", ES2.Load<string>("lpnIds"));

        LocalPushWrapper.ClearWithCustomId("push42");
        Assert.Equal("1=1", ES2.Load<string>("lpnIds"));
        Assert.DoesNotContain("\"id\":42", DeviceNotices);

        // A notice due a second ago is delivered by CheckForNotifications and leaves no entry,
        // while the wait notice, id 1, stays on the device.
        LocalPushWrapper.ScheduleNotice(NoticeType.NOTICE_GENERIC, DateTime.Now.AddSeconds(-1), "due");
        LocalPushWrapperAndroid.CheckForNotifications();
        Assert.Equal("1=1", ES2.Load<string>("lpnIds"));
        Assert.Contains("\"id\":1,", DeviceNotices);

        LocalPushWrapper.ClearAllOfType(NoticeType.NOTICE_WAIT);
        Assert.Equal("", ES2.Load<string>("lpnIds"));
        Assert.Equal("[]", DeviceNotices);
    }
}
