/*
 * Puts tutorial guidance on hold while settings are open. Showing it stores and stops any moving
 * tutorial finger. Hiding brings that finger back and refreshes the player name on the
 * StartSessionWindow. During an unfinished tutorial, hiding also prepares the current step's
 * session if RestartSessionOnHide was set.
 */
using LineWars.Meta;
using LineWars.Model;
using LineWars.UI;
using System;
using UnityEngine;

namespace UI
{
    public class SettingsWindow : Window
    {
        /// <summary>
        /// Read only while the tutorial is unfinished; it is then cleared, so each request restarts
        /// the session once.
        /// </summary>
        public bool RestartSessionOnHide { get; set; }

        /// <summary>
        /// Finger action stopped by Show, kept so OnHide can show it again; null when none was
        /// active.
        /// </summary>
        private TutorialFingerAction _fingerAction;

        protected override Type GetWindowType()
        {
            return typeof(SettingsWindow);
        }

        public override void Show()
        {
            base.Show();
            if(TutorialVisualController.Instance.CurrentFingerAction != null)
            {
                _fingerAction = TutorialVisualController.Instance.CurrentFingerAction;
                TutorialVisualController.Instance.StopMovingFinger();
            }
        }

        protected override void OnHide()
        {
            if (_fingerAction != null)
            {
                TutorialVisualController.Instance.ShowMovingFinger(_fingerAction);
                _fingerAction = null;
            }

            Get<StartSessionWindow>().UpdatePlayerName();

            if (ScriptableObjectJSON<LocalPlayerPrefsContainer, LocalPlayerPrefs>.Data.TutorialCompleted == false)
            {              
                if (RestartSessionOnHide == true)
                {
                    RestartSessionOnHide = false;
                    TutorialController.Instance.PrepareSession(ScriptableObjectJSON<LocalPlayerPrefsContainer, LocalPlayerPrefs>.Data.TutorialStep);
                }
            }
        }
    }
}
