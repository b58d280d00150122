/*
 * Steps through a list of feed items, records each item it hands out in history and stamps when
 * that item becomes due. Next moves forward through the items, and ReportAnswer lets an Input item
 * pass.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class Feed
{
    private List<FeedItem> history;
    private List<FeedItem> allItems;

    public Feed(List<FeedItem> allItems, List<FeedItem> history)
    {
        this.allItems = allItems;
        this.history = history;
    }

    public List<FeedItem> GetHistory() { 
        return history; 
    }

    public void ClearHistory()
    {
        history.Clear();
        foreach (FeedItem item in allItems)
            item.AnswerIndex = -1;
    }

    public void Clear()
    {
        allItems.Clear();
    }

    public List<FeedItem> GetAllItems()
    {
        return allItems;
    }

    /// <summary>
    /// The history length serves as the cursor into allItems.
    /// </summary>
    public FeedItem Next()
    {
        if (history.Count == 0 && allItems.Count == 0)
            return null;

        if (history.Count > 0)
        {
            FeedItem item = history.Last();
            // The last item is returned again while its wait runs or while an Input has no
            // recorded answer, even when it is the final item.
            if (item != null && item.GetTimeLeftInSeconds() > 0)
            {
                return item;
            } else if (item != null && item.Type == FeedItemType.Input && item.AnswerIndex < 0)
            {
                return item;
            }
        }

        if (history.Count >= allItems.Count)
        {
            // Once every item is in history, history restarts as a new empty list and the
            // following call records from the first item again.
            history = new List<FeedItem>();
            return allItems.First();
        }

        FeedItem next = allItems.Skip(history.Count).First();
        if (history.Count > 0)
            next.Timestamp = history.Last().Timestamp.AddSeconds(history.Last().WaitTimeInSeconds);
        else
            next.Timestamp = DateTime.Now;
        history.Add(next);
        return next;
    }

    public void ReportAnswer(int index)
    {
        history.Last().AnswerIndex = index;
        // Restamping makes the item after an answered Input count its wait from the answer time.
        history.Last().Timestamp = DateTime.Now;
    }

    public static Feed operator +(Feed f1, Feed f2)
    {
        // Returns f1 itself with f2's items appended, so the left feed is changed in place.
        Feed result = f1;
        result.allItems.AddRange(f2.allItems);
        return result;
    }
}
