using System;
using UnityEngine;

/// <summary>
/// GetInstance returns whichever instance last ran Awake, or null before any Awake.
/// </summary>
public class AdManager : MonoBehaviour
{
	private static AdManager instance = null;

	private int _reliveTime;

	private bool _hasRemovedAd;

	private float _lastAdInterval;

	private int _lastAdGameInterval;

	private int _gameInterval = 3;

	private float _timeInterval = 60f;

	private bool _bannerEnable = true;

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

	private void Init()
	{
	}

	private void Update()
	{
		// Seconds accumulated every frame and compared with TimeInterval in NeedShowInterstitial.
		_lastAdInterval += Time.deltaTime;
	}

	public void RequestVideoAd()
	{
	}

	public bool IsRewardVideoAdsAvaliable()
	{
		return false;
	}

	public void ShowVideoAd()
	{
	}

	public static AdManager GetInstance()
	{
		return instance;
	}

	private void Awake()
	{
		// A second instance logs an error but still replaces the first as the singleton.
		if ((bool)instance)
		{
			Debug.LogError("Constructor twice!!!");
		}
		instance = this;
		Init();
		// These calls go to this instance, because it was assigned just above.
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

	public void HandleRewardBasedVideoClosed(object sender, EventArgs args)
	{
	}

	public bool IsInterstitial1Avaliable()
	{
		return false;
	}

	public bool IsInterstitial2Avaliable()
	{
		return false;
	}

	public bool NeedShowInterstitial()
	{
		// Either threshold is enough. The game count must reach GameInterval, or elapsed time must
		// exceed TimeInterval. With the defaults, that is 3 games or over 60 s.
		return _lastAdGameInterval >= _gameInterval || _lastAdInterval > _timeInterval;
	}

	public bool ShowInterstitial()
	{
		return false;
	}

	public void RequestInterstitial1()
	{
	}

	public void RequestInterstitial2()
	{
	}

	public void HandleOnAdLoaded(object sender, EventArgs args)
	{
		MonoBehaviour.print("torlatia ads:HandleAdLoaded event received");
		Debug.Log("torlatia ads inter: HandleOnAdLoaded");
	}

	public void HandleOnAdClosed(object sender, EventArgs args)
	{
		MonoBehaviour.print("torlatia ads:HandleAdClosed event received");
		// Background music is stopped and then started again after an interstitial closes.
		SoundManager.GetInstance().StopBgmAudio();
		SoundManager.GetInstance().PlayBgmAudio();
		Debug.Log("torlatia ads inter: HandleOnAdClosed");
	}

	public void RequestBanner()
	{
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
