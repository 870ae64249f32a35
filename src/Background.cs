using UnityEngine;

/// <summary>
/// 게임화면의 가운데 배경을 구성하는 서브 배경.
/// </summary>
public class Background : MonoBehaviour {
	[SerializeField] private int index;					// 스테이지 구분자
	public int Index {
		get { return index; }
	}

	[SerializeField] private GameObject[] platformGOs;
	
	/// <summary>
	/// 배경 인덱스에 따른 발판 숨기기.
	/// </summary>
	public void Init() {
		for (int i = 0; i < platformGOs.Length; i++) {
			// Hides every platform first; ShowPlatform then enables only the ones chosen.
			platformGOs[i].SetActive(false);
		}
	}
	
	/// <summary>
	/// 인덱스의 발판 보이기.
	/// </summary>
	public void ShowPlatform(int index) {
		// index must be within platformGOs, otherwise this throws.
		platformGOs[index].SetActive(true);
	}
}
