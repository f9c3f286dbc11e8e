/*
 * Tutorial step that puts up the "tutor_4" banner when it starts, does nothing on finish, and
 * whose IsCompleted always returns false.
 */
using LineWars.View;

namespace LineWars.Meta
{
    public class ArchersStep : TutorialStep
    {
        public ArchersStep(TutorialSession session) : base(session) { }

        public override void OnStepStart()
        {
            Singleton<TutorialVisualController>.Instance.ShowBannerMessage("tutor_4");
        }

        public override bool IsCompleted()
        {
            return false;
        }

        public override void OnStepFinish()
        {
        }
    }
}
