// Stand-in for the ad network's SDK: ads load at once; a shown ad prints one line and calls back its events; a video that plays through pays its reward.
using System;
using UnityEngine;

namespace AdSdk
{
    public enum AdKind
    {
        Banner,
        Interstitial,
        RewardedVideo
    }

    public class AdUnit
    {
        public event EventHandler OnAdLoaded;
        public event EventHandler OnAdOpening;
        public event EventHandler OnAdStarted;
        public event EventHandler OnAdRewarded;
        public event EventHandler OnAdClosed;
        public event EventHandler OnAdLeavingApplication; // never raised: nothing here clicks an ad

        private static readonly string[] Names = { "banner", "interstitial", "rewarded video" };

        private readonly AdKind _kind;
        private bool _loaded;

        public AdUnit(AdKind kind)
        {
            _kind = kind;
        }

        public bool IsLoaded()
        {
            return _loaded;
        }

        public void Load()
        {
            _loaded = true;
            OnAdLoaded?.Invoke(this, EventArgs.Empty);
        }

        // A banner stays on screen; an interstitial or a video plays through in the next frame and closes.
        public void Show()
        {
            if (!_loaded)
            {
                return;
            }
            Console.WriteLine("[ad] " + Names[(int)_kind] + " shown");
            if (_kind == AdKind.Banner)
            {
                return;
            }
            _loaded = false;
            OnAdOpening?.Invoke(this, EventArgs.Empty);
            OnAdStarted?.Invoke(this, EventArgs.Empty);
            Engine.Post(() =>
            {
                if (_kind == AdKind.RewardedVideo)
                {
                    OnAdRewarded?.Invoke(this, EventArgs.Empty);
                }
                OnAdClosed?.Invoke(this, EventArgs.Empty);
            });
        }
    }
}
