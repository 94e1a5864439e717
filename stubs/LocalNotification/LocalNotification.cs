// Stand-in for the local notification plugin (LocalNotification): keeps and prints what is scheduled.
using System;
using System.Collections.Generic;
using UnityEngine;

public static class LocalNotification
{
    public class Scheduled
    {
        public int Id;
        public DateTime When;
        public string Title, Message;
        public bool Sound, Vibrate;
    }

    // What is scheduled now, by id, for the host and tests.
    public static readonly Dictionary<int, Scheduled> Pending = new Dictionary<int, Scheduled>();

    public static void SendNotification(int id, long delaySec, string title, string message, bool sound, bool vibrate, bool lights)
    {
        Pending[id] = new Scheduled { Id = id, When = DateTime.Now.AddSeconds(delaySec), Title = title, Message = message, Sound = sound, Vibrate = vibrate };
        Debug.Log("[Notification] #" + id + " in " + delaySec + " s (sound " + (sound ? "on" : "off") + ", vibration " + (vibrate ? "on" : "off") + "): " + title + " - " + message);
    }

    public static void CancelNotification(int id)
    {
        if (Pending.Remove(id)) Debug.Log("[Notification] #" + id + " cancelled");
    }

    public static void DeleteAllNotifications()
    {
        Debug.Log("[Notification] all " + Pending.Count + " cancelled");
        Pending.Clear();
    }
}
