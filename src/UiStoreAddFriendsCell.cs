/*
 * Store entry that offers inviting friends at no cost. Init fills its three labels from
 * localization. The button opens the invite window directly, or first asks the user to log in when
 * no social token exists yet.
 */
using UnityEngine;
using UnityEngine.UI;

public class UiStoreAddFriendsCell : MonoBehaviour
{
	[SerializeField]
	Text descriptionText;

	[SerializeField]
	Text priceText;

	[SerializeField]
	Button buyButton;

	[SerializeField]
	Text buyButtonText;

	public void Init()
	{
		descriptionText.text = Localization.Instance.Get("store_item_desc_add_friends");
		priceText.text = Localization.Instance.Get("store_free");
		buyButtonText.text = Localization.Instance.Get("get");
	}

	public void OnClickBuyButton()
	{
		SingletonMonoBehaviour<AudioManager>.Instance.PlaySound("Sounds/Click");

		// A null or empty social token means no social login. The prompt's OK handler hides the
		// window and calls GameController.LoginVk, while Cancel only hides it.
		if (string.IsNullOrEmpty(User.SocialToken))
		{
			MessageWindow messageWindow = WindowManager.Instance.GetWindow<MessageWindow>();
			messageWindow.onClickOkButton = () =>
			{
				messageWindow.Hide(true);
				GameController.Instance.LoginVk();
			};
			messageWindow.onClickCancelButton = () =>
			{
				messageWindow.Hide(true);
			};
			messageWindow.Show(Localization.Instance.Get ("msg_friend_need_social"), true);
		}
		else
		{
			InterfaceController.Instance.ShowInviteFriendsWindow();
		}
	}
}
