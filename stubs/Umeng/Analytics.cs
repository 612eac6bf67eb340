// Stand-in for the Umeng analytics SDK (a remote service, not available here): each call is kept in
// order and logged, so a run shows what would have been sent. A null argument fails as the SDK's
// native call would.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Umeng
{
    public static class Analytics
    {
        public static readonly List<string> Sent = new List<string>();

        internal static void Send(params string[] call)
        {
            if (Array.IndexOf(call, null) >= 0)
            {
                throw new ArgumentNullException(call[0]);
            }
            string line = "Umeng " + string.Join(" ", call);
            Sent.Add(line);
            Debug.Log(line);
        }

        public static void StartWithAppKeyAndChannelId(string appKey, string channelId) => Send("Start", appKey, channelId);
        public static void Event(string eventId, string label) => Send("Event", eventId, label);
        public static void PageBegin(string pageName) => Send("PageBegin", pageName);
        public static void PageEnd(string pageName) => Send("PageEnd", pageName);
    }

    public static class GA
    {
        public static void StartLevel(string level) => Analytics.Send("StartLevel", level);
        public static void FinishLevel(string level) => Analytics.Send("FinishLevel", level);
        public static void FailLevel(string level) => Analytics.Send("FailLevel", level);
    }
}
