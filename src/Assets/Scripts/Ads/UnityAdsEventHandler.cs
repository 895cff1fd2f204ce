/*
 * Callback for an ad's outcome, its AdType and placement state.
 */
using UnityEngine.Advertisements;

public delegate void UnityAdsEventHandler(ShowResult result, AdType adType, PlacementState placementState);
