/// <summary>
/// Describes a scheduled local notice by kind, string id, fire time and body text.
/// </summary>
public enum NoticeType { NOTICE_GENERIC, NOTICE_WAIT }

public struct LocalNoticeInfo { 
	public NoticeType type;
	public string id;
	public System.DateTime fireDate;
	public string body;
}
