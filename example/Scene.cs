// The game's scene (build index 0), made in code as the engine would load it: the real classes,
// with the inspector values and references that the scene holds. Art is left blank.
using System.Collections.Generic;
using System.Linq;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Build creates each object through Obj and the small helpers below, wires the references that
/// GlobalControl and the other scripts read, and leaves most panels hidden.
/// </summary>
public static class Scene
{
    /// <summary>Set by a development build, as the build settings would.</summary>
    public static bool DevBuild;

    /// <summary>The button that a tap goes through, where the game locks that button.</summary>
    public static readonly Dictionary<string, string> Buttons = new Dictionary<string, string>
    {
        ["gdprPanel setGDPR"] = "gdprPlayBtn",
        ["GameController upgradeStat 1"] = "powerBtn",
        ["GameController upgradeStat 2"] = "rewardBtn",
        ["GameController upgradeStat 3"] = "staminaBtn",
        ["GameController showRewardedAd coinBooster"] = "coinBoosterBtn",
        ["GameController showRewardedAd staminaBooster"] = "staminaBoosterBtn"
    };

    /// <summary>
    /// Each call makes a fresh set of objects and references; only the Fader block at the end is
    /// skipped when one already exists.
    /// </summary>
    public static void Build()
    {
        Transform canvas = Obj("Canvas").transform;
        GameObject controller = Obj("GameController");
        // The tag lets code that looks the controller up by tag find this object.
        controller.tag = "GameController";
        controller.AddComponent<AudioSource>();
        GlobalControl g = controller.AddComponent<GlobalControl>();
        // Program sets DevBuild from --development before Game.Start, so the flag is known by the
        // time Build runs.
        g.devBuild = DevBuild;
        g.makeLevelsContinous = true;
        g.fallLimit = -10;
        g.maxTrampolines = 10;
        g.maxBombs = 5;
        g.sideLodDist = 100;

        gameStats stats = ScriptableObject.CreateInstance<gameStats>();
        stats.baseXp = 100;
        stats.xpIncMultiplier = 1.1f;
        stats.powerCostMultiplier = 1.1f;
        stats.rewardCostMultiplier = 1.1f;
        stats.staminaCostMultiplier = 1.1f;
        g._gameStats = stats;

        // Prefabs
        g.trampoline = Engine.Prefab(Meshed("trampoline", null));
        g.bomb = Engine.Prefab(Meshed("bombPrefab", null));
        GameObject jetpack = Meshed("jetpack", null);
        // The flame is added as a child before the jetpack is handed to Engine.Prefab, so it comes
        // with it.
        Meshed("jetpackFlame", jetpack.transform);
        g.jetpack = Engine.Prefab(jetpack);
        GameObject explosion = Obj("explosion");
        explosion.AddComponent<Explosion>();
        explosion.AddComponent<ParticleSystem>();
        g.explosion = Engine.Prefab(explosion);
        g.upgradeBtnTapFx = Engine.Prefab(Obj("upgradeTapFx")).transform;

        // The level
        GameObject catapult = Obj("catapult");
        catapult.transform.position = new Vector3(0, 1, 0);
        // The flying body starts inactive at the catapult's point (0, 1, 0); Catapult.launchNow
        // later moves it there again, sets its velocity and activates it.
        GameObject body = Obj("character", null, false);
        body.transform.position = catapult.transform.position;
        Rigidbody rb = body.AddComponent<Rigidbody>();
        // Gravity is off and drag is 0.06, so after launch only drag slows the body unless other
        // code adds forces.
        rb.useGravity = false;
        rb.drag = 0.06f;
        Character character = body.AddComponent<Character>();
        character.rb = rb;
        Catapult launcher = catapult.AddComponent<Catapult>();
        launcher.character = character;
        // 40 units a second along +z, the axis on which the obstacle, the bomb and the finish line
        // are placed.
        launcher.launchVelocity = new Vector3(0, 0, 40);
        g.character = character;
        g.catapult = catapult.transform;
        g.sittingChar = Obj("sittingChar", catapult.transform).transform;
        // Two mask holders, one on the flying body and one on the sitting figure, each holding
        // hidden mask1 to mask16.
        g.masks = new[] { Masks("characterMasks", body.transform), Masks("sittingCharMasks", g.sittingChar) };
        g.upgradeFxs = new[] { Obj("upgradeFx", catapult.transform).AddComponent<ParticleSystem>() };
        GameObject cam = Obj("Main Camera");
        cam.transform.position = new Vector3(0, 6, -12);
        cam.AddComponent<Camera>();
        // The camera starts at (0, 6, -12); if CameraControl.init runs while the body is still at
        // (0, 1, 0), it follows at the offset (0, 5, -12).
        cam.AddComponent<CameraControl>().target = body.transform;
        g.cam = cam.transform;
        LevelChunkManager levelManager = Obj("levelManager").AddComponent<LevelChunkManager>();
        // Disabled, so its Update does not place the finish line until something enables it; its
        // init places the line directly. With xp 100, distance 30 and the body at z 30, the line
        // goes to z 100.
        levelManager.enabled = false;
        levelManager.gcScript = g;
        levelManager.finishLine = Obj("finishLine").transform;
        g.levelManager = levelManager;
        g.wind = Obj("wind").AddComponent<AudioSource>();
        g.holeFallSnd = Obj("holeFallSnd").AddComponent<AudioSource>();
        g.skyboxTopColor = new[] { new Color(0.4f, 0.7f, 1, 1), new Color(1, 0.6f, 0.4f, 1), new Color(0.5f, 0.4f, 0.9f, 1) };
        g.skyboxBottomColor = new[] { new Color(0.8f, 0.9f, 1, 1), new Color(1, 0.9f, 0.7f, 1), new Color(0.8f, 0.7f, 1, 1) };
        g.skyboxMat = new Material { name = "skybox" };
        g.puddleMat = new Material { name = "puddle" };
        g.finishLineMat = new Material { name = "finishLine" };
        g.trampolineMat = new Material { name = "trampoline" };
        g.moneySfx = new AudioClip { name = "moneySfx" };
        g.celebrateSfx = new AudioClip { name = "celebrateSfx" };
        g.levelupSfx = new AudioClip { name = "levelupSfx" };
        GameObject bomb = Obj("bomb");
        // The bomb at z 60 and the air obstacle at z 30, height 5, both lie on the launch line.
        bomb.transform.position = new Vector3(0, 1, 60);
        bomb.AddComponent<Bomb>();
        GameObject obstacle = Obj("airObstacle");
        obstacle.transform.position = new Vector3(0, 5, 30);
        obstacle.AddComponent<airObstacle>().player = body.transform;

        // The top bar and the menu
        Transform top = Obj("topBar", canvas).transform;
        g.curLvlLabel = Label("levelLabel", top);
        g.xpLabel = Label("targetLabel", top);
        g.levelBarSlider = Obj("levelBar", top).AddComponent<Slider>();
        // The high-score bar starts inactive, so look skips it together with its label.
        g.highscoreBarSlider = Obj("highscoreBar", top, false).AddComponent<Slider>();
        g.highScoreLabel = Label("highScoreLabel", g.highscoreBarSlider.transform);
        GameObject menu = Obj("menuPanel", canvas);
        g.menuPanel = menu;
        g.moneyLabel = Label("moneyLabel", menu.transform);
        string[] upgrades = { "stamina", "power", "reward" };
        // Panels are indexed 0 stamina, 1 power, 2 reward, while the Buttons table maps
        // upgradeStat 1, 2 and 3 to power, reward and stamina, a different order.
        g.upgradePanels = upgrades.Select(u => Obj(u + "Panel", menu.transform)).ToArray();
        g.notificationBadges = new GameObject[3];
        // Each panel gets its icon as child 0 and its button as child 1, with a hidden badge and
        // its label under the button.
        for (int i = 0; i < 3; i++)
        {
            Obj(upgrades[i] + "Icon", g.upgradePanels[i].transform);
            Transform btn = Obj(upgrades[i] + "Btn", g.upgradePanels[i].transform).transform;
            btn.gameObject.AddComponent<Button>();
            g.notificationBadges[i] = Obj(upgrades[i] + "Badge", btn, false);
            Label(upgrades[i] + "BadgeLabel", g.notificationBadges[i].transform);
        }
        // GetChild(1) is the button made in the loop, so each cost and level label sits on its
        // panel's button.
        g.staminaCostLabel = Label("staminaCostLabel", g.upgradePanels[0].transform.GetChild(1));
        g.staminaLevelLabel = Label("staminaLevelLabel", g.upgradePanels[0].transform.GetChild(1));
        g.powerCostLabel = Label("powerCostLabel", g.upgradePanels[1].transform.GetChild(1));
        g.powerLevelLabel = Label("powerLevelLabel", g.upgradePanels[1].transform.GetChild(1));
        g.rewardCostLabel = Label("rewardCostLabel", g.upgradePanels[2].transform.GetChild(1));
        g.rewardLevelLabel = Label("rewardLevelLabel", g.upgradePanels[2].transform.GetChild(1));
        // Booster makes an inactive button; the stamina booster is also scaled to zero, so it has
        // no size until code scales it up.
        GameObject coinBooster = Booster("coinBooster", menu.transform, out g.coinBoosterFillBar, out g.coinBoosterLabel);
        Booster("staminaBooster", menu.transform, out g.staminaBoosterFillBar, out g.staminaBoosterLabel).transform.localScale = Vector3.zero;
        // With on false, both images of each toggle start hidden.
        g.hapticBtn = TwoState("hapticBtn", menu.transform, false);
        g.sfxBtn = TwoState("sfxBtn", menu.transform, false);
        g.gdprBtn = Obj("gdprBtn", menu.transform);
        g.recordingBtn = Obj("recordingBtn", menu.transform, false);

        // The round and its end
        GameObject game = Obj("gamePanel", canvas, false);
        g.gamePanel = game;
        g.distanceText = Label("distanceText", game.transform);
        g.staminaBar = Obj("staminaBar", game.transform).AddComponent<Image>();
        g.startDeactivates = new[] { Obj("launchHint", game.transform) };
        GameObject gameover = Obj("gameoverPanel", canvas, false);
        g.gameoverPanel = gameover;
        // The double-reward button starts hidden; its label is the third money label, after payout
        // and collect.
        GameObject doubleBtn = Obj("doubleRewardBtn", gameover.transform, false);
        g.gameoverMoneyLabels = new[]
        {
            Label("payoutLabel", gameover.transform),
            Label("collectLabel", Obj("collectBtn", gameover.transform).transform),
            Label("doubleLabel", doubleBtn.transform)
        };
        // The level-up effect starts hidden, with both title images and the burst hidden beneath
        // it as well.
        g.levelupFx = Obj("levelupFx", canvas, false);
        Transform title = Obj("levelupTitle", g.levelupFx.transform).transform;
        Obj("levelupImage", title, false).AddComponent<Image>();
        Obj("levelupImageChinese", title, false).AddComponent<Image>();
        Obj("levelupBurst", g.levelupFx.transform, false);

        // The skin shop, the skin trial offer and the share panels
        GameObject shop = Obj("shopPanel", canvas, false);
        g.shopPanel = shop;
        GameObject pages = Obj("skinPages", shop.transform);
        // Pages skinPage0 to skinPage16, 17 in all, with only page 0 shown; pages 1 to 16 each get
        // a lock as child 0, the child MissionManager switches from the saves.
        for (int i = 0; i <= 16; i++)
        {
            GameObject page = Obj("skinPage" + i, pages.transform, i == 0);
            if (i > 0)
            {
                Obj("lock" + i, page.transform);
            }
        }
        // ScrollSnapRect and MissionManager sit on the same object and share its pages, so
        // showPage clamps to 0 to 16 here.
        g.scrollScript = pages.AddComponent<ScrollSnapRect>();
        g.scrollScript.pages = pages.transform;
        g.scrollScript.missionManagerScript = pages.AddComponent<MissionManager>();
        g.scrollScript.missionManagerScript.pages = pages.transform;
        GameObject trialBtn = Obj("trialBtn", shop.transform, false);
        g.menuSkinTrialPanel = Obj("menuSkinTrialPanel", canvas, false);
        g.skinTrialAdPanel = Obj("skinTrialAdPanel", g.menuSkinTrialPanel.transform);
        g.shareForCharacterPanel = Obj("shareForCharacterPanel", canvas, false);
        g.sharePanel = Obj("sharePanel", canvas, false);
        GameObject coinItem = Obj("shareCoinReward", g.sharePanel.transform, false);
        Label("shareCoinLabel", coinItem.transform);
        // The share rewards are listed panda first, then coin.
        g.shareRewardItems = new[] { Obj("sharePandaReward", g.sharePanel.transform, false).transform, coinItem.transform };
        // Three rewarded-ad buttons in this order: double reward, skin trial, coin booster.
        g.rewardedAdBtns = new[] { doubleBtn, trialBtn, coinBooster };

        // The consent screen
        GameObject consent = Obj("gdprPanel", canvas, false);
        gdpr consentScript = consent.AddComponent<gdpr>();
        GameObject settings = Obj("gdprSettings", consent.transform, false);
        // The intro page shows first; partners and settings start hidden.
        consentScript.panels = new[] { Obj("gdprIntro", consent.transform), Obj("gdprPartners", consent.transform, false), settings };
        consentScript.mainToggle = TwoState("mainToggle", consent.transform, false);
        // TwoState left both images hidden, so this shows the toggle's off image.
        consentScript.mainToggle.GetChild(1).gameObject.SetActive(true);
        consentScript.playBtn = Obj("gdprPlayBtn", consent.transform).AddComponent<Button>();
        // The play button starts locked, so until it becomes interactable, tapping gdprPanel
        // setGDPR only prints that gdprPlayBtn is locked.
        consentScript.playBtn.interactable = false;
        consentScript.adToggle = TwoState("adToggle", settings.transform, false);
        consentScript.analyticToggle = TwoState("analyticToggle", settings.transform, false);
        consentScript.fader = Obj("gdprFader", canvas, false).AddComponent<Image>();
        // The consent fader starts as fully transparent black.
        consentScript.fader.color = new Color(0, 0, 0, 0);
        g.gdprPanel = consent;

        // The services, each kept across loads by its own script
        GameObject ads = Obj("adManager", null, false);
        advert adScript = ads.AddComponent<advert>();
        adScript.maxTimer = 60;
        adScript.chineseAdvert = Obj("chineseAdvert", ads.transform, false);
        byteDance bd = adScript.chineseAdvert.AddComponent<byteDance>();
        bd.appID_Android = "LIGHTGAME_APP_ID";
        bd.channelName_Android = "LIGHTGAME_CHANNEL";
        bd.rewardedID_Android = "REWARDED_CODE_ID";
        bd.interstitialID_Android = "FULLSCREEN_CODE_ID";
        adScript.overSeasAdvert = Obj("overSeasAdvert", ads.transform, false);
        googleads ga = adScript.overSeasAdvert.AddComponent<googleads>();
        ga.rewardedID = "REWARDED_AD_UNIT_ID";
        ga.interstitialID = "INTERSTITIAL_AD_UNIT_ID";
        g.adManager = ads;
        GameObject tracking = Obj("analyticsManager", null, false);
        analytics analyticsScript = tracking.AddComponent<analytics>();
        analyticsScript.overSeasAnalytics = Obj("overSeasAnalytics", tracking.transform, false);
        appsFlyerScript af = analyticsScript.overSeasAnalytics.AddComponent<appsFlyerScript>();
        af.devKey = "APPSFLYER_DEV_KEY";
        af.androidID = "ANDROID_APP_ID";
        af.iosID = "IOS_APP_ID";
        g.analyticsManager = tracking;
        Obj("HapticController").AddComponent<iOSHapticController>();

        // The fader keeps itself across loads, so it is made once, as a first scene would.
        if (!Engine.Objects.Any(o => o.name == "Fader"))
        {
            GameObject fader = Obj("Fader");
            fader.AddComponent<Camera>().enabled = false;
            fader.AddComponent<Fader>().fadeMat = new Material { name = "fade" };
        }
    }

