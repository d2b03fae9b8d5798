using GoogleMobileAds.Api;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class GoogleMobileAdsDemoScript : MonoBehaviour
{
	public static string keyAdsAppearTime = "ads_appear_time_next";
	private BannerView bannerView;
	private InterstitialAd interstitial;
	private RewardBasedVideoAd rewardAds;
	private bool rewardBasedEventHandlersSet;
	public TypeOfRewardAds typeOfRewardAds;
	public bool isViewingRewardAd = false;
	public bool didReceiveReward = false;

	public int numHatsRewarded;
	public System.Action callBackInterstitial;
	public Action<bool> onRewardVideoWatched;
	public static GoogleMobileAdsDemoScript instance = null;

	public AllInOneMainThreadDispatcher mainThreadDispatcher;
	public delegate void UpdateRATempTimeDelegate(TimeSpan timeSpan);
	public delegate void StopUpdateRATempTimeDelegate();
	public UpdateRATempTimeDelegate myUpdateRATempTimeDelegate;
	public StopUpdateRATempTimeDelegate myStopUpdateRATempTimeDelegate;
	public System.TimeSpan currentTimeSpan;

	private bool isRewardAdsLoading = false;

	void Awake()
	{
		//Let this object being non-destructible
		DontDestroyOnLoad(this);
	}

	// Use this for initialization
	void Start()
	{
		instance = this;
		#if UNITY_IPHONE
		        MobileAds.SetiOSAppPauseOnBackground(true);
		#endif

		// Initialize the Google Mobile Ads SDK.
		MobileAds.Initialize(VersionConfig.KEY_ADMOB_APP_ID);

		NotificationCenter center = NotificationCenter.DefaultCenter;
		NotificationCenter.DefaultCenter.AddObserver(this, GlobalServices.UpdateNotificationID);

		// Check and Request rewared.
		RequestRewardAds();

		Invoke("UpdateWithNewGameData", 5f);
	}

	void OnDestroy()
	{
		if (NotificationCenter.DefaultCenter)
		{
			NotificationCenter.DefaultCenter.RemoveObserver(this, GlobalServices.UpdateNotificationID);
		}
	}

	public void StartAdmob()
	{
		Utilities.Log("StartAdmob");
		RequestBanner(true);
		RequestInterstitial();
	}

	public void RemoveAd(bool saveCloud)
	{
		Utilities.Log("RemoveAd");

		RemoveAllBanners();

		GameData gameData = GameData.GetSharedGamedata();
		gameData.isAdmobEnable = false;
		gameData.isAdmobEnableTemp = false;

		if (IsInvoking("UpdateCountdown"))
		{
			CancelInvoke("UpdateCountdown");
		}

		PlayerPrefs.DeleteKey(keyAdsAppearTime);
	}

	public void RemoveAdsSubscription()
	{
		Utilities.Log("RemoveAdsSubscription");

		RemoveAllBanners();

		GameData.GetSharedGamedata().isAdmobEnableTemp = true;

		if (IsInvoking("UpdateCountdown"))
		{
			CancelInvoke("UpdateCountdown");
		}

		PlayerPrefs.DeleteKey(keyAdsAppearTime);
	}

	public void RemoveAllBanners()
	{
		if (bannerView != null)
		{
			bannerView.Hide();
			bannerView.Destroy();
			bannerView = null;
			Utilities.Log("bannerView.Destroy");
		}

		if (interstitial != null)
		{
			interstitial.Destroy();
			interstitial = null;
			Utilities.Log("interstitial.Destroy");
		}
	}

	public bool IsAdsDisableTemp()
	{
		return !GameData.GetSharedGamedata().isAdmobEnableTemp;
	}

	public bool IsAdsDisableExpired()
	{
		TimeSpan timeSpan = GetAdsAppearCountdown();
		if (timeSpan.TotalMinutes > 0 && timeSpan.TotalMinutes <= FirebaseRemoteConfig.removeAdsTempTime * 1f)
		{
			return false;
		}
		return true;
	}

	public TimeSpan GetAdsAppearCountdown()
	{
		if (!PlayerPrefs.HasKey(keyAdsAppearTime))
		{
			return new TimeSpan(0);
		}

		DateTime timeStart = DateTime.FromBinary(Convert.ToInt64(PlayerPrefs.GetString(keyAdsAppearTime)));
		TimeSpan timeSpan = timeStart - DateTime.Now;
		return timeSpan;
	}

	public void DisableAds()
	{
		DateTime timeAppear = DateTime.Now.Add(new TimeSpan(0, FirebaseRemoteConfig.removeAdsTempTime, 0));
		PlayerPrefs.SetString(keyAdsAppearTime, timeAppear.ToBinary().ToString());

		GameData.GetSharedGamedata().isAdmobEnableTemp = false;

		// Remove all banners
		RemoveAllBanners();

		// Start schedule
		if (!IsInvoking("UpdateCountdown"))
		{
			InvokeRepeating("UpdateCountdown", 0f, 1f);
		}
	}

	public void EnableAds()
	{
		Utilities.Log("EnableAds");

		GameData.GetSharedGamedata().isAdmobEnableTemp = true;
		PlayerPrefs.DeleteKey(keyAdsAppearTime);

		StartAdmob();
	}

	void UpdateCountdown()
	{
		TimeSpan timeSpan = instance.GetAdsAppearCountdown();

		if (timeSpan.TotalSeconds > 0 && timeSpan.TotalSeconds <= FirebaseRemoteConfig.removeAdsTempTime * 60)
		{
			currentTimeSpan = timeSpan;
			if (myUpdateRATempTimeDelegate != null)
			{
				myUpdateRATempTimeDelegate(timeSpan);
			}
		}
		else
		{
			EnableAds();	

			if(myStopUpdateRATempTimeDelegate != null)
			{
				myStopUpdateRATempTimeDelegate();
			}
			if (IsInvoking("UpdateCountdown"))
			{
				CancelInvoke("UpdateCountdown");
			}
		}
	}

	void UpdateWithNewGameData()
	{
		Utilities.Log("UpdateWithNewGameData ");

		GameData gameData = GameData.GetSharedGamedata();

		if (!gameData.isAdmobEnable)
		{
			return;
		}

		if (VersionConfig.SUBSCRIPTION && SubscriptionChecker.anySubscription)
		{
			return;
		}

		if (!gameData.isAdmobEnableTemp)
		{
			if (!IsAdsDisableExpired())
			{
				if (!IsInvoking("UpdateCountdown"))
				{
					InvokeRepeating("UpdateCountdown", 0f, 1f);
				}

				return;
			}
			else
			{
				gameData.isAdmobEnableTemp = true;
			}
		}

		StartAdmob();
	}

	void OnGUI()
	{
	}

	public void RequestBanner(bool forceRequest = false)
	{
		Utilities.Log("RequestBannerNew");

		#if UNITY_EDITOR
		string adUnitId = VersionConfig.KEY_ADS_BANNER;
		#elif UNITY_ANDROID
           	string adUnitId = VersionConfig.KEY_ADS_BANNER;
		#elif UNITY_IPHONE
		                string adUnitId = VersionConfig.KEY_ADS_BANNER;
		#else
		                string adUnitId = VersionConfig.KEY_ADS_BANNER;
		#endif

		if (bannerView == null)
		{
			AdSize adSize = Utilities.IsTablet() ? AdSize.SmartBanner : AdSize.Banner;
			bannerView = new BannerView(adUnitId, adSize, AdPosition.Bottom);

			// Register for ad events, once for the banner.
			bannerView.OnAdLoaded += this.HandleAdLoaded;
			bannerView.OnAdFailedToLoad += this.HandleAdFailedToLoad;
			bannerView.OnAdClosed += this.HandleAdClosed;
			bannerView.OnAdLeavingApplication += this.HandleAdLeftApplication;
		}

		// Load a banner ad.
		bannerView.LoadAd(createAdRequest());
	}

	private AdRequest createAdRequest()
	{
		return new AdRequest.Builder().Build();
	}

	public void HandleAdLoaded(object sender, EventArgs args)
	{

	}

	public void HandleAdFailedToLoad(object sender, AdFailedToLoadEventArgs args)
	{

	}

	public void HandleAdOpened(object sender, EventArgs args)
	{

	}

	void HandleAdClosing(object sender, EventArgs args)
	{

	}

	public void HandleAdClosed(object sender, EventArgs args)
	{
	}

	public void HandleAdLeftApplication(object sender, EventArgs args)
	{
		GlobalServices.shareInstance.canShowInterstitial = false;

		FirebaseTracker.CountBannerClicked();
	}

	// Interstitial
	private void RequestInterstitial()
	{
		#if UNITY_EDITOR
		string adUnitId = VersionConfig.KEY_ADS_INTERSTITIAL;
		#elif UNITY_ANDROID
		string adUnitId = VersionConfig.KEY_ADS_INTERSTITIAL;
		#elif UNITY_IPHONE
		string adUnitId = VersionConfig.KEY_ADS_INTERSTITIAL;
		#else
		string adUnitId =  VersionConfig.KEY_ADS_INTERSTITIAL;
		#endif

		// Clean up interstitial before using it
		if (interstitial != null)
		{
			interstitial.Destroy();
		}

		interstitial = new InterstitialAd(adUnitId);

		// Register for ad events.
		interstitial.OnAdLoaded += HandleInterstitialLoaded;
		interstitial.OnAdFailedToLoad += HandleInterstitialFailedToLoad;
		interstitial.OnAdClosed += HandleInterstitialClosed;
		interstitial.OnAdLeavingApplication += HandleInterstitialLeftApplication;

		// Load an interstitial ad.
		interstitial.LoadAd(createAdRequest());
	}

	public void HandleInterstitialLoaded(object sender, EventArgs args)
	{

	}

	public void HandleInterstitialFailedToLoad(object sender, AdFailedToLoadEventArgs args)
	{

	}

	public void HandleInterstitialOpened(object sender, EventArgs args)
	{
		FirebaseTracker.CountInterstitial();
	}

	void HandleInterstitialClosing(object sender, EventArgs args)
	{

	}

	public void HandleInterstitialClosed(object sender, EventArgs args)
	{
		Utilities.Log("HandleInterstitialClosed event received");

		// Request the next interstitial.
		RequestInterstitial();
		RequestBanner(false);

		// Don't show loading indicator again
		GlobalServices.shareInstance.canvasLoading.SetActive(false);
	}

	public void HandleInterstitialLeftApplication(object sender, EventArgs args)
	{
		Utilities.Log("HandleInterstitialLeftApplication event received");
		GlobalServices.shareInstance.canShowInterstitial = false;

		FirebaseTracker.CountInterstitialClicked();
	}

	public void ShowInterstitial()
	{
		if (interstitial != null && interstitial.IsLoaded())
		{
			StartCoroutine(ShowInterstitialDelay(0.2f));
			FirebaseTracker.CountInterstitial();
		}
		else
		{
			RequestInterstitial();
		}
	}

	IEnumerator ShowInterstitialDelay(float delay)
	{
		GlobalServices.shareInstance.canvasLoading.SetActive(true);
		yield return new WaitForSeconds(delay);
		try
		{
			interstitial.Show();
		}
		catch (Exception ex)
		{
			GlobalServices.shareInstance.canvasLoading.SetActive(false);
		}

		yield return null;
	}

	// Reward ads
	public void RequestRewardAds()
	{
		if (isRewardAdsLoading)
		{
			return;
		}

		isRewardAdsLoading = true;

		#if UNITY_EDITOR
		string adUnitIdRewardAds = VersionConfig.KEY_ADS_REWARD_NO_MOVES;
		#elif UNITY_ANDROID
		string adUnitIdRewardAds = VersionConfig.KEY_ADS_REWARD_NO_MOVES;
		#elif UNITY_IPHONE
		string adUnitIdRewardAds = VersionConfig.KEY_ADS_REWARD_NO_MOVES;
		#else
		string adUnitIdRewardAds = VersionConfig.KEY_ADS_REWARD_NO_MOVES;
		#endif

		rewardAds = RewardBasedVideoAd.Instance;
		AdRequest request = new AdRequest.Builder()
			.Build();
		rewardAds.LoadAd(request, adUnitIdRewardAds);

		if (!rewardBasedEventHandlersSet)
		{
			// Called when an ad request has successfully loaded.
			rewardAds.OnAdLoaded += HandleRewardBasedVideoLoaded;
			// Called when an ad request failed to load.
			rewardAds.OnAdFailedToLoad += HandleRewardBasedVideoFailedToLoad;
			// Called when an ad is shown.
			rewardAds.OnAdOpening += HandleRewardBasedVideoOpened;
			// Called when the ad starts to play.
			rewardAds.OnAdStarted += HandleRewardBasedVideoStarted;
			// Called when the user should be rewarded for watching a video.
			rewardAds.OnAdRewarded += HandleRewardBasedVideoRewarded;
			// Called when the ad is closed.
			rewardAds.OnAdClosed += HandleRewardBasedVideoClosed;
			// Called when the ad click caused the user to leave the application.
			rewardAds.OnAdLeavingApplication += HandleRewardBasedVideoLeftApplication;
			rewardBasedEventHandlersSet = true;
		}
	}

	public void ShowRewardAds(System.Action<bool> onRewardVideoWatched)
	{
		RewardBasedVideoAd rewardBasedVideo = RewardBasedVideoAd.Instance;

		if (rewardBasedVideo.IsLoaded())
		{
			this.onRewardVideoWatched = onRewardVideoWatched;
			rewardBasedVideo.Show();
			FirebaseTracker.CountReward();
		}
		else
		{
			RequestRewardAds();
		}
	}

	public void ShowRewardAdsQuest(TypeOfRewardAds _typeOfReward)
	{
		RewardBasedVideoAd rewardBasedVideo = RewardBasedVideoAd.Instance;

		if (rewardBasedVideo.IsLoaded())
		{
			typeOfRewardAds = _typeOfReward;
			// A quest video has no callback; one left by an earlier video must not run again.
			onRewardVideoWatched = null;
			rewardBasedVideo.Show();
		}
		else
		{
			RequestRewardAds();
		}
	}

	public bool IsRewardAdsLoaded()
	{
		RewardBasedVideoAd rewardBasedVideo = RewardBasedVideoAd.Instance;

		bool ads_is_loaded = rewardBasedVideo.IsLoaded();

		// Load again
		if (!ads_is_loaded)
		{
			RequestRewardAds();
		}

		return ads_is_loaded;
	}

	public IEnumerator WaitForNextvideoAds(Action callback)
	{
		RewardBasedVideoAd rewardBasedVideo = RewardBasedVideoAd.Instance;
		yield return new WaitUntil(() => rewardBasedVideo.IsLoaded());
		callback();

	}

	public void HandleRewardBasedVideoLoaded(object sender, EventArgs eventArgs)
	{
		Utilities.Log("HandleRewardBasedVideoLoaded");
		isRewardAdsLoading = false;
	}

	public void HandleRewardBasedVideoFailedToLoad(object sender, AdFailedToLoadEventArgs eventArgs)
	{
		Utilities.Log("HandleRewardBasedVideoFailedToLoad");
		isRewardAdsLoading = false;
		Utilities.Log(eventArgs.Message);
	}

	public void HandleRewardBasedVideoOpened(object sender, EventArgs eventArgs)
	{
		isViewingRewardAd = true;
		didReceiveReward = false;
		
		Utilities.Log("HandleRewardBasedVideoOpened");
	}

	public void HandleRewardBasedVideoStarted(object sender, EventArgs eventArgs)
	{
		Utilities.Log("HandleRewardBasedVideoStarted");
		isViewingRewardAd = true;
		didReceiveReward = false;
	}

	public void HandleRewardBasedVideoClosed(object sender, EventArgs eventArgs)
	{
		Utilities.Log("HandleRewardBasedVideoClosed");
		mainThreadDispatcher.Enqueue(() => 
		{
			if (onRewardVideoWatched != null)
				onRewardVideoWatched(didReceiveReward);
			isViewingRewardAd = false;
		});

		RequestRewardAds();
	}

	public void HandleRewardBasedVideoLeftApplication(object sender, EventArgs eventArgs)
	{
		Utilities.Log("HandleRewardBasedVideoLeftApplication");
		FirebaseTracker.CountRewardClicked();
	}

	public void HandleRewardBasedVideoRewarded(object sender, Reward args)
	{
		Utilities.Log("HandleRewardBasedVideoRewarded");
		GlobalServices.shareInstance.canShowInterstitial = false;

		didReceiveReward = true;
	}
}
