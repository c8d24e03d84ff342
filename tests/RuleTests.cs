/*
 * Tests the game's rules one at a time through the Play harness: each test seeds the save with ES2
 * before starting, drives the scene with taps and simulated waits, then checks visible labels,
 * saved keys, fields on GlobalControl and lines in the captured console. Save keys must be written
 * before Ready or Start, because startup reads them. Console counts rely on each test getting a
 * fresh console and save, so a count of one means exactly once in this test.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

/// <summary>The rules, branches and error paths that the jobs rest on.</summary>
public class RuleTests : Play
{
    [Theory]
    [InlineData(0, 0.605, 0.605, 12.1)]
    [InlineData(1, 0.5202, 1.0404, 12.1)]
    [InlineData(2, 1.0, 0.8, 12.5)]
    public void ProgressionModesGrowTheSavedLevelsStats(int mode, double power, double reward, double stamina)
    {
        // Seeds each stat at level 2 on player level 3; the mode alone picks the curve, so mode 0
        // expects power 0.605 while mode 1 expects 0.5202 from the same levels.
        ES2.Save(mode, "configID?tag=upgradeProgression");
        ES2.Save(3, "level");
        foreach (string stat in new[] { "power", "reward", "stamina" })
        {
            ES2.Save(2, stat + "?tag=level");
        }
        gameStats stats = ScriptableObject.CreateInstance<gameStats>();
        stats.baseXp = 100;
        stats.xpIncMultiplier = 1.1f;
        stats.rewardCostMultiplier = 1.1f;
        stats.initialize();
        Assert.Equal(power, stats.power, 6);
        Assert.Equal(reward, stats.reward, 6);
        Assert.Equal(stamina, stats.stamina, 6);
        // Powers of 1.1f, not 1.1, match the float multiplier the stats use: about 1331 for the
        // reward cost at level 3 and 146.41 xp at level 4, checked to six places.
        Assert.Equal(1000 * Math.Pow(1.1f, 3), stats.rewardCost, 6);
        Assert.Equal(100 * Math.Pow(1.1f, 4), stats.xp, 6);
    }

    [Theory]
    [InlineData(950.7, "950")]
    [InlineData(1509600000, "1.5B")]
    [InlineData(2.5e15, "2500T")]
    public void AmountsAreShortenedForLabels(double amount, string label)
    {
        // Expected labels: 950.7 drops its fraction to "950", 1509600000 becomes "1.5B", and
        // 2.5e15 stays in trillions as "2500T".
        Assert.Equal(label, abbrevationUtility.convert(amount));
    }

    [Fact]
    public void BadgesCountTheUpgradesInARowThatTheMoneyCovers()
    {
        // With 3500 money, power and stamina at their starting levels show two affordable upgrades
        // in a row, while reward at level 5 shows only one.
        ES2.Save(3500d, "money");
        ES2.Save(5, "reward?tag=level");
        Ready();
        Assert.Equal("2", Text("powerBadgeLabel"));
        Assert.Equal("1", Text("rewardBadgeLabel"));
        Assert.Equal("2", Text("staminaBadgeLabel"));
        // Argument "1" upgrades power, and spending the money drops its badge from 2 to 1.
        Tap("GameController", "upgradeStat", "1");
        Assert.Equal("1", Text("powerBadgeLabel"));
    }

    [Fact]
    public void ASecondTrialStillRestoresTheSkinFromBeforeTheFirst()
    {
        ES2.Save(7, "equippedMask");
        Ready();
        Tap("GameController", "showShop");
        Tap("skinPages", "NextScreen");
        Tap("GameController", "showRewardedAd", "trial");
        Wait(0.1f);
        // The rewarded "trial" ad and then the menu trial of mask 16 run back to back; mask 7,
        // worn before both, is what must come back.
        Tap("GameController", "toggleMenuTrial", "16");
        for (int load = 1; load <= 3; load++)
        {
            // Mask 16 stays on through two scene reloads and is gone after the third, when mask 7
            // shows again.
            Assert.True(Shown("mask16"));
            Tap("Fader", "Fade", "0");
            Wait(0.5f);
        }
        Assert.True(Shown("mask7") && !Shown("mask16"));
    }

    [Fact]
    public void StaminaIsWorkedOutWhereTheRoundStarts()
    {
        ES2.Save(1, "staminaBooster");
        Ready();
        // The saved booster is consumed at startup, yet the first round still starts with 10
        // stamina.
        Assert.False(ES2.Exists("staminaBooster"));
        Tap("GameController", "StartGame");
        Assert.Equal(10, Gc.stamina);
        Tap("Fader", "Fade", "0");
        Wait(0.5f);
        Tap("GameController", "showShop");
        for (int i = 0; i < 16; i++)
        {
            // Sixteen pages on is the skin whose equip raises starting stamina from 10 to 20; the
            // menu trial of skin 5 then brings it back to 10.
            Tap("skinPages", "NextScreen");
        }
        Tap("GameController", "equipMask");
        Tap("GameController", "StartGame");
        Assert.Equal(20, Gc.stamina);
        Tap("Fader", "Fade", "0");
        Wait(0.5f);
        Tap("GameController", "toggleMenuTrial", "5");
        Assert.Equal(10, Gc.stamina);
    }

    [Fact]
    public void TheCoinBoosterCountsDownAndThenFreesItsButton()
    {
        ES2.Save(2, "coinBooster");
        Ready();
        // A saved value of 2 locks the button at startup; two seconds of play later the key is
        // gone and the button is free again with its ad badge.
        Assert.False(Find("coinBoosterBtn").GetComponent<Button>().interactable);
        Wait(2);
        Assert.False(ES2.Exists("coinBooster"));
        Assert.Equal("x2 Money 2:00 mins", Text("coinBoosterLabel"));
        Assert.True(Find("coinBoosterBtn").GetComponent<Button>().interactable && Shown("coinBoosterAdBadge"));
    }

    [Theory]
    [InlineData(3, false)]
    [InlineData(4, true)]
    public void NoInterstitialAtLevel3OrWithNoAds(int level, bool noads)
    {
        ES2.Save(level, "level");
        if (noads)
        {
            ES2.Save(true, "noads");
        }
        Ready();
        Round();
        Collect();
        Round();
        // Level 3 never shows an interstitial though ads still load; with noads saved no
        // interstitial is even loaded.
        Assert.DoesNotContain("InterstitialAd shown", Log);
        Assert.Equal(noads, !Log.Contains("InterstitialAd loaded"));
    }

    [Fact]
    public void ChineseInterstitialsNeedThreeGameOversOrTheFullTimer()
    {
        ES2.Save(4, "level");
        Ready(chinese: true);
        for (int round = 1; round <= 3; round++)
        {
            Assert.DoesNotContain("full-screen video shown", Log);
            Round();
            Collect();
        }
        // Three game overs bring exactly one full-screen video, and showing it sets the timer back
        // below 2.
        Assert.Equal(1, Count("full-screen video shown"));
        Assert.True(advert.instance.timer < 2);
        // After a minute a single game over is enough for the second video.
        Wait(60);
        Round();
        Assert.Equal(2, Count("full-screen video shown"));
    }

    [Fact]
    public void TheDoubledPayoutFollowsTheRewardedAdAndTheTenthViewIsCounted()
    {
        ES2.Save(9, "rewardedAdWatched");
        Ready();
        Round();
        // Twice the plain payout of half the distance: a 40 m round pays 20, doubled to 40, so 290
        // saved.
        double payout = Gc.realDistance * 0.5 * 2;
        Tap("GameController", "showRewardedAd", "reward");
        Wait(0.1f);
        Assert.Equal(250 + payout, Saved<double>("money"), 3);
        Assert.Contains("[AppsFlyer] first_double_button_click_uv", Log);
        // The save starts at nine views, so this view is the tenth and fires the event; the
        // eleventh must not fire it again.
        Assert.Contains("[AppsFlyer] tenth_ad_view_uv", Log);
        Wait(1);
        Tap("GameController", "showRewardedAd", "coinBooster");
        Wait(0.1f);
        Assert.Equal(1, Count("tenth_ad_view_uv"));
        Assert.Equal(11, Saved<int>("rewardedAdWatched"));
    }

    [Fact]
    public void WithoutAnalyticsConsentNothingReachesAppsFlyer()
    {
        Start(consent: false);
        Tap("gdprPanel", "showGdprSettings");
        // Analytics tracking is switched off before consenting; ads must still load while no
        // AppsFlyer line appears.
        Tap("gdprPanel", "toggleAnalyticTracking");
        Tap("gdprPanel", "togglePlayBtn");
        Tap("gdprPanel", "setGDPR");
        Wait(3);
        Round();
        Assert.DoesNotContain("[AppsFlyer]", Log);
        Assert.Contains("RewardedAd loaded", Log);
    }

    [Fact]
    public void DistanceMilestonesAreSentOnceEachOutsideContinuousMode()
    {
        Ready();
        // Replaces the scene built at index 0 so every later load has continuous levels turned
        // off.
        Engine.Register(0, () =>
        {
            Scene.Build();
            Find("GameController").GetComponent<GlobalControl>().makeLevelsContinous = false;
        });
        ES2.Save(12000f, "highScore");
        for (int load = 1; load <= 3; load++)
        {
            Tap("Fader", "Fade", "0");
            Wait(0.5f);
            Assert.Equal(1, Count("3000m_uv"));
            // The 3000 m event stays at one over all loads; the 10000 m event is missing after the
            // first load and sent once from the second on.
            Assert.Equal(load > 1 ? 1 : 0, Count("10000m_uv"));
        }
        Assert.Equal("12000 m", Text("highScoreLabel"));
        // A 12000 m high score reads as 120 on the bar.
        Assert.Equal(120, Find("highscoreBar").GetComponent<Slider>().value);
    }

    [Fact]
    public void ReopenedConsentShowsTheSavedChoicesAndClosesAtOnce()
    {
        Start(consent: false);
        Tap("gdprPanel", "toggleAdTracking");
        Tap("gdprPanel", "togglePlayBtn");
        Tap("gdprPanel", "setGDPR");
        Relaunch();
        Tap("gdprPanel", "showGdprSettings");
        Wait(0.1f);
        // After a relaunch the reopened panel reflects the saved choices: ads off, analytics on.
        Assert.True(Shown("adToggleOff") && !Shown("adToggleOn") && Shown("analyticToggleOn"));
        Tap("gdprPanel", "toggleAdTracking");
        Tap("gdprPanel", "togglePlayBtn");
        Tap("gdprPanel", "setGDPR");
        // Turning ads back on and confirming closes the panel at once, saves the new choice, and
        // within a second logs the config load exactly once.
        Assert.False(Shown("gdprPanel"));
        Assert.True(Saved<bool>("gdpr?tag=adTracking"));
        Wait(1);
        Assert.Equal(1, Count("loaded config normal"));
    }

    [Fact]
    public void ByteDanceHoldsOneAdOfEachKindAndDisposedAdsAreGone()
    {
        Ready(chinese: true);
        advert.instance.loadRewardedAd();
        Assert.Equal(1, Count("rewarded video loaded"));
        // Asking for a second rewarded video while one is held logs an error instead of a second
        // load.
        Assert.Contains("Error: 广告已经加载", Log);
        byteDance.instance.DisposeAds();
        Tap("GameController", "showRewardedAd", "coinBooster");
        Wait(0.1f);
        Assert.Contains("Error: 请先加载广告", Log);
        // With the ads disposed, showing one logs an error and grants no booster.
        Assert.False(ES2.Exists("coinBooster"));
        advert.instance.loadRewardedAd();
        advert.instance.loadInterstitialAd();
        Assert.Equal(2, Count("rewarded video loaded"));
        Assert.Equal(2, Count("full-screen video loaded"));
    }

    [Theory]
    [InlineData("{\"mode\":\"normal linear\"}", 0)]
    [InlineData("{\"mode\":\"linear\"}", 2)]
    [InlineData("{\"mode\":\"other\"}", 1)]
    public void TheAbConfigMapsItsFirstKnownModeOrKeepsTheSavedOne(string config, int saved)
    {
        ES2.Save(1, "configID?tag=upgradeProgression");
        Environment.SetEnvironmentVariable("LIGHTGAME_AB_CONFIG", config);
        Ready(chinese: true);
        Assert.Equal(saved, Saved<int>("configID?tag=upgradeProgression"));
    }

    [Fact]
    public void AShareWithoutARecordingFailsAndLaterSharesPayCoins()
    {
        Ready(chinese: true);
        Round();
        Gc.sharePanel.SetActive(true);
        Tap("GameController", "share");
        // No recording was started, so forcing the share panel open and sharing logs a failed
        // result and hides the panel.
        Assert.Contains("gt_share_result {\"lev\":\"1\",\"share_type\":\"screencast\",\"share_media\":\"tiktok\",\"result\":\"fail\"}", Log);
        Assert.False(Shown("sharePanel"));
        Collect();
        Round();
        Collect();
        // The share-for-character panel shows after the second game over that follows the failed
        // share.
        Assert.True(Shown("shareForCharacterPanel"));
        ES2.Save(true, "freePanda");
        Tap("GameController", "startRecording");
        Assert.Contains("gt_record_start_pandaPopup", Log);
        Wait(0.5f);
        Tap("catapult", "launchNow");
        Wait(0.5f);
        Gc.character.splatted = true;
        Wait(1.7f);
        double money = Gc.money;
        int coins = (int)(Gc.realDistance * 0.5);
        // The label and logged coin count truncate half the distance, while the money grows by the
        // exact half: 41.3 m shows "+$20" and adds 20.65.
        Assert.Equal("+$" + coins, Text("shareCoinLabel"));
        Tap("GameController", "share");
        Assert.Equal(money + Gc.realDistance * 0.5, Saved<double>("money"), 3);
        Assert.Contains($"\"method\":\"tiktok share\",\"coin_num\":\"{coins}\"", Log);
    }

    [Theory]
    [InlineData(false)]
    [InlineData(true)]
    public void ARoundEndsWhenTheCharacterFallsOrSplats(bool splat)
    {
        Ready();
        Launch();
        Wait(0.5f);
        if (splat)
        {
            Gc.character.splatted = true;
        }
        else
        {
            Gc.character.transform.position = new Vector3(0, -20, 10);
        }
        // The game over panel is still hidden 1.4 s after the fall or splat and shows by 1.7 s.
        Wait(1.4f);
        Assert.False(Shown("gameoverPanel"));
        Wait(0.3f);
        Assert.True(Shown("gameoverPanel"));
        Assert.Equal(splat, Gc.splatDeath);
        Assert.Equal(!splat, Gc.holeFall);
        // A splat hides the character; a fall keeps it and plays the hole sound instead.
        Assert.Equal(splat, !Shown("character"));
        Assert.Equal(!splat, Log.Contains("[sound] holeFallSnd"));
    }

    [Fact]
    public void AStaminaUpgradeMakesTheNextFlightLonger()
    {
        ES2.Save(1000d, "money");
        Ready();
        Launch();
        Wait(40);
        double first = Gc.realDistance;
        Collect();
        // Argument "3" upgrades stamina, paid from the 1000 money, and the next 40 s flight must
        // end more than 10 m further.
        Tap("GameController", "upgradeStat", "3");
        Launch();
        Wait(40);
        Assert.True(Shown("gameoverPanel"));
        Assert.True(Gc.realDistance > first + 10);
    }
}
