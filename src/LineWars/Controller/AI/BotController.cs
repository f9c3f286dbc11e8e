/*
 * Drives one battle side automatically by turning simulation events and frame updates into
 * InputNodes. When the other side's input is executed, a reaction is scheduled after a randomized
 * delay, and a unit input is answered on the same lane with a counter unit or with a weaker or
 * random card. Each update may also spawn a random unit once enough frames have passed since the
 * bot's last input, and it periodically tries a spell. These paths end in ExecuteInput, which
 * drops inputs for occupied lanes and records the frame used for the spawn cooldown.
 */
using System.Collections.Generic;
using LineWars.Model;
using UnityEngine;

namespace LineWars.Controller.AI
{
    public class BotController : SimulationListener
    {
        /// <summary>
        /// Tuning values; the chance fields are compared with a roll from GetRandomValue(0, 100),
        /// so they act as percentages.
        /// </summary>
        private readonly BotData _data;
        private readonly BattleSide _side;
        /// <summary>
        /// Reused by GetAnyAvailableCard on every call; it is cleared first, so it holds only that
        /// call's candidates.
        /// </summary>
        private readonly List<Card> _cardBuffer = new(10);
        
        /// <summary>
        /// Set by every input this bot executes, including reactions and spells, so any of them
        /// restarts the wait before the next random spawn.
        /// </summary>
        private int _lastInputFrame;
        /// <summary>
        /// Set on each spell check whether or not a spell was cast, so checks are spaced
        /// SpellCheckFrequency frames apart.
        /// </summary>
        private int _lastSpellCheckFrame;

        public BotController(Simulation simulation, BattleSide side, BotData data) : base(simulation)
        {
            _data = data;
            _side = side;
        }

        private void ReactToPlayerInput(InputNode input)
        {
            // The delay is ReactionDelay shifted by a random offset within plus or minus
            // ReactionDelayRandomness; with ReactionDelay 30 and randomness 10 the response lands
            // around 20 to 40 frames after the input's own frame.
            var frame = _data.ReactionDelay + Simulation.Random.GetRandomValue(-_data.ReactionDelayRandomness, _data.ReactionDelayRandomness);
            // The reaction runs later on the simulation's schedule for this side, not immediately.
            Simulation.ScheduleAction(() =>
            {
                ProcessPlayerInput(input);
                
            }, input.Frame + frame, _side);
        }

        private void ProcessPlayerInput(InputNode input)
        {
            // Only unit inputs get a response; other input types are ignored.
            if (input.Type == InputType.Unit)
            {
                // The card is looked up in the deck of the side that sent the input, using its Id
                // as the card hash.
                var unit = Simulation.DeckController.GetCard(input.Id, input.Side).SourceUnit;
                // With CorrectCounterSpawnChance 70, a roll below 70 answers with a counter unit
                // and any other roll with a non-counter unit.
                if (Simulation.Random.GetRandomValue(0, 100) < _data.CorrectCounterSpawnChance)
                {
                    SpawnCounterUnit(unit.Archetype, input.LineIndex);
                }
                else
                {
                    SpawnNonCounterUnit(unit.Archetype, input.LineIndex);
                }
            }
        }

        private void SpawnCounterUnit(UnitArchetype archetype, short lineIndex)
        {
            // Id starts at 0 and stays 0 when no card is found, which the check below treats as
            // nothing to spawn.
            var input = new InputNode(InputType.Unit, 0, lineIndex, _side);
            // Falls back from a card strong against the enemy, to one weak against it, to any card
            // with units left.
            var counterUnit = GetCounterUnitCard(archetype);
            if (counterUnit != null)
            {
                input.Id = counterUnit.Hash;
            }
            else
            {
                var weakUnit = GetWeakUnitCard(archetype);
                if (weakUnit != null)
                {
                    input.Id = weakUnit.Hash;
                }
                else
                {
                    var any = GetAnyAvailableCard();
                    if (any != null)
                    {
                        input.Id = any.Hash;
                    }
                }
            }

            if (input.Id != 0)
            {
                ExecuteInput(input);
            }
        }

        private void SpawnNonCounterUnit(UnitArchetype archetype, short lineIndex)
        {
            // Returns early when the lane's right-side line is occupied, before any card is
            // chosen.
            if (Simulation.LineController.GetLine(lineIndex, BattleSide.Right).Occupied)
            {
                return;
            }

            var input = new InputNode(InputType.Unit, 0, lineIndex, _side);
            // There is no counter step here: a weak card is tried first, then any available card.
            var weakUnit = GetWeakUnitCard(archetype);
            if (weakUnit != null)
            {
                input.Id = weakUnit.Hash;
            }
            else
            {
                var any = GetAnyAvailableCard();
                if (any != null)
                {
                    input.Id = any.Hash;
                }
            }


            if (input.Id != 0)
            {
                ExecuteInput(input);
            }
        }

        private void ExecuteInput(InputNode input)
        {
            // An input on a lane that is occupied on either side is dropped without effect, and
            // _lastInputFrame is left unchanged.
            if (Simulation.LineController.GetLine(input.LineIndex, BattleSide.Right).Occupied ||
                Simulation.LineController.GetLine(input.LineIndex, BattleSide.Left).Occupied)
            {
                return;
            }

            Simulation.ScheduleInputWithDelay(input);
            Simulation.ExecuteVisualInput(input);
            // Uses the current simulation frame, which OnUpdate compares with
            // DelayBetweenAggresiveSpawns.
            _lastInputFrame = Simulation.Frame;
        }

