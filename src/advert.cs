/*
 * Picks the byteDance SDK or googleads at Start from the device language, then requests rewarded
 * and interstitial ads through that SDK and reports each request and show to analytics under the
 * matching platform tag. byteDance's callbacks feed results back in: a loaded rewarded ad sets
 * rewardedAdLoaded, a closed ad sends gameState("hide") to restart interstitial pacing, and a
 * verified reward calls giveReward. giveReward hands the reward to GlobalControl according to the
 * purpose stored by showRewardedVideo. Pacing uses timer, which counts up to maxTimer, and
 * gameOverCount, which this class only reads and resets. The "noads" save key turns off
 * interstitial requests and shows.
 */
using System.Collections.Generic;
using DG.Tweening;
using UnityEngine;

public class advert : MonoBehaviour
{
    /// <summary>
    /// Single instance kept across scenes; Awake destroys any later copy, and byteDance's callbacks
    /// reach this class through it.
    /// </summary>
    public static advert instance;
    /// <summary>
    /// Source of curLvl for every analytics event and target of every reward; loadRewardedAd,
    /// loadInterstitialAd, both show methods and giveReward dereference it without the null check
    /// Update makes.
    /// </summary>
    public GlobalControl gcScript;

    /// <summary>
    /// Purpose from the last showRewardedVideo call, kept even when no ad was loaded; giveReward
    /// switches on it.
    /// </summary>
    public string rewardedVideoFor;
    /// <summary>
    /// Seconds since the last gameState("hide"), no longer advanced by Update once it reaches
    /// maxTimer; only the Chinese interstitial path reads it.
    /// </summary>
    public float timer;
    public float maxTimer;
    public int gameOverCount;
    public bool rewardedAdLoaded;
    public bool isChineseVersion;

    public GameObject chineseAdvert;
    public GameObject overSeasAdvert;

    /// <summary>
    /// The first instance keeps itself and survives scene loads; a duplicate destroys its game
    /// object and returns before DontDestroyOnLoad and the save below.
    /// </summary>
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

