/*
 * On enable, grows the orthographic size in 0.01 steps until the visible half width (size times
 * aspect) reaches the stored default, so narrower screens still show at least that width. The
 * context menu records the camera's current half width as the default.
 */
using UnityEngine;

namespace LineWars.Utils {

  public class CameraSizeAdjuster : MonoBehaviour {
    public float DefaultViewHalfWidth;
    public AspectRatio DefaultAspect = new AspectRatio {Height = 9, Width = 16};
    private Camera _cam;

    [System.Serializable]
    public struct AspectRatio {
      public int Width;
      public int Height;

      public float Ratio => (float) Width / Height;
    }

    private void OnEnable() {
      _cam = GetComponent<Camera>();

      if (_cam.orthographicSize * _cam.aspect < DefaultViewHalfWidth) {
        while (_cam.orthographicSize * _cam.aspect < DefaultViewHalfWidth) {
          _cam.orthographicSize += 0.01f;
        }
      }

      
    }

    [ContextMenu("Set Default View Width")]
    public void SetDefaultView() {
      _cam = GetComponent<Camera>();
      DefaultViewHalfWidth = _cam.orthographicSize * _cam.aspect;
    }
  }
}
