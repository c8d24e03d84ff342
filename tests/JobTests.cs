using System;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

/// <summary>One test a job of ../shared/JOBS.md, played through the example's scene.</summary>
public class JobTests : Play
{
    [Fact]
    public void ConsentScreenSavesBothChoicesStartsTheGameAndIsSkippedNextTime()
    {
        Start(consent: false);
        Assert.True(Shown("gdprPanel"));
        Tap("gdprPanel", "showGdprSettings");
        Tap("gdprPanel", "toggleAdTracking");
        Assert.True(Shown("adToggleOff"));
        Tap("gdprPanel", "setGDPR");
        // The first setGDPR, made before togglePlayBtn, leaves no adTracking value saved; only the
        // second call, once the play button is interactable, saves the choices.
        Assert.False(ES2.Exists("gdpr?tag=adTracking"));
        Tap("gdprPanel", "togglePlayBtn");
        Assert.True(Find("gdprPlayBtn").GetComponent<Button>().interactable);
        Tap("gdprPanel", "setGDPR");
        // The panel is still up 0.2 s after the choice and gone by 0.7 s, so it closes after a
        // delay.
        Wait(0.2f);
        Assert.True(Shown("gdprPanel"));
        Wait(0.5f);
        Assert.False(Shown("gdprPanel"));
        Assert.Equal("$250", Text("moneyLabel"));
        // Ad tracking was toggled off and analytics left alone, so the saved pair reads false and
        // true.
        Assert.False(Saved<bool>("gdpr?tag=adTracking"));
        Assert.True(Saved<bool>("gdpr?tag=analyticTracking"));
        Tap("gdprPanel", "showPrivacyPolicy");
        Assert.Contains("OpenURL https://", Log);

        // On the next launch the saved choice skips the consent panel, and the menu shows the same
        // money.
        Relaunch();
        Assert.False(Shown("gdprPanel"));
        Assert.Equal("$250", Text("moneyLabel"));
    }

    [Fact]
    public void GameServicesStartAndTheMenuShowsTheSave()
    {
        // Mask 3 is saved before the start, so the menu must show mask3 and not mask4.
        ES2.Save(3, "equippedMask");
        Start();
        Wait(0.5f);
        Assert.True(advert.instance && analytics.instance);
        Assert.Equal("$250", Text("moneyLabel"));
        Assert.Equal("1", Text("levelLabel"));
        Assert.Equal("100 m", Text("targetLabel"));
        Assert.Equal("$ 1K", Text("powerCostLabel"));
        Assert.Equal("1", Text("staminaLevelLabel"));
        Assert.Equal(1, Saved<int>("sessionCount"));
        Assert.True(ES2.Exists("day?tag=origin"));
        Assert.True(Shown("mask3") && !Shown("mask4"));
        Assert.Equal("x2 Money 2:00 mins", Text("coinBoosterLabel"));
        Assert.Equal(100, Find("finishLine").transform.position.z, 1);
        Launch();
        Wait(1);
        // Once launched, the camera trails the character by 12 units along z.
        Assert.Equal(Gc.character.transform.position.z - 12, Find("Main Camera").transform.position.z, 1);
    }

    [Fact]
    public void ARoundFliesUntilTheCharacterStopsThenShowsTheGameOver()
    {
        // The stored high score of 300 must stay untouched during the flight and is replaced by
        // the round's distance when the round ends.
        ES2.Save(300f, "highScore");
        Ready(chinese: true);
        Tap("GameController", "StartGame");
        Assert.Contains("gt_start_play", Log);
        Wait(0.6f);
        Assert.False(Shown("launchHint"));
        Tap("catapult", "launchNow");
        Wait(2);
        // 75 m of the 100 m first target gives the bar its 0.75.
        Assert.Equal("75 m", Text("distanceText"));
        Assert.Equal(0.75f, Find("levelBar").GetComponent<Slider>().value, 2);
        Assert.Equal(300f, Saved<float>("highScore"));
        Assert.True(Gc.wind.volume > 0.1f);
        Assert.InRange(Gc.staminaBar.fillAmount, 0.82f, 0.83f);
        Wait(34);
        Assert.False(Shown("gameoverPanel"));
        Wait(2);
        Assert.True(Shown("gameoverPanel"));
        // The labels drop fractions of one unrounded payout: for example 201.6 shows as $201 and
        // its double, 403.2, as $403.
        Assert.Equal("$201", Text("payoutLabel"));
        Assert.Equal("$403", Text("doubleLabel"));
        Assert.Equal(Gc.realDistance, Saved<float>("highScore"));
        Assert.Equal(1, Saved<int>("gamePlayCount"));
        // The end event reports level 4, so the flight rose from level 1 before it failed.
        Assert.Contains("gt_end_play {\"lev\":\"4\",\"result\":\"fail\"", Log);
        Assert.Contains("[haptic] notification Error", Log);
    }

