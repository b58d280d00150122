/*
 * Holds one parsed step of a conversation feed and computes how much of its wait remains. An
 * AnswerIndex of -1 means the item is unanswered.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class FeedItem
{
    public int QuestionId;
    public FeedItemType Type;
    public DateTime Timestamp;
    public float WaitTimeInSeconds;
    public string Content = string.Empty;
    public string[] Emojis = new string[] { };
    public List<Alternative> Alternatives = new List<Alternative>();
    public List<List<FeedItem>> Responses = new List<List<FeedItem>>();
    public List<FeedItem> Endings = new List<FeedItem>();
    public bool TheirMessage;
    public bool PushScheduled;
    public bool Important;
    public int AnswerIndex = -1;

    public float GetTimeLeftInSeconds()
    {
        if (WaitTimeInSeconds <= 0 || MainLoop.Instance.isDebug)
            return 0;
        // For example, a 10 second wait stamped 4 seconds ago leaves 6 seconds, and once the wait
        // is past, the result stays 0.
        TimeSpan delta = DateTime.Now - Timestamp;
        float result = Mathf.Max(WaitTimeInSeconds - (float)delta.TotalSeconds, 0);
        return result;
    }
}
