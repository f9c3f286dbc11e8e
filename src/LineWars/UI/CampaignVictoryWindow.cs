/*
 * Handles the continue button on the campaign victory window. A callback given through SetCallback
 * runs in place of the default behaviour and is then cleared, so it fires only once. Without one,
 * the window checks whether every level of every configured campaign is completed, then fades to
 * the castle and shows BetaWindow, or else reopens the campaign map.
 */
using System;
using LineWars.Configs;
using LineWars.Meta;
using LineWars.Meta.Campaign;
using LineWars.Model;
using LineWars.View;

namespace LineWars.UI
{
    public class CampaignVictoryWindow : Window
    {
        private Action _onContinue;
        
        protected override Type GetWindowType() => typeof(CampaignVictoryWindow);

        public void SetCallback(Action onContinue)
        {
            _onContinue = onContinue;
        }

        public void OnContinueClick()
        {
            Hide();

            if (_onContinue != null)
            {
                _onContinue.Invoke();
                // The callback is cleared so the next victory uses the default behaviour unless a
                // new one is set.
                _onContinue = null;
                return;
            }
            bool completed = true;
            // completed starts true, and the break only leaves the inner loop, so one unfinished
            // level in any campaign keeps it false; with no campaigns or no levels it stays true.
            foreach (var c in BaseConfig<CampaignConfig, CampaignContainer>.Values)
            {
                var camp = ScriptableObjectJSON<LocalPlayerPrefsContainer, LocalPlayerPrefs>.Instance.FindCampaign(c.name);
                foreach (var l in camp.Levels)
                {
                    if (l.State != LevelState.Completed)
                    {
                        completed = false;
                        break;
                    }
                }
            }
            if (completed)
            {
                Singleton<FadeTransition>.Instance.FadeOut(() =>
                {
                    Game.ShowCastle();
                    Window.Show<BetaWindow>();
                }, 0.1f);
            }
            else Window.Show<CampaignMapWindow>();
        }
    }
}
