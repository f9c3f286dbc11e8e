/*
 * After base preparation, shows the "tutor_14" message, whose dismissal does nothing, and two
 * MonkNoSpell cards; its only step waits for a level to be chosen. Session13 later strips
 * MonkNoSpell slots from the saved deck.
 */
using LineWars.UI;
using System.Collections.Generic;

namespace LineWars.Meta
{
    public class Session7 : TutorialSession
    {
        protected override IEnumerable<TutorialStep> GetSteps()
        {
            yield return new ChoosingLevelStep(this);
        }

        public override void OnPrepare()
        {
            base.OnPrepare();

            TutorialMessage tutMsg = new TutorialMessage("tutor_14", 0.5f, () => { });
            Singleton<TutorialVisualController>.Instance.ShowMessage(tutMsg);
            Singleton<TutorialVisualController>.Instance.ShowCards(new[] { "MonkNoSpell", "MonkNoSpell" });
        }
    }
}
