/*
 * Forwards analytics events to the Flurry agent singleton, and skips every call when running in
 * the editor. Plain events and single-parameter events pass straight through. Timed-event start
 * and end calls do nothing. The end-with-parameter call logs an ordinary event, and only for names
 * containing "MiniGames".
 */
using System.Collections.Generic;

using UnityEngine;

public static class FlurrySDK {
    public static void LogEvent(string eventName) {
        if (Application.isEditor)
            return;
        FlurryAgent.Instance.logEvent(eventName);
    }
    public static void LogEventWithParam(string eventName, string paramName, string paramValue) {
        if (Application.isEditor)
            return;
        Dictionary<string, string> param = new Dictionary<string, string>(1);
        param.Add(paramName, paramValue);
        FlurryAgent.Instance.logEvent(eventName, param);
    }
    public static void LogStartTimedEvent(string eventName) {
        // disabled - timed events were overused
    }
    public static void LogEndTimedEvent(string eventName) {
        // disabled - timed events were overused
    }
    public static void LogEndTimedEventWithParam(string eventName, string paramName, string paramValue) {
        if (Application.isEditor)
            return;
        // The match is case-sensitive, and a null event name throws here.
        if (eventName.Contains("MiniGames")) {
            LogEventWithParam(eventName, paramName, paramValue);
        }
    }
}
