/*
 * Collects cheat signals from the Anti-Cheat Toolkit detectors and from a server-time check, keeps
 * per-type counts and an IsCheat flag in ObscuredPrefs, and raises onCheatDetection. On resume,
 * CheckTime freezes the game, shows a loading window and asks ChatController for the time.
 * OnTimeReceived then unfreezes the game when the clocks agree, or keeps it frozen behind an error
 * message whose OK button asks again. The same handler compares elapsed local time with elapsed
 * server time between consecutive receipts to spot speed hacks.
 */
using CodeStage.AntiCheat.Detectors;
using CodeStage.AntiCheat.ObscuredTypes;
using System;
using System.Collections;
using UnityEngine;

public class CheatController : SingletonMonoBehaviour<CheatController> {
	/// <summary>
	/// Time.fixedTime and server unix time of the previous receipt. Zero means none yet, which
	/// skips the speed comparison on the first receipt.
	/// </summary>
	private float prevRealTime;
	private int prevReceivedTime;
	/// <summary>
	/// Counts consecutive suspicious receipts, and any normal receipt resets it to zero.
	/// </summary>
	private int speedHackDetected = 0;
	private float deltaRealTime;
	private float deltaReceivedTime;

	public static event Action onCheatDetection;

	#region Properties
	/// <summary>
	/// 치트 여부를 확인하기 위한 값.
	/// 로컬에서 치트가 감지되면 true.
	/// </summary>
	public static bool IsCheat {
		get { return ObscuredPrefs.GetBool("is_cheat", false); }
		set { ObscuredPrefs.SetBool("is_cheat", value); }
	}

	public static bool IsSync {
		get { return ObscuredPrefs.GetBool("is_sync_cheat", false); }
		set { ObscuredPrefs.SetBool("is_sync_cheat", value); }
	}

	public static int ObscuredCheatCount {
		get { return ObscuredPrefs.GetInt("obscured_cheat_count", 0); }
		set { ObscuredPrefs.SetInt("obscured_cheat_count", value); }
	}

	public static int InjectionCount {
		get { return ObscuredPrefs.GetInt("injection_count", 0); }
		set { ObscuredPrefs.SetInt("injection_count", value); }
	}

	public static int SpeedHackCount {
		get { return ObscuredPrefs.GetInt("speed_hack_count", 0); }
		set { ObscuredPrefs.SetInt("speed_hack_count", value); }
	}
	#endregion
	
	private void OnApplicationPause(bool isPause){
		if(!isPause) { 
			StartCoroutine(CheckTime());
		}
	}

	private void OnEnable() {
		ChatController.onTimeReceived += OnTimeReceived;
	}

	private void OnDisable() {
		ChatController.onTimeReceived -= OnTimeReceived;

		ObscuredCheatingDetector.Dispose();
		InjectionDetector.Dispose();
	}

    private void Start()
    {
		// 치팅 방지 관련 이벤트를 연결.
		ObscuredCheatingDetector.StartDetection(OnObscuredDetected);
		InjectionDetector.StartDetection(OnInjectionDetected);
    }

	private void OnObscuredDetected() {
		Debug.LogError("!!! OnObscuredDetected");
		OnDetection(E_CheatType.ObscuredCheat);
	}

	private void OnInjectionDetected(string value) {
		Debug.LogError("!!! OnInjectionDetected: " + value);
		OnDetection(E_CheatType.Injection);
	}

	private void OnSpeedHackDetected() {
		Debug.LogError("!!! OnSpeedHackDetected");
		OnDetection(E_CheatType.SpeedHack);
	}

	private void OnDetection(E_CheatType cheatType) {
		switch (cheatType) {
		case E_CheatType.ObscuredCheat:
			ObscuredCheatCount += 1;
			break;

		case E_CheatType.Injection:
			InjectionCount += 1;
			break;

		case E_CheatType.SpeedHack:
			SpeedHackCount += 1;
			break;
		}

		// Every detection sets IsCheat and clears IsSync. PlayerPrefs.Save writes the prefs out
		// right away.
		IsCheat = true;
		IsSync = false;
		PlayerPrefs.Save();
		Debug.Log(string.Format("!!!!!!!!!!! IsCheat:{0}, O:{1}, I:{2}, S:{3}", IsCheat, ObscuredCheatCount, InjectionCount, SpeedHackCount));

		if (CheatController.onCheatDetection != null) {
			CheatController.onCheatDetection();
		}
	}

	public IEnumerator CheckTime() {
		Debug.Log("CheckTime");
		
		LoadingWindow loadingWindow = WindowManager.Instance.GetWindow<LoadingWindow>();
		loadingWindow.Show(false);
		
		TimeManager.Instance.IsPauseTime = true;
		
		Time.timeScale = 0f;
		
		ChatController.Instance.QueryMessage();
		
		// Ends only when OnTimeReceived finds the clocks within differenceNetworkTime. On a
		// mismatch the loop keeps waiting while the message window retries.
		while (TimeManager.Instance.IsPauseTime) {
			yield return null;
		}
		
		loadingWindow.Hide(false);
	}

	private void OnTimeReceived(int unixTime) {
		// 로컬시간과 네트워크가 받아온 시간을 비교해 기준값 이상 차이나면 시간을 다시 받아옴.
		if (Math.Abs(DateTime.UtcNow.Subtract(unixTime.UnixTimeToDateTime()).TotalSeconds) < SingletonScriptableObject<GameConfig>.Instance.differenceNetworkTime) {
			TimeManager.Instance.IsPauseTime = false;
			Time.timeScale = 1f;
		}
		// 네트워크 시간과 로컬시간이 차이가 많이 나는경우
		else {
			// 로딩창을 끔
			WindowManager.Instance.GetWindow<LoadingWindow>().Hide(false);
			
			TimeManager.Instance.IsPauseTime = true;
			Time.timeScale = 0f;
			
			MessageWindow messageWindow = WindowManager.Instance.GetWindow<MessageWindow>();
			
			messageWindow.onClickOkButton = delegate() {
				messageWindow.Hide(false);
				
				ChatController.Instance.QueryMessage();
			};
			
			messageWindow.Show(Localization.Instance.Get("error_time"), false);
		}

		if ((prevRealTime != 0) && (prevReceivedTime != 0)) {
			deltaRealTime = Time.fixedTime - prevRealTime;
			deltaReceivedTime = unixTime - prevReceivedTime;

			// Example: if differenceRealTime were 5 and the server moved from 1000 to 1010 while
			// Time.fixedTime advanced 18, the gap of 8 counts one strike. A timeScale above
			// maxTimeScale also counts one.
			if (((deltaRealTime - deltaReceivedTime) > SingletonScriptableObject<GameConfig>.Instance.differenceRealTime)
				|| (Time.timeScale > SingletonScriptableObject<GameConfig>.Instance.maxTimeScale)) {
				speedHackDetected++;
			} else {
				speedHackDetected = 0;
			}

			if (speedHackDetected >= SingletonScriptableObject<GameConfig>.Instance.maxSpeedHackDetected) {
				//치트 감지
				speedHackDetected = 0;
				OnDetection(E_CheatType.SpeedHack);
			}
		} else {
			speedHackDetected = 0;
		}

		// Stamped on every receipt, mismatched ones included, so the next comparison spans only
		// the latest interval.
		prevRealTime = Time.fixedTime;
		prevReceivedTime = unixTime;
	}
}
