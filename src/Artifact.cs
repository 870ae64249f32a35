using UnityEngine;
using CodeStage.AntiCheat.ObscuredTypes;

/// <summary>
/// Artifact. Data 클래스. Inspector에서 바로 입력할 수 있도록 Nullable 대신 Obscured 타입을 사용했습니다.
/// </summary>
[CreateAssetMenu(fileName = "Artifact", menuName = "ScriptableObject/Artifact", order = 1)]
public class Artifact : ScriptableObject {
	/// <summary>
	/// Relic definition asset. The id selects the effect in ArtifactManager.UpdateParams and also
	/// forms the key of the saved level.
	/// </summary>
	public int id;
	public bool isVariableInteger;
	public ObscuredFloat baseEffectValue;
	public float probability;
	public E_EffectType effectType;			// 버프의 경우 벨류 앞에 붙는 단위 종류
	public int activeSkillId;

	// 데미지 보너스
	public ObscuredFloat baseDamageModifier;
	public ObscuredFloat upgradeDamageModifier;

	// 업그레이드
	public ObscuredInt levelMax;
	public int rarity;						// 강화 비용 증가 그룹
	public float costCoX;
	public float costCoY;
	
	public int Level {
		// Saved per id, so two assets with the same id share one level. 0 means the relic is not
		// owned.
		get { return ObscuredPrefs.GetInt("artifact_level_" + id, 0); }
		set { ObscuredPrefs.SetInt("artifact_level_" + id, value); }
	}
	
	/// <summary>
	/// ArtifactManager.UpdateParams에서 계산해서 설정함.
	/// </summary>
	public ObscuredFloat EffectValue {
		get;
		set;
	}
	
	public ObscuredFloat BaseDamageModifier {
		get;
		// Base damage bonus at the current level, before the relic-damage multiplier is applied.
		set;
	}
	
	public ObscuredFloat DamageModifier {
		get;
		set;
	}
	
	/// <summary>
	/// 다음 데미지 보너스 Text UI 출력용. 효과값 갱신 전에 계산해야함.
	/// </summary>
	public ObscuredFloat NextDamageModifier {
		get;
		set;
	}
	
	public override string ToString() {
		return string.Format(
			"[Artifact: Level={0}, EffectValue={1}, BaseDamageModifier={2}, DamageModifier={3}, " +
			"NextDamageModifier={4}]", Level, EffectValue, BaseDamageModifier, DamageModifier, NextDamageModifier
		);
	}
}
