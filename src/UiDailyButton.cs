/*
 * Always makes the button visible; the flag only turns its scale effect and shine object on or
 * off.
 */
using UnityEngine;

public class UiDailyButton : MonoBehaviour
{
    [SerializeField] private Scale scale;
    [SerializeField] private GameObject shineGO;

    public void SetActive(bool value)
    {
        gameObject.SetActive(true);

        scale.SetEnabled(value);
        shineGO.SetActive(value);
    }
}
