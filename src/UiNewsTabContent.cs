/*
 * News tab that downloads the news text through the network controller and shows a loading
 * indicator while the request runs. A request starts on any Show while the text is still empty,
 * which includes the first Show and any Show after a failed or aborted request. Hiding the tab
 * aborts a running request.
 */
using UnityEngine;
using UnityEngine.Networking;
using UnityEngine.UI;

public class UiNewsTabContent : UiTabContent
{
    [SerializeField]
    private Text contentText;
    [SerializeField]
    private GameObject loadingGO;

    private UnityWebRequest getNewsRequest;

    protected override void Init()
    {
        base.Init();
        // Empty text makes the first Show start a request.
        contentText.text = null;
        UpdateContent();
    }

    public override void Show()
    {
        base.Show();

        if (string.IsNullOrEmpty(contentText.text))
        {
            QueryGetNews();
        }
        // This runs after the query starts, so the loading object appears at once while the
        // request is pending.
        UpdateContent();
    }

    public override void Hide()
    {
        base.Hide();

        if (getNewsRequest != null && !getNewsRequest.isDone)
        {
            getNewsRequest.Abort();
        }
    }

    public override void UpdateContent()
    {
        base.UpdateContent();

        // The loading state comes from the request alone. With no request, or a finished one, the
        // text is shown.
        if (getNewsRequest != null && !getNewsRequest.isDone)
        {
            contentText.gameObject.SetActive(false);
            loadingGO.SetActive(true);
        }
        else
        {
            contentText.gameObject.SetActive(true);
            loadingGO.SetActive(false);
        }
    }

    private void QueryGetNews()
    {
        getNewsRequest = SingletonMonoBehaviour<NetworkController>.Instance.GetNews
        (
            (string value) =>
            {
                contentText.text = value;
                UpdateContent();
            },
            (int code, string message) =>
            {
                // On failure the text stays empty, and a message window shows the localised text
                // for the key error_ plus the code, e.g. error_404 for code 404.
                UpdateContent();
                MessageWindow messageWindow = WindowManager.Instance.GetWindow<MessageWindow>();
                messageWindow.onClickOkButton = () =>
                {
                    messageWindow.Hide();
                };
                messageWindow.Show(Localization.Instance.Get("error_" + code));
            }
        );
    }
}
