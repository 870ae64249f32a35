/// <summary>
/// Relays Appodeal interstitial events to two optional callbacks.
/// </summary>
public class InterstitialVideoAdListener : AppodealAds.Unity.Common.IInterstitialAdListener
{
	public System.Action onShown;
	/// <summary>
	/// Can fire without onShown, when loading fails.
	/// </summary>
	public System.Action onClosed;

	// Called when interstitial was loaded (precache flag shows if the loaded ad is precache or regular)
	public void onInterstitialLoaded(bool isPrecache)
	{
		UnityEngine.Debug.Log("InterstitialVideoAd loaded");
	}

	// Called when interstitial failed to load
	public void onInterstitialFailedToLoad()
	{
		UnityEngine.Debug.Log("InterstitialVideoAd failed");
		// A failed load also raises onClosed, so callers waiting for the ad to end carry on.
		if (onClosed != null)
		{
			onClosed();
		}
	}

	// Called when interstitial is shown
	public void onInterstitialShown()
	{
		UnityEngine.Debug.Log("InterstitialVideoAd shown");
		if (onShown != null)
		{
			onShown();
		}
	}

	// Called when interstitial is closed
	public void onInterstitialClosed()
	{
		UnityEngine.Debug.Log("InterstitialVideoAd closed");
		if (onClosed != null)
		{
			onClosed();
		}
	}

	// Called when interstitial is clicked
	public void onInterstitialClicked()
	{
		UnityEngine.Debug.Log("InterstitialVideoAd clicked");
	}
}
