/*
 * Pauses a running game behind a menu. Pause shows the window, hides a visible tutorial banner
 * while the tutorial is unfinished, and pauses the simulation if it was running, recording each in
 * a flag. Hide brings the banner back, and resume also resumes the simulation only if Pause
 * stopped it. Restart and main menu clear the pause flag, so they never resume the simulation
 * themselves.
 */
using System;
using LineWars.Meta;
using LineWars.View;
using UI;
using UnityEngine;
using UnityEngine.UI;

namespace LineWars.UI
{
    public class PauseWindow : Window
    {
        /// <summary>
        /// True only when Pause itself stopped a running simulation, so resuming does not start a
        /// simulation that was already stopped.
        /// </summary>
        bool _simPaused;
        /// <summary>
        /// Set when Pause hid the tutorial banner; Hide shows the banner again once and clears the
        /// flag.
        /// </summary>
        bool _showTutorialBannerOnHide;

        protected override Type GetWindowType()
        {
            return typeof(PauseWindow);
        }

        public void Pause()
        {
            Show();

            if (ScriptableObjectJSON<LocalPlayerPrefsContainer, LocalPlayerPrefs>.Data.TutorialCompleted == false)
            {
                if(TutorialVisualController.Instance.BannerIsShown)
                {
                    _showTutorialBannerOnHide = true;
                    TutorialVisualController.Instance.HideBannerMessage();
                }
            }

            if (Game.Current.Running)
            {
                Game.Current.PauseSimulation();
                _simPaused = true;
            }
        }

        /// <summary>
        /// Prepares the session for the stored tutorial step whether or not the tutorial is
        /// completed.
        /// </summary>
        public void OnRestartPressed()
        {
            TutorialController.Instance.PrepareSession(ScriptableObjectJSON<LocalPlayerPrefsContainer, LocalPlayerPrefs>.Data.TutorialStep);
            _simPaused = false;
            Hide();
        }

        public override void Hide()
        {
            base.Hide();

            if (_showTutorialBannerOnHide)
            {
                _showTutorialBannerOnHide = false;
                TutorialVisualController.Instance.ShowBannerMessage();
            }
        }

        public void OnSettingsPressed()
        {
            Show<SettingsWindow>();
        }

        /// <summary>
        /// Inside the fade the game is terminated, the castle is shown and the window hidden; an
        /// unfinished tutorial then prepares its current step's session.
        /// </summary>
        public void OnMainMenuPressed()
        {
            Game.FadeAction(() => {
                Game.Current.TerminateGame();
                Game.ShowCastle();
                _simPaused = false;
                Hide();

                if(ScriptableObjectJSON<LocalPlayerPrefsContainer, LocalPlayerPrefs>.Data.TutorialCompleted == false)
                {
                    TutorialController.Instance.PrepareSession(ScriptableObjectJSON<LocalPlayerPrefsContainer, LocalPlayerPrefs>.Data.TutorialStep);
                }
            }
            );
        }

        /// <summary>
        /// Hide runs first, so a hidden banner is back before the simulation resumes.
        /// </summary>
        public void OnResumePressed()
        {
            Hide();

            if(_simPaused)
            {
                Game.Current.ResumeSimulation();
                _simPaused = false;
            }
        }
    }
}
