using UnityEngine;

/// <summary>
/// 地区数据
/// </summary>

[CreateAssetMenu(fileName = "Location", menuName = "ScriptableObject/Location", order = 1)]
public class Location : ScriptableObject
{
    /// <summary>
    /// Each area has its boss and normal enemy ids and a background index.
    /// </summary>
    public int id; //地区编号
    public int[] bossEnemyIds; //BOSS敌人编号列表
    public int[] enemyIds; //敌人编号列表
    public int backgroundIndex; //背景图片
}
