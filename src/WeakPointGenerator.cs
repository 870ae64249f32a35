/*
 * Owns a single reused weak point and, while generation is on, rolls once per second on whether to
 * show it. Its size, chance, lifetime and speed scale with the current stage and with artifact or
 * skill modifiers. StartGenerate and StopGenerate switch the coroutine on and off. Start must run
 * first, since the show and hide methods use the instance it creates.
 */
using UnityEngine;
using System.Collections;

public class WeakPointGenerator : MonoBehaviour
{
	/// <summary>
	/// Two spawn circles: pointList[i] is the center and radiusList[i] the radius, so both arrays
	/// must stay the same length.
	/// </summary>
	private Vector2[] pointList = new Vector2[]
	{
		new Vector2(0.0f, 2.46f),
		new Vector2(0.0f, 0.88f),
	};

	private float[] radiusList = new float[]
	{
		0.95f,
		1.04f,
	};

	private WeakPoint weakPoint;

	private bool isGenerate;
	private Coroutine generatorCoroutine;
	
	private void Start()
	{
		weakPoint = Instantiate<WeakPoint>(Resources.Load<WeakPoint>("WeakPoint"));

	 	weakPoint.Hide();
	}
	
	public void StartGenerate()
	{
		// Repeated calls do not start a second coroutine.
		if (isGenerate)
		{
			return;
		}
		isGenerate = true;

		generatorCoroutine = StartCoroutine(Generator());
	}
	
	public void StopGenerate()
	{
		isGenerate = false;

		if (generatorCoroutine != null)
		{
			StopCoroutine(generatorCoroutine);
			generatorCoroutine = null;
		}
		HideWeakPoint();
	}
	
	public void GenerateWeakPoint()
	{
		if (!isGenerate)
		{
			return;
		}
	
		// Only one weak point exists, so a visible one is never moved by a new request.
		if (weakPoint.IsShow)
		{
			return;
		}
	
		weakPoint.Show(GetPosition(), Vector3.one * GetSize(), GetDuration(), GetSpeed());
	}
	
	public void HideWeakPoint()
	{
		weakPoint.Hide();
	}
	
	public WeakPoint GetWeakPoint()
	{
		return weakPoint;
	}

	private Vector3 GetPosition()
	{
		int index = Random.Range(0, pointList.Length);

		return Random.insideUnitCircle * radiusList[index] + pointList[index];
	}
	
	private float GetSize()
	{
		int value = SingletonResources<DataCenter>.Instance.StageManager.CurrentStage;
	
		System.Func<int, float> formula = (int x) =>
		{
			// x / 10 is integer division, so size drops by 4% of base for every 10 stages: stage
			// 25 gives 1 - 2 * 0.04 = 0.92 of base. The bounds passed to Calculation.Clamp are
			// formula(150), which is 0.4 of base, and base itself.
			return SingletonScriptableObject<GameConfig>.Instance.baseWeakPointSize * (1.0f - (float)(x / 10) * 0.04f);
		};
	
		return Calculation.Clamp(formula(value) + SingletonResources<DataCenter>.Instance.ArtifactManager.WeakPointAreaModifier * SingletonScriptableObject<GameConfig>.Instance.baseWeakPointSize, formula(150), SingletonScriptableObject<GameConfig>.Instance.baseWeakPointSize);
	}

	private float GetProbability()
	{
		if (SingletonResources<DataCenter>.Instance.ActiveSkillManager.WeakPointDamageModifier > 0.0f)
		{
			// 2.0 exceeds any Random.value, so while that skill is active every roll succeeds.
			return 2.0f;
		}

		int value = SingletonResources<DataCenter>.Instance.StageManager.CurrentStage;

		System.Func<int, float> formula = (int x) =>
		{
			return SingletonScriptableObject<GameConfig>.Instance.baseWeakPointProbability * (1.0f - (float)(x / 10) * 0.04f);
		};

		// The bounds passed are formula(200), which is 0.2 of the base chance, and 0.8.
		return Calculation.Clamp(formula(value) + SingletonResources<DataCenter>.Instance.ArtifactManager.WeakPointFrequencyModifier * SingletonScriptableObject<GameConfig>.Instance.baseWeakPointProbability, formula(200), 0.8f);
	}
	
	private float GetDuration()
	{
		int value = SingletonResources<DataCenter>.Instance.StageManager.CurrentStage;
	
		System.Func<int, float> formula = (int x) =>
		{
			return SingletonScriptableObject<GameConfig>.Instance.baseWeakPointDuration * (1.0f - (float)(x / 10) * 0.03f);
		};
	
		// Lifetime falls by 3% of base for every 10 stages; formula(200) is 0.4 of base, and 10
		// seconds is the other bound.
		return Calculation.Clamp(formula(value), formula(200), 10.0f);
	}
	
	private float GetSpeed()
	{
		int value = SingletonResources<DataCenter>.Instance.StageManager.CurrentStage;
	
		System.Func<int, float> formula = (int x) =>
		{
			// Speed grows with every 5 stages: stage 12 gives 12 / 5 = 2, so 0.16 of base, while
			// stages 0 to 4 give 0, which the 0.1 bound lifts. Artifacts divide the result, and
			// formula(200), which is 3.2 of base, is the other bound.
			return SingletonScriptableObject<GameConfig>.Instance.baseWeakPointSpeed * ((float)(x / 5) * 0.08f);
		};
	
		return Calculation.Clamp(formula(value) / (1.0f + SingletonResources<DataCenter>.Instance.ArtifactManager.WeakPointSpeedModifier), 0.1f, formula(200));
	}

	private IEnumerator Generator()
	{
		float probability = GetProbability();

		while (isGenerate)
		{
			// Rolls once per second while nothing is showing, with the chance of the current stage
			// and skills.
			yield return new WaitForSeconds(1.0f);
			probability = GetProbability();

			if (!weakPoint.IsShow)
			{
				if (Random.value <= probability)
				{
					// Until the tutorial is done, weak points appear only after its weak point
					// step.
					if (TutorialController.IsComplete || TutorialController.Step > TutorialController.WEAK_POINT_SHOW_STEP)
					{
						GenerateWeakPoint();
					}
				}
			}
		}
	}
}
