using System;
using UnityEngine;

/// <summary>
/// 공격에 대한 정보. 주기, 이펙트 이름, 폭팔 이펙트 이름, 이펙트 생성 위치 등을 저장.
/// </summary>
[Serializable]
public class Attack {
	public float frequency;
	public float duration;
	public float hitTime;
	public bool isLongDistance;
	public float longDistanceEffectDuration;
	public string effectName;
	public string explosionName;
	public string emitPoint;
}
