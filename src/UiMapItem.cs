/*
 * Map marker for one building: Set stores the building id and toggles the joined marker and the
 * flag, and a click passes the stored id to onClickButton if one is set.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

public class UiMapItem : MonoBehaviour
{
    public Action<int> onClickButton;

    [SerializeField]
    private Image flagImage;

    [SerializeField]
    private GameObject joinedGO;

    private int _buildingId;

    public void Set(int buildingId, bool isJoined, bool isFlag, Color flagColor = default(Color))
    {
        _buildingId = buildingId;
        joinedGO.SetActive(isJoined);
        flagImage.gameObject.SetActive(isFlag);
        flagImage.color = flagColor;
    }

    public void OnClickButton()
    {
        AudioManager.Instance.PlaySound("Sounds/Click");

        if (onClickButton != null)
        {
            onClickButton(_buildingId);
        }
    }
}
