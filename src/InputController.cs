/*
 * Turns mouse button 0 into per-frame flags IsPress, IsTap and IsDrag plus a world-space pointer
 * position for other components to poll. Flags are set only while the button is held and the
 * EventSystem has no selected object, and IsEnabled suspends all input.
 */
using UnityEngine;
using UnityEngine.EventSystems;

public class InputController : MonoBehaviour
{
  private Vector3 prevPosition;
  private Vector3 worldPosition;
  private EventSystem eventSystem;

  public Vector3 WorldPosition
  {
    get { return worldPosition; }
  }

  public bool IsEnabled
  {
    get;
    set;
  }

  public bool IsPress
  {
    get;
    private set;
  }

  public bool IsTap
  {
    get;
    private set;
  }

  public bool IsDrag
  {
    get;
    private set;
  }

  private void Start()
  {
    IsEnabled = true;
    eventSystem = FindObjectOfType<EventSystem>();
  }

  private void Update()
  {
    // Cleared first each frame, so a flag is true only in the frame it was detected.
    IsPress = false;
    IsTap = false;
    IsDrag = false;

    if (!IsEnabled)
    {
      return;
    }

    if (Input.GetMouseButton(0)
      && eventSystem.currentSelectedGameObject == null)
    {
      IsPress = true;
      worldPosition =
        CameraController.Instance.currCamera.ScreenToWorldPoint(Input.mousePosition);
      // z is zeroed so the point lies on the 2D plane whatever the camera depth.
      worldPosition.z = 0f;

      if (Input.GetMouseButtonDown(0))
      {
        IsTap = true;
      }
      else
      if (!Input.GetMouseButtonUp(0))
      {
        // Compares screen positions with last frame, so moving 10 or more pixels within one frame
        // counts as a drag.
        if ((prevPosition - Input.mousePosition).magnitude >= 10f)
        {
          IsDrag = true;
        }
      }
    }

    prevPosition = Input.mousePosition;
  }
}
