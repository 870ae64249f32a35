using UnityEngine;
using System.Collections.Generic;
using CodeStage.AntiCheat.ObscuredTypes;

/// <summary>
/// 유물 관리 클래스.
/// </summary>
public class ArtifactManager : MonoBehaviour {
	[SerializeField] private Artifact[] artifacts;
	public Artifact[] Artifacts {
		get { return artifacts; }
	}

	public ObscuredInt OwnedArtifactCount {
		get;
		private set;
	}
	
	public int AvailableArtifactCount {
		// Can go negative if more relics are owned than the configured count.
		get { return SingletonScriptableObject<GameConfig>.Instance.artifactCount - OwnedArtifactCount; }
	}
	
	public ObscuredFloat TotalDamageModifier {
		get;
		private set;
	}

	/// <summary>
	/// 액티브 스킬 롤백 시간 변경값
	/// </summary>
	public ObscuredFloat[] ActiveSkillRollbackModifiers {
		get;
		private set;
	}

	/// <summary>
	/// 액티브 스킬 지속시간 변경값
	/// </summary>
	public ObscuredFloat[] ActiveSkillDurationModifiers {
		get;
		private set;
	}

	public ObscuredFloat BonusGoldChanceModifier {
		get;
		private set;
	}

	public ObscuredFloat BossGoldModifier {
		get;
		private set;
	}

	public ObscuredFloat BossLifeModifier {
		get;
		private set;
	}

	public ObscuredFloat BossTimeModifier {
		get;
		private set;
	}

	public ObscuredFloat CriticalChanceModifier {
		get;
		private set;
	}

	public ObscuredFloat CriticalDamageModifier {
		get;
		private set;
	}

	public ObscuredFloat ArtifactDamageModifier {
		get;
		private set;
	}

	public ObscuredFloat RobotFrequencyModifier {
		get;
		private set;
	}

	public ObscuredFloat GoldTimeTravelModifier {
		get;
		private set;
	}

	public ObscuredFloat SupporterDamageModifier {
		get;
		private set;
	}

	public ObscuredFloat SupporterDeathChanceModifier {
		get;
		private set;
	}

	public ObscuredFloat SupporterDeathTimeModifier {
		get;
		private set;
	}

	public ObscuredFloat SupporterPriceModifier {
		get;
		private set;
	}

	public ObscuredFloat GoldModifier {
		get;
		private set;
	}

	public ObscuredFloat TimeTravelBonusModifier {
		get;
		private set;
	}

	public ObscuredFloat StageEnemyModifier {
		get;
		private set;
	}

	public ObscuredFloat TapDamageModifier {
		get;
		private set;
	}

	public ObscuredFloat ChestChanceModifier {
		get;
		private set;
	}

	public ObscuredFloat ChestGoldModifier {
		get;
		private set;
	}

	public ObscuredFloat WeakPointAreaModifier {
		get;
		private set;
	}

	public ObscuredFloat WeakPointDamageModifier {
		get;
		private set;
	}

	public ObscuredFloat WeakPointFrequencyModifier {
		get;
		private set;
	}

	public ObscuredFloat WeakPointSpeedModifier {
		get;
		private set;
	}

	public void Init() {
		// Both arrays are indexed by activeSkillId, so every skill relic's id must be below
		// activeSkillCount.
		ActiveSkillRollbackModifiers = new ObscuredFloat[SingletonScriptableObject<GameConfig>.Instance.activeSkillCount];
		ActiveSkillDurationModifiers = new ObscuredFloat[SingletonScriptableObject<GameConfig>.Instance.activeSkillCount];

		// Runs after the arrays exist, because cases 18 to 29 write into them.
		UpdateData();
	}
	
	public void UpdateData() {
		for (int i = 0; i < artifacts.Length; i++) {
			// Relics are processed in array order. Case 15 recomputes every relic's
			// DamageModifier, but relics later in the array are then overwritten by their own
			// UpdateParams call using the same value.
			UpdateParams(artifacts[i]);
		}
		
		// Must run after every UpdateParams call, so the sum uses the final DamageModifier values.
		UpdateTotalDamageModifier();
	}
	
