/*
 * Second tutorial battle on the "Tutorial" campaign level. The archers banner step runs first,
 * then a step that completes once the right side has won and the game is over. On completion, a
 * left-side win advances and saves the tutorial step and prepares the next session from the
 * victory window's callback. Any other result shows the defeat window and leaves progress
 * unchanged.
 */
using System.Collections.Generic;
using LineWars.Configs;
using LineWars.Model;
using LineWars.UI;
using LineWars.View;

namespace LineWars.Meta
{
    public class Session1 : TutorialSession
    {
        protected override IEnumerable<TutorialStep> GetSteps()
        {
            yield return new ArchersStep(this);
            yield return new SessionFinishStep(this);
        }

        public override void OnPrepare()
        {
            base.OnPrepare();
            Singleton<TutorialController>.Instance.Current.OnLoadingStarted();
            var campaign = BaseConfig<CampaignConfig, CampaignContainer>
                .Find("Tutorial")
                .CreateCampaign();

            CampaignLoadingWindow.StartLoading(Singleton<TutorialController>.Instance.Current.Level, campaign);
        }

        public override void OnCompleted(BattleSide winner)
        {
            Singleton<TutorialVisualController>.Instance.HideBannerMessage();
            // The outcome is read from Game.Current.WinnerSide; the winner argument is not
            // consulted.
            if (Game.Current.WinnerSide == BattleSide.Left)
            {
                Window.Show<CampaignVictoryWindow>().SetCallback(() =>
                {
                    ScriptableObjectJSON<LocalPlayerPrefsContainer, LocalPlayerPrefs>.Data.TutorialStep++;
                    ScriptableObjectJSON<LocalPlayerPrefsContainer, LocalPlayerPrefs>.Instance.SaveToUnityPlayerPrefs();
                    Singleton<TutorialController>.Instance.PrepareSession(ScriptableObjectJSON<LocalPlayerPrefsContainer, LocalPlayerPrefs>.Data.TutorialStep);
                    LogCompleted();
                });
            }
            else
            {
                Window.Show<CampaignDefeatWindow>();
                LogFail();
            }
        }
    }
}
