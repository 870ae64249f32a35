/*
 * Fills one leaderboard row with rank, name and score. A selected row shows a highlight object and
 * switches the background tint.
 */
using UnityEngine;
using UnityEngine.UI;

public class UiLeaderboardCell : MonoBehaviour
{
    [SerializeField]
    private GameObject selectGO;
    [SerializeField]
    private Image image;
    [SerializeField]
    private Text rangText;
    [SerializeField]
    private Text nameText;
    [SerializeField]
    private Text scoreText;

    private Color normalColor = new Color32(69, 56, 63, 255);
    private Color selectColor = new Color32(196, 31, 22, 255);

    public void Set(int rang, string name, int score, bool isSelect)
    {
        rangText.text = rang.ToString();
        nameText.text = name;
        scoreText.text = score.ToString();

        // Both branches set the highlight and the colour, so a reused row never keeps the previous
        // row's selection look.
        if (isSelect)
        {
            selectGO.SetActive(true);
            image.color = selectColor;
        }
        else
        {
            selectGO.SetActive(false);
            image.color = normalColor;
        }
    }
}
