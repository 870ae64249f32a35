/*
 * Lets an animated object destroy itself, return to the object pool or deactivate, and forwards an
 * optional end-of-animation callback.
 */
using System;

using UnityEngine;

public class AnimationHelper : MonoBehaviour {
  public Action onEndAnimation;

  public void Destroy() {
    Destroy(gameObject);
  }

  public void ToTrash() {
    ObjectPool.Recycle(gameObject);
  }

  public void Deactivate() {
    gameObject.SetActive(false);
  }

  public void OnEndAnimation() {
    if (onEndAnimation != null) {
      onEndAnimation();
    }
  }
}
