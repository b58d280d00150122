/*
 * Checks the chat rules against a freshly started game: how a Feed hands out one item per Next
 * call, how an Encounter splices a response feed into the one playing, and how AddNewQuestion
 * picks the next question from the answers and the reported points. Each test calls Start first so
 * that State holds the encounters that the start built.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;

/// <summary>The rules the chat rests on: Feed.Next, inserting responses, and choosing the next question.</summary>
public class ChatRulesTests : Game
{
    /// <summary>
    /// Only the type and the wait are set, so the tests below tell items apart by reference with
    /// Assert.Same rather than by content.
    /// </summary>
    static FeedItem Item(FeedItemType type, float wait = 0) { return new FeedItem { Type = type, WaitTimeInSeconds = wait }; }

    [Fact]
    public void FeedPlaysInOrderHoldsAnUnansweredInputEvenAtTheEndAndARunningWaitAndRestarts()
    {
        Start();
        var text = Item(FeedItemType.Text);
        var input = Item(FeedItemType.Input);
        var wait = Item(FeedItemType.Wait, 60);
        var last = Item(FeedItemType.Text);
        var feed = new Feed(new List<FeedItem> { text, wait, input, last }, new List<FeedItem>());

        Assert.Same(text, feed.Next());
        Assert.Same(wait, feed.Next());
        // The 60 s wait is still running, so Next hands back the same item instead of moving on.
        Assert.Same(wait, feed.Next());
        // Moving the timestamp 61 s into the past makes the 60 s wait count as over without
        // running the clock.
        wait.Timestamp = DateTime.Now.AddSeconds(-61);
        Assert.Same(input, feed.Next());
        // An input is held until it is answered; ReportAnswer is what releases it.
        Assert.Same(input, feed.Next());
        feed.ReportAnswer(1);
        Assert.Same(last, feed.Next());
        // After the last item, Next starts over at the first item, and the history is empty once
        // it restarts.
        Assert.Same(text, feed.Next());
        Assert.Empty(feed.GetHistory());
        Assert.Null(new Feed(new List<FeedItem>(), new List<FeedItem>()).Next());

        // An unanswered input at the very end is held rather than wrapped around, and the history
        // keeps both items that were played.
        var final = Item(FeedItemType.Input);
        var held = new Feed(new List<FeedItem> { Item(FeedItemType.Text), final }, new List<FeedItem>());
        held.Next();
        held.Next();
        Assert.Same(final, held.Next());
        Assert.Equal(2, held.GetHistory().Count);
    }

    [Fact]
    public void AResponseGoesRightAfterWhatWasPlayed()
    {
        Start();
        var played = Item(FeedItemType.Text);
        var later = Item(FeedItemType.Text);
        var response = Item(FeedItemType.Typing);
        var encounter = new Encounter { CurrentFeed = new Feed(new List<FeedItem> { played, later }, new List<FeedItem>()) };
        encounter.CurrentFeed.Next();

        // The response goes in directly after the played item and ahead of `later`, so it is the
        // next item that Next returns.
        encounter.AddToCurrentFeedImmediate(new Feed(new List<FeedItem> { response }, new List<FeedItem>()));

        Assert.Equal(new[] { played, response, later }, encounter.CurrentFeed.GetAllItems());
        Assert.Same(response, encounter.CurrentFeed.Next());
    }

    [Fact]
    public void TheNextQuestionIsChosenByQueryAndPointsPreferringMoreRequirements()
    {
        Start();
        var encounter = State.Encounters[0];
        var conversation = encounter.Conversation;
        // Resets the answers and the feed before each call, so the first item read back is the
        // question that these answers alone produced.
        string Next(params int[] answers)
        {
            conversation.AnswerIndexes = answers.ToList();
            encounter.CurrentFeed = new Feed(new List<FeedItem>(), new List<FeedItem>());
            encounter.AddNewQuestion();
            return encounter.CurrentFeed.GetAllItems()[0].Content;
        }

        Assert.StartsWith("I know a café", Next(1));
        Assert.StartsWith("There's a tea house", Next(2));
        // Points reported in the second slot, followed by a second answer, send the conversation
        // down the points branch, whose second item is the line checked below.
        conversation.conversationScore.ReportScore(new float[] { 0, 2, 0, 0 });
        Next(1, 1);
        Assert.Equal("Maybe we are just too different.", encounter.CurrentFeed.GetAllItems()[1].Content);

        var open = new Question(new List<Requirement>(), new List<FeedItem> { new FeedItem { Content = "open" } });
        var strict = new Question(new List<Requirement> { new Requirement(RequirementType.Query, 1, 1) }, new List<FeedItem> { new FeedItem { Content = "strict" } });
        // Both candidates go in the slot that the single-answer calls draw from; answer 1 meets
        // the query requirement, so the stricter question wins, and answer 2 falls back to the
        // open one.
        encounter.Questions[1] = new List<Question> { open, strict };
        Assert.Equal("strict", Next(1));
        Assert.Equal("open", Next(2));
    }
}
