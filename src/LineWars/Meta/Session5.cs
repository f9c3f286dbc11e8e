/*
 * On preparation, shows the "tutor_13" message with no action on dismissal and two DonkeyRider
 * cards; the only step then waits for a level to be chosen.
 */
using System.Collections.Generic;

namespace LineWars.Meta
{
    public class Session5 : TutorialSession
    {
        public override void OnPrepare()
        {
            base.OnPrepare();
            TutorialMessage tutMsg = new TutorialMessage("tutor_13", 0.5f, () => { }); 
            Singleton<TutorialVisualController>.Instance.ShowMessage(tutMsg);
            Singleton<TutorialVisualController>.Instance.ShowCards(new[] { "DonkeyRider", "DonkeyRider" });
        }

        protected override IEnumerable<TutorialStep> GetSteps()
        {
            yield return new ChoosingLevelStep(this);
        }
    }
}
