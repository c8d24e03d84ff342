/*
 * Wraps the LightGameSDK for Chinese-language devices: Init starts the SDK and registers a
 * data-change callback that turns A/B config JSON into a stored upgrade progression ID. For
 * rewarded and full-screen ads, a new request is refused while a loaded one is held; the SDK's
 * load callback stores the ad in a field, the show methods clear that field so the next load can
 * proceed, and interaction callbacks report to advert for pacing, rewards and reloading.
 * ScreenRecordStart and ScreenRecordStop record the screen, a successful recording leaves its file
 * path in recordingPath, and DyVideoShare shares that file.
 */
using System;
using System.Runtime.InteropServices;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using ByteDance.Union;
using MiniJSON;
public class byteDance : MonoBehaviour
{
    public static byteDance instance;
     
    public string rewardedID_iOS;
    public string interstitialID_iOS;
    public string rewardedID_Android;
    public string interstitialID_Android;
    public string appID_Android;
    public string channelName_Android;

    /// <summary>
    /// Cached Java ad manager, filled on the first GetNativeAdManager call and returned as is
    /// afterwards.
    /// </summary>
    AndroidJavaObject mNativeAdManager;
    AndroidJavaObject activity;
    /// <summary>
    /// A loaded rewarded ad not yet shown; while it is set, LoadRewardAd refuses to request
    /// another. OnRewardVideoAdLoad sets it, and ShowRewardAd or DisposeAds clears it.
    /// </summary>
    public LGRewardVideoAd lgRewardVideoAd; 
    /// <summary>
    /// Same role for the full-screen ad, set by OnFullScreenVideoAdLoad.
    /// </summary>
    public LGFullScreenVideoAd lgFullScreenVideoAd;

    /// <summary>
    /// Backing field of the LightGameSDK property, created on first read.
    /// </summary>
    private LightGameSDK LGSDK;
    /// <summary>
    /// Path of the last successful recording, written by ScreenRecordCallback.OnSuc on the
    /// singleton and read by DyShare; it stays null until a recording has succeeded.
    /// </summary>
    private string recordingPath;

    /// <summary>
    /// Keeps the registered data-change callback referenced from this component.
    /// </summary>
    private LGDataChangeCallback dataChangeCallback;

    [DllImport("__Internal")]
    private static extern string getConfig();

 

