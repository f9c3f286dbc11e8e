/*
 * Castle-screen tutorial that walks the player through building a deck. OnPrepare shows the deck
 * builder and a locked fight button, points a finger at the deck builder and starts the steps,
 * without calling base.OnPrepare. The steps wait for the deck builder to open, then empty the
 * saved deck and set the builder up from the level's card collection behind a message. They then
 * wait for the builder to close and unlock the fight button. Finishing that last step advances and
 * saves the tutorial step and prepares the next session; OnCompleted does nothing.
 */
using LineWars.Model;
using LineWars.UI;
using LineWars.View;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;

namespace LineWars.Meta
{
    public class Session2 : TutorialSession
    {
        public override void OnPrepare()
        {
            ShowMessage("tutor_5");
            Singleton<TutorialVisualController>.Instance.ShowDeckBuilderButton(true);
            Singleton<TutorialVisualController>.Instance.ShowFightButton(true);

            Singleton<TutorialVisualController>.Instance.SetFightButtonInteractable(false);
            Singleton<TutorialVisualController>.Instance.SetDeckBuilderInteractable(true);
            Game.ShowCastle();
            // OnAction removes itself, so only the first opening of the deck builder stops the
            // finger.
            Window.Get<DeckBuilderWindow>().OnWindowShown.AddListener(OnAction);

            TutorialFingerAction action = new TutorialFingerAction(Singleton<TutorialVisualController>.Instance.DeckBuilderButton.transform.position);
            Singleton<TutorialVisualController>.Instance.HideBannerMessage();
            Singleton<TutorialVisualController>.Instance.ShowMovingFinger(action, true);

            BeginSteps();
        }

        private void OnAction()
        {
            Window.Get<DeckBuilderWindow>().OnWindowShown.RemoveListener(OnAction);
            Singleton<TutorialVisualController>.Instance.StopMovingFinger(true);
        }

        protected override IEnumerable<TutorialStep> GetSteps()
        {
            yield return new ClickOnDeckBuilderStep(this);
            yield return new BuildDeckStep(this);
            // Generic step whose completion is the supplied predicate; here it ends when the deck
            // builder window is closed.
            yield return new WaitForActionStep(this, () => !Window.Get<DeckBuilderWindow>().IsShown);
            yield return new WaitForFightStep(this);
        }

        public override void OnCompleted(BattleSide side)
        {

        }
    }

    public class WaitForActionStep : TutorialStep
    {
        private readonly System.Func<bool> _isCompleted;
        /// <summary>
        /// The predicate is stored without a null check and invoked on every IsCompleted call.
        /// </summary>
        public WaitForActionStep(TutorialSession session, System.Func<bool> isCompleted) : base(session) => _isCompleted = isCompleted;

        public override bool IsCompleted()
        {
            return _isCompleted.Invoke();
        }
    }

    public class BuildDeckStep : TutorialStep
    {
        private bool _done;
        public BuildDeckStep(TutorialSession session) : base(session) { }

        public override void OnStepStart()
        {
            // The step finishes only through this message callback, not through anything done
            // inside the deck builder.
            TutorialMessage tutMsg = new TutorialMessage("tutor_6", 1, () => { _done = true; });
            // Fixed screen point and size picked out for this hint.
            Singleton<TutorialVisualController>.Instance.ShowFocusCircle(new Vector2(816, -431), 250);
            Singleton<TutorialVisualController>.Instance.ShowMessage(tutMsg);
            // The saved deck is replaced with an empty one, so the builder starts from nothing and
            // offers the level collection minus that empty deck.
            ScriptableObjectJSON<LocalPlayerPrefsContainer, LocalPlayerPrefs>.Data.PlayerDeck = new Deck();
            // Deck size and food capacity limits come from the session's level.
            Window.Get<DeckBuilderWindow>().SetUp(Session.Level.PlayerDeckSize, false, null, DeckBuilderWindow.SaveDeckToPrefsHandler, new Deck(ScriptableObjectJSON<LocalPlayerPrefsContainer, LocalPlayerPrefs>.Data.PlayerDeck), new Deck(Session.Level.CardCollection).Subtract(ScriptableObjectJSON<LocalPlayerPrefsContainer, LocalPlayerPrefs>.Data.PlayerDeck), Session.Level.FoodCapacity);
        }

        public override bool IsCompleted()
        {
            return _done;
        }

        public override void OnStepFinish()
        {
            Singleton<TutorialVisualController>.Instance.HideFocusCircle();
        }
    }

    public class WaitForFightStep : TutorialStep
    {
        private bool _returned;

        public WaitForFightStep(TutorialSession session) : base(session) { }

        public override void OnStepStart()
        {
            GameObject fightButton = Singleton<TutorialVisualController>.Instance.FightButton;
            Singleton<TutorialVisualController>.Instance.ShowFightButton(true);
            Singleton<TutorialVisualController>.Instance.SetFightButtonInteractable(true);
            Singleton<TutorialVisualController>.Instance.ShowDeckBuilderButton(true);
            fightButton.SetActive(true);
        }

        public override bool IsCompleted()
        {
            // Same condition as the preceding WaitForActionStep, so it already holds when this
            // step begins unless the builder has been reopened.
            return !Window.Get<DeckBuilderWindow>().IsShown;
        }

        public override void OnStepFinish()
        {
            // Progress moves forward here, not in the empty OnCompleted. The stored step is
            // incremented, logged and saved before PrepareSession reads it as the next index.
            ScriptableObjectJSON<LocalPlayerPrefsContainer, LocalPlayerPrefs>.Data.TutorialStep++;
            Session.LogCompleted();
            ScriptableObjectJSON<LocalPlayerPrefsContainer, LocalPlayerPrefs>.Instance.SaveToUnityPlayerPrefs();
            Singleton<TutorialVisualController>.Instance.HideBannerMessage();
            Singleton<TutorialVisualController>.Instance.StopMovingFinger(true);
            Singleton<TutorialController>.Instance.PrepareSession(ScriptableObjectJSON<LocalPlayerPrefsContainer, LocalPlayerPrefs>.Data.TutorialStep);
        }
    }

    /// <summary>
    /// Completes as soon as the deck builder window is shown, whether it was opened through the
    /// finger hint or some other way.
    /// </summary>
    public class ClickOnDeckBuilderStep : TutorialStep
    {
        public ClickOnDeckBuilderStep(TutorialSession session) : base(session) { }

        public override void OnStepStart()
        {
        }
        public override bool IsCompleted()
        {
            return Window.Get<DeckBuilderWindow>().IsShown;
        }

        public override void OnStepFinish()
        {
        }
    }
}
