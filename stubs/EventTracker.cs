// Stand-in for the analytics tracker (EventTracker): it logs each event.
public class EventTracker {
    public static readonly EventTracker Instance = new EventTracker();
    public void LogGeneric(string eventName) { UnityEngine.Debug.Log("EventTracker: " + eventName); }
}
