/*
 * Charges spells from the units of their cards and casts them on request. Each update every alive
 * active unit whose card carries a spell adds ManaEmitAmount times FrameRate to that spell's pool
 * and drives its mana-star timer. Casting sends the spell's ability through AbilityController
 * against all active units on the chosen lane index and empties the pool.
 */
using System.Collections.Generic;
using LineWars.Model;

namespace LineWars.Controller
{
    /// <summary>
    /// Being a <see cref="SimulationListener"/>, increments mana pools of spells on each update
    /// </summary>
    public class SpellController : SimulationListener
    {
        private readonly Dictionary<int, Spell> _spellDict;
        private readonly AbilityController _abilityController;

        public SpellController(Simulation simulation, AbilityController abilityController) : base(simulation)
        {
            _spellDict = new Dictionary<int, Spell>();
            _abilityController = abilityController;
        }

        /// <summary>
        /// Registers a spell in the controller
        /// </summary>
        public void AddSpell(Spell spell)
        {
            // Spells are keyed by Hash, and adding a second spell with the same hash throws, as
            // Dictionary.Add does.
            _spellDict.Add(spell.Hash, spell);
        }

        /// <summary>
        /// Casts the spell on the particular battle line
        /// </summary>
        public bool CastSpell(Spell spell, LineController lineController, BattleSide side, short lineIndex)
        {
            var units = lineController.GetLine(lineIndex, side).AliveUnits;
            // A cast needs at least one of the caster's alive units on the target line; otherwise
            // nothing changes and false is returned.
            if (units.Count == 0 || Simulation.ActiveUnits.Count == 0)
            {
                return false;
            }

            spell.Ability.Origin = AbilityOrigin.Spell;
            spell.Ability.OriginId = spell.Hash;
            spell.Ability.OwnerSide = side;
            _abilityController.TriggerAbility(spell.Ability, Simulation.ActiveUnits, lineIndex);
            spell.CurrentManaPool = 0;
            return true;
        }

        public Spell GetSpell(int hash)
        {
            // An unknown hash throws KeyNotFoundException.
            return _spellDict[hash];
        }

        protected override void OnUpdate(int frame)
        {
            foreach (var unit in Simulation.ActiveUnits)
            {
                if (unit.ParentCard.Spell != null)
                {
                    if (unit.Alive)
                    {
                        unit.ParentCard.Spell.CurrentManaPool += unit.ManaEmitAmount * FrameRate;
                    }

                    // While a star is flying its timer advances by FrameRate until
                    // ManaStarFlyTime; a new emission starts only after it lands, once
                    // ManaEmitRate frames have passed since the last one and the unit is alive
                    // with a positive emit amount.
                    if (unit.StarIsFlying)
                    {
                        unit.ManaStarCurrentTime += FrameRate;
                        if (unit.ManaStarCurrentTime >= unit.ManaStarFlyTime)
                        {
                            unit.StarIsFlying = false;
                        }
                    }
                    else if (frame - unit.LastManaEmitFrame >= unit.ManaEmitRate && unit.Alive &&
                             unit.ManaEmitAmount > 0)
                    {
                        unit.LastManaEmitFrame = frame;
                        unit.ManaStarCurrentTime = 0;
                        unit.StarIsFlying = true;
                        unit.EmitMana();
                    }
                }
            }
        }

        protected override void OnInputExecuted(InputNode input)
        {
        }
    }
}
