/*
 * Spell tutorial. Any "MonkNoSpell" slots are stripped from the saved deck before preparing, and
 * two Monk cards are shown. Once a level is chosen, the session waits for the left Monk card's
 * mana to reach its cost. It then pauses the simulation behind the cast-spell message.
 */
using LineWars.Model;
using LineWars.Utils;
using LineWars.View;
using System.Collections.Generic;

namespace LineWars.Meta
{
    public class Session13 : TutorialSession
    {
        public override void OnPrepare()
        {
            ScriptableObjectJSON<LocalPlayerPrefsContainer, LocalPlayerPrefs>.Data.PlayerDeck.Slots.RemoveAll(s => s.UnitId == "MonkNoSpell");
            base.OnPrepare();
            ShowMessage("tutor_26");
            Singleton<TutorialVisualController>.Instance.ShowCards(new[] { "Monk", "Monk" });
        }

        protected override IEnumerable<TutorialStep> GetSteps()
        {
            yield return new ChoosingLevelStep(this);
            yield return new WaitForSpellStep(this);
            yield return new CastSpellStep(this);
        }

        private class WaitForSpellStep : TutorialStep
        {
            public WaitForSpellStep(TutorialSession session) : base(session)
            {
            }

            public override bool IsCompleted()
            {
                // With no game, or no Monk card in the left deck, the step completes at once
                // instead of waiting on a card that cannot fill.
                if (Game.Current == null)
                    return true;

                Card card = Game.Current.Simulation.DeckController.GetDeck(BattleSide.Left).Find(c => c.UnitName == "Monk");
                if (card == null)
                    return true;

                // Completes as soon as the pool reaches the cost, for example a pool of 3 against
                // a cost of 3.
                return card.Spell.CurrentManaPool >= card.Spell.ManaCost;
            }
        }

        private class CastSpellStep : TutorialStep
        {
            public CastSpellStep(TutorialSession session) : base(session)
            {
            }

            public override void OnStepStart()
            {
                if (Game.Current == null)
                    return;

                Session.ShowMessageWithSimulationPause("tutor_28");
            }
        }
    }
}
