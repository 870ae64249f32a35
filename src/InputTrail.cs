/*
 * Moves a trail and particle effect with the InputController pointer, and picks the trail's colour
 * gradient from the highest stage reached whenever GameController raises onStageChanged.
 */
using UnityEngine;

public class InputTrail : MonoBehaviour
{
  [SerializeField]
  private TrailRenderer trailRenderer;
  [SerializeField]
  private ParticleSystem particleSystem;
  [SerializeField]
  private InputController inputController;

  /// <summary>
  /// Ten gradients, one per HighestStage band chosen in OnStageChanged.
  /// </summary>
  [SerializeField]
  private Gradient[] gradients = new Gradient[10];

  private void OnEnable()
  {
    // Paired with the removal in OnDisable so a disabled trail receives no stage events.
    GameController.onStageChanged += OnStageChanged;
  }

  private void OnDisable()
  {
    GameController.onStageChanged -= OnStageChanged;
  }

  private void OnStageChanged(int stage)
  {
    // The stage argument is ignored; bands use Statistics.HighestStage, e.g. 450 falls in 400 to
    // 799 and gets gradients[3], and 3000 or more gets gradients[9].
    if (Statistics.HighestStage < 100)
    {
      trailRenderer.colorGradient = gradients[0];
    }
    else
    if (Statistics.HighestStage < 200)
    {
      trailRenderer.colorGradient = gradients[1];
    }
    else
    if (Statistics.HighestStage < 400)
    {
      trailRenderer.colorGradient = gradients[2];
    }
    else
    if (Statistics.HighestStage < 800)
    {
      trailRenderer.colorGradient = gradients[3];
    }
    else
    if (Statistics.HighestStage < 1200)
    {
      trailRenderer.colorGradient = gradients[4];
    }
    else
    if (Statistics.HighestStage < 1600)
    {
      trailRenderer.colorGradient = gradients[5];
    }
    else
    if (Statistics.HighestStage < 2000)
    {
      trailRenderer.colorGradient = gradients[6];
    }
    else
    if (Statistics.HighestStage < 2500)
    {
      trailRenderer.colorGradient = gradients[7];
    }
    else
    if (Statistics.HighestStage < 3000)
    {
      trailRenderer.colorGradient = gradients[8];
    }
    else
    {
      trailRenderer.colorGradient = gradients[9];
    }
  }

  /// <summary>
  /// Refreshes the gradient directly without waiting for an onStageChanged event.
  /// </summary>
  public void SetStage(int stage)
  {
    OnStageChanged(stage);
  }

  private void Update()
  {
    // Position follows every frame, even when nothing is pressed.
    transform.localPosition = inputController.WorldPosition;

    if (inputController.IsPress)
    {
      // On the first pressed frame the particles start and the trail is hidden for that frame; it
      // shows again from the next pressed frame on.
      if (!particleSystem.isPlaying)
      {
        particleSystem.Play();
        trailRenderer.enabled = false;
      }
      else
      {
        trailRenderer.enabled = true;
      }
    }
    else
    if (!particleSystem.isStopped)
    {
      particleSystem.Stop();
    }
  }
}
