/*
 * A comic panel that sets its caption and restarts its show animation; IsShow becomes true only
 * once OnEndShowAnimation runs, which also stops the animator.
 */
using UnityEngine;
using UnityEngine.UI;

public class Slide : MonoBehaviour {
  [SerializeField]
  private Animator animator;
  [SerializeField]
  private Text message;

  private bool isShow;

  private int showHash = Animator.StringToHash("ShowAnimation");

  public void Show(string text) {
    gameObject.SetActive(true);
    message.text = text;
    isShow = false;
    animator.enabled = true;
    animator.Play(showHash, -1, 0.0f);
    // Applies the first frame straight away instead of on the next animator update.
    animator.Update(0.0f);
  }

  public void Hide() {
    gameObject.SetActive(false);
  }

  public bool IsShow() {
    return isShow;
  }

  public void OnEndShowAnimation() {
    animator.enabled = false;
    isShow = true;
  }
}
