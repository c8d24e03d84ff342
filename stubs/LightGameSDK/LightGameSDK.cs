// Stand-in for ByteDance's LightGameSDK (ByteDance.Union): its start, event log and AB config,
// screen recorder and Douyin share. The SDK's servers and the phone can't be had here, so each call
// prints what reached it and answers from what it was given. The AB config that the server would
// send is read from the environment variable LIGHTGAME_AB_CONFIG (its JSON), if set.
using System;
using System.Collections.Generic;
using System.IO;
using UnityEngine;

namespace ByteDance.Union
{
    public class LightGameSDK
    {
        private string recordingFile;
        private int recordings;

        /// <summary>
        /// In the SDK the AB config comes from its server after start-up; here it goes out only
        /// during Init, only to callbacks added before Init, with vids empty.
        /// </summary>
        public static void Init(LightGameConfig config)
        {
            Console.WriteLine($"[LightGameSDK] Init appId={config.appID} appName={config.appName} channel={config.channel}");
            string abConfig = Environment.GetEnvironmentVariable("LIGHTGAME_AB_CONFIG");
            if (!string.IsNullOrEmpty(abConfig))
            {
                LGLogManager.callbacks.ForEach(c => c.onAbConfigChanged(abConfig, ""));
            }
        }

        public static void RequestPermissionIfNecessary() => Console.WriteLine("[LightGameSDK] RequestPermissionIfNecessary");

        public AndroidJavaObject GetActivity() => new AndroidJavaObject("com.unity3d.player.UnityPlayerActivity");

        public LGAdManager GetADManager() => new LGAdManager();

        /// <summary>START begins a recording; STOP ends it and gives its file, or fails when nothing records.</summary>
        public void ScreenRecordOperate(LGScreenRecordDTO dto, ILGScreenRecordCallback callback)
        {
            Console.WriteLine("[LightGameSDK] screen record " + dto.Operate);
            if (dto.Operate == LGScreenRecordOperate.START)
            {
                // Nothing is recorded here, so no file is ever written at this path; the SDK's
                // recorder leaves the video at the path it returns.
                recordingFile = Path.Combine(Application.persistentDataPath, $"record{++recordings}.mp4");
                callback.OnSuc(new LGScreenRecordResult());
            }
            else if (recordingFile == null)
            {
                callback.OnFail(new LGScreenRecordResult { Errno = 1, ErrMsg = "not recording" });
            }
            else
            {
                callback.OnSuc(new LGScreenRecordResult { RecordFilePath = recordingFile });
                recordingFile = null;
            }
        }

        /// <summary>A share holding a file goes to Douyin; one without a file fails.</summary>
        public void DouYinShare(LGDouyinShareDTO dto, ILGDouYinShareCallback callback)
        {
            if (dto.filePaths.Exists(p => p != null))
            {
                Console.WriteLine($"[LightGameSDK] Douyin share {dto.type} {string.Join(",", dto.filePaths)} back to {dto.backClass}");
                // Nothing opens here and StayInDouYin stays false; the SDK hands the video to the
                // Douyin app.
                callback.OnSuc(new LGDouYinShareResult());
            }
            else
            {
                Console.WriteLine("[LightGameSDK] Douyin share failed: no file");
                callback.OnFail(new LGDouYinShareResult { Errno = 2, ErrMsg = "no file to share" });
            }
        }
    }

    public class LightGameConfig
    {
        internal string appID, appName, channel;

        public class Builder
        {
            private readonly LightGameConfig config = new LightGameConfig();

            public Builder AppID(string appID)
            {
                config.appID = appID;
                return this;
            }

            public Builder AppName(string appName)
            {
                config.appName = appName;
                return this;
            }

            public Builder Channel(string channel)
            {
                config.channel = channel;
                return this;
            }

            public LightGameConfig Build() => config;
        }
    }

    public interface ILGAppParam
    {
    }

    public interface ILGLogDataChangeCallback
    {
        void onAbConfigChanged(string jsonStr, string vids);
    }

    public static class LGLogManager
    {
        internal static readonly List<ILGLogDataChangeCallback> callbacks = new List<ILGLogDataChangeCallback>();

        public static void OnEventV3(string eventName, string paramsJson) => Console.WriteLine($"[LGLogManager] {eventName} {paramsJson}");

        public static void AddDataChangeCallback(ILGLogDataChangeCallback callback) => callbacks.Add(callback);
    }

    public enum LGScreenRecordOperate
    {
        START,
        STOP
    }

    public class LGScreenRecordDTO
    {
        public LGScreenRecordOperate Operate { get; set; }
    }

    public class LGScreenRecordResult
    {
        public int Errno { get; set; }
        public string ErrMsg { get; set; }
        public string RecordFilePath { get; set; }
    }

    public interface ILGScreenRecordCallback
    {
        void OnSuc(LGScreenRecordResult recordResult);
        void OnFail(LGScreenRecordResult recordResult);
    }

    public class LGDouyinShareDTO
    {
        internal Type type;
        internal readonly List<string> filePaths = new List<string>();
        internal string backClass;

        public enum Type
        {
            VIDEO
        }

        public void SetShareType(Type type) => this.type = type;

        public void AddFilePath(string path) => filePaths.Add(path);

        public void SetBackClass(string backClass) => this.backClass = backClass;

        public void SetDyMicroAPPInfo(DyMicroAPPInfo info)
        {
        }

        public class DyMicroAPPInfo
        {
            public void SetAppTitle(string title)
            {
            }

            public void SetDescription(string description)
            {
            }

            public void SetAppId(string appId)
            {
            }

            public void SetAppUrl(string url)
            {
            }
        }
    }

    public class LGDouYinShareResult
    {
        public int Errno { get; set; }
        public string ErrMsg { get; set; }
        public bool StayInDouYin { get; set; }
    }

    public interface ILGDouYinShareCallback
    {
        void OnSuc(LGDouYinShareResult shareResult);
        void OnFail(LGDouYinShareResult shareResult);
    }
}
