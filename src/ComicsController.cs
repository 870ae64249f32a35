/*
 * Plays the intro comic as a coroutine. It starts the comic music, marks the comic as seen and
 * hides every slide. After one second it shows each slide in order with its localized caption.
 * Each slide waits for its show animation, then for its voice line, or four seconds when no voice
 * is playing. After the last slide it waits for the music to stop, then loads the game scene.
 */
using System.Collections;

using UnityEngine;

public class ComicsController : MonoBehaviour {
  [SerializeField]
  private Slide[] slides;

  public static bool IsComplete {
    get {
      // An unset key reads as 0, so the comic counts as not complete until Start first runs.
      return PlayerPrefs.GetInt("comics_complete", 0) != 0 ? true : false;
    }
    set {
      PlayerPrefs.SetInt("comics_complete", value ? 1 : 0);
    }
  }

  private IEnumerator Start() {
    SingletonMonoBehaviour<AudioManager>.Instance.PlayMusic("Music/Comics", false, 0.0f);

    // Set before any slide plays, so leaving partway still counts the comic as seen.
    IsComplete = true;

    for (int i = 0; i < slides.Length; i++) {
      slides[i].Hide();
    }

    yield return new WaitForSeconds(1);

    int loop = 0;
    while (loop < slides.Length) {
      slides[loop].Show(Localization.Instance.Get("comics_" + loop));
      while (!slides[loop].IsShow()) {
        yield return null;
      }
      SingletonMonoBehaviour<AudioManager>.Instance.PlayVoice("Voice/Comics/Comics_" + loop);
      if (SingletonMonoBehaviour<AudioManager>.Instance.IsPlayVoice()) {
        while (SingletonMonoBehaviour<AudioManager>.Instance.IsPlayVoice()) {
          yield return null;
        }
      } else {
        yield return new WaitForSeconds(4);
      }
      loop++;
    }

    while (SingletonMonoBehaviour<AudioManager>.Instance.IsPlayMusic()) {
      yield return null;
    }

    if (SceneController.Instance != null) {
      SceneController.Instance.LoadScene("Scenes/GameScene");
    }
  }
}
