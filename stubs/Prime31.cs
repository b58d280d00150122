// Stand-in for the device notification plug-in (Prime31): the device's notices are kept in a file
// under Application.persistentDataPath, and each call is logged. Nothing is shown to a user.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Newtonsoft.Json;
using UnityEngine;

namespace Prime31
{
    public static class EtceteraAndroidManager {
        public static event Action<string> notificationReceivedEvent;
        internal static void Received(string data) { if (notificationReceivedEvent != null) notificationReceivedEvent(data); }
    }

    public static class EtceteraAndroid {
        class Notice { public int id; public DateTime fireDate; public string title, text, extraData; }

        static string File { get { return Path.Combine(Application.persistentDataPath, "device_notifications.json"); } }
        static List<Notice> Read() { return System.IO.File.Exists(File) ? JsonConvert.DeserializeObject<List<Notice>>(System.IO.File.ReadAllText(File)) : new List<Notice>(); }
        static void Write(List<Notice> notices) { System.IO.File.WriteAllText(File, JsonConvert.SerializeObject(notices)); }

        /// <summary>Keeps the notice and returns its id: requestCode, or a new one when that is -1.</summary>
        public static int scheduleNotification(long secondsFromNow, string title, string subtitle, string tickerText, string extraData, string smallIcon, string largeIcon, int requestCode) {
            var notices = Read();
            int id = requestCode != -1 ? requestCode : notices.Select(n => n.id).DefaultIfEmpty(0).Max() + 1;
            notices.RemoveAll(n => n.id == id);
            notices.Add(new Notice { id = id, fireDate = DateTime.Now.AddSeconds(secondsFromNow), title = title, text = subtitle, extraData = extraData });
            Write(notices);
            Debug.Log("EtceteraAndroid.scheduleNotification: id " + id + " in " + secondsFromNow + " s: " + title + ": " + subtitle + " (" + extraData + ")");
            return id;
        }

        public static void cancelNotification(int requestCode) {
            var notices = Read();
            notices.RemoveAll(n => n.id == requestCode);
            Write(notices);
            Debug.Log("EtceteraAndroid.cancelNotification: id " + requestCode);
        }

        public static void cancelAllNotifications() {
            Write(new List<Notice>());
            Debug.Log("EtceteraAndroid.cancelAllNotifications");
        }

        /// <summary>Raises notificationReceivedEvent with the data of each notice that is due, and drops it.</summary>
        public static void checkForNotifications() {
            var notices = Read();
            var due = notices.Where(n => n.fireDate <= DateTime.Now).ToList();
            Debug.Log("EtceteraAndroid.checkForNotifications: " + due.Count + " due");
            Write(notices.Except(due).ToList());
            foreach (var n in due) EtceteraAndroidManager.Received(n.extraData);
        }
    }
}
