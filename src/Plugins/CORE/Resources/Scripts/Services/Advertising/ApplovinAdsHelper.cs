/*
 * Starts the AppLovin SDK and reports whether an interstitial is preloaded, either with a null
 * placement or a named one, as Ready when it is and Waiting otherwise.
 */
using UnityEngine;
using System;
using UnityEngine.Advertisements;
using Object = UnityEngine.Object;

public static class ApplovinAdsHelper {

	public static void Initialize () {
		AppLovin.InitializeSdk();
	}

	public static PlacementState GetPlacementState()
    {
		if(AppLovin.HasPreloadedInterstitial(null))
			return PlacementState.Ready;
		return PlacementState.Waiting;
    }

	public static PlacementState GetRewardedPlacementState(string placement)
    {
		if(AppLovin.HasPreloadedInterstitial(placement))
			return PlacementState.Ready;
		return PlacementState.Waiting;
    }
}
