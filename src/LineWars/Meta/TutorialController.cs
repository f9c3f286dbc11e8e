/*
 * Owns the ordered list of tutorial sessions and drives the one currently prepared. Init registers
 * the sessions and clamps the saved tutorial step into range. PrepareSession selects a session by
 * index and prepares it, StartCurrentSession starts it, and Update forwards to it. The saved step
 * in local player prefs is the shared index: sessions increment it, save it and pass it back to
 * PrepareSession.
 */
using System.Collections.Generic;
using LineWars.Configs;
using LineWars.View;

namespace LineWars.Meta
{
    public class TutorialController : Singleton<TutorialController>
    {
        /// <summary>
        /// Static and append-only; a session's index here is its tutorial step. List order, not
        /// class name or config id, decides the sequence: Session7 sits at index 4 with config
        /// "Session4".
        /// </summary>
        public static readonly List<TutorialSession> Sessions = new List<TutorialSession>();

        private TutorialSession _currentSession;

        /// <summary>
        /// Follows the saved step, not _currentSession; with an empty list it is null, and a step
        /// outside the list range makes the indexer throw.
        /// </summary>
        public TutorialSession Current => Sessions.Count > 0 ? Sessions[ScriptableObjectJSON<LocalPlayerPrefsContainer, LocalPlayerPrefs>.Data.TutorialStep] : null;

        public void Init()
        {
            Register(new Session0().SetConfigId("Session0"));
            Register(new Session1().SetConfigId("Session1").SetLoadingScreenTipImage(0));
            Register(new Session2().SetConfigId("Session2"));
            Register(new Session3().SetConfigId("Session3").SetLoadingScreenTipImage(3));
            Register(new Session7().SetConfigId("Session4").SetLoadingScreenTipImage(2).SetBattleTipEnabled());
            Register(new Session6().SetConfigId("Session5").SetLoadingScreenTipImage(2).SetBattleTipEnabled());
            Register(new Session9().SetConfigId("Session6").SetLoadingScreenTipImage(4).SetBattleTipEnabled());
            Register(new Session10().SetConfigId("Session7").SetBattleTipEnabled());
            Register(new Session11().SetConfigId("Session8").SetLoadingScreenTipImage(2).SetBattleTipEnabled());
            Register(new Session13().SetConfigId("Session9").SetLoadingScreenTipImage(5).SetBattleTipEnabled());
            Register(new BasicSession("tutor_29", null, false, "Peasant", "Bowman", "Militia").SetConfigId("Session10").SetBattleTipEnabled());
            Register(new BasicSession("tutor_33", null, false, "Mage", "Mage").SetConfigId("Session11").SetBattleTipEnabled());
            Register(new BasicSession(null, null, false).SetConfigId("Session12").SetBattleTipEnabled());

            // With 13 sessions registered, a saved step of 13 or more is reset to 0.
            if (ScriptableObjectJSON<LocalPlayerPrefsContainer, LocalPlayerPrefs>.Data.TutorialStep >= Sessions.Count)
            {
                ScriptableObjectJSON<LocalPlayerPrefsContainer, LocalPlayerPrefs>.Data.TutorialStep = 0;
            }
        }
        
        private void Update()
        {
            if (_currentSession != null)
            {
                _currentSession.Update();
            }
        }

        public static void Register(TutorialSession session) => Sessions.Add(session);

        /// <summary>
        /// Re-prepares the session last chosen by PrepareSession, which must have run first, after
        /// clearing the banner and unit bubble.
        /// </summary>
        public void PrepareCurrentSessionFromStep(int stepIndex)
        {
            Singleton<TutorialVisualController>.Instance.HideBannerMessage();
            Singleton<TutorialVisualController>.Instance.HideUnitBubble();
            _currentSession.Prepare();
        }

        public void PrepareSession(int index)
        {
            // Input is re-enabled before preparing; a session such as Session0 switches it off
            // again in its own preparation.
            GameViewSignleton<BattleView>.Instance.PlayerHand.cardFactory.playerInput.Active = true;
            _currentSession = Sessions[index];
            Singleton<TutorialVisualController>.Instance.HideBannerMessage();
            Singleton<TutorialVisualController>.Instance.HideUnitBubble();
            _currentSession.Prepare();
        }

        public void StartCurrentSession()
        {
            if (_currentSession != null)
                _currentSession.Start();
        }
    }
}
