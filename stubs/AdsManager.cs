// Stand-in for the ad network (interstitials, rewarded videos, banner, and the
// cross-promotion server): no ad is shown here and no server is asked.
using UnityEngine;

public class AdsManager : MonoBehaviour
{
	public static string crossPromoStatus = "None";

	public bool interstitialReady;
	public bool incentivizedReady;
	public bool bannerShowing;

	// There is no promotion server: the request fails and the splash moves on.
	public void RequestTelbetorPromo ()
	{
		crossPromoStatus = "Fail";
	}

	public void FetchInterstitialAd ()
	{
		interstitialReady = true;
	}

	public void FetchIncentivizedAd ()
	{
		incentivizedReady = true;
	}

	public bool HasInterstitialAds ()
	{
		return interstitialReady;
	}

	public bool HasIncentivizedAds ()
	{
		return incentivizedReady;
	}

	// The ad closes at once: it is used up, and what the game does when an interstitial closes is done.
	public void ShowInterstitialAds ()
	{
		interstitialReady = false;
		SceneManager.clickable = true;
		SceneManager.sessionSinceLastAds = 0;
		SceneManager.timeSinceLastAds = 0;
	}

	public void ShowBanner ()
	{
		bannerShowing = true;
	}

	public void HideBanner ()
	{
		bannerShowing = false;
	}
}