    [Fact]
    public void PassingTheTargetFinishesTheLevelAndTheNextFollowsInTheSameFlight()
    {
        Ready(chinese: true);
        Launch();
        Wait(3);
        // The 100 m target is passed within 3 s: a level-up and a success end for level 1 are
        // logged, and level 2 is saved.
        Assert.Contains("gt_levelup {\"lev\":\"1\"", Log);
        Assert.Contains("gt_end_play {\"lev\":\"1\",\"result\":\"success\"", Log);
        Assert.Equal(2, Saved<int>("level"));
        Assert.Equal("2", Text("levelLabel"));
        Assert.Equal("133 m", Text("targetLabel"));
        Assert.Equal(Gc.skyboxBottomColor[1], RenderSettings.fogColor);
        Assert.True(Shown("levelupImageChinese"));
        Assert.Contains("[sound] levelupSfx", Log);
        Assert.Contains("[haptic] notification Success", Log);
        Assert.InRange(Find("finishLine").transform.position.z, 231, 234);
    }

    [Fact]
    public void CollectingThePayoutSavesTheMoneyAndRestartsTheScene()
    {
        Ready(chinese: true);
        Launch();
        Wait(5);
        // Setting splatted by hand ends the flight early.
        Gc.character.splatted = true;
        Wait(1.7f);
        GlobalControl before = Gc;
        // The payout is half the distance, so 400 m pays 200; it is added to the starting 250 and
        // counted by its whole part in moneyEarned and in the event.
        double payout = Gc.realDistance * 0.5;
        Tap("GameController", "giveGameoverMoney", "1");
        Assert.Equal(250 + payout, Saved<double>("money"), 3);
        Assert.Equal((int)payout, Saved<int>("moneyEarned"));
        Assert.Contains($"gt_get_coins {{\"lev\":\"2\",\"coin_type\":\"coin\",\"method\":\"game over reward\",\"coin_num\":\"{(int)payout}\"", Log);
        // The scene reloads between 0.9 and 1.1 s after collecting, so the controller is the same
        // object before that and a new one after.
        Wait(0.9f);
        Assert.Same(before, Gc);
        Wait(0.2f);
        Assert.NotSame(before, Gc);
        Assert.Equal("$" + (250 + payout).ToString("F0"), Text("moneyLabel"));
    }

    [Fact]
    public void AnUpgradeTakesItsCostOnlyWhenTheMoneyCoversIt()
    {
        // 1500 covers the 1000 power cost and leaves 500, after which the next power level costs $
        // 1.33K.
        ES2.Save(1500d, "money");
        Ready(chinese: true);
        Tap("GameController", "upgradeStat", "1");
        Assert.Equal("2", Text("powerLevelLabel"));
        Assert.Equal("$ 1.33K", Text("powerCostLabel"));
        Assert.Equal("$500", Text("moneyLabel"));
        Assert.Equal(500d, Saved<double>("money"));
        Assert.Contains("gt_cost_coins {\"lev\":\"1\",\"coin_type\":\"coin\",\"method\":\"power upgrade\",\"coin_num\":\"1000\"", Log);
        Assert.Equal(0.605, Gc.character.flyTime, 6);
        Assert.False(Shown("powerBadge"));
        // The 500 left does not cover the stamina upgrade, so its level and the money stay as they
        // were.
        Tap("GameController", "upgradeStat", "3");
        Assert.Equal("1", Text("staminaLevelLabel"));
        Assert.Equal(500d, Saved<double>("money"));
        Tap("GameController", "showUpgradePanel", "rewardPanel");
        Assert.True(Shown("rewardPanel") && !Shown("powerPanel") && !Shown("staminaPanel"));
    }

    [Fact]
    public void TheAbConfigChoosesTheProgressionMode()
    {
        // The A/B config arrives as JSON in an environment variable; balanced is saved as config
        // id 1 and, after a reload, gives stats with a base reward of 1.
        Environment.SetEnvironmentVariable("LIGHTGAME_AB_CONFIG", "{\"upgradeProgression\":\"balanced\"}");
        Ready(chinese: true);
        Assert.Equal(1, Saved<int>("configID?tag=upgradeProgression"));
        Tap("Fader", "Fade", "0");
        Wait(1);
        Assert.Contains("loaded config balanced", Log);
        Assert.Equal(1, Gc._gameStats.baseReward);
    }