    /// <summary>
    /// Same singleton pattern as advert: a duplicate destroys itself and returns before
    /// DontDestroyOnLoad.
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
    }

    /// <summary>
    /// Each call to either method builds a new dictionary holding one fixed key and value.
    /// </summary>
    private class LGAppParam : ILGAppParam
    {
        public Dictionary<string, string> GetAppSSIDs()
        {
            Dictionary<string, string> ssids = new Dictionary<string, string>();
            ssids.Add("lg_param_ssid_key", "lg_param_value");
            return ssids;
        }

        public Dictionary<string, string> GetExtraParams()
        {
            Dictionary<string, string> ssids = new Dictionary<string, string>();
            ssids.Add("lg_param_exra_key", "lg_param_value");
            return ssids;
        }
    }

    /// <summary>
    /// advert.init calls this only on the Chinese path. The data-change callback is registered
    /// before the SDK starts, and the SDK is configured with the Android app ID and channel and
    /// Unity's product name.
    /// </summary>
    public void Init()
    {
        Debug.Log("Init Light Game SDK");
        AddDataChangeCallback(); 
        LightGameSDK.Init(new LightGameConfig.Builder()
               .AppID(appID_Android)
               .AppName(Application.productName)
               .Channel(channelName_Android)
               .Build());
        LightGameSDK.RequestPermissionIfNecessary();

        

        getABTestValues();
    }

    /// <summary>
    /// Creates one LightGameSDK on the first read and returns that same object afterwards, unless
    /// the setter replaces it.
    /// </summary>
    public LightGameSDK LightGameSDK
    {
        get
        {
            if (LGSDK == null)
            {
                LGSDK = new LightGameSDK();
            }
            return LGSDK;
        }
        set
        {
            LGSDK = value;
        }
    }

    private void getABTestValues()
        {
        }

    // 抖音微视频分享
    public void DyVideoShare()
    {
        // Shares whatever file recordingPath holds, so a recording must have finished successfully
        // first.
        DyShare(LGDouyinShareDTO.Type.VIDEO);
    }

    /// <summary>
    /// Start and stop both go through ScreenRecord, each with a new ScreenRecordCallback.
    /// </summary>
    public void ScreenRecordStart()
    {
        ScreenRecord(LGScreenRecordOperate.START);
    }

    public void ScreenRecordStop()
    {
        ScreenRecord(LGScreenRecordOperate.STOP);
    }

    /// <summary>
    /// Builds the share request around the recorded file and the running activity's Java class
    /// name, then hands it to the SDK; success or failure arrives on DouYinShareCallback.
    /// </summary>
    private void DyShare(LGDouyinShareDTO.Type type)
    {
        LGDouyinShareDTO shareDTO = new LGDouyinShareDTO();
        shareDTO.SetShareType(LGDouyinShareDTO.Type.VIDEO);
        shareDTO.AddFilePath(byteDance.instance.recordingPath);
        shareDTO.SetBackClass(GetActivityClassPath(LightGameSDK.GetActivity()));
        // 视频分享情况下，微小程序信息无效。 图片直接粘贴形式，不支持跳转二级 H5。
        shareDTO.SetDyMicroAPPInfo(BuildDyMicroAPPInfo());
        LightGameSDK.DouYinShare(shareDTO, new DouYinShareCallback(this));
    }

    private void ScreenRecord(LGScreenRecordOperate operate)
    {
        LGScreenRecordDTO recordDTO = new LGScreenRecordDTO();
        recordDTO.Operate = operate;
        LightGameSDK.ScreenRecordOperate(recordDTO, new ScreenRecordCallback(this, LightGameSDK));
    }

    /// <summary>
    /// Share outcomes: failure logs a gt_share_result event and hides the share panel, success
    /// calls giveShareReward, and saving to the album only logs the paths.
    /// </summary>
    private sealed class DouYinShareCallback : ILGDouYinShareCallback
    {
        private byteDance byteDanceScript;
        internal DouYinShareCallback(byteDance byteDanceScript)
        {
            this.byteDanceScript = byteDanceScript;
        }

        // 抖音分享失败，会拉起失败面板
        public void OnFail(LGDouYinShareResult shareResult)
        {
            var eventDictionary = new Dictionary<string, string>();

            // Reads curLvl through advert.instance.gcScript, so advert and its GlobalControl must
            // be alive when the SDK calls back.
            eventDictionary["lev"] = advert.instance.gcScript.curLvl.ToString();
            eventDictionary["share_type"] = "screencast";
            eventDictionary["share_media"] = "tiktok";
            eventDictionary["result"] = "fail";
          
            analytics.instance.trackEvent("gt_share_result", eventDictionary, "tiktok");

            advert.instance.gcScript.sharePanel.SetActive(false);
            Debug.Log("example douyinshare OnFail" + shareResult.Errno + ",errmsg:" + shareResult.ErrMsg);
        }

        /// <summary>
        /// The reward is granted on every success callback; Errno and StayInDouYin are only logged.
        /// </summary>
        public void OnSuc(LGDouYinShareResult shareResult)
        {
            advert.instance.gcScript.giveShareReward();

            Debug.Log("example douyinshare OnSuc StayInDouYin:" + shareResult.Errno + ",errmsg:" + shareResult.ErrMsg + ",StayInDouYin:" + shareResult.StayInDouYin);
        }

        public void OnSaveAlbum(List<string> filePathList)
        {
            Debug.Log("example douyinshare OnSaveAlbum");
            foreach (string path in filePathList)
            {
                Debug.Log("example douyinshare OnSaveAlbum item:" + path);
            }
        }
    }

    /// <summary>
    /// Recording outcomes: failure clears gcScript.recording, and success on either operation
    /// stores the result's file path in the singleton's recordingPath.
    /// </summary>
    private sealed class ScreenRecordCallback : ILGScreenRecordCallback
    {
        private byteDance byteDanceScript;
        private LightGameSDK lightGameSDK;
        internal ScreenRecordCallback(byteDance byteDanceScript, LightGameSDK lightGameSDK)
        {
            this.byteDanceScript = byteDanceScript;
            this.lightGameSDK = lightGameSDK;
        }

        public void OnFail(LGScreenRecordResult recordResult)
        {
            advert.instance.gcScript.recording = false;
            Debug.Log("example screen record OnFail : " + recordResult.Errno + ",errmsg:" + recordResult.ErrMsg);
        }

        public void OnSuc(LGScreenRecordResult recordResult)
        {
            Debug.Log("example screen record OnSuc RecordFilePath:" + recordResult.RecordFilePath + recordResult.Errno + ",errmsg:" + recordResult.ErrMsg);
            byteDance.instance.recordingPath = recordResult.RecordFilePath;
        }

        public void OnEditingProgress(int progress)
        {
        }

        public void AutoStopRecod(LGScreenRecordResult recordResult)
        {
             
        }
    }

    /// <summary>
    /// Asks Java for the activity's component name and returns its class name; the using block
    /// disposes the component wrapper, while the caller's activity object is left open.
    /// </summary>
    private string GetActivityClassPath(AndroidJavaObject activityObj)
    {
        using (AndroidJavaObject component = activityObj.Call<AndroidJavaObject>("getComponentName"))
        {
            return component.Call<string>("getClassName");
        }
    }

    // req Douyin Open Platfrom
    private LGDouyinShareDTO.DyMicroAPPInfo BuildDyMicroAPPInfo()
    {
        LGDouyinShareDTO.DyMicroAPPInfo dyMicroAPPInfo = new LGDouyinShareDTO.DyMicroAPPInfo();
        dyMicroAPPInfo.SetAppTitle("当当网小程序标题");
        dyMicroAPPInfo.SetDescription("当当网小程序描述");
        dyMicroAPPInfo.SetAppId("YOUR_MICROAPP_ID");
        dyMicroAPPInfo.SetAppUrl("sslocal://microapp?app_id=YOUR_MICROAPP_ID");
        return dyMicroAPPInfo;
    }

    /// <summary>
    /// Returns the cached manager when there is one. Otherwise it fetches the activity if needed
    /// and gets the manager from the static getNativeAdManager method of the Java NativeAdManager
    /// class.
    /// </summary>
    public AndroidJavaObject GetNativeAdManager()
    {
        if (mNativeAdManager != null)
            return mNativeAdManager;

        if (activity == null)
        {
            activity = LightGameSDK.GetActivity();
        }

        AndroidJavaClass finderClass = new AndroidJavaClass("com.bytedance.android.NativeAdManager");
        mNativeAdManager = finderClass.CallStatic<AndroidJavaObject>("getNativeAdManager");

        return mNativeAdManager;
    }

    /// <summary>
    /// Both public loaders pass orientation 1 together with the Android slot IDs.
    /// </summary>
    public void LoadRewardAdV()
    {
        LoadRewardAd(1, rewardedID_Android);
    }

    public void LoadFullScreenVideoAdV()
    {
        LoadFullScreenVideoAd(1, interstitialID_Android);
    }

    /// <summary>
    /// A loaded but unshown ad blocks a new request, and the call logs an error and returns.
    /// Otherwise the request goes out, and the ad arrives asynchronously in
    /// LGRewardVideoAdCallback, which stores it.
    /// </summary>
    private void LoadRewardAd(int orientation, string codeID)
    {
        if (lgRewardVideoAd != null)
        {
            Debug.LogError("广告已经加载");
            return;
        }

        // 在初始化集成了 SDK 之后，使用下面的接口加载激励广告：
        LGAdManager adNative = LightGameSDK.GetADManager();
        // create AD DTO
         LGRewardVideoAdDTO rewardVideoAdDTO = new LGRewardVideoAdDTO();
        rewardVideoAdDTO.SetCodeID(codeID); // adslot id
        rewardVideoAdDTO.SetUserID("user123"); // user id
        rewardVideoAdDTO.SetRewardName("金币");//reward name
        rewardVideoAdDTO.SetRewardAmount(5);//reward nums
        rewardVideoAdDTO.SetExtra("media_extra");//extra data, Returned by S2S callback
        // 1080 by 1920 is a portrait-shaped expected size, the same one the full-screen request
        // uses.
        rewardVideoAdDTO.SetExpectedImageSize(new LGBaseConfigAdDTO.ExpectedImageSize(1080, 1920));
        rewardVideoAdDTO.SetVideoPlayOrientation(orientation);
            
        adNative.LoadRewardVideoAd(rewardVideoAdDTO, new LGRewardVideoAdCallback(this));
    }

    /// <summary>
    /// Same guard and flow as LoadRewardAd, with LGFullScreenVideoAdCallback receiving the ad.
    /// </summary>
    private void LoadFullScreenVideoAd(int orientation, string codeID) {
        if (lgFullScreenVideoAd != null)
        {
            Debug.LogError("广告已经加载");
            return;
        }

        // 在初始化集成了 SDK 之后，使用下面的接口加载全屏视频广告：
        LGAdManager adNative = LightGameSDK.GetADManager();
        // create AD DTO
        LGFullScreenVideoAdDTO adDTO = new LGFullScreenVideoAdDTO();
        adDTO.SetCodeID(codeID); // adslot id
        adDTO.SetExpectedImageSize(new LGBaseConfigAdDTO.ExpectedImageSize(1080, 1920));
        adDTO.SetVideoPlayOrientation(orientation);
        adNative.LoadFullScreenVideoAd(adDTO, new LGFullScreenVideoAdCallback(this));
    }

    /// <summary>
    /// On load it reports gt_ad_send, attaches interaction and download callbacks, keeps the ad for
    /// ShowRewardAd and sets advert.rewardedAdLoaded, which advert.Update turns into visible reward
    /// buttons. OnError only logs and leaves lgRewardVideoAd null, so a later LoadRewardAd can try
    /// again.
    /// </summary>
    private sealed class LGRewardVideoAdCallback : ILGRewardVideoAdCallback
    {
        private byteDance byteDanceScript;

        internal LGRewardVideoAdCallback(byteDance byteDanceScript)
        {
            this.byteDanceScript = byteDanceScript;
        }

        public void OnError(int code, string message)
        {
            Debug.LogError("OnRewardError: " + message);
        }

        public void OnRewardVideoAdLoad(LGRewardVideoAd ad)
        {
            var eventDictionary = new Dictionary<string, string>();

            eventDictionary["lev"] = advert.instance.gcScript.curLvl.ToString();
            eventDictionary["ad_type"] = "Rewarded video";
          
            analytics.instance.trackEvent("gt_ad_send", eventDictionary, "tiktok");

            Debug.Log("OnRewardVideoAdLoad");
            // A new LGRewardAdInteractionCallback per ad means rewardVerified starts false for
            // every ad.
            ad.SetInteractionCallback(new LGRewardAdInteractionCallback(this.byteDanceScript));
            ad.SetDownloadCallback(new LGAppDownloadCallback(this.byteDanceScript));
            byteDanceScript.lgRewardVideoAd = ad;
   
            advert.instance.rewardedAdLoaded = true;
            Debug.Log("type:" + byteDanceScript.lgRewardVideoAd.GetInteractionType());
        }
    }
    /// <summary>
    /// Mirrors the rewarded load callback but sets no advert flag; if no ad has arrived when
    /// advert.showInterstitial runs, ShowFullScreenVideoAd logs an error and returns.
    /// </summary>
    private sealed class LGFullScreenVideoAdCallback : ILGFullScreenVideoAdCallback
    {
        private byteDance byteDanceScript;
        internal LGFullScreenVideoAdCallback(byteDance byteDanceScript)
        {
            this.byteDanceScript = byteDanceScript;
        }

        public void OnError(int code, string message)
        {
            Debug.LogError("OnFullScreenError: " + message);
        }

        public void OnFullScreenVideoAdLoad(LGFullScreenVideoAd ad)
        {

            var eventDictionary = new Dictionary<string, string>();

            eventDictionary["lev"] = advert.instance.gcScript.curLvl.ToString();
            eventDictionary["ad_type"] = "Interstitial video";

            analytics.instance.trackEvent("gt_ad_send", eventDictionary, "tiktok");

            Debug.Log("OnFullScreenAdLoad");
            ad.SetInteractionCallback(new LGFullScreenAdInteractionCallback(this.byteDanceScript));
            ad.SetDownloadCallback(new LGAppDownloadCallback(this.byteDanceScript));
            byteDanceScript.lgFullScreenVideoAd = ad;
            Debug.Log("type:" + byteDanceScript.lgFullScreenVideoAd.GetInteractionType());
        }
    }

    /// <summary>
    /// Tracks one shown rewarded ad. OnAdShow sends gameState("show"), which advert ignores;
    /// verification is stored by OnRewardVerify and acted on in OnAdClose.
    /// </summary>
    private sealed class LGRewardAdInteractionCallback : ILGRewardAdInteractionCallback
    {
        private byteDance byteDanceScript;
        private bool rewardVerified;

        public LGRewardAdInteractionCallback(byteDance byteDanceScript)
        {
            this.byteDanceScript = byteDanceScript;
        }

        public void OnAdShow()
        {
            Debug.Log("rewardVideoAd show");
            advert.instance.gameState("show");
        }

        public void OnAdVideoBarClick()
        {
            Debug.Log("rewardVideoAd bar click");

        }

        /// <summary>
        /// The reward is granted on close once OnRewardVerify has verified it; a video closed
        /// before that only requests the next ad. gameState("hide") resets pacing, and giveReward
        /// requests the next rewarded ad.
        /// </summary>
        public void OnAdClose()
        {
            Debug.Log("rewardVideoAd close");
            advert.instance.gameState("hide");
            if (rewardVerified)
                advert.instance.giveReward();
            else
                advert.instance.loadRewardedAd();
        }

        public void OnVideoComplete()
        {
            Debug.Log("rewardVideoAd complete");

        }

        public void OnVideoError()
        {
            Debug.LogError("rewardVideoAd error");
        }

        /// <summary>
        /// Keeps only the latest verification result, so a later false overwrites an earlier true;
        /// the amount and name are only logged.
        /// </summary>
        public void OnRewardVerify(bool rewardVerify, int rewardAmount, string rewardName)
        {
            // The reward is handled in OnAdClose.
            rewardVerified = rewardVerify;
            Debug.Log("verify:" + rewardVerify.ToString() + " amount:" + rewardAmount + " name:" + rewardName);
        }
    }

    /// <summary>
    /// Shows the held ad and clears the field at once, so LoadRewardAd may request the next ad
    /// while this one's callbacks still run. With nothing loaded it logs an error and returns.
    /// </summary>
    public void ShowRewardAd()
    {
        if (lgRewardVideoAd == null)
        {
            Debug.LogError("请先加载广告");
            return;
        }
        lgRewardVideoAd.ShowRewardVideoAd();
        lgRewardVideoAd = null;
    }

    /// <summary>
    /// Same show-then-clear pattern for the full-screen ad.
    /// </summary>
    public void ShowFullScreenVideoAd()
    {
        if (lgFullScreenVideoAd == null)
        {
            Debug.LogError("请先加载广告");
            return;
        }
        lgFullScreenVideoAd.ShowFullScreenVideoAd();
        lgFullScreenVideoAd = null;
    }

     

    /// <summary>
    /// Disposes and clears whichever loaded ads are held, which also lets both loaders run again.
    /// </summary>
    public void DisposeAds()
    {
        if (lgRewardVideoAd != null)
        {
            lgRewardVideoAd.Dispose();
            lgRewardVideoAd = null;
        }

        if (lgFullScreenVideoAd != null)
        {
            lgFullScreenVideoAd.Dispose();
            lgFullScreenVideoAd = null;
        }
    }

    /// <summary>
    /// On close it restarts advert's pacing and requests the next interstitial, which
    /// loadInterstitialAd skips when the "noads" key exists.
    /// </summary>
    private sealed class LGFullScreenAdInteractionCallback : ILGFullScreenVideoAdInteractionCallback
    {
        private byteDance byteDanceScript;

        public LGFullScreenAdInteractionCallback(byteDance byteDanceScript)
        {
            this.byteDanceScript = byteDanceScript;
        }

        public void OnAdShow()
        {
            Debug.Log("fullScreenVideoAd show");
            advert.instance.gameState("show");
        }

        public void OnAdVideoBarClick()
        {
            Debug.Log("fullScreenVideoAd bar click");

        }

        public void OnAdClose()
        {
            Debug.Log("fullScreenVideoAd close");
            advert.instance.gameState("hide");
            advert.instance.loadInterstitialAd();
        }

        public void OnVideoComplete()
        {
            Debug.Log("fullScreenVideoAd complete");

        }

        public void OnVideoError()
        {
            Debug.Log("fullScreenVideoAd OnVideoError");
        }

        public void OnSkippedVideo()
        {
            Debug.Log("fullScreenVideoAd OnSkippedVideo");
        }
    }

    /// <summary>
    /// Only logs download progress and installation events.
    /// </summary>
    private sealed class LGAppDownloadCallback : ILGAppDownloadCallback
    {
        private byteDance byteDanceScript;

        public
        LGAppDownloadCallback(byteDance byteDanceScript)
        {
            this.byteDanceScript = byteDanceScript;
        }

        public void OnIdle()
        {
            Debug.Log("OnIdle");
        }

        public void OnDownloadActive(long totalBytes, long currBytes, string fileName, string appName)
        {
            Debug.Log("下载中，点击下载区域暂停");

        }

        public void OnDownloadPaused(long totalBytes, long currBytes, string fileName, string appName)
        {
            Debug.Log("下载暂停，点击下载区域继续");

        }

        public void OnDownloadFailed(long totalBytes, long currBytes, string fileName, string appName)
        {
            Debug.LogError("下载失败，点击下载区域重新下载");

        }

        public void OnDownloadFinished(long totalBytes, string fileName, string appName)
        {
            Debug.Log("下载完成，点击下载区域重新下载");

        }

        public void OnInstalled(string fileName, string appName)
        {
            Debug.Log("安装完成，点击下载区域打开");
        }
    }

    /// <summary>
    /// Called from Init before LightGameSDK.Init.
    /// </summary>
    private void AddDataChangeCallback()
    {
        dataChangeCallback = new LGDataChangeCallback(this);
        LGLogManager.AddDataChangeCallback(dataChangeCallback);
    }

    private sealed class LGDataChangeCallback : ILGLogDataChangeCallback
    {
        private byteDance byteDanceScript;

        public LGDataChangeCallback(byteDance byteDanceScript)
        {
            this.byteDanceScript = byteDanceScript;
        }

        /// <summary>
        /// The substring tests run in order and the first match decides: a string containing both
        /// "normal" and "linear" stores 0, one containing only "balanced" stores 1, and one with
        /// none of the three leaves the saved ID unchanged. A null jsonStr would throw at Contains.
        /// </summary>
        public void onAbConfigChanged(string jsonStr, string s)
        {
            if(jsonStr.Contains("normal")){
                ES2.Save(0, "configID?tag=upgradeProgression");
                    Debug.Log("config -  normal"); 
                        
                }else if(jsonStr.Contains("balanced")){
                    ES2.Save(1, "configID?tag=upgradeProgression");
                        Debug.Log("config -  balanced");
                }else if(jsonStr.Contains("linear")){
                    ES2.Save(2, "configID?tag=upgradeProgression");
                        Debug.Log("config -  linear"); 
                }
        }

        public void onConfigChanged(string jsonStr)
        {
        }

        public void OnIdChanged(string oldDid, string newDid, string oldIid, string newIid, string oldSsid,
            string newSsid)
        {
        }

        public void OnIdLoaded(string did, string iid, string ssid)
        {
           
        }
    }
}
