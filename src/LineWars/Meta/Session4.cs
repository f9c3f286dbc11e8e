/*
 * Tutorial battle whose preparation clears any unit bubble and shows a message whose dismissal
 * does nothing; its only step waits for a level to be chosen. Whatever the result, OnCompleted
 * shows the defeat window. That window's callback advances and saves the tutorial step, prepares
 * the next session and logs completion.
 */
using System.Collections.Generic;
using LineWars.Model;
using LineWars.UI;
using LineWars.View;

namespace LineWars.Meta
{
    public class Session4 : TutorialSession
    {
        public Session4()
        {
            
        }

        public override void OnPrepare()
        {
            base.OnPrepare();
            Singleton<TutorialVisualController>.Instance.HideUnitBubble();
            TutorialMessage tutMsg = new TutorialMessage("tutor_11", 0.5f, () => { });
            Singleton<TutorialVisualController>.Instance.ShowMessage(tutMsg);
        }

        public override void OnCompleted(BattleSide winner)
        {
            // The winner argument is ignored, so even a victory goes through the defeat window.
            Window.Show<CampaignDefeatWindow>().SetCallback(() =>
            {
                ScriptableObjectJSON<LocalPlayerPrefsContainer, LocalPlayerPrefs>.Data.TutorialStep++;
                ScriptableObjectJSON<LocalPlayerPrefsContainer, LocalPlayerPrefs>.Instance.SaveToUnityPlayerPrefs();
                Singleton<TutorialController>.Instance.PrepareSession(ScriptableObjectJSON<LocalPlayerPrefsContainer, LocalPlayerPrefs>.Data.TutorialStep);
                LogCompleted();
            });
        }

        protected override IEnumerable<TutorialStep> GetSteps()
        {
            yield return new ChoosingLevelStep(this);
        }
    }
}
