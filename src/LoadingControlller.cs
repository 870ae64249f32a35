/*
 * Runs the loading scene's startup as one coroutine. It prepares the stored crypto keys and
 * records the running app version. It then waits on two network callbacks in turn, fills the
 * progress bar and moves to the next scene. The two bool fields are the only link between the
 * coroutine and the callbacks: each callback sets its flag on success, and Start polls that flag
 * once per frame. A failed request shows a message window whose OK button hides it and sends the
 * same request again, so the coroutine keeps waiting until a request succeeds.
 */
using UnityEngine;
using System.Collections;

public class LoadingControlller : MonoBehaviour
{
#pragma warning disable 0649
    [SerializeField]
    private UiProgressBar uiProgressBar;
#pragma warning restore 0649

    /// <summary>
    /// Set only when the server's minimum version is met; while it stays false, Start waits
    /// forever, which is how a too-old build is held on this screen.
    /// </summary>
    private bool isCheckAppVersion = false;
    private bool isCreateUser = false;

    private IEnumerator Start()
    {
        if (ComicsController.IsComplete && string.IsNullOrEmpty(CryptoController.PrefsCryptoKey))
        {
        }
        else
        {
             CryptoController.ApplyPrefsCryptoKey();
        }
        CryptoController.GenerateCryptoKeys();
        
        // PlayerPrefs.Save runs only when the stored version changes, so a normal launch writes no
        // prefs here.
        if (User.LastAppVersion != Application.version)
        {
            User.LastAppVersion = Application.version;

            PlayerPrefs.Save();
        }
		uiProgressBar.Progress = 0.0f;

        yield return new WaitForSeconds(1.0f);

        QueryGetAppVersion();
        while (!isCheckAppVersion)
        {
            yield return null;
        }

        // A missing id (0) or an empty session key means no account is stored, so one is created;
        // otherwise the flag is set at once and the next loop exits without waiting.
        if (User.Id == 0 || string.IsNullOrEmpty(User.SessionKey))
        {
            QueryCrateUser();
        }
        else
        {
            isCreateUser = true;
        }
        while (!isCreateUser)
        {
            yield return null;
        }

        yield return DownloadBundles();

        yield return new WaitForSeconds(1.0f);
				
		if (SceneController.Instance != null)
		{
			if (ComicsController.IsComplete)
			{
				SceneController.Instance.LoadScene("Scenes/GameScene", true, false);
			}
			else
			{
				SceneController.Instance.LoadScene("Scenes/ComicsScene", true, false);
			}
		}
    }

    private IEnumerator DownloadBundles()
    {
        // Adds the frame time on each frame, so the bar goes from 0 to full over about one second
        // of frames.
        while (uiProgressBar.Progress < 1.0f)
        {
            uiProgressBar.Progress += Time.deltaTime;
            yield return null;
        }
    }

	private void QueryGetAppVersion()
	{
		SingletonMonoBehaviour<NetworkController>.Instance.GetAppVersion((value) =>
		{
            // When the build is too old, the flag is never set; the OK button only opens the store
            // page and leaves the window up.
            if (!CheckAppVersion(value, Application.version))
            {
                var window = WindowManager.Instance.GetWindow<MessageWindow>();
                window.onClickOkButton = () =>
                {
                    Application.OpenURL("market://details?id=com.example.idlegame#details-reviews");
                };
                window.Show(string.Format(Localization.Instance.Get("error_app_version"), value), true);
            }
            else
            {
                isCheckAppVersion = true;
            }
        }, (code, message) =>
        {
            var window = WindowManager.Instance.GetWindow<MessageWindow>();
            window.onClickOkButton = () =>
            {
                window.Hide(false);
                QueryGetAppVersion();
            };
            // Error text is looked up as "error_" plus the code; Localization.Get returns that key
            // itself when no entry exists.
            window.Show(Localization.Instance.Get("error_" + code), false);
        });
	}
    /// <summary>
    /// Compares dot-separated numeric parts from left to right and returns at the first part that
    /// differs; when there are no minimum parts left, the current version meets the minimum, and
    /// extra current parts are ignored. Example: min 1.2.3 with curr 1.3 gives true at the second
    /// part (3 &gt; 2); min 1.2.3 with curr 1.2 gives false at the third part (0 &lt; 3). A
    /// non-numeric part that differs makes int.Parse throw.
    /// </summary>
    private bool CheckAppVersion(string min, string curr)
    {
        Debug.Log("CheckAppVersion min: " + min + " curr: " + curr);

        string[] minList = min.Split('.');
        string[] currList = curr.Split('.');
        for (int index = 0; index < minList.Length; index += 1)
        {
            // A part the current version does not have counts as 0, so "1.2" meets "1.2.0".
            string currPart = index < currList.Length ? currList[index] : "0";
            if (currPart != minList[index])
            {
                if (int.Parse(currPart) > int.Parse(minList[index]))
                {
                    return true;
                }
                else
                {
                    return false;
                }
            }
        }

        return true;
    }

    private void QueryCrateUser()
    {
        SingletonMonoBehaviour<NetworkController>.Instance.CreateUser((value) =>
        {
            // Stores the new account and clears any social login values, then saves prefs before
            // setting the flag, so the account is kept after a restart.
            User.Id = value.user_id;
            User.SessionKey = value.session_key;

            User.SocialType = string.Empty;
            User.SocialToken = string.Empty;

            PlayerPrefs.Save();

            isCreateUser = true;
        }, (code, message) =>
        {
            var window = WindowManager.Instance.GetWindow<MessageWindow>();
            window.onClickOkButton = () =>
            {
                window.Hide(false);
                QueryCrateUser();
            };
            window.Show(Localization.Instance.Get("error_" + code), false);
        });
    }
}
