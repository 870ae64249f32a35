using UnityEngine;
using System.Collections;

/// <summary>
/// 총알 스크립트. ParticleSystem.
/// </summary>
public class Bullet : MonoBehaviour {
	/// <summary>
	/// The particle system.
	/// </summary>
	[SerializeField] private ParticleSystem particleSystem;
	
	/// <summary>
	/// 이동 처리.
	/// </summary>
	/// <param name="startPosition">Start position.</param>
	/// <param name="endPosition">End position.</param>
	/// <param name="speed">Speed.</param>
	public void Init(Vector3 startPosition, Vector3 endPosition, float speed = 1f) {
		// The particle keeps playing during the move and stops when the bullet arrives.
		particleSystem.Play();
		
		transform.position = startPosition;
		
		StartCoroutine(Animation(startPosition, endPosition, speed));
	}
	
	private IEnumerator Animation(Vector3 startPosition, Vector3 endPosition, float speed) {
		float factor = 0f;
		
		while (factor < 1.0f) {
			// speed is in lerp units per second. speed 2 reaches the target in about 0.5 seconds,
			// and speed 0 never arrives.
			factor += Time.deltaTime * speed;

			if (factor > 1.0f) {
				factor = 1.0f;
			}
			
			transform.position = Vector3.Lerp(startPosition, endPosition, factor);

			yield return null;
		}
		
		particleSystem.Stop();
		
		// Waits so the particles can fade out before the object goes back to the pool.
		yield return new WaitForSeconds(1f);
		
		// The bullet returns to the pool instead of being destroyed, so Init must set up all of
		// its state again.
		ObjectPool.Recycle(gameObject);
	}
}
