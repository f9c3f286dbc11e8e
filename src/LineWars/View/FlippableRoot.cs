using UnityEngine;

namespace LineWars.View
{
    /// <summary>
    /// Mirrors the object along x, so a right-side unit faces the other way.
    /// </summary>
    public class FlippableRoot : MonoBehaviour
    {
        public bool Flipped
        {
            get => transform.localScale.x < 0;
            set
            {
                var scale = transform.localScale;
                scale.x = value ? -Mathf.Abs(scale.x) : Mathf.Abs(scale.x);
                transform.localScale = scale;
            }
        }
    }
}
