/*
 * Holds the game's per-conversation encounters in static fields and moves them to and from the
 * "state.txt" storage file. Encounter j pairs with conversation j of
 * MainLoop.Instance.Conversations, and both Load and Save rely on the two lining up by index. Load
 * falls back to a fresh state on any error. Save also cancels each conversation's notices and
 * schedules a new one when the last feed item is a long wait.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class State {
	public static DateTime TimeStamp { get; private set; }
	
	public static List<Encounter> Encounters;
	
	public static void CreateNewState() {
		Debug.Log("Create New State");
		Encounters = new List<Encounter>();
		for (int j = 0; j < MainLoop.Instance.Conversations.Length; j++) {
			Encounters.Add(new Encounter());
			Encounters[j].Conversation = MainLoop.Instance.Conversations[j];
			// Id is reset to the list index; notice types are 1 + Id, so conversation j uses type
			// j+1.
			Encounters[j].Conversation.Id = j;
			Encounters[j].Conversation.AnswerIndexes = new List<int>();
			Encounters[j].Questions = new List<List<Question>>();
			// 30 empty question lists are prepared before LoadQuestions runs.
			for (int k = 0; k < 30; k++) {
				Encounters[j].Questions.Add(new List<Question>());
			}

			Encounters[j].CurrentFeed = new Feed(new List<FeedItem>(), new List<FeedItem>());
		}

		QuestionParser.LoadQuestions(Encounters);
	}

	public static void Load() {
		try {
			Encounters = ES2.LoadArray<Encounter>("state.txt?tag=encounters").ToList();
			for (int j = 0; j < MainLoop.Instance.Conversations.Length; j++) {
				// Pending notices for each conversation are cancelled when state loads.
				LocalPushWrapper.ClearAllOfType((NoticeType)(1 + MainLoop.Instance.Conversations[j].Id));
				// The saved answer indexes move onto the scene's conversation object, which then
				// replaces the loaded copy.
				MainLoop.Instance.Conversations[j].AnswerIndexes = Encounters[j].Conversation.AnswerIndexes;
				Encounters[j].Conversation = MainLoop.Instance.Conversations[j];
				Encounters[j].Conversation.Id = j;
			}
		}
		catch {
			// Any failure, such as a missing file or fewer saved encounters than conversations,
			// starts over with a fresh state.
			CreateNewState();
		}
	}

	public static void Save() {
		try {
			for (int j = 0; j < MainLoop.Instance.Conversations.Length; j++) {
				LocalPushWrapper.ClearAllOfType((NoticeType)(1 + MainLoop.Instance.Conversations[j].Id));
				if (Encounters[j].CurrentFeed.GetHistory().Count > 0) {
					var item = Encounters[j].CurrentFeed.GetHistory().Last();
					// Only waits with more than a minute left get a notice; for example, 300
					// seconds left schedules one 300 seconds from now. "waitPush" has no digits,
					// so the notice is tied to its type.
					if (item.Type == FeedItemType.Wait && item.GetTimeLeftInSeconds() > 60) {
						var time = DateTime.Now.AddSeconds(item.GetTimeLeftInSeconds());
						LocalPushWrapper.ScheduleNotice((NoticeType)(1 + MainLoop.Instance.Conversations[j].Id), time, TextResource.GetString("push.new.message"), "waitPush");
					}
				}
			}

			// The timestamp is written next to the encounters in the same file.
			ES2.Save(DateTime.Now, "state.txt?tag=timeStamp");
			ES2.Save(Encounters.ToArray(), "state.txt?tag=encounters");
		}
		catch {
			// A failed save keeps the last good state for the next Load.
			Debug.Log("ERROR SAVING STATE - KEPT LAST STATE");
		}
	}
}
