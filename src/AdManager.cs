/*
 * Runs the game's ads as a singleton component that owns one rewarded video unit, two interstitial
 * units and one banner unit. Awake sets the instance, calls Init to create the units and attach
 * their event handlers, then preloads the video and both interstitials. An interstitial is shown
 * only when a game count or the seconds since the last one pass their limits; both counters start
 * again after each show. A finished rewarded video sends a success message through MessageHandler,
 * and a closed video loads the next one.
 */
using System;
using AdSdk;
using Scripts.Core.Message;
using UnityEngine;

public class AdManager : MonoBehaviour
{
	/// <summary>
	/// Set by Awake, so GetInstance returns null until an AdManager has woken.
	/// </summary>
	private static AdManager instance = null;

	private int _reliveTime;

	private bool _hasRemovedAd;

	/// <summary>
	/// Seconds since the last interstitial: Update adds each frame's deltaTime and ShowInterstitial
	/// sets it back to 0.
	/// </summary>
	private float _lastAdInterval;

	/// <summary>
	/// Games since the last interstitial; in this class it is only written through the
	/// LastAdGameInterval setter and cleared by ShowInterstitial.
	/// </summary>
	private int _lastAdGameInterval;

	private int _gameInterval = 3;

	private float _timeInterval = 60f;

	private bool _bannerEnable = true;

	private AdUnit _video, _interstitial1, _interstitial2, _banner;

	public int GameInterval
	{
		get
		{
			return _gameInterval;
		}
		set
		{
			_gameInterval = value;
		}
	}

	public float TimeInterval
	{
		get
		{
			return _timeInterval;
		}
		set
		{
			_timeInterval = value;
		}
	}

	public bool BannerEnable
	{
		get
		{
			return _bannerEnable;
		}
		set
		{
			_bannerEnable = value;
		}
	}

	public int ReliveTime
	{
		get
		{
			return _reliveTime;
		}
		set
		{
			_reliveTime = value;
		}
	}

	public bool HasRemovedAd
	{
		get
		{
			return _hasRemovedAd;
		}
		set
		{
			_hasRemovedAd = value;
		}
	}

	public int LastAdGameInterval
	{
		get
		{
			return _lastAdGameInterval;
		}
		set
		{
			_lastAdGameInterval = value;
		}
	}

	private void Start()
	{
	}

	/// <summary>
	/// The AdUnit fields stay null until this runs, so every Request, Show and IsLoaded call must
	/// come after Awake. Both interstitials share the same loaded and closed handlers.
	/// </summary>
	private void Init()
	{
		_video = new AdUnit(AdKind.RewardedVideo);
		_video.OnAdLoaded += HandleRewardBasedVideoLoaded;
		_video.OnAdOpening += HandleRewardBasedVideoOpened;
		_video.OnAdStarted += HandleRewardBasedVideoStarted;
		_video.OnAdRewarded += HandleRewardBasedVideoRewarded;
		_video.OnAdClosed += HandleRewardBasedVideoClosed;
		_interstitial1 = new AdUnit(AdKind.Interstitial);
		_interstitial1.OnAdLoaded += HandleOnAdLoaded;
		_interstitial1.OnAdClosed += HandleOnAdClosed;
		_interstitial2 = new AdUnit(AdKind.Interstitial);
		_interstitial2.OnAdLoaded += HandleOnAdLoaded;
		_interstitial2.OnAdClosed += HandleOnAdClosed;
		_banner = new AdUnit(AdKind.Banner);
		_banner.OnAdLoaded += HandleAdLoaded;
		_banner.OnAdClosed += HandleAdClosed;
		_banner.OnAdLeavingApplication += HandleAdLeftApplication;
	}

	private void Update()
	{
		_lastAdInterval += Time.deltaTime;
	}

	public void RequestVideoAd()
	{
		_video.Load();
	}

	public bool IsRewardVideoAdsAvaliable()
	{
		return _video.IsLoaded();
	}

	public void ShowVideoAd()
	{
		_video.Show();
	}

	public static AdManager GetInstance()
	{
		return instance;
	}

	private void Awake()
	{
		// A second instance only logs the error; it still replaces the stored instance and loads
		// its own ads.
		if (instance)
		{
			Debug.LogError("Constructor twice!!!");
		}
		instance = this;
		Init();
		// Preloading here lets IsRewardVideoAdsAvaliable and ShowInterstitial find loaded ads
		// later. The banner is not preloaded; RequestBanner loads it.
		GetInstance().RequestVideoAd();
		GetInstance().RequestInterstitial1();
		GetInstance().RequestInterstitial2();
	}

