/*
 * After a level is chosen, the battle-start step gets no message, so it resumes at once and shows
 * the "tutor_19" banner.
 */
using System.Collections.Generic;

namespace LineWars.Meta
{
    public class Session10 : TutorialSession
    {
        protected override IEnumerable<TutorialStep> GetSteps()
        {
            yield return new ChoosingLevelStep(this);
            yield return new BattleStartStep(this, null, () => { Singleton<TutorialVisualController>.Instance.ShowBannerMessage("tutor_19"); }, 0.5f);
        }
    }
}
