/*
 * Holds one character's conversation state: the feed being played, and the questions grouped by
 * number, where Questions[k-1] lists the candidate variants of question k. AddNewQuestion picks
 * the next variant from how many answers Conversation has recorded, their values and the highest
 * score, and appends that variant's items to CurrentFeed. Alternative is a parsed answer choice
 * with its per-ending points.
 */
using System.Collections.Generic;
using UnityEngine;

public struct Alternative
{
    public string Content;
    public int Index;
    public float[] Points;

    public Alternative(int Index, string Content, float[] Points)
    {
        this.Index = Index;
        this.Content = Content;
        this.Points = Points;
    }
}

public class Encounter
{
    public Conversation Conversation;
    public Feed CurrentFeed;
    public List<List<Question>> Questions = new List<List<Question>>();

    public void AddToCurrentFeed(Feed feed)
    {
        // The + operator appends the new items into CurrentFeed's own list and keeps its history,
        // so items already played are not replayed.
        CurrentFeed += feed;
    }

    public void AddToCurrentFeedImmediate(Feed feed)
    {
        List<FeedItem> allItems = CurrentFeed.GetAllItems();
        List<FeedItem> history = CurrentFeed.GetHistory();

        // Splices the new items right after the ones already played. With 5 items and 2 in
        // history, the result is items 0-1, then the new items, then items 2-4, and the history
        // list is carried over unchanged.
        List<FeedItem> results = new List<FeedItem>();
        List<FeedItem> suffix = new List<FeedItem>();

        int historyCount = CurrentFeed.GetHistory().Count;
        int suffixCount = allItems.Count - historyCount;
        for (int i = 0; i < CurrentFeed.GetAllItems().Count; i++)
        {
            if (i < historyCount)
                results.Add(allItems[i]);
            else if (i < historyCount + suffixCount)
                suffix.Add(allItems[i]);
        }
        results.AddRange(feed.GetAllItems());
        results.AddRange(suffix);
        CurrentFeed = new Feed(results, history);
    }

    public void AddNewQuestion()
    {
        List<Question> validQuestions = new List<Question>();
        // The number of answers so far selects the next question slot: after one answer,
        // Questions[1], the variants of question 2, are checked. A variant is kept only if all its
        // requirements hold.
        for (int j = Conversation.AnswerIndexes.Count, i = 0; i < Questions[j].Count; i++)
        {
            bool isValid = true;
            for (int r = 0; r < Questions[j][i].Requirements.Count; r++)
            {
                if (Questions[j][i].Requirements[r].Type == RequirementType.Query)
                {
                    // Query requires that the answer to the 1-based question number equals the
                    // alternative number stored in Edition.
                    if (Conversation.AnswerIndexes[Questions[j][i].Requirements[r].Question - 1] != Questions[j][i].Requirements[r].Edition)
                        isValid = false;
                }
                else if (Questions[j][i].Requirements[r].Type == RequirementType.Points)
                {
                    //Hitta den högsta poängen
                    float max = -1;
                    int endingOfHighest = 0;
                    float[] scores = Conversation.conversationScore.GetScore();
                    // The strict greater-than keeps the earliest ending on ties. Here ending is
                    // 0-based, while Requirement.Ending is 1-based.
                    for (int ending = 0; ending < scores.Length; ending++)
                    {
                        if (scores[ending] > max)
                        {
                            endingOfHighest = ending;
                            max = scores[ending];
                        }
                    }

                    //kolla om den högsta poäng är i slutet-frågan.
                    if (endingOfHighest != Questions[j][i].Requirements[r].Ending - 1)
                    {
                        isValid = false;
                    }
                }
            }
            if (isValid)
                validQuestions.Add(Questions[j][i]);
        }

        if (validQuestions.Count == 0)
        {
            Debug.LogError("No valid followup question. Is there supposed to be an ending here?");
            return;
        }

        int maxRequirements = -1;
        int bestQuestionIndex = -1;
        // The variant with the most requirements wins, and ties go to the earliest in the list.
        for (int i = 0; i < validQuestions.Count; i++)
        {
            if (validQuestions[i].Requirements.Count > maxRequirements)
            {
                maxRequirements = validQuestions[i].Requirements.Count;
                bestQuestionIndex = i;
            }
        }

        AddToCurrentFeed(new Feed(validQuestions[bestQuestionIndex].Feed, new List<FeedItem>()));
    }
}