    [Fact]
    public void TheShopEquipsTheShownSkinAndSkin16DoublesStamina()
    {
        Ready();
        Tap("GameController", "showShop");
        Assert.True(Shown("shopPanel") && !Shown("menuPanel"));
        // Twenty NextScreen taps run past the last page, so landing on page 15 after one
        // PreviousScreen shows that the pages stop at 16.
        for (int i = 0; i < 20; i++)
        {
            Tap("skinPages", "NextScreen");
        }
        Tap("skinPages", "PreviousScreen");
        Assert.True(Shown("skinPage15") && !Shown("skinPage16"));
        Tap("skinPages", "NextScreen");
        // After toggleTrial, equipping saves mask 16 with no trial key.
        Gc.toggleTrial();
        Tap("GameController", "equipMask");
        Assert.False(ES2.Exists("trial"));
        Assert.Equal(16, Saved<int>("equippedMask"));
        Assert.True(Shown("mask16"));
        Tap("Fader", "Fade", "0");
        Wait(1);
        Assert.Equal(20, Gc.stamina);
        Assert.True(Find("lock13").activeSelf);
        // A relaunch keeps the shareUnlock of skin 14 and opens only lock14.
        Gc.scrollScript.missionManagerScript.shareUnlock(14);
        Relaunch();
        Assert.False(Find("lock14").activeSelf);
        Assert.True(Find("lock13").activeSelf);
    }

    [Fact]
    public void AShopTrialLastsThreeLoadsAndTheMenuOfferStartsARound()
    {
        Ready();
        Tap("GameController", "showShop");
        Tap("skinPages", "NextScreen");
        Tap("skinPages", "NextScreen");
        // Two NextScreen taps reach skin 2, and the rewarded trial equips it at once.
        Tap("GameController", "showRewardedAd", "trial");
        Wait(0.1f);
        Assert.Equal(2, Saved<int>("equippedMask"));
        Assert.True(Shown("menuPanel") && Shown("mask2"));
        // The trial mask shows at the start of rounds 1 to 3 and not at rounds 4 and 5; after the
        // fifth round mask 0 is equipped again and the menu offers a skin trial.
        for (int round = 1; round <= 5; round++)
        {
            Assert.Equal(round <= 3, Shown("mask2"));
            Assert.False(Shown("menuSkinTrialPanel"));
            Round();
            Collect();
        }
        Assert.Equal(0, Saved<int>("equippedMask"));
        Assert.True(Shown("menuSkinTrialPanel"));
        Tap("GameController", "showRewardedAd", "menuSkinTrial");
        Wait(0.1f);
        Assert.False(Shown("skinTrialAdPanel"));
        // The menu trial of skin 16 starts a round at once with doubled stamina.
        Tap("GameController", "toggleMenuTrial", "16");
        Assert.True(Shown("mask16") && Shown("gamePanel") && !Shown("menuSkinTrialPanel"));
        Assert.Equal(20, Gc.stamina);
    }

    [Fact]
    public void BoostersDoubleThePayoutAndTheStamina()
    {
        Ready();
        Tap("GameController", "showRewardedAd", "coinBooster");
        Wait(1.1f);
        // About a second in, the booster's two-minute timer reads 01:59 and its button is
        // disabled.
        Assert.Equal("x2 Money 01:59 mins", Text("coinBoosterLabel"));
        Assert.False(Find("coinBoosterBtn").GetComponent<Button>().interactable);
        Assert.False(Shown("coinBoosterAdBadge"));
        Round();
        // With the coin booster the payout is twice half the distance, cut to a whole number.
        Assert.Equal("$" + (int)(Gc.realDistance * 0.5 * 2), Text("payoutLabel"));

        Tap("GameController", "showRewardedAd", "staminaBooster");
        Wait(0.1f);
        Collect();
        Assert.Equal(20, Gc.stamina);
        Wait(20);
        Assert.True(Find("staminaBoosterBtn").activeSelf);
        Assert.Equal(1, Find("staminaBoosterBtn").transform.localScale.x);
    }

