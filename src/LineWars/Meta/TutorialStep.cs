/*
 * Base for one tutorial step. The session calls OnStepStart when the step begins, polls
 * IsCompleted and calls OnStepFinish before moving on, and the static helpers act on the running
 * game for a given side and line.
 */
using LineWars.Model;

namespace LineWars.Meta
{
    public abstract class TutorialStep
    {
        public TutorialSession Session;
        public TutorialStep(TutorialSession session)
        {
            Session = session;
        }

        public static void CastSpell(string id, BattleSide side, int line)
        {
            Card card = View.Game.Current.Simulation.DeckController.GetDeck(side).Find(c => c.UnitName == id);
            // Filling the mana pool up to the cost lets the spell be cast at once.
            card.Spell.CurrentManaPool = card.Spell.ManaCost;

            // The same spell input is scheduled for the simulation and also run on the visual
            // side.
            View.Game.Current.Simulation.ScheduleInputWithDelay(new InputNode(InputType.Spell, card.Spell.Hash, (short)line, side));
            View.Game.Current.Simulation.ExecuteVisualInput(new InputNode(InputType.Spell, card.Spell.Hash, (short)line, side));
        }

        public static Unit SpawnUnit(string id, BattleSide side, int line)
        {
            // The deck's current card count becomes the new card's index.
            int index = View.Game.Current.Simulation.DeckController.GetDeck(side).Count;
            Card card = View.CardView.CreateCard(id, index, side, 1);
            // The unit is peeked before the input runs, and that unit is what the caller receives.
            Unit unit = card.Units.Peek();
            View.Game.Current.Simulation.DeckController.AddCard(card, side);
            View.Game.Current.Simulation.TryToExecuteInput(new InputNode(InputType.Unit, card.Hash, (short)line, side));
            return unit;
        }

        public virtual void OnStepStart()
        {
        }

        public virtual bool IsCompleted()
        {
            // A step that does not override this never completes through Update.
            return false;
        }

        public virtual void OnStepFinish()
        {
        }
    }
}
