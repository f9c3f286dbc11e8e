/*
 * Step that completes only when the current game is over with the right side as winner;
 * Game.Current is read without a null check.
 */
using LineWars.Model;
using LineWars.View;

namespace LineWars.Meta
{
    public class SessionFinishStep : TutorialStep
    {
        public SessionFinishStep(TutorialSession session) : base(session) { }

        public override void OnStepStart()
        {
        }

        public override bool IsCompleted()
        {
            return
                Game.Current.WinnerSide == BattleSide.Right &&
                 Game.Current.GameIsOver;
        }

        public override void OnStepFinish() { }
    }
}
