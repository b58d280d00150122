using System;
using UnityEngine;

public class LocalPushWrapper {
	public static void ClearAll() {
		LocalPushWrapperAndroid.ClearAll();
	}

	public static void ClearAllOfType(NoticeType t) {
		LocalPushWrapperAndroid.ClearAllOfType(t);
	}

	public static void ClearWithCustomId(string id) {
		LocalPushWrapperAndroid.ClearWithCustomId(id);
	}

	/// <summary>
	/// Scheduling is skipped when "allowPush", the settings' notifications switch, is 0; a missing key
	/// counts as enabled.
	/// </summary>
	public static void ScheduleNotice(NoticeType t, DateTime fireDate, string message, string customId = "") {
		if (PlayerPrefs.GetInt("allowPush", 1) == 0) return;
		LocalPushWrapperAndroid.ScheduleNotice(t, fireDate, message, customId);
	}
}
