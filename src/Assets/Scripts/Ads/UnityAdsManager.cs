/*
 * Shows full-screen automatic ads and rewarded ads through either Unity Ads or AppLovin. The
 * network is chosen by a remote-settings flag that arrives after Start. A public show call starts
 * a coroutine that raises the processing screen, adds the caller's callback to one of two
 * multicast events and checks the placement state. If the state is Waiting, the coroutine polls
 * readiness every frame until a timeout. Results arrive later, from the Unity Ads result callback
 * or from AppLovin event strings, and the handlers invoke the event once and then set it to null.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using DesignPattern;
using UnityEngine;
using UnityEngine.Advertisements;

public class UnityAdsManager : PersistentSingleton<UnityAdsManager>
{
	#region Fields

	private const string REVIVE_AD_PLACEMENT = "rewardedRevive";
	private const string BOOST_AD_PLACEMENT = "rewardedBoost";
	private const string APPLOVIN_AD_PLACEMENT_ANDROID = "YOUR_APPLOVIN_INTERSTITIAL_ZONE_ID_ANDROID";
	private const string APPLOVIN_REWARDED_AD_PLACEMENT_ANDROID = "YOUR_APPLOVIN_REWARDED_ZONE_ID_ANDROID";
	private const string APPLOVIN_AD_PLACEMENT_IOS = "YOUR_APPLOVIN_INTERSTITIAL_ZONE_ID_IOS";
	private const string APPLOVIN_REWARDED_AD_PLACEMENT_IOS = "YOUR_APPLOVIN_REWARDED_ZONE_ID_IOS";

	/// <summary>
	/// Stays false until HandleRemoteSettings reads the remote flag, so any ad requested before
	/// remote settings complete goes through Unity Ads.
	/// </summary>
	private bool useApplovin;
	private bool applovinNormalLoaded = true;
	private bool applovinRewardedLoaded;

	[HideInInspector]
	public int LastAdGameCount;

	/// <summary>
	/// Subscribers for rewarded (UnlockStack) results. HandleRewardedResult sets this to null after
	/// delivering a result, so each callback fires once per show.
	/// </summary>
	public UnityAdsEventHandler OnRewardedAdResult;
	/// <summary>
	/// Subscribers for automatic-ad results, cleared the same way by HandleRegularResult.
	/// </summary>
	public UnityAdsEventHandler OnRestartAdResult;
    
	/// <summary>
	/// Snapshot of the debug no-connection switch, taken at start and left false in non-debug
	/// builds. GetPlacementState uses it to tell a switch that was on from launch apart from one
	/// turned on later.
	/// </summary>
	private bool initialSimulateNoConnection;

	/// <summary>
	/// These flags are kept by onAppLovinEventReceived. rewardedApproved decides whether the
	/// rewarded close event reports Finished or Failed.
	/// </summary>
	private bool rewardedShown;
	private bool rewardedHidden;
	private bool rewardedApproved;

	#endregion //Fields


	#region Life Cycle

	private void Start()
	{
		// Subscribing before ForceUpdate makes sure the completion of this very fetch reaches
		// HandleRemoteSettings.
		RemoteSettings.Completed += HandleRemoteSettings;
		RemoteSettings.ForceUpdate();

		if (Debug.isDebugBuild)
		{
			initialSimulateNoConnection = GameManager.Instance.SimulateNoConnection;
		}
	}

	#endregion //Life cycle


	#region Public API

	/// <summary>
	/// The automatic ad is gated on SaveManager.AdShouldBeShown. When no ad is due, the callback
	/// runs synchronously with Failed and Waiting, and no processing screen is shown.
	/// </summary>
	public void ShowAutomaticAdWhenReady(UnityAdsEventHandler callback)
	{
		if (SaveManager.Instance.AdShouldBeShown)
		{
			// The automatic path waits only half a second, against the two-second default for
			// rewarded ads.
			StartCoroutine(C_ShowAutomaticAdWhenReady(callback, 0.5f));
		}
		else
		{
			callback(ShowResult.Failed, AdType.Automatic, PlacementState.Waiting);
		}
	}

	/// <summary>
	/// The timeout is counted in unscaled seconds. Code before the coroutine's first yield runs
	/// inside StartCoroutine, so when the state is not Waiting the callback or the show happens
	/// before this method returns.
	/// </summary>
	public void ShowAdWhenReady(AdType adType, UnityAdsEventHandler callback, float timeout = 2f)
	{
		StartCoroutine(C_ShowRewardedAdWhenReady(adType, callback, timeout));
	}

	#endregion //Public API


	#region Private API

	private IEnumerator C_ShowAutomaticAdWhenReady(UnityAdsEventHandler callback, float timeout = 2f)
	{
		var adType = AdType.Automatic;
		ScreenManager.GetScreen<ProcessingScreen>().Show();
		//adType only because developer might want to add some logic about it

		Debug.Log("Trying to show an ad...");

		// The callback joins the event before the switch, so every branch can report through it.
		OnRestartAdResult += callback;

		Debug.Log("PlacementState = " + GetPlacementState(adType));

		switch (GetPlacementState(adType))
		{
			case PlacementState.Ready:
				Debug.Log("Ad loaded: PlacementState = " + GetPlacementState(adType));
				ShowAd(adType);
				break;

			case PlacementState.Waiting:
				//while ad is not ready or token is disabled (to put it in sim mode)
				while (!IsReady() || PersistentSingleton<GameManager>.Instance.SimulateNoConnection)
				{
					// Unscaled time keeps the countdown running while Time.timeScale is zero. For
					// example, 0.5 s at 60 fps gives about 30 polled frames. With simulation on,
					// the loop can only end by timeout.
					timeout -= Time.unscaledDeltaTime;

					if (timeout <= 0f)
					{
						Debug.Log("Ad timeout: PlacementState = " + GetPlacementState(adType));
						//force finish
						if (OnRestartAdResult != null)
						{
							// The event is invoked for every current subscriber, but only this
							// caller's callback is removed afterwards.
							OnRestartAdResult(ShowResult.Failed, adType, GetPlacementState(adType));
							OnRestartAdResult -= callback;
						}
						if (useApplovin)
						{
							// A fresh interstitial preload is requested so a later attempt has a
							// chance of being ready.
							AppLovin.PreloadInterstitial(GetAppLovinPlacement(AdType.Automatic));
						}
                        ScreenManager.GetScreen<ProcessingScreen>().Kill();
						yield break;
					}

					yield return null;
				}

				Debug.Log("Ad loaded: PlacementState = " + GetPlacementState(adType));
				// The result arrives later through HandleRegularResult, either from the Unity Ads
				// callback or from the AppLovin hidden event.
				ShowAd(adType);
				break;

			// NotAvailable and any other state fail at once, without waiting.
			default:
                if (OnRestartAdResult != null)
				{
                    OnRestartAdResult (ShowResult.Failed, adType, GetPlacementState (adType));
                    OnRestartAdResult -= callback;
                }
				if (useApplovin)
				{
					AppLovin.PreloadInterstitial(GetAppLovinPlacement(AdType.Automatic));
				}
				break;
		}
	}

	private IEnumerator C_ShowRewardedAdWhenReady(AdType adType, UnityAdsEventHandler callback, float timeout = 2f)
	{
		ScreenManager.GetScreen<ProcessingScreen>().Show();
		OnRewardedAdResult += callback;
		// When AppLovin is active, IsReady ignores this value and checks the rewarded zone
		// instead.
		var adPlacement = GetPlacement(adType);

		switch (GetPlacementState(adType))
		{
			case PlacementState.Ready:
				ShowAd(adType);
				break;

			case PlacementState.Waiting:
				while (!IsReady(adPlacement) || PersistentSingleton<GameManager>.Instance.SimulateNoConnection)
				{
					timeout -= Time.unscaledDeltaTime;

					if (timeout <= 0f)
					{
						//force unlock
						if (OnRewardedAdResult != null)
						{
							OnRewardedAdResult(ShowResult.Failed, adType, GetPlacementState(adType));
						}
						OnRewardedAdResult -= callback;
						ShowPromo();
                        ScreenManager.GetScreen<ProcessingScreen>().Kill();
						yield break;
					}
					yield return null;
				}
				ShowAd(adType);
				break;

			default:
				if (OnRewardedAdResult != null)
				{
					OnRewardedAdResult(ShowResult.Failed, adType, GetPlacementState(adType));
				}
				OnRewardedAdResult -= callback;
				ShowPromo();
				ScreenManager.GetScreen<ProcessingScreen>().Kill();
				break;
		}
	}

	/// <summary>
	/// Checks the debug simulation first, then AppLovin when it is active, then Unity Ads. Ad types
	/// other than Automatic and UnlockStack give NotAvailable. For example, simulation turned on
	/// mid-session gives Waiting, so the coroutines poll and time out instead of failing at once.
	/// </summary>
	private PlacementState GetPlacementState(AdType adType)
	{
		if (PersistentSingleton<GameManager>.Instance.SimulateNoConnection)
		{
			return initialSimulateNoConnection ? PlacementState.NotAvailable : PlacementState.Waiting;
		}

		if (useApplovin)
		{
			switch (adType)
			{
				case AdType.Automatic:
					return ApplovinAdsHelper.GetPlacementState();
				case AdType.UnlockStack:
					return ApplovinAdsHelper.GetRewardedPlacementState(GetAppLovinPlacement(adType));
			}
		}

		switch (adType)
		{
			case AdType.Automatic:
				return Advertisement.GetPlacementState(GetPlacement(adType));

			case AdType.UnlockStack:
				return Advertisement.GetPlacementState(GetPlacement(adType));
		}
		return PlacementState.NotAvailable;
	}

	/// <summary>
	/// The ad counter is updated right after the show request, before any result is known. It is
	/// also updated when ShowRewardedAd finds the placement not ready.
	/// </summary>
	private void ShowAd(AdType adType)
	{
		switch (adType)
		{
			case AdType.Automatic:
				ShowRegularAd();
				break;
			case AdType.UnlockStack:
				ShowRewardedAd(adType);
				break;
		}

		UpdateAdData();
    }

    private void ShowRegularAd()
	{
		if (useApplovin)
		{
			Debug.Log("Trying to show interstitial");
			AppLovin.ShowInterstitialForZoneId(GetAppLovinPlacement(AdType.Automatic));
		}
		else
		{
			Advertisement.Show(new ShowOptions { resultCallback = HandleRegularResult });
		}
	}

	private string GetAppLovinPlacement(AdType adType)
	{
		string placement = "default";
		switch (adType)
		{
			case AdType.Automatic:
				placement = APPLOVIN_AD_PLACEMENT_ANDROID;
				break;
			case AdType.UnlockStack:
				placement = APPLOVIN_REWARDED_AD_PLACEMENT_ANDROID;
				break;
			default:
				break;
		}
		return placement;
	}

	/// <summary>
	/// Returns the Unity Ads placement id. When AppLovin is active it uses the class constants,
	/// otherwise the ids from GameManager's SocialSettings. Other ad types give "default".
	/// </summary>
	private string GetPlacement(AdType adType)
	{
		string placement = "default";
		if (useApplovin)
		{
			switch (adType)
			{
				case AdType.Automatic:
					placement = BOOST_AD_PLACEMENT;
					break;
				case AdType.UnlockStack:
					placement = REVIVE_AD_PLACEMENT;
					break;
				default:
					break;
			}
		}
		else
		{
			switch (adType)
			{
				case AdType.Automatic:
					placement = GameManager.Instance.SocialSettings.AdPlacementAutomatic;
					break;
				case AdType.UnlockStack:
					placement = GameManager.Instance.SocialSettings.AdPlacementUnlockStack;
					break;
				default:
					break;

			}
		}
		return placement;
	}

	/// <summary>
	/// Swaps in the AppLovin zone when that network is active. If the placement is not ready,
	/// Failed is reported synchronously through HandleRewardedResult.
	/// </summary>
	private void ShowRewardedAd(AdType adType)
	{
		var placement = GetPlacement(adType);
		if (useApplovin)
		{
			placement = GetAppLovinPlacement(adType);
		}

		if (IsReady(placement))
		{
			if (useApplovin)
			{
				AppLovin.ShowRewardedInterstitialForZoneId(placement);
				Debug.Log("Trying to show Rewarded");
			}
			else
			{
				Advertisement.Show(placement, new ShowOptions { resultCallback = HandleRewardedResult });
			}
		}
		else
		{
			HandleRewardedResult(ShowResult.Failed);
		}
	}

	private void UpdateAdData()
	{
		SaveManager.Instance.UpdateAdCounter();
	}

	/// <summary>
	/// This is the single exit for rewarded results from both networks. It removes the processing
	/// screen, shows the promo for Skipped or Failed, and invokes and then clears
	/// OnRewardedAdResult. A second result for the same ad, such as REWARDREJECTED followed by
	/// HIDDENREWARDED, finds the event null and only repeats the screen removal and the promo.
	/// </summary>
	private void HandleRewardedResult(ShowResult result)
    {
		ScreenManager.GetScreen<ProcessingScreen>().Kill();

		switch (result)
		{
			case ShowResult.Finished:
				break;

			case ShowResult.Skipped:
			case ShowResult.Failed:
				ShowPromo();
				break;
		}

		if (OnRewardedAdResult != null)
		{
			// The reported state comes from Unity Ads even when AppLovin served the ad.
			OnRewardedAdResult(result, AdType.UnlockStack, Advertisement.GetPlacementState(GetPlacement(AdType.UnlockStack)));
			OnRewardedAdResult = null;
		}
    }

	/// <summary>
	/// Delivers automatic-ad results and clears OnRestartAdResult. The state passed along is that
	/// of the Unity Ads default placement.
	/// </summary>
	private void HandleRegularResult(ShowResult result)
    {
		if (OnRestartAdResult != null)
		{
			OnRestartAdResult(result, AdType.Automatic, Advertisement.GetPlacementState());
			OnRestartAdResult = null;
		}
    }

    /// <summary>
    /// Treats the hidden screen as a completed rewarded ad.
    /// </summary>
    private void UnityAdsManager_ScreenHidden()
	{
		HandleRewardedResult(ShowResult.Finished);
	}

	/// <summary>
	/// For the automatic ad, readiness means a preloaded AppLovin interstitial or a ready Unity Ads
	/// default placement.
	/// </summary>
	private bool IsReady()
	{
		if (useApplovin)
		{
			return AppLovin.HasPreloadedInterstitial(GetAppLovinPlacement(AdType.Automatic));
		}

		return Advertisement.IsReady();
	}

	private bool IsReady(string placement)
	{
		if (useApplovin)
		{
			Debug.Log("AppLovin.IsIncentInterstitialReady");
			return AppLovin.IsIncentInterstitialReady(GetAppLovinPlacement(AdType.UnlockStack));
		}
		return Advertisement.IsReady(placement);
	}

	/// <summary>
	/// Only logs here. It is called by the rewarded failure paths above.
	/// </summary>
	public void ShowPromo()
	{
		Debug.Log("Showing PromoScreen");
	}

	#endregion //Private API

	#region Applovin Callbacks

	/// <summary>
	/// Receives AppLovin events as strings through the listener registered in ActivateApplovin.
	/// Most checks use Contains, so the else-if order decides which branch takes a string holding
	/// several tokens. The interstitial load failure needs an exact match.
	/// </summary>
	private void onAppLovinEventReceived(string ev)
	{
		Debug.Log("event cought " + ev);

		// Is called when an ad opens - * Will not be called if user clicks a video ad *

		if (ev.Contains("DISPLAYEDINTER"))
		{
			Debug.Log("Ad shown");
		}

		// Is called when an ad closes (by either skipping or completing the video) - * Will not be called if user clicks a video ad *

		else if (ev.Contains("HIDDENINTER"))
		{
			AppLovin.PreloadInterstitial(GetAppLovinPlacement(AdType.Automatic));
			Debug.Log("Ad closed");
			HandleRegularResult(ShowResult.Finished);
		}

		// Is called when an Interstitial has loaded

		else if (ev.Contains("LOADEDINTER"))
		{
			applovinNormalLoaded = true;
			Debug.Log("Ad loaded");
		}

		// Is called when an Interstitial has failed to load

		else if (ev.Equals("LOADINTERFAILED"))
		{
			applovinNormalLoaded = false;

			Debug.Log("Ad load failed");
		}

		// Is called when an Incentivized Interstitial Ad is opened. Can indicate the ad source if desired. - * Will not be called if user clicks a video ad *

		else if (ev.Contains("DISPLAYEDREWARDED"))
		{
			// Clearing approval when a rewarded ad opens keeps an approval from an earlier ad from
			// counting for this one.
			rewardedShown = true;
			rewardedHidden = false;
			rewardedApproved = false;
			Debug.Log("Rewarded Ad shown");
		}

		// Is called when a reward has been successfully validated by AppLovin ("approved") - String (reward name), Double (amount rewarded)


		else if (ev.Contains("REWARDAPPROVEDINFO"))
		{
			rewardedApproved = true;
		}
		else if (ev.Contains("REWARDREJECTED"))
		{
			rewardedApproved = false;
			// Rejection reports Failed only while a rewarded ad is marked as showing.
			if (rewardedShown)
			{
				HandleRewardedResult(ShowResult.Failed);
			}
		}
		else if (ev.Contains("REWARDTIMEOUT"))
		{
			rewardedApproved = false;
			if (rewardedShown)
			{
				HandleRewardedResult(ShowResult.Failed);
			}
		}

		// Is called when an Incentivized Interstitial Ad has loaded

		else if (ev.Contains("LOADEDREWARDED"))
		{
			applovinRewardedLoaded = true;
		}

		// Is called when an Incentivized Interstitial Ad has failed to load

		else if (ev.Contains("LOADREWARDEDFAILED"))
		{
			applovinRewardedLoaded = false;
		}

		// Is called when a rewarded video is closed early

		else if (ev.Contains("USERCLOSEDEARLY"))
		{
			rewardedApproved = false;
		}

		// Is called when an incentivized video ad closes (either by user skipping or the video has completed)

		else if (ev.Contains("HIDDENREWARDED"))
		{
			// The next rewarded ad is requested before reporting. The reward counts only if
			// REWARDAPPROVEDINFO arrived between the open and close events.
			AppLovin.LoadRewardedInterstitial(GetAppLovinPlacement(AdType.UnlockStack));
			rewardedShown = false;
			rewardedHidden = true;
			if (rewardedApproved)
			{
				HandleRewardedResult(ShowResult.Finished);
			}
			else
			{
				HandleRewardedResult(ShowResult.Failed);
			}
			Debug.Log("HIDDENREWARDED " + rewardedApproved);
		}
	}
	#endregion //Applovin Callbacks

	private void LogState()
	{
		if (useApplovin)
		{
			Debug.Log("Ads ready: " + AppLovin.HasPreloadedInterstitial());
		}
		else
		{
			Debug.Log("Ads initialized: " + Advertisement.isInitialized);
			Debug.Log("Ads ready: " + Advertisement.IsReady());
		}
	}

	/// <summary>
	/// Initializes the helper and registers this GameObject by name as the AppLovin listener. It
	/// then starts loading both ad kinds, so the IsReady checks can succeed.
	/// </summary>
	private void ActivateApplovin()
	{
		ApplovinAdsHelper.Initialize();

		AppLovin.SetUnityAdListener(gameObject.name);
		AppLovin.LoadRewardedInterstitial(GetAppLovinPlacement(AdType.UnlockStack));
        AppLovin.PreloadInterstitial(GetAppLovinPlacement(AdType.Automatic));
	}

	/// <summary>
	/// Runs on every remote-settings completion. The flag falls back to false when the key is
	/// missing, and AppLovin is activated whatever the flag says.
	/// </summary>
	private void HandleRemoteSettings(bool wasUpdatedFromServer, bool settingsChanged, int serverResponse)
	{
		useApplovin = RemoteSettings.GetBool("uselovin_droid", false);
		Debug.Log("<color=orange>Handle Remote Settings </color>" + useApplovin + " " + wasUpdatedFromServer + " " + settingsChanged + " " + serverResponse);
		ActivateApplovin();
	}
}
