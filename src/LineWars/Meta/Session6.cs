/*
 * Prepares by showing the "tutor_15" message and two DonkeyRider cards, then has a single step
 * that waits for a level to be chosen.
 */
using System.Collections.Generic;
using LineWars.UI;
using LineWars.View;

namespace LineWars.Meta
{
    public class Session6 : TutorialSession
    {
        protected override IEnumerable<TutorialStep> GetSteps()
        {
            yield return new ChoosingLevelStep(this);
        }

        public override void OnPrepare()
        {
            base.OnPrepare();
            ShowMessage("tutor_15");
            Singleton<TutorialVisualController>.Instance.ShowCards( new[] { "DonkeyRider", "DonkeyRider" });
        }
    }
}
