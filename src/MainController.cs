/*
 * Applies app-wide frame, sleep and logging settings at start-up, then either adopts the scene
 * that is already loaded or loads the loading scene.
 */
using UnityEngine;

public class MainController : MonoBehaviour
{
    private void Awake()
    {
        Debug.Log("PowerMode " + GameSettings.PowerMode);
        // Power mode lowers the frame rate cap from 60 to 30.
        if (!GameSettings.PowerMode)
        {
            Application.targetFrameRate = 60;
        }
        else
        {
            Application.targetFrameRate = 30;
        }
        // V-sync is turned off because Unity ignores targetFrameRate while vSyncCount is set.
        QualitySettings.vSyncCount = 0;
        Screen.sleepTimeout = SleepTimeout.NeverSleep;
        // Debug.Log output is switched off from here on, after the power mode line above.
        Debug.unityLogger.logEnabled = false;

        GameAnalyticsSDK.GameAnalytics.Initialize();
    }
    
    private void Start()
    {
        // With more than one scene already open, the first is recorded as current instead of
        // loading anew.
        if (SceneController.Instance.LoadedSceneCount() > 1)
        {
            SceneController.Instance.CurrScenePath = SceneController.Instance.GetScenePath(0);
        }
        else
        {
            SceneController.Instance.LoadScene("Scenes/LoadingScene", false, false);
        }
    }
}
