// Stand-in for ByteDance's ad network in LightGameSDK (ByteDance.Union): loading answers with a new
// ad for the code id it was given; showing one plays it on the next frame, as the video would,
// and tells its interaction callback. Back (Escape) pressed as a rewarded video plays closes it
// before its end, unverified. A disposed ad doesn't show. Each step prints a line.
using System;
using UnityEngine;

namespace ByteDance.Union
{
    public class LGAdManager
    {
        public void LoadRewardVideoAd(LGRewardVideoAdDTO dto, ILGRewardVideoAdCallback callback)
        {
            Console.WriteLine("[LightGameSDK] rewarded video loaded for " + dto.codeID);
            // The load callback runs at once, before this method returns, and never reports a
            // failure; the SDK answers later, after a network request, and can report an error.
            callback.OnRewardVideoAdLoad(new LGRewardVideoAd(dto));
        }

        public void LoadFullScreenVideoAd(LGFullScreenVideoAdDTO dto, ILGFullScreenVideoAdCallback callback)
        {
            Console.WriteLine("[LightGameSDK] full-screen video loaded for " + dto.codeID);
            callback.OnFullScreenVideoAdLoad(new LGFullScreenVideoAd(dto));
        }
    }

    public class LGBaseConfigAdDTO
    {
        internal string codeID;

        public void SetCodeID(string codeID) => this.codeID = codeID;

        /// <summary>
        /// The image size, play orientation, and in the rewarded DTO the user id and extra, are
        /// dropped here, while the SDK sends them with its ad request.
        /// </summary>
        public void SetExpectedImageSize(ExpectedImageSize size)
        {
        }

        public void SetVideoPlayOrientation(int orientation)
        {
        }

        public class ExpectedImageSize
        {
            public ExpectedImageSize(int width, int height)
            {
            }
        }
    }

    public class LGRewardVideoAdDTO : LGBaseConfigAdDTO
    {
        internal string rewardName;
        internal int rewardAmount;

        public void SetUserID(string userID)
        {
        }

        public void SetRewardName(string rewardName) => this.rewardName = rewardName;

        public void SetRewardAmount(int rewardAmount) => this.rewardAmount = rewardAmount;

        public void SetExtra(string extra)
        {
        }
    }

    public class LGFullScreenVideoAdDTO : LGBaseConfigAdDTO
    {
    }

    public interface ILGRewardVideoAdCallback
    {
        void OnRewardVideoAdLoad(LGRewardVideoAd ad);
    }

    public interface ILGFullScreenVideoAdCallback
    {
        void OnFullScreenVideoAdLoad(LGFullScreenVideoAd ad);
    }

    public interface ILGAppDownloadCallback
    {
    }

    public interface ILGRewardAdInteractionCallback
    {
        void OnAdShow();
        void OnVideoComplete();
        void OnRewardVerify(bool rewardVerify, int rewardAmount, string rewardName);
        void OnAdClose();
    }

    public interface ILGFullScreenVideoAdInteractionCallback
    {
        void OnAdShow();
        void OnVideoComplete();
        void OnAdClose();
    }

    public abstract class LGVideoAd
    {
        internal readonly LGBaseConfigAdDTO dto;
        private bool disposed;

        internal LGVideoAd(LGBaseConfigAdDTO dto)
        {
            this.dto = dto;
        }

        public void SetDownloadCallback(ILGAppDownloadCallback callback)
        {
        }

        /// <summary>These ads open no download or landing page.</summary>
        public int GetInteractionType() => 0;

        public void Dispose() => disposed = true;

        internal void Play(string kind, Action played)
        {
            if (disposed)
            {
                Console.WriteLine($"[LightGameSDK] {kind} for {dto.codeID} was disposed");
                return;
            }
            Console.WriteLine($"[LightGameSDK] {kind} shown for {dto.codeID}");
            Engine.Post(played);
        }
    }

    public class LGRewardVideoAd : LGVideoAd
    {
        private ILGRewardAdInteractionCallback callback;

        internal LGRewardVideoAd(LGRewardVideoAdDTO dto) : base(dto)
        {
        }

        public void SetInteractionCallback(ILGRewardAdInteractionCallback callback) => this.callback = callback;

        public void ShowRewardVideoAd() => Play("rewarded video", () =>
        {
            var reward = (LGRewardVideoAdDTO)dto;
            callback.OnAdShow();
            if (!Input.GetKeyDown(KeyCode.Escape))
            {
                callback.OnVideoComplete();
                callback.OnRewardVerify(true, reward.rewardAmount, reward.rewardName);
            }
            callback.OnAdClose();
        });
    }

    public class LGFullScreenVideoAd : LGVideoAd
    {
        private ILGFullScreenVideoAdInteractionCallback callback;

        internal LGFullScreenVideoAd(LGFullScreenVideoAdDTO dto) : base(dto)
        {
        }

        public void SetInteractionCallback(ILGFullScreenVideoAdInteractionCallback callback) => this.callback = callback;

        public void ShowFullScreenVideoAd() => Play("full-screen video", () =>
        {
            callback.OnAdShow();
            callback.OnVideoComplete();
            callback.OnAdClose();
        });
    }
}
