/*
 * When shown, runs the base show logic and then turns on global sprite animation playback.
 */
using SwiftSpriteAnimator;

namespace LineWars.View
{
    public class CastleView : GameViewSignleton<CastleView>
    {
        protected override void OnShow()
        {
            base.OnShow();
            SpriteAnimatorManager.IsPlaying = true;
        }
    }
}
