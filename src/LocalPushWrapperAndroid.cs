/*
 * Keeps a saved list of scheduled Android local notifications, each paired with a notice type, so
 * they can be cancelled by type or by numeric id. The static constructor loads the list from the
 * "lpnIds" key and subscribes to the plugin's notification-received event before any member runs.
 * Every change to the list is saved back. A received notification's data either names a type ("t:"
 * plus the type number) or carries a custom id, and the matching entries are cancelled and
 * dropped.
 */
using System;
using System.Collections.Generic;
using Prime31;
using UnityEngine;

public class LocalPushWrapperAndroid {
	private static List<AndroidNoticeId> localNotificationIds = new List<AndroidNoticeId>();
	private static System.Action<string> gf;

	static LocalPushWrapperAndroid() {
		loadNotificationIds();
		EtceteraAndroidManager.notificationReceivedEvent += NotificationReceived;
	}

	public static void CheckForNotifications() {
		EtceteraAndroid.checkForNotifications();
	}

	public static void ClearAll() {
		EtceteraAndroid.cancelAllNotifications();
		// The ids in memory go too, or the next save writes the cancelled ones back.
		localNotificationIds.Clear();
		ES2.Delete("lpnIds");
	}

	public static void ClearAllOfType(NoticeType t) {
		// Stepping i back after RemoveAt keeps the loop from skipping the entry that shifts into
		// slot i.
		for (int i = 0; i < localNotificationIds.Count; i++) {
			if (localNotificationIds[i].type == t) {
				EtceteraAndroid.cancelNotification(localNotificationIds[i].id);
				localNotificationIds.RemoveAt(i);
				i--;
			}
		}

		saveNotificationIds();
	}

	public static void ClearWithCustomId(string id) {
		var result = stripText(id);
		if (result != -1) {
			EtceteraAndroid.cancelNotification(result);

			for (int i = 0; i < localNotificationIds.Count; i++) {
				// Only the first entry with this id is dropped.
				if (localNotificationIds[i].id == result) {
					localNotificationIds.RemoveAt(i);
					break;
				}
			}

			saveNotificationIds();
		}
	}

	public static void ScheduleNotice(NoticeType t, DateTime fireDate, string message, string customId = "") {
		int id = -1;
		if (!string.IsNullOrEmpty(customId)) {
			id = stripText(customId);
		}

		// A fire date already past gives a negative span, and the cast truncates the seconds
		// toward zero.
		var timeSpan = fireDate - DateTime.Now;
		long uptimeSeconds = 0;
		// Any exception skips both recording and saving this notice.
		try {
			uptimeSeconds = (long)timeSpan.TotalSeconds;
			// The data string is the custom id's digits when it has any, else "t:" plus the type
			// number; for example, customId "waitPush" has no digits, so id stays -1 and type 3
			// sends "t:3". The plugin's return value becomes the stored id.
			id = EtceteraAndroid.scheduleNotification(uptimeSeconds, TextResource.GetString("push.header"), message, message,
				id != -1 ? id.ToString() : "t:" + (int)t, "small_icon", "large_icon", id);
			localNotificationIds.Add(new AndroidNoticeId {type = t, id = id});
			saveNotificationIds();
		}
		catch {
		}
	}

	/// <summary>
	/// Joins every digit in order, so "a1b2" gives 12; no digits, or too many for an int, gives -1.
	/// </summary>
	private static int stripText(string id) {
		var number = -1;
		string numberString = string.Empty;
		foreach (char c in id) {
			if (Char.IsDigit(c)) numberString += c;
		}

		if (!Int32.TryParse(numberString, out number)) number = -1;
		return number;
	}

	private static void saveNotificationIds() {
		string idString = string.Empty;
		foreach (var noticeId in localNotificationIds) {
			// For example, types 1 and 2 with ids 5 and 9 are saved as "1=5|2=9".
			idString += (idString.Length > 1 ? "|" : string.Empty) + ((int)noticeId.type) + "=" + noticeId.id;
		}

		ES2.Save<string>(idString, "lpnIds");
	}

	private static void loadNotificationIds() {
		if (!ES2.Exists("lpnIds")) return;
		var idString = ES2.Load<string>("lpnIds");
		var ids = idString.Split("|".ToCharArray());
		if (ids.Length == 0) return;
		localNotificationIds.Clear();
		foreach (var id in ids) {
			var idArray = id.Split("=".ToCharArray());
			// Entries without "=", such as an empty stored string, are skipped.
			if (idArray.Length < 2) continue;
			var type = (NoticeType)Int32.Parse(idArray[0]);
			var intId = Int32.Parse(idArray[1]);
			localNotificationIds.Add(new AndroidNoticeId {type = type, id = intId});
		}
	}

	public static void NotificationReceived(string data) {
		// "t:" data clears every notice of that type; anything else is treated as a custom id,
		// whose digits cancel one notice.
		if (data.StartsWith("t:")) {
			data = data.Replace("t:", string.Empty);
			var type = (NoticeType)Int32.Parse(data);
			ClearAllOfType(type);
		}
		else {
			ClearWithCustomId(data);
		}
	}
}
