// Stand-in for the Google Mobile Ads SDK (GoogleMobileAds.Api): the ad network can't be reached
// here. Loading answers with an ad for the unit it was given; showing one plays it on the next
// frame, as the video would: a rewarded ad answers the reward earned, then closed (closed alone
// when Back, Escape, is pressed as it plays); an interstitial answers closed. An ad shows once.
// Each step prints a line.
using System;
using UnityEngine;

namespace GoogleMobileAds.Api
{
    public class InitializationStatus
    {
    }

    public class AdRequest
    {
    }

    public class LoadAdError
    {
    }

    public class Reward
    {
    }

    public static class MobileAds
    {
        public static void Initialize(Action<InitializationStatus> initCompleteAction)
        {
            Console.WriteLine("[Google Mobile Ads] initialized");
            initCompleteAction(new InitializationStatus());
        }
    }

    public abstract class FullScreenAd
    {
        private readonly string adUnitId;
        private bool shown;

        internal FullScreenAd(string adUnitId)
        {
            this.adUnitId = adUnitId;
            Console.WriteLine($"[Google Mobile Ads] {GetType().Name} loaded for {adUnitId}");
        }

        public event Action OnAdFullScreenContentClosed;

        public bool CanShowAd() => !shown;

        internal void Play(Action rewarded)
        {
            if (shown)
            {
                return;
            }
            shown = true;
            Console.WriteLine($"[Google Mobile Ads] {GetType().Name} shown for {adUnitId}");
            Engine.Post(() =>
            {
                if (!Input.GetKeyDown(KeyCode.Escape))
                {
                    rewarded?.Invoke();
                }
                OnAdFullScreenContentClosed?.Invoke();
            });
        }
    }

    public class RewardedAd : FullScreenAd
    {
        private RewardedAd(string adUnitId) : base(adUnitId)
        {
        }

        public static void Load(string adUnitId, AdRequest request, Action<RewardedAd, LoadAdError> adLoadCallback) =>
            adLoadCallback(new RewardedAd(adUnitId), null);

        public void Show(Action<Reward> userRewardEarnedCallback) => Play(() => userRewardEarnedCallback(new Reward()));
    }

    public class InterstitialAd : FullScreenAd
    {
        private InterstitialAd(string adUnitId) : base(adUnitId)
        {
        }

        public static void Load(string adUnitId, AdRequest request, Action<InterstitialAd, LoadAdError> adLoadCallback) =>
            adLoadCallback(new InterstitialAd(adUnitId), null);

        public void Show() => Play(null);
    }
}
