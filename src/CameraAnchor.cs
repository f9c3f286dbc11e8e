/*
 * Moves the object vertically to plus or minus (orthographic size minus margin) of the main camera
 * for upper- or lower-center anchors, keeping x and z. Other anchors leave it in place. Runs at
 * start, in edit mode too, and from the context menu.
 */
using UnityEngine;
[ExecuteInEditMode]
public class CameraAnchor : MonoBehaviour
{
  public float margin;
  public TextAnchor Anchor;
  public Vector3 TargetPosition;
    // Start is called before the first frame update
    void Start()
    {
      Resolve();
    }

  [ContextMenu("Resolve")]
  public void Resolve()
  {
   
    var cam = Camera.main;
    TargetPosition = transform.position;
    if(Anchor == TextAnchor.UpperCenter)
    {
      TargetPosition.y = cam.orthographicSize - margin;
    }

    if (Anchor == TextAnchor.LowerCenter)
    {
      TargetPosition.y = -cam.orthographicSize + margin;
    }
    transform.position = TargetPosition;
  }
}
