/*
 * Plays one encounter's conversation feed as chat UI. FeedCoroutine takes the next item from
 * State.Encounters[Id].CurrentFeed, renders it or waits on it, and then starts itself again. Input
 * items instead spawn answer buttons and end the loop until a click restarts it, and Ending items
 * end it and switch to the ending panel. A click scores the chosen alternative, reports it to the
 * feed, prints it and appends its 1-based index to AnswerIndexes, which ChooseResponse and
 * Encounter.AddNewQuestion read to pick what follows. Initialize fetches the score component and
 * the shared answer list before starting the loop.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

public class ConversationTestScene : MonoBehaviour
{
    [SerializeField]
    private GameObject Question;
    [SerializeField]
    private GameObject Answer;
    [SerializeField]
    private GameObject WaitTime;
    [SerializeField]
    private GameObject FeedGroup;
    [SerializeField]
    private GameObject AnswerButton;
    [SerializeField]
    private GameObject AnswerButtonGroup;
    [SerializeField]
    private Text EndingText;
    private ConversationScore conversationScore;
    public List<int> AnswerIndexes;

    public int Id;

    private FeedItem currentFeedItem;

    public void Initialize()
    {
        conversationScore = GetComponent<ConversationScore>();
        // The answers are kept in the Conversation's list, the one Encounter.AddNewQuestion reads.
        AnswerIndexes = GetComponent<Conversation>().AnswerIndexes;
        StartCoroutine(FeedCoroutine());
    }

    /// <summary>
    /// Handles one item per run and chains to a fresh run, and each item matches only one branch. A
    /// Wait shows its remaining time and sleeps it out, which matches Next returning the same Wait
    /// until its time is up.
    /// </summary>
    IEnumerator FeedCoroutine()
    {
        FeedItem feedItem = State.Encounters[Id].CurrentFeed.Next();
        currentFeedItem = feedItem;

        if (feedItem.Type == FeedItemType.Wait)
        {
            yield return AddTyping(feedItem.GetTimeLeftInSeconds(), false);
        }
        if (feedItem.Type == FeedItemType.Message)
        {
            yield return PrintText(feedItem.Content, false);
        }
        if (feedItem.Type == FeedItemType.Input)
        {
            // Ends the chain here, and OnAnswerButtonClickCoroutine starts the next run once an
            // answer is given.
            StartCoroutine(AddAnswers(feedItem.Alternatives));
            yield break;
        }
        if (feedItem.Type == FeedItemType.Responses)
        {
            yield return ChooseResponse(feedItem);
        }
        if (feedItem.Type == FeedItemType.Typing)
        {
            yield return AddTyping(feedItem.WaitTimeInSeconds, true);
        }
        if (feedItem.Type == FeedItemType.Ending)
        {
            StartCoroutine(PlayEnding(feedItem));
            yield break;
        }
        StartCoroutine(FeedCoroutine());
    }

    IEnumerator PrintText(string text, bool isAnswer)
    {
        
        GameObject go = Instantiate((isAnswer ? Answer : Question), FeedGroup.transform, true);
        go.SetActive(true);
        go.GetComponentInChildren<Text>().text = text;
        yield return new WaitForSeconds(.1f);
        
    }

    IEnumerator AddTyping(float time, bool isTyping)
    {
        GameObject go = Instantiate(WaitTime, FeedGroup.transform, true);
        go.SetActive(true);
        go.GetComponentInChildren<Text>().text = isTyping ? "typing" : time.ToString();
        yield return new WaitForSeconds(time);
    }

    IEnumerator AddAnswers(List<Alternative> Alternatives)
    {
        yield return new WaitForSeconds(.1f);
        foreach (Alternative a in Alternatives)
        {
            
            GameObject go = Instantiate(AnswerButton, AnswerButtonGroup.transform, true);
            go.SetActive(true);
            Button button = go.GetComponent<Button>();
            // Each iteration's lambda captures its own alternative, so every button reports its
            // own 1-based Index.
            button.onClick.AddListener(() =>
            {
                OnAnswerButtonClick(a.Index);
            });
            go.GetComponentInChildren<Text>().text = a.Content;
        }
    }

    IEnumerator ChooseResponse(FeedItem feedItem)
    {
        // AnswerIndexes holds 1-based alternative numbers, so the last answer picks its response
        // list: after answering alternative 2, Responses[1] is played. The next question's feed is
        // then queued behind that response.
        List<FeedItem> responseFeed = feedItem.Responses[AnswerIndexes[AnswerIndexes.Count - 1] - 1];
        State.Encounters[Id].AddToCurrentFeed(new Feed(responseFeed, new List<FeedItem>()));
        State.Encounters[Id].AddNewQuestion();
        yield return null;
    }

    void OnAnswerButtonClick(int key)
    {
        StartCoroutine(OnAnswerButtonClickCoroutine(key));
        // Only active children are destroyed, and inactive ones under the button group stay.
        foreach (Transform child in AnswerButtonGroup.transform)
        {
            if (child.gameObject.activeInHierarchy)
            {
                Destroy(child.gameObject);
            }
        }
    }

    IEnumerator OnAnswerButtonClickCoroutine(int key)
    {
        Alternative alternative = currentFeedItem.Alternatives.Where(a => a.Index == key).FirstOrDefault();
        conversationScore.ReportScore(alternative.Points);
        // The feed hands back this Input until it records an answer.
        State.Encounters[Id].CurrentFeed.ReportAnswer(key - 1);
        yield return PrintText(alternative.Content, true);
        // The answer is added after it is printed and before the loop restarts, so a following
        // Responses item reads this answer as the last entry.
        AnswerIndexes.Add(key);
        StartCoroutine(FeedCoroutine());
    }

    IEnumerator PlayEnding(FeedItem ending)
    {
        yield return new WaitForSeconds(.1f);
        // The parser keeps the ending's text in Content.
        // Hides the feed panel and shows the ending panel, each found as the parent of its
        // content.
        FeedGroup.transform.parent.gameObject.SetActive(false);
        EndingText.text = ending.Content;
        EndingText.transform.parent.gameObject.SetActive(true);
    }
}
