/*
 * Asset wrapping an AnimationCurve, created from the asset menu and sampled through Evaluate.
 */
namespace LineWars.Utils {
  using UnityEngine;

  [CreateAssetMenu(menuName = "CurveContainer")]
  public class CurveContainer : ScriptableObject {
    [SerializeField]
    private AnimationCurve _curve;

    public float Evaluate(float t) {
      return _curve.Evaluate(t);
    }
  }
}
