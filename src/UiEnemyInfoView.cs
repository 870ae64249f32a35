/*
 * Enemy panel with a name, an HP bar with a label, and an optional timer bar. Callers set each
 * part directly, and the view stores no values of its own.
 */
using UnityEngine;
using UnityEngine.UI;

public class UiEnemyInfoView : MonoBehaviour
{
    [SerializeField] private Text nameText;
    [SerializeField] private Image hpFilledImage;
    [SerializeField] private Text hpText;
    [SerializeField] private Image timerFilledImage;
    [SerializeField] private GameObject timerGO;

    public void Show() 
    {
        gameObject.SetActive(true);
    }

    public void Hide() 
    {
        gameObject.SetActive(false);
    }

    public void SetName(string name) 
    {
        nameText.text = name;
    }

    public void SetHp(double hp, double totalHp) 
    {
        hpText.text = hp.ToDecimalDisplay() + " HP";
        // The bar is the HP ratio worked out in double and then cast: 250 of 1000 gives 0.25.
        hpFilledImage.fillAmount = (float)(hp / totalHp);
    }

    public void ShowTimer() 
    {
        timerGO.SetActive(true);
    }
 
    public void HideTimer() 
    {
        timerGO.SetActive(false);
    }

    public void SetTime(float time, float totalTime) 
    {
        // The timer fill is the plain ratio, with no inversion: 5 of 20 gives 0.25.
        timerFilledImage.fillAmount = time / totalTime;
    }
}