	public void HandleRewardBasedVideoLoaded(object sender, EventArgs args)
	{
		MonoBehaviour.print("torlatia ads:HandleRewardBasedVideoLoaded event received");
		Debug.Log("torlatia ads: HandleRewardBasedVideoLoaded");
	}

	public void HandleRewardBasedVideoOpened(object sender, EventArgs args)
	{
		MonoBehaviour.print("torlatia ads:HandleRewardBasedVideoOpened event received");
		Debug.Log("torlatia ads: HandleRewardBasedVideoOpened");
	}

	public void HandleRewardBasedVideoStarted(object sender, EventArgs args)
	{
		MonoBehaviour.print("torlatia ads:HandleRewardBasedVideoStarted event received");
		Debug.Log("torlatia ads: HandleRewardBasedVideoStarted");
	}

	public void HandleRewardBasedVideoRewarded(object sender, EventArgs args)
	{
		// UISkinNode sets CurrentVideoSkinId when it starts a skin video (UISkin clears it); any other video is the revive's.
		MessageHandler.Instance.notify(SkinManager.Instance.CurrentVideoSkinId != -1 ? Messages.WATCH_VIDEO_SKIN_SUCCESS : Messages.REWARD_AD_SUCCESS);
	}

	public void HandleRewardBasedVideoClosed(object sender, EventArgs args)
	{
		// Loading again on close keeps a video ready for the next request.
		RequestVideoAd();
	}

	public bool IsInterstitial1Avaliable()
	{
		return _interstitial1.IsLoaded();
	}

	public bool IsInterstitial2Avaliable()
	{
		return _interstitial2.IsLoaded();
	}

	/// <summary>
	/// The game test uses &gt;= and the time test uses &gt;. With defaults 3 and 60: 3 games after
	/// 10 seconds gives true, 1 game after 61 seconds gives true, and 2 games after exactly 60
	/// seconds gives false.
	/// </summary>
	public bool NeedShowInterstitial()
	{
		return _lastAdGameInterval >= _gameInterval || _lastAdInterval > _timeInterval;
	}

	public bool ShowInterstitial()
	{
		// A refusal leaves both counters as they are, so the ad stays due for the next call.
		if (_hasRemovedAd || !NeedShowInterstitial() || !(IsInterstitial1Avaliable() || IsInterstitial2Avaliable()))
		{
			return false;
		}
		// The first unit is chosen whenever it is loaded. Calling Load right after Show starts
		// loading the next ad on the unit that was used.
		AdUnit ad = IsInterstitial1Avaliable() ? _interstitial1 : _interstitial2;
		ad.Show();
		ad.Load();
		// The game count and the seconds are counted again from this ad.
		_lastAdGameInterval = 0;
		_lastAdInterval = 0;
		return true;
	}

	public void RequestInterstitial1()
	{
		_interstitial1.Load();
	}

	public void RequestInterstitial2()
	{
		_interstitial2.Load();
	}

	public void HandleOnAdLoaded(object sender, EventArgs args)
	{
		MonoBehaviour.print("torlatia ads:HandleAdLoaded event received");
		Debug.Log("torlatia ads inter: HandleOnAdLoaded");
	}

	public void HandleOnAdClosed(object sender, EventArgs args)
	{
		MonoBehaviour.print("torlatia ads:HandleAdClosed event received");
		// The background music is stopped and played again after an interstitial closes.
		SoundManager.GetInstance().StopBgmAudio();
		SoundManager.GetInstance().PlayBgmAudio();
		Debug.Log("torlatia ads inter: HandleOnAdClosed");
	}

	public void RequestBanner()
	{
		// When the banner is allowed, Load and Show are both called on each request.
		if (!_hasRemovedAd && _bannerEnable)
		{
			_banner.Load();
			_banner.Show();
		}
	}

	public void HandleAdLoaded(object sender, EventArgs args)
	{
		MonoBehaviour.print("HandleAdLoaded event received");
	}

	public void HandleAdClosed(object sender, EventArgs args)
	{
		MonoBehaviour.print("HandleAdClosed event received");
	}

	public void HandleAdLeftApplication(object sender, EventArgs args)
	{
	}
}
