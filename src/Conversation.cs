using SevenTeensProto;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

[RequireComponent(typeof(ConversationScore), typeof(CharacterProfile))]
public class Conversation : MonoBehaviour
{
    public ConversationScore conversationScore { get; private set; }
    [SerializeField] private GameObject[] AnswerButtons;
    private FeedItem currentFeedItem;
    public List<int> AnswerIndexes;
    public int Id;
    CharacterProfile characterProfile;

    public void Start()
    {
        conversationScore = GetComponent<ConversationScore>();
        characterProfile = GetComponent<CharacterProfile>();
    }

    public void StartFeedCoroutine()
    {
#if !UNITY_EDITOR && (UNITY_IOS || UNITY_ANDROID)
        LocalPushWrapper.ClearAllOfType((NoticeType)(1 + Id));
#endif

        MainView.Instance.OpenConversation = this;
        MainView.Instance.ToggleAnswerButtons(false);
        MainView.Instance.PrintWaitingText(string.Empty);
        currentPrintItem = null;

        if (State.Encounters[Id].CurrentFeed.GetAllItems().Count == 0)
        {
            State.Encounters[Id].AddToCurrentFeed(new Feed(State.Encounters[Id].Questions[0][0].Feed, new List<FeedItem>()));
        }

        var history = State.Encounters[Id].CurrentFeed.GetHistory();

        if (history.Count > 0)
        {
            LoadOldFeedItems();
            StartCoroutine(FeedCoroutine(history.Last()));
            return;
        }

        StartCoroutine(FeedCoroutine());
    }

    public bool HasPendingItems()
    {
        var history = State.Encounters[Id].CurrentFeed.GetHistory();
        bool hasOldMessages = history.Count > 0 && history.Last().GetTimeLeftInSeconds() <= 0;

        if (hasOldMessages)
        {
            return true;
        }
        return false;
    }

    FeedItem currentPrintItem;
    IEnumerator FeedCoroutine(FeedItem feedItem = null)
    {
        if (feedItem == null)
        {
            feedItem = State.Encounters[Id].CurrentFeed.Next();
        }

        currentFeedItem = feedItem;

        if (feedItem.Type == FeedItemType.Wait)
        {
            if (feedItem != currentPrintItem)
            {
                if (feedItem.GetTimeLeftInSeconds() > 30)
                {
                    MainView.Instance.PrintWaitingText(name + " " + TextResource.GetString("wating.for.answer.offline"));

                }
                else
                {
                    MainView.Instance.PrintWaitingText(TextResource.GetString("wating.for.answer"));
                }
            }

            yield return null;
        }

        if (feedItem.Type == FeedItemType.Text)
        {
            yield return PrintText(feedItem.Content, !feedItem.TheirMessage);
        }


        if (feedItem.Type == FeedItemType.Input)
        {
            StartCoroutine(AddAnswers(feedItem.Alternatives));
            yield break;
        }

        if (feedItem.Type == FeedItemType.Responses)
        {
            yield return ChooseResponse(feedItem);
        }

        if (feedItem.Type == FeedItemType.Typing)
        {
            if (feedItem != currentPrintItem)
            {
                MainView.Instance.PrintWaitingText(TextResource.GetString("wating.for.answer"));
            }

            if (feedItem.GetTimeLeftInSeconds() > 0)
                yield return AddTyping(feedItem.GetTimeLeftInSeconds(), true);

        }

        currentPrintItem = feedItem;

        if (feedItem.Type == FeedItemType.Ending)
        {
            StartCoroutine(PlayEnding(feedItem.Content));
            yield break;
        }

        StartCoroutine(FeedCoroutine());
    }

    private void LoadOldFeedItems()
    {
        var allFeedItems = State.Encounters[Id].CurrentFeed.GetHistory();
        foreach (var item in allFeedItems)
        {
            if (item.Type == FeedItemType.Text)
            {
                StartCoroutine(PrintText(item.Content, !item.TheirMessage, false));
            }

            if (item.Type == FeedItemType.Input && item.AnswerIndex != -1)
            {
                StartCoroutine(PrintText(item.Alternatives[item.AnswerIndex].Content, true, false));
            }
        }
    }

