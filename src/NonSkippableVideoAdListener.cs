/// <summary>
/// Forwards non-skippable video ad events from the Appodeal listener interface to two optional
/// delegates. onShown fires when the ad appears. onClosed receives the finished flag on close, or
/// false when loading fails, so the caller can resume either way. Load and finish events are only
/// logged.
/// </summary>
public class NonSkippableVideoAdListener : AppodealAds.Unity.Common.INonSkippableVideoAdListener
{
	public System.Action onShown;
	public System.Action<bool> onClosed;

	// Called when non-skippable video was loaded
	public void onNonSkippableVideoLoaded()
	{
		UnityEngine.Debug.Log("NonSkippableVideoAd loaded");
	}

	// Called when non-skippable video failed to load
	public void onNonSkippableVideoFailedToLoad()
	{
		UnityEngine.Debug.Log("NonSkippableVideoAd failed");
		if (onClosed != null)
		{
			onClosed(false);
		}
	}
	public void onNonSkippableVideoShown()
	{
		UnityEngine.Debug.Log("NonSkippableVideoAd shown");
		if (onShown != null)
		{
			onShown();
		}
	}

	public void onNonSkippableVideoFinished()
	{
		UnityEngine.Debug.Log("NonSkippableVideoAd Finished");
	}

	public void onNonSkippableVideoClosed(bool finished)
	{
		UnityEngine.Debug.Log("NonSkippableVideoAd closed " + finished);
		if (onClosed != null)
		{
			onClosed(finished);
		}
	}
}