        // Writes 0 to the "gamePlayCount" save key each time the surviving instance wakes.
        ES2.Save(0, "gamePlayCount");
    }

    private void Start()
    {
        // Both Chinese variants select the byteDance path, and every other system language uses
        // googleads; analytics makes the same test, so the platform tags passed to it match its
        // own choice.
        if(Application.systemLanguage == SystemLanguage.ChineseSimplified || Application.systemLanguage == SystemLanguage.ChineseTraditional)
        {
            isChineseVersion = true;
        }
        init();
        // loadAds runs two seconds after init, and gcScript must be assigned by then because both
        // requests read curLvl.
        Invoke("loadAds", 2.0f);
    }

    private void Update()
    {
        // This branch runs only while rewardedAdReady is false, so every button in rewardedAdBtns
        // is switched on once when a loaded ad is first noticed; without gcScript, Update only
        // advances the timer.
        if(gcScript)
            if (!gcScript.rewardedAdReady && rewardedAdLoaded)
            {
                gcScript.rewardedAdReady = true;
                foreach(GameObject go in gcScript.rewardedAdBtns)
                {
                    go.SetActive(true);
                } 
            }
        // The timer stops growing after reaching maxTimer, overshooting by at most one frame: with
        // maxTimer 30, timer 29.99 and a 0.02 s frame it ends at 30.01.
        if (timer < maxTimer)
        {
            timer += Time.deltaTime;
        }
    }

    /// <summary>
    /// Activates the chosen SDK's game object and initializes that SDK through its static instance.
    /// </summary>
    void init()
    {
        if (isChineseVersion)
        {
            chineseAdvert.SetActive(true);
            byteDance.instance.Init();
        }
        else
        {
            overSeasAdvert.SetActive(true);
            googleads.instance.init();
        }
    }

    private void loadAds()
    {
        loadRewardedAd();
        loadInterstitialAd();
    }

    /// <summary>
    /// Logs a gt_ad_request event and then asks the SDK for a rewarded ad; the ad itself arrives
    /// later through SDK callbacks. No "noads" check is made here, so rewarded ads still load for
    /// players who have that key.
    /// </summary>
    public void loadRewardedAd()
    {
        if (isChineseVersion)
        {
            var eventDictionary = new Dictionary<string, string>();
            eventDictionary["lev"] = gcScript.curLvl.ToString();
            eventDictionary["ad_type"] = "Rewarded video";
            analytics.instance.trackEvent("gt_ad_request", eventDictionary, "tiktok");
            byteDance.instance.LoadRewardAdV();
        }
        else
        {
            var eventDictionary = new Dictionary<string, string>();
            eventDictionary["lev"] = gcScript.curLvl.ToString();
            eventDictionary["ad_type"] = "Rewarded video";
            analytics.instance.trackEvent("gt_ad_request", eventDictionary, "appsflyer");
            googleads.instance.CreateAndLoadRewardedAd();
        }
    }

    /// <summary>
    /// Returns without a request when the "noads" save key exists; otherwise it follows the same
    /// event-then-request order as loadRewardedAd, for an interstitial.
    /// </summary>
    public void loadInterstitialAd() 
    {
        if (!ES2.Exists("noads"))
        {
            if (isChineseVersion)
            {
                var eventDictionary = new Dictionary<string, string>();
                eventDictionary["lev"] = gcScript.curLvl.ToString();
                eventDictionary["ad_type"] = "Interstitial video";
                analytics.instance.trackEvent("gt_ad_request", eventDictionary, "tiktok");
                byteDance.instance.LoadFullScreenVideoAdV();
            }
            else
            {
                var eventDictionary = new Dictionary<string, string>();
                eventDictionary["lev"] = gcScript.curLvl.ToString();
                eventDictionary["ad_type"] = "Interstitial video";
                analytics.instance.trackEvent("gt_ad_request", eventDictionary, "appsflyer");
                googleads.instance.RequestInterstitial();
            }
        }
    }

    /// <summary>
    /// The purpose is stored first and the ad is shown only if rewardedAdLoaded is set; with no ad
    /// loaded the call records the purpose and returns silently. ad_reason maps each known purpose
    /// to the screen it comes from, and an unknown purpose leaves ad_reason out of the event but
    /// still shows the ad.
    /// </summary>
    public void showRewardedVideo(string purpose)
    {
        rewardedVideoFor = purpose;
        if(rewardedAdLoaded)
        {
            var eventDictionary = new Dictionary<string, string>();
            eventDictionary["lev"] = gcScript.curLvl.ToString();
            eventDictionary["ad_type"] = "reward video";
            eventDictionary["ad_position"] = purpose;
            switch (purpose) {
                case "reward":
                    eventDictionary["ad_reason"] = "Game Over Screen";
                break;
                case "trial":
                    eventDictionary["ad_reason"] = "Shop Screen";
                break;
                case "menuSkinTrial":
                    eventDictionary["ad_reason"] = "Main Menu Screen";
                break;
                case "coinBooster":
                    eventDictionary["ad_reason"] = "Main Menu Screen";
                break;
                case "staminaBooster":
                    eventDictionary["ad_reason"] = "Main Menu Screen";
                break;
            } 
            if (isChineseVersion)
            {
                byteDance.instance.ShowRewardAd();
                analytics.instance.trackEvent("gt_ad_show", eventDictionary, "tiktok");
            }
            else
            {
                googleads.instance.ShowRewardedAd();
                analytics.instance.trackEvent("gt_ad_show", eventDictionary, "appsflyer");

            }

        }
    }

    /// <summary>
    /// Chinese builds show an ad once timer has reached maxTimer or gameOverCount is at least 3;
    /// other builds ignore timer and only need gameOverCount of at least 2. For example,
    /// gameOverCount 2 with timer below maxTimer shows an ad overseas but not in the Chinese build.
    /// </summary>
    public void showInterstitial()
    { 
        if (!ES2.Exists("noads"))
        { 
            if (isChineseVersion)
            {
                if (timer >= maxTimer || gameOverCount >= 3)
                {
                    var eventDictionary = new Dictionary<string, string>();
                    eventDictionary["lev"] = gcScript.curLvl.ToString();
                    eventDictionary["ad_type"] = "interstitial video";
                    eventDictionary["ad_reason"] = "gameover";
                    analytics.instance.trackEvent("gt_ad_show", eventDictionary, "tiktok");
                    byteDance.instance.ShowFullScreenVideoAd();
                }
            }
            else
            {
                
                if (gameOverCount >= 2)
                {
                    var eventDictionary = new Dictionary<string, string>();
                    eventDictionary["lev"] = gcScript.curLvl.ToString();
                    eventDictionary["ad_type"] = "interstitial video";
                    eventDictionary["ad_reason"] = "gameover";
                    analytics.instance.trackEvent("gt_ad_show", eventDictionary, "appsflyer");
                    googleads.instance.ShowInterstitial();
                }
                 
            }
        }
    }

    /// <summary>
    /// Only "hide" has an effect, sent by byteDance when an ad closes; it restarts both pacing
    /// counters, so the next interstitial needs a full timer or new game overs. "show" is accepted
    /// and ignored.
    /// </summary>
    public void gameState(string state)
    {
        if (state == "hide")
        {
            timer = 0;
            gameOverCount = 0;
             
        } 
    }

    /// <summary>
    /// Counts the view in persistent storage first, then grants by purpose, and finally requests
    /// the next rewarded ad.
    /// </summary>
    public void giveReward()
    {
        // The key is absent on first use, so the count starts from 0.
        int currentViewCount = ES2.Exists("rewardedAdWatched") ? ES2.Load<int>("rewardedAdWatched") : 0;
        currentViewCount = currentViewCount + 1;
        ES2.Save(currentViewCount, "rewardedAdWatched");

        // The equality test fires the tenth-view event only on the save where the count becomes
        // 10; later views skip it.
        if (currentViewCount == 10)
        {
            if (isChineseVersion)
            {
                var eventDictionary = new Dictionary<string, string>();
                eventDictionary["tenth_ad_view"] = "true";
                analytics.instance.trackEvent("tenth_ad_view_uv", eventDictionary, "tiktok");
            }
            else
            {
                var eventDictionary = new Dictionary<string, string>();
                eventDictionary["tenth_ad_view"] = "true";
                analytics.instance.trackEvent("tenth_ad_view_uv", eventDictionary, "appsflyer");
            }
        } 

        // An unknown purpose grants nothing, but the next ad is still requested below.
        switch (instance.rewardedVideoFor)
        {
            case "reward":
                // On first launch the "reward" purpose also logs a first_double_button_click_uv
                // event before giveGameoverMoney is called with 2.
                if (instance.gcScript.firstLaunch)
                {
                    if (isChineseVersion)
                    {
                        var eventDictionary = new Dictionary<string, string>();
                        eventDictionary["first_double_button_click"] = "true";
                        analytics.instance.trackEvent("first_double_button_click_uv", eventDictionary, "tiktok");
                    }
                    else
                    {
                        var eventDictionary = new Dictionary<string, string>();
                        eventDictionary["first_double_button_click"] = "true";
                        analytics.instance.trackEvent("first_double_button_click_uv", eventDictionary, "appsflyer");
                    }
                } 
                instance.gcScript.giveGameoverMoney(2);
            break;
            case "trial":
                instance.gcScript.toggleTrial();
            break;
            case "menuSkinTrial":
                instance.gcScript.enableSkinTrialPanel();
            break;
            case "coinBooster":
                instance.gcScript.activateCoinBooster();
            break;
            case "staminaBooster":
                instance.gcScript.activateStaminaBooster();
            break;
        }
        // Requests the next rewarded ad whichever purpose was served.
        loadRewardedAd();
    }
}