    [Fact]
    public void ARewardedAdShowsOnceLoadedGrantsItsRewardAndLoadsTheNext()
    {
        Start();
        // The first request grants nothing and hides the button; 0.4 s later the button and the
        // double-reward button are back, and a second request is shown and rewarded.
        Wait(2);
        Tap("GameController", "showRewardedAd", "coinBooster");
        Wait(0.1f);
        Assert.False(Shown("coinBoosterBtn"));
        Assert.False(ES2.Exists("coinBooster"));
        Wait(0.3f);
        Assert.True(Shown("coinBoosterBtn") && Find("doubleRewardBtn").activeSelf);
        Tap("GameController", "showRewardedAd", "coinBooster");
        Assert.Contains("[AppsFlyer] gt_ad_show {\"lev\":\"1\",\"ad_type\":\"reward video\",\"ad_position\":\"coinBooster\"", Log);
        Wait(0.1f);
        Assert.True(ES2.Exists("coinBooster"));
        Assert.Equal(1, Saved<int>("rewardedAdWatched"));
        // A new ad loads after each one shown: two loads after the watched ad, three after the one
        // closed with Escape, which grants nothing.
        Assert.Equal(2, Count("RewardedAd loaded"));
        Tap("GameController", "showRewardedAd", "staminaBooster");
        Game.Command("key Escape");
        Wait(0.1f);
        Assert.False(ES2.Exists("staminaBooster"));
        Assert.Equal(1, Saved<int>("rewardedAdWatched"));
        Assert.Equal(3, Count("RewardedAd loaded"));
        // The Chinese launch logs its loads as "rewarded video loaded", and closing its ad with
        // Escape also grants nothing.
        Relaunch(chinese: true);
        Wait(2.5f);
        Tap("GameController", "showRewardedAd", "staminaBooster");
        Game.Command("key Escape");
        Wait(0.1f);
        Assert.False(ES2.Exists("staminaBooster"));
        Assert.Equal(2, Count("rewarded video loaded"));
    }

    [Fact]
    public void AnInterstitialFollowsEverySecondGameOverAboveLevel3()
    {
        // Level 4 is above 3: the first game over shows no interstitial, the second shows one,
        // resets the count to 0 and loads the next ad.
        ES2.Save(4, "level");
        Ready();
        Round();
        Assert.Equal(0, Count("InterstitialAd shown"));
        Collect();
        Round();
        Assert.Equal(1, Count("InterstitialAd shown"));
        Wait(0.1f);
        Assert.Equal(0, advert.instance.gameOverCount);
        Assert.Equal(2, Count("InterstitialAd loaded"));
    }

    [Fact]
    public void EventsReachOnlyTheLanguagesNetwork()
    {
        Ready();
        // In English the login event goes only to AppsFlyer; after the Chinese relaunch it goes to
        // LGLogManager, and the one AppsFlyer login line is the one from before.
        Assert.Contains("[AppsFlyer] gt_log_in {\"lev\":\"1\"}", Log);
        Assert.DoesNotContain("[LGLogManager]", Log);
        Relaunch(chinese: true);
        Wait(2.5f);
        Assert.Contains("[LGLogManager] gt_log_in {\"lev\":\"1\"}", Log);
        Assert.Single(Log.Split('\n'), l => l.StartsWith("[AppsFlyer] gt_log_in"));
    }

    [Fact]
    public void AppsFlyerStartsAndGetsTheFirebaseTokenForUninstalls()
    {
        Ready();
        Assert.Contains("[AppsFlyer] setAppsFlyerKey APPSFLYER_DEV_KEY", Log);
        Assert.Contains("[AppsFlyer] setAppID ANDROID_APP_ID", Log);
        Assert.Contains("[AppsFlyer] init APPSFLYER_DEV_KEY", Log);
        // The token is the last word of the single Firebase Messaging line, and AppsFlyer must
        // receive the same token.
        string token = Log.Split('\n').Single(l => l.StartsWith("[Firebase Messaging]")).Split(' ').Last().Trim();
        Assert.Contains("[AppsFlyer] updateServerUninstallToken " + token, Log);
    }

    [Fact]
    public void ARecordedRoundSharedToDouyinEarnsThePanda()
    {
        Ready(chinese: true);
        Assert.True(Shown("recordingBtn"));
        // Recording starts the round and hides the record button; when the flight ends, the
        // recording stops and a share panel with the panda reward opens.
        Tap("GameController", "startRecording");
        Assert.Contains("gt_record_start_recordBtn", Log);
        Assert.True(Shown("gamePanel") && !Shown("recordingBtn"));
        Wait(0.5f);
        Tap("catapult", "launchNow");
        Wait(0.5f);
        Gc.character.splatted = true;
        Wait(1.7f);
        Assert.Contains("screen record STOP", Log);
        Assert.True(Shown("sharePanel") && Shown("sharePandaReward"));
        Tap("GameController", "share");
        Assert.Contains("Douyin share VIDEO", Log);
        Assert.False(Shown("sharePanel"));
        // Sharing grants the free panda, which is skin 14, and opens its lock.
        Assert.True(Saved<bool>("freePanda"));
        Assert.True(Saved<bool>("unlockedSkins?tag=14"));
        Assert.False(Find("lock14").activeSelf);
    }

