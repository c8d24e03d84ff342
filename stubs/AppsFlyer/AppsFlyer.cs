// Stand-in for the AppsFlyer attribution SDK: its servers can't be reached here, so each call
// prints what reached it.
using System;
using System.Collections.Generic;
using System.Text.Json;

public static class AppsFlyer
{
    public static void setAppsFlyerKey(string key) => Console.WriteLine("[AppsFlyer] setAppsFlyerKey " + key);

    public static void setAppID(string appleAppId) => Console.WriteLine("[AppsFlyer] setAppID " + appleAppId);

    public static void init(string key) => Console.WriteLine("[AppsFlyer] init " + key);

    public static void updateServerUninstallToken(string token) => Console.WriteLine("[AppsFlyer] updateServerUninstallToken " + token);

    public static void trackRichEvent(string eventName, Dictionary<string, string> eventValues) =>
        Console.WriteLine($"[AppsFlyer] {eventName} {JsonSerializer.Serialize(eventValues)}");
}
