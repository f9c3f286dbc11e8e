/*
 * Tutorial session whose only step waits for a level to be chosen.
 */
using System.Collections.Generic;

namespace LineWars.Meta
{
    public class Session8 : TutorialSession
    {
        protected override IEnumerable<TutorialStep> GetSteps()
        {
            yield return new ChoosingLevelStep(this);
        }
    }
}