	public void UpdateParams(Artifact artifact) {
		// 유물 효과 레벨 증가마다 기본 효과 증가
		artifact.EffectValue = artifact.baseEffectValue * artifact.Level;

		// An id not listed here sets no modifier, but still gets its damage bonus computed below.
		switch (artifact.id) {
		case 0:		// 모든 영웅의 골드 생산 보너스
			GoldModifier = artifact.EffectValue;
			break;
			
		case 1: 	// 상자 보상 골드 증가
			ChestGoldModifier = artifact.EffectValue;
			break;
			
		case 2:		// 상자 확률 증가
			ChestChanceModifier = artifact.EffectValue;
			break;
			
		case 3:		// 명령 보상 확률 증가
			BonusGoldChanceModifier = artifact.EffectValue;
			break;
			
		case 4:		// 보스 보상 골드 증가
			BossGoldModifier = artifact.EffectValue;
			break;
			
		case 5:  	// 응원병 가격 변동
			SupporterPriceModifier = artifact.EffectValue;
			break;
			
		case 6:  	// 시간 점프 시, 골드 보상 증가
			GoldTimeTravelModifier = artifact.EffectValue;
			break;
			
		case 7:  	// 보스 hp 감소
			BossLifeModifier = artifact.EffectValue;
			break;
			
		case 8:  	// 보스 시간 증가
			BossTimeModifier = artifact.EffectValue;
			break;
			
		case 9:  	// 응원병 집중 공격 확률 증가
			SupporterDeathChanceModifier = artifact.EffectValue;
			break;
			
		case 10: 	// 응원병 집중 공격 시간 감소
			SupporterDeathTimeModifier = artifact.EffectValue;
			break;
			
		case 11: 	// 크리티컬 발생 확률 증가
			CriticalChanceModifier = artifact.EffectValue;
			break;
			
		case 12: 	// 크리티컬 데미지 증가
			CriticalDamageModifier = artifact.EffectValue;
			break;
			
		case 13: 	// 용사 누칼 데미지 증가
			TapDamageModifier = artifact.EffectValue;
			break;
			
		case 14: 	// 응원병 누칼 데미지 증가
			SupporterDamageModifier = artifact.EffectValue;
			break;
			
		case 15: 	// 유물 보너스 데미지 증가
			ArtifactDamageModifier = artifact.EffectValue;
			UpdateDamageModifiers();
			break;
			
		case 16: 	// 스테이지 적 감소
			StageEnemyModifier = artifact.EffectValue;
			break;
			
		case 17: 	// 시간 점프 시 보상 받는 시간 증가
			TimeTravelBonusModifier = artifact.EffectValue;
			break;
			
		case 18: // 겟팅 찬스
		case 19:
		case 20:
		case 21: // 보스 부활
		case 22: // 뱅 더블
		case 23: // 뱅 크리
		case 24:
		case 25: // 쓰리피스트라이크 데미지
			ActiveSkillRollbackModifiers[artifact.activeSkillId] = artifact.EffectValue;
			break;
			
		case 26:
		case 27:
		case 28:
		case 29: // 보스 부활
			ActiveSkillDurationModifiers[artifact.activeSkillId] = artifact.EffectValue;
			break;
			
		case 30: // 약점 이동 속도
			WeakPointSpeedModifier = artifact.EffectValue;
			break;
			
		case 31: // 약점 범위
			WeakPointAreaModifier = artifact.EffectValue;
			break;
			
		case 32: // 약점 데미지
			WeakPointDamageModifier = artifact.EffectValue;
			break;
			
		case 33: // 약점 발생 확률
			WeakPointFrequencyModifier = artifact.EffectValue;
			break;
			
		case 34: // 로봇 발생 확률
			RobotFrequencyModifier = artifact.EffectValue;
			break;
		}
		
		// 유물 레벨이 1 이상인 경우
		if (artifact.Level > 0) {
			// Level 1 gives exactly baseDamageModifier. For example, with base 0.1, upgrade 0.05
			// and level 3: 0.1 + 0.05*2 = 0.2, and with a relic bonus of 0.5 this becomes 0.3.
			artifact.BaseDamageModifier = artifact.baseDamageModifier + artifact.upgradeDamageModifier * (artifact.Level - 1);
			artifact.DamageModifier = artifact.BaseDamageModifier * (1 + ArtifactDamageModifier);
			// 다음 레벨의 데미지 보너스는 (기본 효과값 + 업그레이드값 * 레벨) * (1+유물 보너스 데미지) - 현재 레벨의 데미지 보너스
			artifact.NextDamageModifier = (artifact.baseDamageModifier + artifact.upgradeDamageModifier * artifact.Level) 
				* (1 + ArtifactDamageModifier) - artifact.DamageModifier;
		} else {
			// NextDamageModifier is not reset here, so it keeps whatever value it had before.
			artifact.BaseDamageModifier = 0;
			artifact.DamageModifier = 0;
		}
	}
	
	/// <summary>
	/// 총 데미지 보너스 갱신.
	/// </summary>
	public void UpdateTotalDamageModifier() {
		// Both totals are rebuilt from zero, so calling this more than once is harmless.
		OwnedArtifactCount = 0;
		TotalDamageModifier = 0;

		for (int i = 0; i < artifacts.Length; i++) {
			// 유물 레벨이 1 이상인 경우
			if (artifacts[i].Level > 0) {
				TotalDamageModifier += artifacts[i].DamageModifier;
				OwnedArtifactCount += 1;
			}
		}
	}
	
	/// <summary>
	/// 유물 데미지 보너스 갱신.
	/// </summary>
	private void UpdateDamageModifiers() {
		for (int i = 0; i < artifacts.Length; i++) {
			// Uses the BaseDamageModifier stored on each relic. A relic not yet processed in this
			// pass still holds its previous value.
			artifacts[i].DamageModifier = artifacts[i].BaseDamageModifier * (1 + ArtifactDamageModifier);
			// 다음 레벨의 데미지 보너스는 (기본 효과값 + 업그레이드값 * 레벨) * (1+유물 보너스 데미지) - 현재 레벨의 데미지 보너스
			artifacts[i].NextDamageModifier = (artifacts[i].baseDamageModifier + artifacts[i].upgradeDamageModifier * artifacts[i].Level) 
				* (1 + ArtifactDamageModifier) - artifacts[i].DamageModifier;
		}
	}

	/// <summary>
	/// Gets the probabilities of artifacts that not owned yet.
	/// </summary>
	public Dictionary<int, float> GetAvailableArtifactsProbabilities() {
		Dictionary<int, float> ret = new Dictionary<int, float>();
		
		for (int i = 0; i < artifacts.Length; i++) {
			// Only unowned relics (level 0) can be drawn. Duplicate ids would throw in Add.
			if (artifacts[i].Level == 0) {
				ret.Add(artifacts[i].id, artifacts[i].probability);
			}
		}
		
		return ret;
	}
}
