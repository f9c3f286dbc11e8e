/*
 * Step that reports completion whenever a current game exists and that game is not over.
 */
using LineWars.View;

namespace LineWars.Meta
{
    public class ChoosingLevelStep : TutorialStep
    {
        public ChoosingLevelStep(TutorialSession session) : base(session) { }

        public override bool IsCompleted()
        {
            return Game.Current != null && !Game.Current.GameIsOver;
        }
    }
}
