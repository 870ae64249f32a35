/*
 * Wraps Appodeal for interstitials, a top banner and rewarded videos, and caps rewarded videos
 * with a count and a time stamp kept in ObscuredPrefs. IsReady gates ShowVideo and is also
 * broadcast through onVideoAvailableChanged on every TimeManager middle update. When a video
 * closes, the SDK listener parks the result in static fields, and Update hands it to the caller,
 * so the caller's callback runs from Update rather than inside the SDK callback.
 */
using AppodealAds.Unity.Api;
using AppodealAds.Unity.Common;
using CodeStage.AntiCheat.ObscuredTypes;
using System;
using UnityEngine;

public class AdsController : SingletonMonoBehaviour<AdsController> {
	/// <summary>
	/// Pending callback and close result from the last video. Update invokes it once and then
	/// clears it, so a second close before the next Update overwrites the first.
	/// </summary>
	private static Action<bool> onCompleteVideoAction;
	private static bool onCompleteVideoResult;

	public static event Action<bool> onVideoAvailableChanged;

	public static bool IsShowAds {
		get { return ObscuredPrefs.GetBool("is_show_ads", true); }
		set { ObscuredPrefs.SetBool("is_show_ads", value); }
	}

	public static int AdsLimitCount {
		get { return ObscuredPrefs.GetInt("ads_limit_count", 0); }
		set { ObscuredPrefs.SetInt("ads_limit_count", value); }
	}

	public static long LastAdsLimit {
		get { return ObscuredPrefs.GetLong("last_ads_limit", 0); }
		set { ObscuredPrefs.SetLong("last_ads_limit", value); }
	}

	public bool IsAvailablePauseAds { get; set; }

	private void OnEnable() {
		TimeManager.onTimeMidleUpdate += OnCheckAdsReady;
	}

	private void OnDisable() {
		TimeManager.onTimeMidleUpdate -= OnCheckAdsReady;
	}

	private void OnCheckAdsReady() {
		if (AdsController.onVideoAvailableChanged != null) {
			// IsReady can reset the cap counter as a side effect, so this periodic check also
			// unlocks videos once the window has passed.
			AdsController.onVideoAvailableChanged(IsReady());
		}
	}

	protected override void Awake() {
		base.Awake();
	}

	/// <summary>
	/// Init the specified key.
	/// Start fetching ads from appodeal server.
	/// </summary>
	public void Init(string key) {
		IsAvailablePauseAds = false;

		Appodeal.disableNetwork("inmobi");
		Appodeal.disableNetwork("startapp");
		Appodeal.disableNetwork("smaato");
		Appodeal.disableNetwork("inner-active");
		Appodeal.disableNetwork("yandex");
		Appodeal.disableNetwork("amazon_ads");

		// 광고에 뻑나고 에러뜨는걸 숨겨주기 위해 명시.
		Appodeal.setLogLevel(Appodeal.LogLevel.None);
        Appodeal.initialize(key, Appodeal.INTERSTITIAL | Appodeal.REWARDED_VIDEO);
	}

	/// <summary>
	/// Return true if ads available.
	/// </summary>
	public bool IsReady() {
		// 제한횟수 검증
		if (AdsLimitCount >= Config.ADS_LIMIT_MAX) {
			// Example with Config values 30 and 3600: after the 30th video at time T, calls before
			// T+3600 s return false, and the first call at or after that zeroes the count and
			// restamps the time. ShowVideo restamps LastAdsLimit on every video, so the window
			// runs from the latest video.
			TimeSpan dateDiff = DateTime.UtcNow.Subtract(LastAdsLimit.ToDateTime());
			if (dateDiff.TotalSeconds >= Config.ADS_LIMIT_INTERVAL) {
				AdsLimitCount = 0;
				LastAdsLimit = DateTime.UtcNow.Ticks;
			}
			else {
				return false;
			}
		}

        return Appodeal.isLoaded(Appodeal.REWARDED_VIDEO);
    }

    /// <summary>
    /// Shows the interstial ad.
    /// </summary>
    public void ShowInterstitial() {
		IsAvailablePauseAds = false;
        Appodeal.show(Appodeal.INTERSTITIAL);
    }

    /// <summary>
    /// Shows the banner.
    /// </summary>
    public void ShowBanner() {
        Appodeal.showBannerView(Appodeal.BANNER_HORIZONTAL_CENTER, Appodeal.BANNER_TOP, "default");
    }

    /// <summary>
    /// Hides the banner.
    /// </summary>
    public void HideBanner() {
        Appodeal.hideBannerView();
    }

	private void Update() {
		if (AdsController.onCompleteVideoAction != null) {
			AdsController.onCompleteVideoAction(AdsController.onCompleteVideoResult);

			AdsController.onCompleteVideoAction = null;
		}
	}

	/// <summary>
	/// Shows the video.
	/// </summary>
	public void ShowVideo(Action<bool> completeVideoEvent) {
		if (IsReady()) {
			// The cap counts a show attempt before the user watches or closes anything.
			AdsLimitCount++;
			LastAdsLimit = DateTime.UtcNow.Ticks;
			IsAvailablePauseAds = false;

            Appodeal.setNonSkippableVideoCallbacks(new NonSkippableVideoAdListener() {
				onShown = delegate() {
				},

				onClosed = delegate(bool value) {
					// Stored here rather than invoked, so that Update can deliver it.
					AdsController.onCompleteVideoAction = completeVideoEvent;
					AdsController.onCompleteVideoResult = value;
				}
			});
            Appodeal.show(Appodeal.REWARDED_VIDEO);
		}
		else if (completeVideoEvent != null) {
			completeVideoEvent(false);
		}
	}
}