    private static GameObject Obj(string name, Transform parent = null, bool active = true)
    {
        // The parent is set before the active flag; with no parent the object is a root, and
        // active defaults to true.
        var go = new GameObject(name);
        go.transform.parent = parent;
        go.SetActive(active);
        return go;
    }

    /// <summary>
    /// A label is an object carrying a TextMeshProUGUI, which look prints as "name: text".
    /// </summary>
    private static TextMeshProUGUI Label(string name, Transform parent) => Obj(name, parent).AddComponent<TextMeshProUGUI>();

    private static GameObject Meshed(string name, Transform parent)
    {
        GameObject go = Obj(name, parent);
        // Each meshed object gets its own new, empty Mesh.
        go.AddComponent<MeshFilter>().sharedMesh = new Mesh();
        return go;
    }

    /// <summary>A holder with one mask a skin, all hidden.</summary>
    private static Transform Masks(string name, Transform parent)
    {
        // Masks are numbered from 1, so mask n matches skin page n; page 0 has none.
        Transform holder = Obj(name, parent).transform;
        for (int i = 1; i <= 16; i++)
        {
            Obj("mask" + i, holder, false);
        }
        return holder;
    }

    /// <summary>A button with its "on" image at child 0 and its "off" image at child 1.</summary>
    private static Transform TwoState(string name, Transform parent, bool on)
    {
        Transform t = Obj(name, parent).transform;
        // Child 0 takes the given state and child 1 always starts hidden, so with on false neither
        // image shows.
        Obj(name + "On", t, on);
        Obj(name + "Off", t, false);
        return t;
    }

    /// <summary>A booster button: its fill bar, its label and, at child 2, the ad badge.</summary>
    private static GameObject Booster(string name, Transform parent, out Image fill, out TextMeshProUGUI label)
    {
        // The button itself starts hidden; its children come out as fill at 0, label at 1 and ad
        // badge at 2.
        GameObject btn = Obj(name + "Btn", parent, false);
        btn.AddComponent<Button>();
        fill = Obj(name + "Fill", btn.transform).AddComponent<Image>();
        label = Label(name + "Label", btn.transform);
        Obj(name + "AdBadge", btn.transform);
        return btn;
    }
}
