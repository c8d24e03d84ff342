/*
 * Acts as the single, scene-persistent gate for analytics events. Start decides from the system
 * language and a stored consent flag whether events are allowed, then logs a gt_log_in event with
 * the saved level. trackEvent forwards events to LGLogManager or AppsFlyer only when the platform
 * tag matches the language choice.
 */
using System.Collections.Generic;
using UnityEngine;

public class analytics : MonoBehaviour
{
    public static analytics instance;

    public bool analyticAllowed;
    public bool isChineseVersion;

    public GameObject overSeasAnalytics;

    void Awake()
    {
        if (instance == null)
        {
            instance = this;
        }
        else if (instance != this)
        {
            Destroy(this.gameObject);
            return;
        }

        DontDestroyOnLoad(this.gameObject);
    }

    private void Start()
    {
        if (Application.systemLanguage == SystemLanguage.ChineseSimplified || Application.systemLanguage == SystemLanguage.ChineseTraditional)
        {
            isChineseVersion = true;
        }

        if (!isChineseVersion)
        {
            // Overseas tracking needs stored consent; with no saved key it defaults to off, and
            // the login event below is then dropped.
            analyticAllowed = ES2.Exists("gdpr?tag=analyticTracking") ? ES2.Load<bool>("gdpr?tag=analyticTracking") : false;

            var eventDictionary = new Dictionary<string, string>();
            // Falls back to level "1" when no level has been saved.
            eventDictionary["lev"] = ES2.Exists("level") ? ES2.Load<int>("level").ToString() : "1";
            instance.trackEvent("gt_log_in", eventDictionary, "appsflyer");

            if (analyticAllowed)
            {
                overSeasAnalytics.SetActive(true);
            }
        }
        else
        {
            analyticAllowed = true;

            var eventDictionary = new Dictionary<string, string>();
            eventDictionary["lev"] = ES2.Exists("level") ? ES2.Load<int>("level").ToString() : "1";
            instance.trackEvent("gt_log_in", eventDictionary, "tiktok");
        }

    }

    /// <summary>
    /// Events whose platform does not match isChineseVersion are dropped silently, so an overseas
    /// device ignores every "tiktok" call.
    /// </summary>
    public void trackEvent(string eventName, Dictionary<string, string> eventInfo, string platform)
    {
        if (analyticAllowed)
        {
            if (isChineseVersion && platform == "tiktok")
            {
                ByteDance.Union.LGLogManager.OnEventV3(eventName, MiniJSON.Json.Serialize(eventInfo));
            }
            else if (!isChineseVersion && platform == "appsflyer")
            {
                AppsFlyer.trackRichEvent(eventName, eventInfo);
            }
            
        }
    }

   
}
