/*
 * Each successful load reports a "gt_ad_send" event with the current level to analytics and
 * attaches a close handler that first calls advert.gameState("hide"). For rewarded ads the
 * rewardEarned flag links three calls: ShowRewardedAd clears it, the reward callback passed to
 * Show sets it, and the close handler reads it to either ask advert for the reward or request
 * another ad. Interstitials always request the next one on close. Awake keeps a single instance
 * alive across scene loads.
 */
using System.Collections.Generic;
using UnityEngine;
using GoogleMobileAds.Api;

/// <summary>
/// Persistent singleton wrapping Google Mobile Ads, the overseas twin of byteDance. It loads and
/// shows rewarded and interstitial ads and tells advert when they load and close.
/// </summary>
public class googleads : MonoBehaviour
{
    public static googleads instance;

    public string rewardedID;
    public string interstitialID;

    private RewardedAd rewardedAd;
    /// <summary>
    /// Set only by the reward callback given to Show and cleared just before each show, so a reward
    /// earned on an earlier ad never carries over to the next close.
    /// </summary>
    private bool rewardEarned;
    private InterstitialAd interstitialAd;

    void Awake()
    {
        // The first instance stays; a later copy destroys its whole GameObject and returns before
        // it could be marked DontDestroyOnLoad.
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

    public void init()
    {
        MobileAds.Initialize(initStatus => Debug.Log("Google Mobile Ads initialized"));
    }

    public void CreateAndLoadRewardedAd()
    {
        RewardedAd.Load(rewardedID, new AdRequest(), (ad, error) =>
        {
            // A failed load is only logged: no ad is kept, rewardedAdLoaded is left as it was and
            // no new request is made.
            if (error != null)
            {
                Debug.LogError("OnRewardError: " + error);
                return;
            }
            var eventDictionary = new Dictionary<string, string>();
            eventDictionary["lev"] = advert.instance.gcScript.curLvl.ToString();
            eventDictionary["ad_type"] = "Rewarded video";
            analytics.instance.trackEvent("gt_ad_send", eventDictionary, "appsflyer");

            // As in byteDance, the reward is granted on close once earned, and giveReward requests
            // the next ad; an ad closed before that only requests the next one.
            ad.OnAdFullScreenContentClosed += () =>
            {
                advert.instance.gameState("hide");
                if (rewardEarned)
                {
                    advert.instance.giveReward();
                }
                else
                {
                    advert.instance.loadRewardedAd();
                }
            };
            // A new ad replaces any earlier one, and advert's loaded flag is set only after the
            // close handler is attached.
            rewardedAd = ad;
            advert.instance.rewardedAdLoaded = true;
        });
    }

    public void ShowRewardedAd()
    {
        // Without a loaded ad that can still show, this does nothing and reports nothing to the
        // caller.
        if (rewardedAd != null && rewardedAd.CanShowAd())
        {
            rewardEarned = false;
            rewardedAd.Show(reward => rewardEarned = true);
        }
    }

    public void RequestInterstitial()
    {
        InterstitialAd.Load(interstitialID, new AdRequest(), (ad, error) =>
        {
            if (error != null)
            {
                Debug.LogError("OnInterstitialError: " + error);
                return;
            }
            var eventDictionary = new Dictionary<string, string>();
            eventDictionary["lev"] = advert.instance.gcScript.curLvl.ToString();
            eventDictionary["ad_type"] = "Interstitial video";
            analytics.instance.trackEvent("gt_ad_send", eventDictionary, "appsflyer");

            ad.OnAdFullScreenContentClosed += () =>
            {
                advert.instance.gameState("hide");
                // After an interstitial closes, the next one is requested at once through advert.
                advert.instance.loadInterstitialAd();
            };
            interstitialAd = ad;
        });
    }

    public void ShowInterstitial()
    {
        if (interstitialAd != null && interstitialAd.CanShowAd())
        {
            interstitialAd.Show();
        }
    }
}
