/*
 * Spawns Drop objects from ObjectPool and batches landed drops for auto-collection. Each Drop
 * registers through AddAutoCollect, and the list is flushed on every TimeManager.onTimeMidleUpdate
 * or as soon as it holds 15 drops. Instance is cleared on disable.
 */
using System.Collections.Generic;
using UnityEngine;

public class DropController : MonoBehaviour
{
	public static DropController Instance { get; private set; }

    [SerializeField]
    private GameObject dropPrefab;
    public Sprite[] currencyIconSprites;

    private List<Drop> autoCollectDrops = new List<Drop>();

    private void OnEnable()
    {
        Instance = this;
        TimeManager.onTimeMidleUpdate += AutoCollect;
    }

    private void OnDisable()
    {
        Instance = null;
        TimeManager.onTimeMidleUpdate -= AutoCollect;
    }

    private void Awake()
    {
        Instance = this;
    }

    public void Drop(E_Currency currency, double value, int count, Vector3 position, double residue = 0.0)
    {
        Drop drop;
        for (int a = 0; a < count; a++)
        {
            drop = ObjectPool.Spawn(dropPrefab, position).GetComponent<Drop>();
            // The first drop carries the residue, so value 10, count 3 and residue 2 spawn drops
            // of 12, 10 and 10.
            drop.Init(currency, a == 0 ? value + residue : value, new Vector2(Random.Range(-1.0f, 1.0f), Random.Range(1.7f, 3.0f)));
        }
    }

    public void AddAutoCollect(Drop drop)
    {
        autoCollectDrops.Add(drop);
        if(autoCollectDrops.Count >= 15)
        {
            AutoCollect();
        }
    }

    public void RemoveAutoCollect(Drop drop)
    {
        autoCollectDrops.Remove(drop);
    }

    private void AutoCollect()
    {
        for(int a = 0; a < autoCollectDrops.Count; a++)
        {
            autoCollectDrops[a].AutoCollect();
        }
        autoCollectDrops.Clear();
    }
}
