using UnityEngine;

public class SupporterManager : MonoBehaviour
{
    [SerializeField]
    private SupporterData[] supporterData;

    public SupporterData[] SupporterData
    {
        get { return supporterData; }
    }

    /// <summary>
    /// The highest id among the supporters shown; -1 with none. ObjectManager resets it before the
    /// supporters of a scene are shown, and each shown supporter raises it.
    /// </summary>
    public int HighestSupporterId { get; set; }

    public void UpdateData()
    {
        for (int i = 0; i < supporterData.Length; i++)
        {
            supporterData[i].UpdateInfo();
        }
    }

    /// <summary>
    /// A random hired supporter that is alive, or -1 when there is none.
    /// </summary>
    public int GetRandomAliveSupporterId()
    {
        int count = 0;
        int[] ids = new int[supporterData.Length];
        for (int i = 0; i < supporterData.Length; i++)
        {
            if (supporterData[i].IsAvaliable && supporterData[i].IsAlive)
            {
                ids[count++] = supporterData[i].id;
            }
        }

        return count > 0 ? ids[Random.Range(0, count)] : -1;
    }

    public int GetSumSupporterLevel()
    {
        int sum = 0;
        for (int i = 0; i < supporterData.Length; i++)
        {
            sum += supporterData[i].Level;
        }

        return sum;
    }
}