        /// <summary>
        /// Returns the first card in deck order that still has units and whose archetype is strong
        /// against the enemy, or null; earlier cards win ties.
        /// </summary>
        private Card GetCounterUnitCard(UnitArchetype enemyArchetype)
        {
            var deck = Simulation.DeckController.GetDeck(_side);
            foreach (var card in deck)
            {
                if (card.UnitsAvailable > 0 && card.SourceUnit.Archetype.IsStrongAgainst(enemyArchetype))
                {
                    return card;
                }
            }

            return null;
        }
        
        /// <summary>
        /// Returns a card whose archetype is weak against the enemy, so the bot deliberately loses
        /// the matchup.
        /// </summary>
        private Card GetWeakUnitCard(UnitArchetype enemyArchetype)
        {
            var deck = Simulation.DeckController.GetDeck(_side);
            foreach (var card in deck)
            {
                if (card.UnitsAvailable > 0 && card.SourceUnit.Archetype.IsWeakAgainst(enemyArchetype))
                {
                    return card;
                }
            }

            return null;
        }

        /// <summary>
        /// Collects every card with units left and picks one uniformly with
        /// UnityEngine.Random.Range, whose int overload excludes the upper bound, so the index
        /// stays inside the buffer; returns null when nothing qualifies.
        /// </summary>
        private Card GetAnyAvailableCard()
        {
            var deck = Simulation.DeckController.GetDeck(_side);
            
            _cardBuffer.Clear();
            foreach (var card in deck)
            {
                if (card.UnitsAvailable > 0)
                {
                    _cardBuffer.Add(card);
                }
            }
            return _cardBuffer.Count > 0 ? _cardBuffer[Random.Range(0, _cardBuffer.Count)] : null;
        }

        /// <summary>
        /// Returns the first card that has a spell, without checking UnitsAvailable; mana is
        /// checked by the caller.
        /// </summary>
        private Card GetCardWithSpell()
        {
            var deck = Simulation.DeckController.GetDeck(_side);
            foreach (var card in deck)
            {
                if(card.Spell != null)
                    return card;
            }

            return null;
        }
        
        private Card GetCardWithShooter()
        {
            var deck = Simulation.DeckController.GetDeck(_side);
            foreach (var card in deck)
            {
                // Only Shooter cards with units left qualify.
                if(card.UnitsAvailable > 0 && card.SourceUnit.Archetype == UnitArchetype.Shooter)
                    return card;
            }

            return null;
        }

        private void SpawnRandomUnit()
        {
            // A Shooter is tried first when the roll is below ShooterSpawnChance; if the roll
            // fails or no Shooter is left, a random card is used instead.
            if (Simulation.Random.GetRandomValue(0, 100) < _data.ShooterSpawnChance)
            {
                var card = GetCardWithShooter();
                if (card != null)
                {
                    // ExecuteInput may still drop this input if the lane is occupied, and the
                    // method returns anyway without trying a random card.
                    var laneToSpawn = (short)Simulation.Random.GetRandomValue(0, Simulation.LineController.LeftLines.Count);
                    var shooterInput = new InputNode(InputType.Unit, card.Hash, laneToSpawn, _side);
                    ExecuteInput(shooterInput);
                    return;
                }
            }

            var randomCard = GetAnyAvailableCard();

            if (randomCard != null)
            {
                var lineToSpawn = (short)Simulation.Random.GetRandomValue(0, Simulation.LineController.LeftLines.Count);
                var input = new InputNode(InputType.Unit, randomCard.Hash, lineToSpawn, _side);
                ExecuteInput(input);
            }
        }

        private void TryToCastSpell(Spell spell)
        {
            // Lanes are visited in index order, and the loop stops before a lane as soon as this
            // side has a scheduled spell input.
            for (int i = 0; i < Simulation.LineController.LeftLines.Count; i++)
            {
                if (Simulation.GetScheduledInputsCount(_side, InputType.Spell) > 0)
                {
                    return;
                }
                
                var ourLine = Simulation.LineController.GetLine((short)i, _side);
                var theirLine = Simulation.LineController.GetLine((short)i, _side.Opposite());

                // A lane qualifies when our line is not occupied and both sides have living units
                // on it.
                if (!ourLine.Occupied && ourLine.AliveUnits.Count > 0 && theirLine.AliveUnits.Count > 0)
                {
                    var input = new InputNode(InputType.Spell, spell.Hash, (short)i, _side);
                    ExecuteInput(input);
                }
            }
        }
        
        private void CheckAvailableSpells()
        {
            var spellCard = GetCardWithSpell();
            if (spellCard != null)
            {
                // A cast is only attempted when the spell's pool covers its cost; otherwise only
                // the check frame is updated.
                if (spellCard.Spell.CurrentManaPool >= spellCard.Spell.ManaCost)
                {
                    // With SpellCastingAggresiveness 40, a roll below 40 attempts a cast.
                    if (Simulation.Random.GetRandomValue(0, 100) < _data.SpellCastingAggresiveness)
                    {
                        TryToCastSpell(spellCard.Spell);
                    }
                }
            }

            _lastSpellCheckFrame = Simulation.Frame;
        }
        
        protected override void OnUpdate(int frame)
        {
            // Example: DelayBetweenAggresiveSpawns 60 and a last input at frame 100 allow a spawn
            // roll from frame 161.
            if (frame - _lastInputFrame > _data.DelayBetweenAggresiveSpawns)
            {
                if (Simulation.Random.GetRandomValue(0, 100) < _data.Aggresiveness)
                {
                    SpawnRandomUnit();
                }
            }

            if (Simulation.Frame - _lastSpellCheckFrame >= _data.SpellCheckFrequency)
            {
                CheckAvailableSpells();
            }
        }

        protected override void OnInputExecuted(InputNode input)
        {
            // Only the other side's inputs trigger a reaction, so the bot never responds to its
            // own spawns or spells.
            if (input.Side != _side)
            {
                ReactToPlayerInput(input);
            }
        }
    }
}
