/*
 * Runs one scene's game session and its menus: it sets up shared statics and saved state, follows
 * the launched character each physics step, ends the run, and pays out or reloads the scene.
 * Nothing happens until startGameServices runs init, either straight from Start or later from
 * outside. init calls loadData, which copies money, level, target distance and upgrade costs from
 * gameStats into the UI. FixedUpdate then adds up distance, drains stamina and calls levelFinish
 * or gameOver. Progress lives in ES2 and PlayerPrefs keys and in static fields, which outlive the
 * reload done by restartGame, so init resets them on each load.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;
using TMPro;
using UnityEngine.UI;
using DG.Tweening;
using DarkTonic.PoolBoss;

public class GlobalControl : MonoBehaviour {
    /// <summary>
    /// When false in the inspector, init skips the main menu and starts the run at once, setting
    /// this back to true first.
    /// </summary>
    public bool showMenuAfterLoad = true;
    [Header ("Setup")]
    public GameObject trampoline;
    /// <summary>
    /// Each static mirror is copied from its inspector field in init; statics survive a scene
    /// reload, so each load overwrites them with the new scene's objects.
    /// </summary>
    public static GameObject trampolineStatic;
    public GameObject bomb;
    public static GameObject bombStatic;
    public GameObject jetpack;
    public static GameObject jetpackStatic;
    public int maxTrampolines;
    public static int maxTrampolinesStatic;
    public int maxBombs;
    public static int maxBombsStatic;
    /// <summary>
    /// Seconds in a row with no ground force and speed under 0.5; past one second the run counts as
    /// done.
    /// </summary>
    private float stoppedTime;
    public float doneTime;
    /// <summary>
    /// Set once the character comes to rest, falls below fallLimit or splats; from then FixedUpdate
    /// stops counting distance and counts doneTime toward game over.
    /// </summary>
    public bool done;
    public Character character;
    public Character characterStatic;
    public Transform sittingChar;
    /// <summary>
    /// World height below which the character counts as fallen into a hole.
    /// </summary>
    public float fallLimit;
    public GameObject explosion;
    public static Explosion bombExplosion;
    public Explosion jetpackExplosion;
    public Transform cam;
    public static Transform camStatic;
    public float sideLodDist;
    public static float sideLodDistStatic;
    public bool holeFall;
    public bool splatDeath;
    public static bool menuOn;
    public float startTime;
    public GameObject[] startDeactivates;
    /// <summary>
    /// Distance along z for the current level; in continuous mode loadData zeroes it at each
    /// level-up, while realDistance keeps the whole run's total.
    /// </summary>
    public float distance;
    public TextMeshProUGUI distanceText;
    public float realDistance;
    public static float launchPos;
    bool scoreEntered;
    public int newScoreIndex;
    public bool hideAllMenus;
    public float fov;
    public bool fovEffects;
    public bool screenEffects;
    public AudioSource wind;
    public AudioSource holeFallSnd;
    public Color[] skyboxTopColor;
    public Color[] skyboxBottomColor;
    public Material skyboxMat;
    public Material puddleMat;
    public Material finishLineMat;
    public Material trampolineMat;
    
    public float highScore;
    public TextMeshProUGUI highScoreLabel;
    
    [Header ("Shop")]
    public gameStats _gameStats;
    public double money;
    public AudioClip moneySfx;
    public TextMeshProUGUI moneyLabel;
    /// <summary>
    /// Target distance in metres for the current level, read from gameStats; FixedUpdate calls
    /// levelFinish once distance passes it.
    /// </summary>
    public double xp;
    public int curLvl;
    public TextMeshProUGUI curLvlLabel;
    public TextMeshProUGUI xpLabel;
    public Slider levelBarSlider;
    public Slider highscoreBarSlider;
    public GameObject[] upgradePanels;
    public GameObject[] notificationBadges;
    public TextMeshProUGUI powerCostLabel;
    public TextMeshProUGUI powerLevelLabel;
    public TextMeshProUGUI rewardCostLabel;
    public TextMeshProUGUI rewardLevelLabel;
    public TextMeshProUGUI staminaCostLabel;
    public TextMeshProUGUI staminaLevelLabel;
    public GameObject menuPanel;
    public GameObject gamePanel;
    public GameObject gameoverPanel;
    public GameObject shopPanel;
    public TextMeshProUGUI[] gameoverMoneyLabels;
    public AudioClip celebrateSfx;
    public Transform upgradeBtnTapFx;
    public bool isGameover;
    public static bool levelCompleted;
    public Transform catapult;
    public GameObject levelupFx;
    public AudioClip levelupSfx;
    public ScrollSnapRect scrollScript;
    /// <summary>
    /// Each entry holds one child per skin: child i-1 shows skin i, and skin 0 shows none.
    /// </summary>
    public Transform[] masks;
    public bool rewardedAdReady;
    public GameObject[] rewardedAdBtns;
    public Image coinBoosterFillBar;
    public TextMeshProUGUI coinBoosterLabel;
    public Image staminaBoosterFillBar;
    public TextMeshProUGUI staminaBoosterLabel;
    /// <summary>
    /// Seconds of stamina left in the run; once it reaches zero FixedUpdate starts braking the
    /// forward speed.
    /// </summary>
    public float stamina;
    public Image staminaBar;
    public GameObject menuSkinTrialPanel;
    public GameObject skinTrialAdPanel;

    [Space(15)][Header("Dev")]
    public bool devBuild;
    public float sessionDuration;
    AudioSource _speaker;

    public LevelChunkManager levelManager;
    /// <summary>
    /// When true, levels chain within one run: loadData clears levelCompleted and reloads the
    /// target after each level-up, and score and payout use realDistance.
    /// </summary>
    public bool makeLevelsContinous = true;

    public ParticleSystem[] upgradeFxs;
    /// <summary>
    /// Holds the running particle burst so a new upgrade can stop the old one before starting its
    /// own.
    /// </summary>
    private Coroutine upgradeCoroutine;
    public GameObject shareForCharacterPanel;
    public Transform[] shareRewardItems;
    public GameObject recordingBtn;
    public bool recording;
    public GameObject sharePanel;

    public Transform hapticBtn;
    public Transform sfxBtn;
    [HideInInspector]
    public bool firstLaunch = false;

    public GameObject adManager;
    public GameObject analyticsManager;
    public GameObject gdprPanel;
    public GameObject gdprBtn;
    
	/// <summary>
	/// True only for Chinese system languages; gates the recording button and the
	/// share-for-character panel.
	/// </summary>
	bool hasTikTok;
    /// <summary>
    /// Stamina at the start of the run, used as the denominator for the stamina bar fill.
    /// </summary>
    float originalStamina;

    /// <summary>
    /// Sets up the scene once services are running: copies statics, resets run state, creates the
    /// explosions, prepares meshes, loads settings and saved data, updates the session, day and
    /// skin-trial counters, shows the equipped skin and starts the booster timers. The camera and
    /// level chunks are initialized last.
    /// </summary>
    void init() {
        // static objects
        characterStatic = character;
        bombStatic = bomb;
        trampolineStatic = trampoline;
        jetpackStatic = jetpack;
        maxTrampolinesStatic = maxTrampolines;
        maxBombsStatic = maxBombs;
        camStatic = cam;
        sideLodDistStatic = sideLodDist;
        // setup
        holeFall = false;
        splatDeath = false;
        menuOn = true;
        // StartTimer counts this down from 1 at twice the frame time, so the start objects vanish
        // about half a second after StartGame.
        startTime = 1;
        launchPos = 0;
        distance = 0f;
        hideAllMenus = false;
        done = false;
        doneTime = 0f;
        // levelCompleted is static and would keep its value across a scene reload, so it is
        // cleared here before loadData reads it.
        levelCompleted = false;
        // Two separate instances from the same prefab, so a bomb blast and a jetpack blast each
        // have their own object.
        var explosionObject = Instantiate(explosion, Vector3.zero, Quaternion.identity);
        bombExplosion = explosionObject.GetComponent<Explosion>();
        explosionObject = Instantiate(explosion, Vector3.zero, Quaternion.identity);
        jetpackExplosion = explosionObject.GetComponent<Explosion>();

        // Each sharedMesh gets a 10000-unit box centred on its origin; the box is set on the
        // shared asset, so every instance gets it, and frustum culling, which tests these bounds,
        // practically never hides these objects.
        var mesh = trampoline.GetComponent<MeshFilter>().sharedMesh;
        mesh.bounds = new Bounds (Vector3.zero, Vector3.one * 10000);
        mesh = bomb.GetComponent<MeshFilter>().sharedMesh;
        mesh.bounds = new Bounds (Vector3.zero, Vector3.one * 10000);
        mesh = jetpack.GetComponent<MeshFilter>().sharedMesh;
        mesh.bounds = new Bounds (Vector3.zero, Vector3.one * 10000);
        mesh = jetpack.transform.GetChild(0).GetComponent<MeshFilter>().sharedMesh;
        mesh.bounds = new Bounds (Vector3.zero, Vector3.one * 10000);
        
        _speaker = GetComponent<AudioSource>();
        LoadSettings();
        // StartGame runs here before loadData; loadData recomputes stamina afterwards, because
        // levelCompleted was just cleared.
        if (!showMenuAfterLoad) {
            showMenuAfterLoad = true;
            StartGame();
        }
        loadData();
        // Counts launches. The sixth launch (count 6 > 5) asks for a review and deletes the key,
        // so the next launch starts again at 1.
        if (ES2.Exists("sessionCount")) {
            int num = ES2.Load<int>("sessionCount");
            num++;
            ES2.Save(num, "sessionCount");
            if (num > 5) {
                iOSReviewRequest.Request();
                ES2.Delete("sessionCount");
            }
        }else{
            ES2.Save(1, "sessionCount");
        }
        // Exists checks the "day" file, which the tagged origin save creates, so the first launch
        // only records the origin. Later launches store the whole days elapsed: 36 hours is 129600
        // s / 86400 = 1.5, cast down to 1.
        if (ES2.Exists("day")) {
            System.DateTime currentDate = System.DateTime.Now;
            System.DateTime originDate = ES2.Load<System.DateTime>("day?tag=origin");
            ES2.Save((int)(currentDate.Subtract(originDate).TotalSeconds / 86400), "day?tag=count");
        }else{
            ES2.Save(System.DateTime.Now, "day?tag=origin");
        }
        // A skin trial counts down by one per scene load. toggleTrial and toggleMenuTrial set it
        // to 3, so later loads take it to 2, then 1, then 0; at 0 the saved original skin is put
        // back and the trial data is deleted.
        if (ES2.Exists("trial")) {
            int trialLeft = ES2.Load<int>("trial?tag=trialLeft");
            trialLeft--;
            if (trialLeft <= 0) {
                ES2.Save(ES2.Load<int>("trial?tag=originalSkin"), "equippedMask");
                ES2.Delete("trial");
            }else{
                ES2.Save(trialLeft, "trial?tag=trialLeft");
            }
        }
        scrollScript.missionManagerScript.checkForUnlock();
        // A missing key means no skin. With skin 4 saved, every mask turns off all its children
        // and turns on child 3.
        int equippedMask = ES2.Exists("equippedMask") ? ES2.Load<int>("equippedMask") : 0;
        foreach (Transform mask in masks) {
            for (int i = 0; i < mask.childCount; i++) {
                mask.GetChild(i).gameObject.SetActive(false);
            }
            if (equippedMask > 0) {
                mask.GetChild(equippedMask - 1).gameObject.SetActive(true);
            }
        }
        // Both booster checks tick once a second from now on; each tick takes one second off a
        // saved countdown.
        InvokeRepeating("checkCoinBooster", 0, 1);
        InvokeRepeating("checkStaminaBooster", 0, 1);
        // Autoplay starts the run and fires the catapult at once; FixedUpdate then reloads the
        // scene instead of showing game over, so runs loop.
        if (ES2.Exists("autoplay")) {
            StartGame();
            catapult.GetComponent<Catapult>().launchNow();
        }
        // Camera and level chunks are initialized last, after the saved data has been loaded.
        cam.GetComponent<CameraControl>().init();
        levelManager.enabled = true;
        levelManager.init();
        
    }
    void Start(){
        // Services and init start at once when a consent key is already saved or the system
        // language is Chinese; for Chinese the consent button is also hidden. Otherwise only the
        // consent panel is shown, and init waits for startGameServices.
        if (ES2.Exists("gdpr") || Application.systemLanguage == SystemLanguage.ChineseSimplified || Application.systemLanguage == SystemLanguage.ChineseTraditional) {
            if (Application.systemLanguage == SystemLanguage.ChineseSimplified ||
                Application.systemLanguage == SystemLanguage.ChineseTraditional) {
                gdprBtn.SetActive(false);
            }

            startGameServices();
        }else{
            gdprPanel.SetActive(true);
        }

    }
    // Update is called once per frame
    void Update()
    {
        // Dev builds only: Space flips the saved autoplay flag. init reads it at the next load,
        // and FixedUpdate reads it when a run ends.
        if (devBuild) {
            if (Input.GetKeyDown(KeyCode.Space)) {
                if (ES2.Exists("autoplay")) {
                    ES2.Delete("autoplay");
                }else{
                    ES2.Save(true, "autoplay");
                }
            }
        }
    }
    void FixedUpdate() {
     // Rest detection: with no ground force and speed under 0.5, time adds up at the fixed step,
     // and after more than one second (for example 51 steps of 0.02 s) done is set. Any movement
     // resets the timer.
     if (character.groundMoveForce == 0 && character.velMag < 0.5f) {
         stoppedTime += Time.fixedDeltaTime;
         if (stoppedTime > 1f) {
             done = true;
         }
     }else{
         stoppedTime = 0f;
     }
     // fall to death
        if (character.transform.position.y < fallLimit || character.splatted) {
            if (!done) {
                if (character.splatted) {
                    character.gameObject.SetActive(false);
                    splatDeath = true;
                }else{
                    holeFall = true;
                    holeFallSnd.Play();
                }
                done = true;
            }
        }
        // wind and distance logic
        if (done) {
            // Game over fires 1.5 s after done, and only once per run, because isGameover is set
            // first.
            doneTime += Time.fixedDeltaTime;
            if (doneTime > 1.5f && !scoreEntered && !isGameover) {
                isGameover = true;
                if (ES2.Exists("autoplay")) {
                    StartCoroutine(restartGame());
                }else{
                    gameOver();
                }
            }
            // While done, wind fades toward silence by ten times the step's share on each step.
            wind.volume = Mathf.Lerp(wind.volume, 0f, Time.fixedDeltaTime * 10);
        }else{
            // Distance, score and stamina only advance while the character object is active, so a
            // splatted, hidden character stops them.
            if (character.gameObject.activeSelf) {
                sessionDuration += Time.deltaTime;
                // Adds forward speed times the step: 20 m/s over a 0.02 s step adds 0.4 m.
                // distance is the per-level figure; realDistance also grows in continuous mode.
                distance += character.rb.velocity.z * Time.fixedDeltaTime;
                if (makeLevelsContinous) {
                    realDistance += character.rb.velocity.z * Time.fixedDeltaTime;
                }
                distanceText.text = distance.ToString("F0") + " m";
                // The high score follows realDistance in continuous mode and distance otherwise,
                // and it is saved on every step that it rises.
                if ((makeLevelsContinous ? realDistance : distance) > highScore) {
                    highScore = makeLevelsContinous ? realDistance : distance;
                    ES2.Save(highScore, "highScore");
                }
                // Passing the target calls levelFinish; otherwise the level bar shows the fraction
                // covered, so 250 of 500 m gives 0.5.
                if (distance > xp) {
                    levelFinish();
                }else{
                    levelBarSlider.value = (float)(distance / xp);
                }
                // Wind aims at one hundredth of the speed: at velMag 50 the target volume is 0.5,
                // and the pitch set at the end becomes 1.0.
                wind.volume = Mathf.Lerp(wind.volume, character.velMag * 0.01f, Time.fixedDeltaTime * 10);
                // Stamina drains one unit per second, or half that while a jetpack or fly timer is
                // running; the bar shows stamina over originalStamina.
                if (stamina > 0) {
                    if (character.jetpackTime > 0 || character.flyTime > 0) {
                        stamina -= Time.deltaTime / 2;
                        staminaBar.fillAmount = stamina / originalStamina;
                    }else{
                        stamina -= Time.deltaTime;
                        staminaBar.fillAmount = stamina / originalStamina;
                    }
                }else{
                    // Out of stamina, forward speed is cut by 17.5% per second while total speed
                    // is above 1. At z speed 20 and a 0.02 s step, z drops by 0.07 to 19.93.
                    // Time.deltaTime inside FixedUpdate gives the fixed step.
                    if (character.rb) {
                        if (character.rb.velocity.magnitude > 1) {
                            character.rb.velocity = new Vector3 (character.rb.velocity.x, character.rb.velocity.y, character.rb.velocity.z - ((character.rb.velocity.z / 100) * 17.5f * Time.deltaTime));
                        }
                    }
                }
            }
        }
        wind.pitch = 0.5f + wind.volume;
    }

    /// <summary>
    /// Pulls saved progress into fields and UI. It runs from init and again from levelFinish, where
    /// levelCompleted is already true. On a level-up the blocks guarded by !levelCompleted (target
    /// distance, zone colours, stamina, fly time, popups) are therefore skipped, until the
    /// continuous-mode block at the end reloads the target.
    /// </summary>
    void loadData() {
        // The first launch writes the key and turns haptics and sound on; after that, the presence
        // of each key means on, as the toggles below keep it.
        if (!PlayerPrefs.HasKey("firstTime")) {
            firstLaunch = true;
            PlayerPrefs.SetString("firstTime","done");
            PlayerPrefs.SetString("haptic", "on");
            PlayerPrefs.SetString("sfx", "on");
        }
        if (!PlayerPrefs.HasKey("haptic")) {
            // Child 0 of each button is the on icon and child 1 is the off icon.
            hapticBtn.GetChild(1).gameObject.SetActive(true);
            iOSHapticController.instance.toggle = false;
        }else{
            hapticBtn.GetChild(0).gameObject.SetActive(true);
            iOSHapticController.instance.toggle = true;
        }
        if (!PlayerPrefs.HasKey("sfx")) {
            sfxBtn.GetChild(1).gameObject.SetActive(true);
            AudioListener.volume = 0f;
        }else{
            sfxBtn.GetChild(0).gameObject.SetActive(true);
            AudioListener.volume = 1f;
        }
        // initialize is called before any gameStats value is read here.
        _gameStats.initialize();
        if (makeLevelsContinous) {
            sessionDuration = 0f;
        }
        // Dev builds start with a fixed large balance instead of the saved one.
        money = devBuild ? 9.564789e6 : _gameStats.money;
        moneyLabel.text = "$" + money.ToString("F0");
        curLvl = _gameStats.level;
        curLvlLabel.text = "" + curLvl;
        if (!levelCompleted) {
            xp = _gameStats.xp;
            xpLabel.text = xp.ToString("F0") + " m";
            changeZone(0);
        }
        // In continuous mode distance restarts from 0 for each level, which lets the same run pass
        // the next target; realDistance is left alone.
        if (makeLevelsContinous) {
            distance = 0;
        }
        highScore = _gameStats.highScore;
        if (!makeLevelsContinous) {
            highScoreLabel.text = highScore.ToString("F0") + " m";
            // The highscore bar shows best over target, so 1500 of 2000 m gives 0.75. The
            // milestone checks form an else-if chain: if both are newly passed, 3000 m is logged
            // on this load and 10000 m on a later one. Each saved key then blocks repeats.
            if (highScore > 0) {
                highscoreBarSlider.gameObject.SetActive(true);
                highscoreBarSlider.value = (float)(highScore / xp);
                if (highScore >= 3000 && !ES2.Exists("distanceTracking?tag=3000m")) {
                    ES2.Save("true", "distanceTracking?tag=3000m");
                    Dictionary<string, string> dictionary = new Dictionary<string, string>();
                    dictionary.Add("3000m", "true");
                    analytics.instance.trackEvent("3000m_uv", dictionary, "appsflyer");
                }else
                if (highScore >= 10000 && !ES2.Exists("distanceTracking?tag=10000m")) {
                    ES2.Save("true", "distanceTracking?tag=10000m");
                    Dictionary<string, string> dictionary = new Dictionary<string, string>();
                    dictionary.Add("10000m", "true");
                    analytics.instance.trackEvent("10000m_uv", dictionary, "appsflyer");
                }
            }
        }
        //-------UPGRADES---------
        powerCostLabel.text = "$ " + abbrevationUtility.convert(_gameStats.powerCost);
        powerLevelLabel.text = "" + _gameStats.powerLevel;
        rewardCostLabel.text = "$ " + abbrevationUtility.convert(_gameStats.rewardCost);
        rewardLevelLabel.text = "" + _gameStats.rewardLevel;
        staminaCostLabel.text = "$ " + abbrevationUtility.convert(_gameStats.staminaCost);
        staminaLevelLabel.text = "" + _gameStats.staminaLevel;
        //--------------

        if (ES2.Exists("staminaBooster")) {
            staminaBoosterLabel.transform.parent.gameObject.SetActive(true);
            staminaBoosterLabel.transform.parent.DOScale(1, 0);
        }else{
            if (Random.Range(0, 2) == 0 && advert.instance.rewardedAdLoaded) {
                staminaBoosterLabel.transform.parent.gameObject.SetActive(true);
                staminaBoosterLabel.transform.parent.DOScale(1, 0.5f).SetEase(Ease.OutBack).SetDelay(Random.Range(1, 3)).OnComplete(
                () => {
                    if (!ES2.Exists("staminaBooster")) {
                        staminaBoosterLabel.transform.parent.DOScale(0, 0.5f).SetEase(Ease.Linear).SetDelay(Random.Range(7, 14)).OnComplete(
                        () => {
                            staminaBoosterLabel.transform.parent.gameObject.SetActive(false);
                        });
                    }
                });
            }
        }
        
        // Stamina is gameStats.stamina, doubled for skin 16 and doubled again for an active
        // booster: 10 with both gives 40. StartGame, upgradeStat and toggleMenuTrial repeat this
        // formula.
        if (!levelCompleted) {
            stamina = (float)((_gameStats.stamina * (ES2.Exists("equippedMask") ? ES2.Load<int>("equippedMask") == 16 ? 2 : 1 : 1)) *( ES2.Exists("staminaBooster") ? 2 : 1));
            originalStamina = stamina;
        }
        updateUpgradeBtns();
        if (Application.systemLanguage == SystemLanguage.ChineseSimplified ||
            Application.systemLanguage == SystemLanguage.ChineseTraditional){
            hasTikTok = true;
        }else{
            hasTikTok = false;
        }
        if (hasTikTok) {
            recordingBtn.SetActive(true);
        }
        if (!levelCompleted){
            character.flyTime = _gameStats.power;
            // gamePlayCount goes up by one on each gameOver call. The skin-trial popup replaces
            // the menu on play count 1 and every fifth (5, 10, ...), but only if no trial is
            // running, moneyEarned exists and is below 100000, and a rewarded ad is loaded.
            int gamePlayCount = ES2.Load<int>("gamePlayCount");
            if (!ES2.Exists("trial") && ES2.Exists("moneyEarned") && ES2.Load<int>("moneyEarned") < 100000 && advert.instance.rewardedAdLoaded){
                if (gamePlayCount == 1 || (gamePlayCount > 0 && gamePlayCount % 5 == 0)) {
                    menuPanel.SetActive(false);
                    menuSkinTrialPanel.SetActive(true);
                }
            }
            // On play counts 2, 7 and 12 the share-for-character panel appears, only for Chinese
            // system languages and only until freePanda is saved.
            switch (gamePlayCount) {
                case 2:
                case 7:
                case 12:
                    if (!ES2.Exists("freePanda") && hasTikTok) {
                        shareForCharacterPanel.SetActive(true);
                    }
                break;
            }
        }
        // Continuous mode re-opens the level: the next levelFinish can fire, the level manager's
        // finish-line flag is cleared, and xp is reloaded from gameStats as the new target.
        if (makeLevelsContinous) {
            levelCompleted = false;
            levelManager.placedFinishLine = false;
            xp = _gameStats.xp;
            xpLabel.text = xp.ToString("F0") + " m";
        }
    }

    /// <summary>
    /// Runs once per level because of the levelCompleted guard. It logs the level-up and a
    /// successful end of play, levels up gameStats, reloads data, fades the zone colours over one
    /// second, and plays the level-up banner, sound and haptic.
    /// </summary>
    void levelFinish() {
        if (!levelCompleted) {
            Dictionary<string, string> dictionary = new Dictionary<string, string>();
            dictionary.Add("lev", curLvl.ToString());
            dictionary.Add("get_exp", xp.ToString());
            dictionary.Add("method", "level completed");
            dictionary.Add("aflev", (curLvl + 1).ToString());
            analytics.instance.trackEvent("gt_levelup", dictionary, "tiktok");
            dictionary.Clear();
            dictionary.Add("lev", curLvl.ToString());
            dictionary.Add("result", "success");
            dictionary.Add("score", ((int)distance).ToString());
            dictionary.Add("duration", ((int)sessionDuration).ToString());
            analytics.instance.trackEvent("gt_end_play", dictionary, "tiktok");
            levelCompleted = true;
            _gameStats.levelUp();
            // loadData sees levelCompleted as true here, so stamina and fly time carry on; in
            // continuous mode it resets distance and the flag and loads the new target.
            loadData();
            changeZone(1);
            levelupFx.SetActive(true);
            levelupFx.transform.GetChild(1).gameObject.SetActive(true);
            Transform t = levelupFx.transform.GetChild(0);
            // Child 0 of the level-up effect holds one banner per language: index 1 for Chinese
            // system languages, 0 otherwise.
            int index = (Application.systemLanguage == SystemLanguage.ChineseSimplified ||
                         Application.systemLanguage == SystemLanguage.ChineseTraditional
                             ? 1
                             : 0);

            Image img = t.GetChild(index).GetComponent<Image>();
            img.gameObject.SetActive(true);
            // The banner bounces to full size and fades out. On completion it snaps back to scale
            // 1.25 and full alpha, so the next level-up starts from the same state, and the effect
            // is hidden.
            Sequence seq = DOTween.Sequence();
            seq.Append(img.transform.DOScale(1, 0.5f).SetEase(Ease.OutBounce));
            seq.Append(img.DOFade(0, 0.5f).SetDelay(0.1f).SetEase(Ease.Linear));
            seq.OnComplete(
            () => {
                img.transform.DOScale(1.25f, 0);
                img.DOFade(1, 0).SetEase(Ease.Linear);
                levelupFx.SetActive(false);
                levelupFx.transform.GetChild(1).gameObject.SetActive(false);
            }
            );
            _speaker.PlayOneShot(levelupSfx);
            iOSHapticController.instance.TriggerNotificationSuccess();
        }
    }

    /// <summary>
    /// Ends a failed run. A run being recorded stops recording and opens the share panel; otherwise
    /// levels above 3 may show an interstitial. It then counts the play, logs it and fills the
    /// payout labels.
    /// </summary>
    public void gameOver() {
        advert.instance.gameOverCount++;
        if (recording) {
            recording = false;
            stopRecording();
            sharePanel.SetActive(true);
            // Once freePanda is saved, the share reward is coins, shown as reward × distance ×
            // booster; otherwise the first reward entry is shown instead.
            if (ES2.Exists("freePanda")) {
                shareRewardItems[1].gameObject.SetActive(true);
                shareRewardItems[1].GetChild(0).GetComponent<TextMeshProUGUI>().text = "+$" + abbrevationUtility.convert(_gameStats.reward * (makeLevelsContinous ? realDistance : distance) * (ES2.Exists("coinBooster") ? 2 : 1));
            }else{
                shareRewardItems[0].gameObject.SetActive(true);
            }
        }else{
            if (curLvl > 3) {
                advert.instance.showInterstitial();
            }
        }
        ES2.Save(ES2.Load<int>("gamePlayCount") + 1, "gamePlayCount");
        Dictionary<string, string> dictionary = new Dictionary<string, string>();
        dictionary.Add("lev", curLvl.ToString());
        dictionary.Add("result", "fail");
        dictionary.Add("score", ((int)distance).ToString());
        dictionary.Add("duration", ((int)sessionDuration).ToString());
        analytics.instance.trackEvent("gt_end_play", dictionary, "tiktok");
        gameoverPanel.SetActive(true);
        // Payout is reward per metre × distance, doubled by the coin booster. Labels 0 and 1 show
        // that amount and label 2 shows twice it: with reward 0.5, 1200 m and the booster on, they
        // read 1200 and 2400.
        gameoverMoneyLabels[0].text = "$" + abbrevationUtility.convert(_gameStats.reward * (makeLevelsContinous ? realDistance : distance) * (ES2.Exists("coinBooster") ? 2 : 1));
        gameoverMoneyLabels[1].text = "$" + abbrevationUtility.convert(_gameStats.reward * (makeLevelsContinous ? realDistance : distance) * (ES2.Exists("coinBooster") ? 2 : 1));
        gameoverMoneyLabels[2].text = "$" + abbrevationUtility.convert(_gameStats.reward * (makeLevelsContinous ? realDistance : distance) * 2 * (ES2.Exists("coinBooster") ? 2 : 1));
        iOSHapticController.instance.TriggerNotificationError();
    }

    /// <summary>
    /// i is the payout multiplier, logged as a plain reward for 1 and a doubled one otherwise.
    /// moneyEarned adds the truncated int amount while money adds the exact double, so 1234.6 m at
    /// reward 1 and i 1 adds 1234 and 1234.6. The scene reloads one second later.
    /// </summary>
    public void giveGameoverMoney(int i) {
        iOSHapticController.instance.TriggerImpactMedium();
        ES2.Save(ES2.Exists("moneyEarned") ? (ES2.Load<int>("moneyEarned") + (((int)((makeLevelsContinous ? realDistance : distance)*_gameStats.reward * i))) * ((ES2.Exists("coinBooster") ? 2 : 1))) : (((int)((makeLevelsContinous ? realDistance : distance)*_gameStats.reward * i))) * ((ES2.Exists("coinBooster") ? 2 : 1)), "moneyEarned");
        money += (makeLevelsContinous ? realDistance : distance) * _gameStats.reward * i * (ES2.Exists("coinBooster") ? 2 : 1);
        ES2.Save(money, "money");
        Dictionary<string, string> dictionary = new Dictionary<string, string>();
        dictionary.Add("lev", curLvl.ToString());
        dictionary.Add("coin_type", "coin");
        dictionary.Add("method", i == 1 ? "game over reward" : "double game over reward");
        dictionary.Add("coin_num", ((int)((makeLevelsContinous ? realDistance : distance) * _gameStats.reward * i) * (ES2.Exists("coinBooster") ? 2 : 1)).ToString());
        dictionary.Add("coin_left", ((int)money).ToString());
        analytics.instance.trackEvent("gt_get_coins", dictionary, "tiktok");
        moneyLabel.text = "$" + money.ToString("F0");
        moneyLabel.DOScale(1, 0);
        moneyLabel.transform.DOPunchScale(new Vector3(0.4f, 0.4f, 0.45f), 0.25f, 5, 1).SetEase(Ease.Linear);
        _speaker.PlayOneShot(moneySfx);
        updateUpgradeBtns();
        gameoverPanel.SetActive(false);
        StartCoroutine(restartGame());
    }

    /// <summary>
    /// Takes a cost off the balance, saves it, refreshes and punches the label, and re-checks which
    /// upgrades are affordable.
    /// </summary>
    void subMoney(double amount) {
        money -= amount;
        ES2.Save(money, "money");
        moneyLabel.text = "$" + money.ToString("F0");
        moneyLabel.DOScale(1, 0);
        moneyLabel.transform.DOPunchScale(new Vector3(0.4f, 0.4f, 0.45f), 0.25f, 5, 1).SetEase(Ease.Linear);
        updateUpgradeBtns();
    }

    /// <summary>
    /// Credits coins from the share reward: adds the truncated amount to moneyEarned and the exact
    /// one to money, saves, logs it with a share method, and refreshes the label and upgrade
    /// buttons.
    /// </summary>
    public void addMoney(double amount) {
        ES2.Save(ES2.Exists("moneyEarned") ? (ES2.Load<int>("moneyEarned") + (int)amount) : ((int)amount), "moneyEarned");
        money += amount;
        ES2.Save(money, "money");
        Dictionary<string, string> dictionary = new Dictionary<string, string>();
        dictionary.Add("lev", curLvl.ToString());
        dictionary.Add("coin_type", "coin");
        dictionary.Add("method", "tiktok share");
        dictionary.Add("coin_num", ((int)amount).ToString());
        dictionary.Add("coin_left", ((int)money).ToString());
        analytics.instance.trackEvent("gt_get_coins", dictionary, "tiktok");
        moneyLabel.text = "$" + money.ToString("F0");
        moneyLabel.DOScale(1, 0);
        moneyLabel.transform.DOPunchScale(new Vector3(0.4f, 0.4f, 0.45f), 0.25f, 5, 1).SetEase(Ease.Linear);
        updateUpgradeBtns();
        iOSHapticController.instance.TriggerImpactMedium();
        _speaker.PlayOneShot(moneySfx);
    }



    /// <summary>
    /// Begins play from the menu: logs the start, recomputes stamina for the current skin and
    /// booster, hides the menus, shows the game panel and starts the timer that clears the start
    /// objects.
    /// </summary>
    public void StartGame() {
        Dictionary<string, string> dictionary = new Dictionary<string, string>();
        dictionary.Add("lev", curLvl.ToString());
        analytics.instance.trackEvent("gt_start_play", dictionary, "tiktok");
        stamina = (float)((_gameStats.stamina * (ES2.Exists("equippedMask") ? ES2.Load<int>("equippedMask") == 16 ? 2 : 1 : 1)) *( ES2.Exists("staminaBooster") ? 2 : 1));
        originalStamina = stamina;
        menuOn = false;
        menuPanel.SetActive(false);
        menuSkinTrialPanel.SetActive(false);
        gamePanel.SetActive(true);
        StartCoroutine(StartTimer());
    }

    /// <summary>
    /// At 2 × deltaTime per frame, startTime goes from 1 to 0 in about 0.5 s; then every object in
    /// startDeactivates is turned off.
    /// </summary>
    public IEnumerator StartTimer() {
      while (startTime > 0)
      {
        startTime -= Time.deltaTime * 2;
        yield return null;
      }

      foreach (GameObject g in startDeactivates) {
          g.SetActive(false);
      }
    }

    /// <summary>
    /// Defaults apply when nothing is saved: FOV 92 and both effects on. SaveSettings writes the
    /// same keys.
    /// </summary>
    private void LoadSettings()
    {
        fov = PlayerPrefs.GetFloat("FOV", 92f);
        fovEffects = PlayerPrefsX.GetBool("FOV Effects", true);
        screenEffects = PlayerPrefsX.GetBool("Screen Effects", true);
    }

    public void SaveSettings()
    {
        PlayerPrefs.SetFloat("FOV", fov);
        PlayerPrefsX.SetBool("FOV Effects", fovEffects);
        PlayerPrefsX.SetBool("Screen Effects", screenEffects);
    }
    /// <summary>
    /// Waits one second, then reloads the active scene; statics keep their values, and init resets
    /// them.
    /// </summary>
    IEnumerator restartGame() {
        yield return new WaitForSeconds(1f);
        SceneManager.LoadScene(SceneManager.GetActiveScene().buildIndex);
    }

    public void QuitGame() {
        Application.Quit();
    }
    
    /// <summary>
    /// The zone index is the level minus one, wrapped over the colour list: with 5 colours, level 7
    /// gives 6 and then 1. Sky, puddle, trampoline and fog take that zone's colours; fog changes at
    /// once. The finish line takes the next zone's bottom colour, clamped at the last entry instead
    /// of wrapped. delay is the tween duration: 0 at load and 1 at level-up.
    /// </summary>
    void changeZone(float delay) {
        int zone = curLvl - 1;
        while (zone >= skyboxTopColor.Length) {
            zone -= skyboxTopColor.Length;
        }
        skyboxMat.DOColor(skyboxTopColor[zone], "_TopColor", delay);
        skyboxMat.DOColor(skyboxBottomColor[zone], "_BottomColor", delay);
        puddleMat.DOColor(skyboxBottomColor[zone], delay);
        trampolineMat.DOColor(skyboxBottomColor[zone], delay);
        finishLineMat.DOColor(skyboxBottomColor[Mathf.Clamp(zone + 1, 0, skyboxTopColor.Length - 1)], delay);
        RenderSettings.fogColor = skyboxBottomColor[zone];
    }

    /// <summary>
    /// Shows only the given panel, hiding every panel in upgradePanels first.
    /// </summary>
    public void showUpgradePanel(GameObject g) {
        foreach(GameObject panel in upgradePanels) {
            panel.SetActive(false);
        }
        g.SetActive(true);
    }

    /// <summary>
    /// For each stat (panel 1 power, 2 reward, 0 stamina), the buy button is enabled when money
    /// covers the current cost, and the badge shows how many buys in a row money covers, with each
    /// later cost being base × multiplier^(level + count + 1). With money 100, current cost 30 and
    /// next costs 40 and 60: 70 left shows 1, 30 left shows 2, and −30 stops the loop, so the badge
    /// reads 2.
    /// </summary>
    void updateUpgradeBtns() {
        if (money >= _gameStats.powerCost) {
            upgradePanels[1].transform.GetChild(1).GetComponent<Button>().interactable = true;
            notificationBadges[1].SetActive(true);
            int affordable = 1;
            double balance = money;
            double cost = _gameStats.powerCost;
            balance -= cost;
            while (balance >= 0) {
                notificationBadges[1].transform.GetChild(0).GetComponent<TextMeshProUGUI>().text = "" + affordable;
                cost = _gameStats.basePowerCost * System.Math.Pow(_gameStats.powerCostMultiplier, _gameStats.powerLevel + affordable + 1);
                balance -= cost;
                affordable++;
            }
        }else{
            upgradePanels[1].transform.GetChild(1).GetComponent<Button>().interactable = false;
            notificationBadges[1].SetActive(false);
        }
        if (money >= _gameStats.rewardCost) {
            upgradePanels[2].transform.GetChild(1).GetComponent<Button>().interactable = true;
            notificationBadges[2].SetActive(true);
            int affordable = 1;
            double balance = money;
            double cost = _gameStats.rewardCost;
            balance -= cost;
            while (balance >= 0) {
                notificationBadges[2].transform.GetChild(0).GetComponent<TextMeshProUGUI>().text = "" + affordable;
                cost = _gameStats.baseRewardCost * System.Math.Pow(_gameStats.rewardCostMultiplier, _gameStats.rewardLevel + affordable + 1);
                balance -= cost;
                affordable++;
            }
        }else{
            upgradePanels[2].transform.GetChild(1).GetComponent<Button>().interactable = false;
            notificationBadges[2].SetActive(false);   
        }
        if (money >= _gameStats.staminaCost) {
            upgradePanels[0].transform.GetChild(1).GetComponent<Button>().interactable = true;
            notificationBadges[0].SetActive(true);
            int affordable = 1;
            double balance = money;
            double cost = _gameStats.staminaCost;
            balance -= cost;
            while (balance >= 0) {
                notificationBadges[0].transform.GetChild(0).GetComponent<TextMeshProUGUI>().text = "" + affordable;
                cost = _gameStats.baseStaminaCost * System.Math.Pow(_gameStats.staminaCostMultiplier, _gameStats.staminaLevel + affordable + 1);
                balance -= cost;
                affordable++;
            }
        }else{
            upgradePanels[0].transform.GetChild(1).GetComponent<Button>().interactable = false;
            notificationBadges[0].SetActive(false);   
        }
    }

    /// <summary>
    /// Turns emission on in all upgrade particle systems for 0.3 s, then off again.
    /// </summary>
    IEnumerator doPowerUpgradeFx() {
        foreach (ParticleSystem fx in upgradeFxs) {
            ParticleSystem.EmissionModule em = fx.emission;
            em.enabled = true;
        }
        yield return new WaitForSeconds(0.3f);
        foreach (ParticleSystem fx in upgradeFxs) {
            ParticleSystem.EmissionModule em = fx.emission;
            em.enabled = false;
        }

    }

    /// <summary>
    /// 1 buys power, 2 reward and 3 stamina, each only when money covers that cost; power and
    /// stamina also pulse the catapult or the sitting character and run the particle burst.
    /// Whatever the index, stats are re-initialized afterwards, and labels, fly time and stamina
    /// are refreshed.
    /// </summary>
    public void upgradeStat(int statIndex) {
        switch (statIndex)
        {
            case 1:
                if (money >= _gameStats.powerCost) {
                    _gameStats.upgradeStat(statIndex);
                    _speaker.PlayOneShot(celebrateSfx);
                    subMoney(_gameStats.powerCost);
                    Dictionary<string, string> dictionary = new Dictionary<string, string>();
                    dictionary.Add("lev", curLvl.ToString());
                    dictionary.Add("coin_type", "coin");
                    dictionary.Add("method", "power upgrade");
                    dictionary.Add("coin_num", ((int)_gameStats.powerCost).ToString());
                    dictionary.Add("coin_left", ((int)money).ToString());
                    analytics.instance.trackEvent("gt_cost_coins", dictionary, "tiktok");
                    Transform t = powerCostLabel.transform.parent;
                    PoolBoss.SpawnInPool (upgradeBtnTapFx, t.position, Quaternion.identity);
                    Sequence s = DOTween.Sequence();
                    s.Append (catapult.DOScale (1.05f, 0.15f));
                    s.Append (catapult.DOScale(1, 0.15f));
                    // Stopping the previous burst keeps its 0.3 s timer from switching emission
                    // off partway through this one.
                    if (upgradeCoroutine != null)
                    {
                        StopCoroutine(upgradeCoroutine);
                    }
                    upgradeCoroutine = StartCoroutine(doPowerUpgradeFx());
                    iOSHapticController.instance.TriggerImpactMedium();

                }
                break;
            case 2:
                if (money >= _gameStats.rewardCost) {
                    _gameStats.upgradeStat(statIndex);
                    _speaker.PlayOneShot(celebrateSfx);
                    subMoney(_gameStats.rewardCost);
                    Dictionary<string, string> dictionary = new Dictionary<string, string>();
                    dictionary.Add("lev", curLvl.ToString());
                    dictionary.Add("coin_type", "coin");
                    dictionary.Add("method", "reward upgrade");
                    dictionary.Add("coin_num", ((int)_gameStats.rewardCost).ToString());
                    dictionary.Add("coin_left", ((int)money).ToString());
                    analytics.instance.trackEvent("gt_cost_coins", dictionary, "tiktok");
                    Transform t = rewardCostLabel.transform.parent;
                    PoolBoss.SpawnInPool(upgradeBtnTapFx, t.position, Quaternion.identity);
                    iOSHapticController.instance.TriggerImpactMedium();
                }
                break;
            case 3:
                if (money >= _gameStats.staminaCost) {
                    _gameStats.upgradeStat(statIndex);
                    _speaker.PlayOneShot(celebrateSfx);
                    subMoney(_gameStats.staminaCost);
                    Dictionary<string, string> dictionary = new Dictionary<string, string>();
                    dictionary.Add("lev", curLvl.ToString());
                    dictionary.Add("coin_type", "coin");
                    dictionary.Add("method", "stamina upgrade");
                    dictionary.Add("coin_num", ((int)_gameStats.staminaCost).ToString());
                    dictionary.Add("coin_left", ((int)money).ToString());
                    analytics.instance.trackEvent("gt_cost_coins", dictionary, "tiktok");
                    Transform t = staminaCostLabel.transform.parent;
                    PoolBoss.SpawnInPool(upgradeBtnTapFx, t.position, Quaternion.identity);
                    Sequence s = DOTween.Sequence();
                    s.Append (sittingChar.DOScale (new Vector3(1, 1.075f, 1), 0.15f));
                    s.Append (sittingChar.DOScale(1, 0.15f));
                    if (upgradeCoroutine != null)
                    {
                        StopCoroutine(upgradeCoroutine);
                    }
                    upgradeCoroutine = StartCoroutine(doPowerUpgradeFx());
                    iOSHapticController.instance.TriggerImpactMedium();
                }
                break;
        }
        _gameStats.initialize();
        //-------UPGRADES---------
        powerCostLabel.text = "$ " + abbrevationUtility.convert(_gameStats.powerCost);
        powerLevelLabel.text = "" + _gameStats.powerLevel;
        character.flyTime = _gameStats.power;
        rewardCostLabel.text = "$ " + abbrevationUtility.convert(_gameStats.rewardCost);
        rewardLevelLabel.text = "" + _gameStats.rewardLevel;
        staminaCostLabel.text = "$ " + abbrevationUtility.convert(_gameStats.staminaCost);
        staminaLevelLabel.text = "" + _gameStats.staminaLevel;
        //--------------
        stamina = (float)((_gameStats.stamina * (ES2.Exists("equippedMask") ? ES2.Load<int>("equippedMask") == 16 ? 2 : 1 : 1) )* (ES2.Exists("staminaBooster") ? 2 : 1));
        originalStamina = stamina;
        updateUpgradeBtns();
    }

    /// <summary>
    /// Switches between shop and menu, whichever one is open.
    /// </summary>
    public void showShop() {
        if (shopPanel.activeSelf) {
            shopPanel.SetActive(false);
            menuPanel.SetActive(true);
        }else{
            shopPanel.SetActive(true);
            menuPanel.SetActive(false);
        }
    }

    /// <summary>
    /// Equips the skin on the current shop page for good; any running trial is dropped, so init
    /// will not put the old skin back. Page 0 leaves every mask empty.
    /// </summary>
    public void equipMask() {
        if (ES2.Exists("trial")) {
            ES2.Delete("trial");
        }
        ES2.Save(scrollScript._currentPage, "equippedMask");
        foreach (Transform mask in masks) {
            for (int i = 0; i < mask.childCount; i++) {
                mask.GetChild(i).gameObject.SetActive(false);
            }
            if (scrollScript._currentPage > 0) {
                mask.GetChild(scrollScript._currentPage - 1).gameObject.SetActive(true);
            }
        }
    }

    /// <summary>
    /// Starts a three-load trial of the current page's skin. The original skin is saved only when
    /// no trial is running, so chaining trials still restores the skin owned before the first one.
    /// </summary>
    public void toggleTrial() {
        if (!ES2.Exists("trial")) {
            ES2.Save(ES2.Exists("equippedMask") ? ES2.Load<int>("equippedMask") : 0, "trial?tag=originalSkin");
        }
        ES2.Save(3, "trial?tag=trialLeft");
        ES2.Save(scrollScript._currentPage, "equippedMask");
        foreach (Transform mask in masks) {
            for (int i = 0; i < mask.childCount; i++) {
                mask.GetChild(i).gameObject.SetActive(false);
            }
            if (scrollScript._currentPage > 0) {
                mask.GetChild(scrollScript._currentPage - 1).gameObject.SetActive(true);
            }
        }
        // Flips shop and menu visibility back.
        showShop();
    }

    /// <summary>
    /// Same trial setup as toggleTrial, but with the skin id given by the menu popup; it then hides
    /// the popup and starts the run.
    /// </summary>
    public void toggleMenuTrial(int id) {
        if (!ES2.Exists("trial")) {
            ES2.Save(ES2.Exists("equippedMask") ? ES2.Load<int>("equippedMask") : 0, "trial?tag=originalSkin");
        }
        ES2.Save(3, "trial?tag=trialLeft");
        ES2.Save(id, "equippedMask");
        foreach (Transform mask in masks) {
            for (int i = 0; i < mask.childCount; i++) {
                mask.GetChild(i).gameObject.SetActive(false);
            }
            if (id > 0) {
                mask.GetChild(id - 1).gameObject.SetActive(true);
            }
        }
        menuSkinTrialPanel.SetActive(false);
        // Only skin 16 changes stamina; StartGame works it out again for the trial's skin.
        if (id == 16) {
            stamina = (float)((_gameStats.stamina * (ES2.Exists("equippedMask") ? ES2.Load<int>("equippedMask") == 16 ? 2 : 1 : 1) )* (ES2.Exists("staminaBooster") ? 2 : 1));
            originalStamina = stamina;
        }
        StartGame();
    }

    public void showRewardedAd(string purpose) {
        advert.instance.showRewardedVideo(purpose);
    }

    /// <summary>
    /// Sets 120 ticks of checkCoinBooster, about two minutes.
    /// </summary>
    public void activateCoinBooster() {
        ES2.Save(120, "coinBooster");
    }

    /// <summary>
    /// Called each second. It takes one off the saved count, saves it down to 0 and deletes the key
    /// on the tick after that. The bar tweens to count/120 over that second and the label shows
    /// mm:ss, so 75 gives 01:15. The buy button is disabled while the booster runs; with no key the
    /// label shows the full two minutes and the button is enabled.
    /// </summary>
    void checkCoinBooster() {
        if (ES2.Exists("coinBooster")) {
            int timeLeft = ES2.Load<int>("coinBooster");
            timeLeft--;
            if (timeLeft > -1) {
                ES2.Save(timeLeft, "coinBooster");
            }else{
                ES2.Delete("coinBooster");
            }
            coinBoosterFillBar.DOFillAmount(timeLeft / 120f, 1).SetEase(Ease.Linear);
            var minutes = Mathf.Floor(timeLeft / 60).ToString("00");
            var seconds = (timeLeft % 60).ToString("00");
            coinBoosterLabel.text = (((Application.systemLanguage == SystemLanguage.ChineseSimplified ||
                                  Application.systemLanguage == SystemLanguage.ChineseTraditional)) ? ("x2金钱 " + minutes + ":" + seconds + " 分钟") : "x2 Money " + minutes + ":" + seconds + " mins");
            coinBoosterLabel.transform.parent.GetChild(2).gameObject.SetActive(false);
            coinBoosterLabel.transform.parent.GetComponent<Button>().interactable = false;
        }else{
            coinBoosterLabel.text = ((Application.systemLanguage == SystemLanguage.ChineseSimplified ||
                Application.systemLanguage == SystemLanguage.ChineseTraditional)) ? "x2金钱 2:00 分钟" : "x2 Money 2:00 mins";
            coinBoosterLabel.transform.parent.GetChild(2).gameObject.SetActive(true);
            coinBoosterLabel.transform.parent.GetComponent<Button>().interactable = true;
        }
    }

    /// <summary>
    /// Killing the button's tweens cancels the shrink and hide scheduled in loadData, and the
    /// button snaps to full size. The doubled stamina applies the next time stamina is computed.
    /// </summary>
    public void activateStaminaBooster() {
        ES2.Save(120, "staminaBooster");
        staminaBoosterLabel.transform.parent.DOKill();
        staminaBoosterLabel.transform.parent.DOScale(1, 0);
    }

    /// <summary>
    /// Same one-second countdown as checkCoinBooster, for the stamina booster.
    /// </summary>
    void checkStaminaBooster() {
        if (ES2.Exists("staminaBooster")) {
            int timeLeft = ES2.Load<int>("staminaBooster");
            timeLeft--;
            if (timeLeft > -1) {
                ES2.Save(timeLeft, "staminaBooster");
            }else{
                ES2.Delete("staminaBooster");
            }
            staminaBoosterFillBar.DOFillAmount(timeLeft / 120f, 1).SetEase(Ease.Linear);
            var minutes = Mathf.Floor(timeLeft / 60).ToString("00");
            var seconds = (timeLeft % 60).ToString("00");
            staminaBoosterLabel.text = ((Application.systemLanguage == SystemLanguage.ChineseSimplified ||
                                  Application.systemLanguage == SystemLanguage.ChineseTraditional) ? ("x2耐力 " + minutes + ":" + seconds + " 分钟") : "x2 Stamina " + minutes + ":" + seconds + " mins");
            staminaBoosterLabel.transform.parent.GetChild(2).gameObject.SetActive(false);
            staminaBoosterLabel.transform.parent.GetComponent<Button>().interactable = false;
        }else{
            staminaBoosterLabel.text = ((Application.systemLanguage == SystemLanguage.ChineseSimplified ||
                Application.systemLanguage == SystemLanguage.ChineseTraditional) ? "x2耐力 2:00 分钟" : "x2 Stamina 2:00 mins");
            staminaBoosterLabel.transform.parent.GetChild(2).gameObject.SetActive(true);
            staminaBoosterLabel.transform.parent.GetComponent<Button>().interactable = true;
        }
    }

    /// <summary>
    /// Hides the skin-trial ad panel.
    /// </summary>
    public void enableSkinTrialPanel() {
        skinTrialAdPanel.SetActive(false);
    }

    /// <summary>
    /// The logged event tells whether recording began from the share-for-character panel or from
    /// the record button. Recording then starts, both are hidden and the run begins; gameOver stops
    /// it.
    /// </summary>
    public void startRecording() {
        Dictionary<string, string> dictionary = new Dictionary<string, string>();
        dictionary.Add("lev", curLvl.ToString());
        dictionary.Add("share_type", "screencast");
        dictionary.Add("share_media", "tiktok");
        analytics.instance.trackEvent(shareForCharacterPanel.activeSelf ? "gt_record_start_pandaPopup" : "gt_record_start_recordBtn", dictionary, "tiktok");
        recording = true;
        byteDance.instance.ScreenRecordStart();
        recordingBtn.SetActive(false);
        shareForCharacterPanel.SetActive(false);
        StartGame();
    }

    void stopRecording() {
        byteDance.instance.ScreenRecordStop();
    }

    /// <summary>
    /// The logged event depends on which share reward item gameOver made visible.
    /// </summary>
    public void share() {
        Dictionary<string, string> dictionary = new Dictionary<string, string>();
        dictionary.Add("lev", curLvl.ToString());
        dictionary.Add("share_type", "screencast");
        dictionary.Add("share_media", "tiktok");
        analytics.instance.trackEvent(shareRewardItems[0].gameObject.activeSelf ? "gt_share_click_panda" : "gt_share_click_coin", dictionary, "tiktok");
        byteDance.instance.DyVideoShare();
    }

    /// <summary>
    /// Logs a successful share and closes the panel. Once freePanda is saved, the reward is coins,
    /// reward × distance × booster; the log truncates distance first, while addMoney gets the exact
    /// amount. Otherwise it logs the item, saves freePanda and passes 14 to shareUnlock.
    /// </summary>
    public void giveShareReward() {
        Dictionary<string, string> dictionary = new Dictionary<string, string>();
        dictionary.Add("lev", curLvl.ToString());
        dictionary.Add("share_type", "screencast");
        dictionary.Add("share_media", "tiktok");
        dictionary.Add("result", "success");
        analytics.instance.trackEvent("gt_share_result", dictionary, "tiktok");
        sharePanel.SetActive(false);
        if (ES2.Exists("freePanda")) {
        dictionary.Clear();
            dictionary.Add("lev", curLvl.ToString());
            dictionary.Add("item_type", "money");
            dictionary.Add("item_name", "coin");
            dictionary.Add("method", "Share reward");
            dictionary.Add("item_num", (((int)(makeLevelsContinous ? realDistance : distance) * _gameStats.reward) * (ES2.Exists("coinBooster") ? 2 : 1)).ToString());
            analytics.instance.trackEvent("gt_get_item", dictionary, "tiktok");
            addMoney(((makeLevelsContinous ? realDistance : distance) * _gameStats.reward) * (ES2.Exists("coinBooster") ? 2 : 1));
        }else{
            dictionary.Clear();
            dictionary.Add("lev", curLvl.ToString());
            dictionary.Add("item_type", "Mask");
            dictionary.Add("item_name", "Panda");
            dictionary.Add("method", "Share reward");
            dictionary.Add("item_num", "1");
            analytics.instance.trackEvent("gt_get_item", dictionary, "tiktok");
            ES2.Save(true, "freePanda");
            scrollScript.missionManagerScript.shareUnlock(14);
        }
    }

    /// <summary>
    /// Presence of the key means on; the toggle deletes or writes the key and swaps the on and off
    /// icons.
    /// </summary>
    public void toggleHaptic() {
        if (PlayerPrefs.HasKey("haptic")) {
            PlayerPrefs.DeleteKey("haptic");
            hapticBtn.GetChild(0).gameObject.SetActive(false);
            hapticBtn.GetChild(1).gameObject.SetActive(true);
            iOSHapticController.instance.toggle = false;
        }else{
            PlayerPrefs.SetString("haptic", "on");
            hapticBtn.GetChild(0).gameObject.SetActive(true);
            hapticBtn.GetChild(1).gameObject.SetActive(false);
            iOSHapticController.instance.toggle = true;
        }
    }

    /// <summary>
    /// Sound on means the key exists and listener volume is 1; turning it off deletes the key and
    /// mutes to 0.
    /// </summary>
    public void toggleSfx() {
        if (PlayerPrefs.HasKey("sfx")) {
            PlayerPrefs.DeleteKey("sfx");
            sfxBtn.GetChild(0).gameObject.SetActive(false);
            sfxBtn.GetChild(1).gameObject.SetActive(true);
            AudioListener.volume = 0;
        }else{
            PlayerPrefs.SetString("sfx", "on");
            sfxBtn.GetChild(0).gameObject.SetActive(true);
            sfxBtn.GetChild(1).gameObject.SetActive(false);
            AudioListener.volume = 1;
        }
    }

    /// <summary>
    /// Activates the ad and analytics objects before init, which reads advert.instance and
    /// analytics.instance.
    /// </summary>
    public void startGameServices() {
        adManager.SetActive(true);
        analyticsManager.SetActive(true);
        advert.instance.gcScript = this;
        init();

    }
}
