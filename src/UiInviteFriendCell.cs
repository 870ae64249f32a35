/*
 * One row of a friend-invite list. It shows a friend's name and an icon loaded asynchronously from
 * a URL, and it passes the friend's id to a listener when the invite button is pressed. Rows can
 * be initialised again for another friend.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

public class UiInviteFriendCell : MonoBehaviour
{
    public Action<long> onClickInviteButton;

    [SerializeField]
    private Renderer renderer;
    [SerializeField]
    private RawImage iconRawImage;
    [SerializeField]
    private Text nameText;
    [SerializeField]
    private Button inviteButton;
    [SerializeField]
    private Text inviteButtonText;

    public long Id { get; private set; }

    public void Init(long id, string iconUrl, string name)
    {
        Id = id;
        nameText.text = name;
        inviteButtonText.text = Localization.Instance.Get("invite_friend_btn");
        // Clears the old icon so the row stays blank until the new texture arrives.
        iconRawImage.texture = null;
        // Stops the previous friend's icon load, so it cannot land on this row.
        StopAllCoroutines();

        // Coroutines cannot start on an inactive object, so an inactive row skips the icon load.
        // Its icon stays empty until Init runs again while the row is active.
        if (!string.IsNullOrEmpty(iconUrl) && gameObject.activeInHierarchy)
        {
            StartCoroutine(CacheManager.Instance.LoadTexture2D(iconUrl, (Texture2D texture2D) =>
            {
                iconRawImage.texture = texture2D;
            }));
        }
    }

    public void OnClickInviteButton()
    {
        SingletonMonoBehaviour<AudioManager>.Instance.PlaySound("Sounds/Click");
        if (onClickInviteButton != null)
        {
            onClickInviteButton.Invoke(Id);
        }
    }
}