    IEnumerator PrintText(string text, bool isAnswer, bool isNewMessage = true)
    {
        if (text.Contains("[name]"))
        {
            var name = MainLoop.Instance.profile.GetPlayerName();
            name = string.IsNullOrEmpty(name) ? "friend" : name;
            text = text.Replace("[name]", name);
        }

        MainView.Instance.CreateBubble(isAnswer ? ChatBubbleType.ANSWER : ChatBubbleType.FRIEND, text, 0, isNewMessage);
        yield return new WaitForSeconds(0.1f);
    }

    IEnumerator AddTyping(float time, bool isTyping)
    {
        MainView.Instance.CreateBubble(ChatBubbleType.PENDING, null, time);

        yield return new WaitForSeconds(time);
        yield return new WaitForSeconds(0.1f);
    }

    IEnumerator AddAnswers(List<Alternative> Alternatives)
    {
        yield return new WaitForSeconds(0.1f);
        for (int i = 0; i < Alternatives.Count; i++)
        {
            string text = string.Empty;

            if (Alternatives[i].Content.Contains("[name]"))
            {
                var name = MainLoop.Instance.profile.GetPlayerName();
                name = string.IsNullOrEmpty(name) ? "friend" : name;
                text = Alternatives[i].Content.Replace("[name]", name);
                AnswerButtons[i].GetComponent<AnswerButton>().InitButton(this, text, Alternatives[i].Index);
            }
            else {
                AnswerButtons[i].GetComponent<AnswerButton>().InitButton(this, Alternatives[i].Content, Alternatives[i].Index);
            }
        }

        MainView.Instance.ToggleAnswerButtons(true);
    }

    IEnumerator ChooseResponse(FeedItem feedItem)
    {
        var encounter = State.Encounters[Id];

        var lastAlternativesFeedItem = encounter.CurrentFeed.GetHistory()
            .Where(f => f.Type == FeedItemType.Input)
            .OrderByDescending(f => f.Timestamp)
            .FirstOrDefault();

        var responseFeed = feedItem.Responses[lastAlternativesFeedItem.AnswerIndex];
        var containsEnding = responseFeed.Any(f => f.Type == FeedItemType.Ending);

        encounter.AddToCurrentFeedImmediate(new Feed(responseFeed, new List<FeedItem>()));

        if (!containsEnding)
        {
            encounter.AddNewQuestion();
        }

        yield return null;
    }

    public void OnAnswerButtonClick(int key)
    {
        MainView.Instance.ToggleAnswerButtons(false);
        StartCoroutine(OnAnswerButtonClickCoroutine(key));
    }

    IEnumerator OnAnswerButtonClickCoroutine(int key)
    {
        var alternative = currentFeedItem.Alternatives.Where(a => a.Index == key).FirstOrDefault();
        conversationScore.ReportScore(alternative.Points);
        State.Encounters[Id].CurrentFeed.ReportAnswer(key - 1);
        yield return PrintText(alternative.Content, true);


        if (currentFeedItem.Important)
        {
            AnswerIndexes.Add(key);
        }

        StartCoroutine(FeedCoroutine());
    }

    IEnumerator PlayEnding(string text)
    {
        // The ending is read before ResetScore zeroes the scores it comes from.
        int endingIndex = conversationScore.GetEndingIndex();
        characterProfile.SaveCompletedEndings(endingIndex);
        State.Encounters[Id].CurrentFeed.ClearHistory();
        State.Encounters[Id].CurrentFeed.Clear();
        conversationScore.ResetScore();
        AnswerIndexes.Clear();
        yield return new WaitForSeconds(1);

        MainView.Instance.StartEndingsView(text, characterProfile.Name, characterProfile.GetTotalCompletedEndings(), endingIndex);

        yield break;
    }

    public void CloseConversation()
    {
#if !UNITY_EDITOR && (UNITY_IOS || UNITY_ANDROID)
        LocalPushWrapper.ClearAllOfType((NoticeType)(1 + Id));
#endif

        var nextItem = State.Encounters[Id].CurrentFeed.Next();
        if (nextItem != null)
        {

            if (nextItem.GetTimeLeftInSeconds() > 60)
            {
                var noticeTime = DateTime.Now.AddSeconds(nextItem.GetTimeLeftInSeconds());

#if !UNITY_EDITOR && (UNITY_IOS || UNITY_ANDROID)
                LocalPushWrapper.ScheduleNotice((NoticeType)(1 + Id), noticeTime, TextResource.GetString("push.new.message"), "waitPush");
#endif
            }
        }

        StopAllCoroutines();
    }
}
