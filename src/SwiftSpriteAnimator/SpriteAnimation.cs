using System.Collections.Generic;
using UnityEngine;

namespace SwiftSpriteAnimator
{
    /// <summary>
    /// An animation in a SpriteAnimator
    /// </summary>
    [CreateAssetMenu(menuName="Sprite Animation")]
    public class SpriteAnimation : ScriptableObject
    {
        #region Public variables
		
        public SpriteAnimation FallbackAnimation;
        public bool            DisableOnFinish;

        public bool HideOnFinish;
        public bool Loop = true;
        public string Id = "Idle";
        /// <summary>
        /// Number of global 30-per-second ticks each frame stays on screen, e.g. 3 gives 10 frames
        /// per second at speed 1. Zero makes the modulo in UpdateAnimation throw.
        /// </summary>
        public int    Rate   = 3; // the higher the value, the slower will be the animation

        public List<Sprite> Frames = new List<Sprite>();

        #endregion
    }
}