    [Fact]
    public void SettingsAreSavedAndQuitEndsTheGame()
    {
        Ready();
        Tap("GameController", "toggleHaptic");
        Tap("GameController", "toggleSfx");
        Assert.True(Shown("hapticBtnOff") && Shown("sfxBtnOff"));
        // The default field of view is 92; a value of 70 and effects turned off must last through
        // the save and a round.
        Assert.Equal(92, Gc.fov);
        Gc.fov = 70;
        Gc.fovEffects = false;
        Tap("GameController", "SaveSettings");
        Round();
        Collect();
        Assert.DoesNotContain("[haptic]", Log);
        Assert.DoesNotContain("[sound]", Log);
        Assert.False(iOSHapticController.instance.toggle);
        Assert.Equal(0, AudioListener.volume);
        Assert.Equal(70, Gc.fov);
        Assert.False(Gc.fovEffects);
        Tap("GameController", "QuitGame");
        // After QuitGame, commands are refused, so waiting returns false.
        Assert.False(Game.Command("wait 1"));
    }

    [Fact]
    public void TheSixthRoundCountAsksForAReviewAndStartsAgain()
    {
        Ready();
        // The first load is session 1; the review is requested on load 6, which also deletes the
        // count, so the next load counts 1 again.
        for (int load = 2; load <= 6; load++)
        {
            Assert.DoesNotContain("store review", Log);
            Tap("Fader", "Fade", "0");
            Wait(0.5f);
        }
        Assert.Contains("[iOS] store review requested", Log);
        Assert.False(ES2.Exists("sessionCount"));
        Tap("Fader", "Fade", "0");
        Wait(0.5f);
        Assert.Equal(1, Saved<int>("sessionCount"));
    }

    [Fact]
    public void ADevelopmentBuildPlaysRoundsByItselfOnceSpaceIsPressed()
    {
        Ready(dev: true);
        // A development build starts with a large sum of money; Space turns autoplay on and saves
        // the flag, and a second press deletes it.
        Assert.Equal("$9564789", Text("moneyLabel"));
        Assert.True(Game.Command("key Space"));
        Assert.True(Saved<bool>("autoplay"));
        Tap("Fader", "Fade", "0");
        Wait(0.5f);
        Assert.True(Shown("gamePanel") && Shown("character"));
        GlobalControl first = Gc;
        // Forty seconds on, the rounds have restarted on their own: there is a new controller, the
        // character is shown and no game-over panel is waiting.
        Wait(40);
        Assert.NotSame(first, Gc);
        Assert.True(Shown("character"));
        Assert.False(Shown("gameoverPanel"));
        Game.Command("key Space");
        Assert.False(ES2.Exists("autoplay"));
    }

    [Fact]
    public void TheFaderCoversTheLoadOfTheLevel()
    {
        Ready();
        GlobalControl before = Gc;
        Fader fader = Find("Fader").GetComponent<Fader>();
        Tap("Fader", "Fade", "0");
        // 0.1 s into the fade, the fader's camera is on, its material alpha is above 0.3 and the
        // old scene remains; by 0.6 s the scene has reloaded and the fader is clear and off.
        Wait(0.1f);
        Assert.True(Find("Fader").GetComponent<Camera>().enabled);
        Assert.True(fader.fadeMat.color.a > 0.3f);
        Assert.Same(before, Gc);
        Wait(0.5f);
        Assert.NotSame(before, Gc);
        Assert.Equal(0, fader.fadeMat.color.a);
        Assert.False(Find("Fader").GetComponent<Camera>().enabled);
    }

    [Fact]
    public void ABombExplodesWhereItStands()
    {
        Ready();
        Tap("bomb", "Explode");
        Assert.False(Find("bomb").activeSelf);
        // The explosion effect moves to the bomb's spot at z = 60 and plays.
        Assert.Equal(60, GlobalControl.bombExplosion.transform.position.z);
        Assert.True(GlobalControl.bombExplosion.GetComponent<ParticleSystem>().isPlaying);
    }

    [Fact]
    public void AnAirObstacleGoesBackToItsPoolOnceFarBehind()
    {
        Ready();
        Launch();
        // The obstacle is active 1.5 s into the flight and inactive 2 s later, once the character
        // is far past it.
        Wait(1.5f);
        Assert.True(Find("airObstacle").activeSelf);
        Wait(2);
        Assert.False(Find("airObstacle").activeSelf);
    }
}
