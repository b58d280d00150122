/*
 * Tracks progress through a short survey. The static constructor loads the saved index, falling
 * back to 0 if loading throws. ShouldShow decides whether to offer a question, and ReportAnswer
 * posts one answer and advances the index.
 */
using System;
using Newtonsoft.Json.Linq;
using UnityEngine;
using UnityEngine.Networking;
using UnityEngine.UI;

public static class Survey
{
    static Survey()
    {
        try
        {
            CurrentIndex = ES2.Load<int>("survey.txt?tag=index");
        }
        catch
        {
            CurrentIndex = 0;
        }
    }

    public static int CurrentIndex { get; private set; }

    public static bool ShouldShow(DateTime installDate)
    {
        var hasInternet = Application.internetReachability != NetworkReachability.NotReachable;
        // The survey has questions 0 to 2; once three answers are reported it never shows again.
        var hasQuestionsLeft = CurrentIndex <= 2;
        var playerHasCompletedAtLeastTwoEndings = PlayerPrefs.GetInt("num_endings", 0) >= 2;
        var tenDaysAfterInstall = (DateTime.Now - installDate).TotalDays > 10;

        // Needs internet and a question left, plus either two completed endings or more than ten
        // days since install.
        return hasInternet && hasQuestionsLeft && (playerHasCompletedAtLeastTwoEndings || tenDaysAfterInstall);
    }

    public static UnityWebRequestAsyncOperation ReportAnswer(int question, string answer, int questionResponse = -1)
    {
        var jObject = new JObject();

        jObject.Add("SurveyName", Application.productName);
        jObject.Add("DeviceToken", API.DeviceToken);
        jObject.Add("QuestionID", question);

        // Optional fields are left out when questionResponse is negative or answer is empty.
        if (questionResponse >= 0)
        {
            jObject.Add("QuestionResponse", questionResponse);
        }

        if (!string.IsNullOrEmpty(answer))
        {
            jObject.Add("QuestionTextResponse", answer);
        }

        // The index advances and is saved before the request is sent, whatever the request's
        // result.
        CurrentIndex++;
        ES2.Save(CurrentIndex, "survey.txt?tag=index");

        return API.Post("SurveyResponse/", jObject);
    }

}
