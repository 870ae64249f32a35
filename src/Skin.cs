/*
 * Data asset for a skin: its type, items, effect, currency and obscured price. IsOpen is kept in
 * ObscuredPrefs under a key built from the id, so skins with the same id share that state.
 */
using CodeStage.AntiCheat.ObscuredTypes;
using UnityEngine;

[CreateAssetMenu(fileName = "Skin", menuName = "ScriptableObject/Skin", order = 1)]
public class Skin : ScriptableObject
{
	public int id;
	public E_SkinType skinType;
	public SkinItem[] skinItems;
	public ObscuredFloat effectValue;
	public E_EffectType effectType;
	public E_Currency currency;
	public ObscuredInt price;

	public bool IsOpen
	{
		get
		{
			return ObscuredPrefs.GetBool("skin_is_open_" + this.id);
		}
		set
		{
			ObscuredPrefs.SetBool("skin_is_open_" + this.id, value);
		}
	}
}
