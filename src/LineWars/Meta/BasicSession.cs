/*
 * Configures a tutorial session with an optional castle message, an optional battle message, an
 * optional forced deck and cards to display. OnPrepare runs the base preparation first, then may
 * replace the saved player deck with one built from the level's card collection before showing the
 * message and cards. The steps are choosing a level and, only when a battle message was given, a
 * battle start step showing it.
 */
using System.Collections.Generic;
using LineWars.Model;
using UnityEngine;

namespace LineWars.Meta
{
    public class BasicSession : TutorialSession
    {
        private readonly string _castleMessage;
        private readonly string _battleMessage;
        private readonly string[] _cards;
        private readonly bool _forceDeck;

        public BasicSession(string castleMessage, string battleMessage, bool forceDeck, params string[] cards)
        {
            _castleMessage = castleMessage;
            _battleMessage = battleMessage;
            _forceDeck = forceDeck;
            _cards = cards;
        }

        public override void OnPrepare()
        {
            base.OnPrepare();
            if (_forceDeck)
            {
                ScriptableObjectJSON<LocalPlayerPrefsContainer, LocalPlayerPrefs>.Data.PlayerDeck = new Deck(Level.CardCollection);
            }

            if (_castleMessage != null)
            {
                ShowMessage(_castleMessage);
            }

            if (_cards != null && _cards.Length > 0)
            {
                TutorialVisualController.Instance.ShowCards(_cards);
            }
        }

        protected override IEnumerable<TutorialStep> GetSteps()
        {
            yield return new ChoosingLevelStep(this);
            if (_battleMessage != null)
            {
                yield return new BattleStartStep(this, _battleMessage, null, 0.5f);
            }
        }
    }
}
