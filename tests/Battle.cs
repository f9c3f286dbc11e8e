/*
 * Sets up a bare simulation for unit tests without any scene. Unit templates are turned into
 * cards, and each copied unit gets its own ability instance. The cards fill a left and a right
 * deck, from which the Simulation is created and then stepped frame by frame. The constructor
 * clears every EventManager listener and keeps the first side reported as ending the session. A
 * Battle must therefore be created before a test subscribes its own handlers, or those handlers
 * are removed.
 */
using System.Collections.Generic;
using LineWars.Controller;
using LineWars.Model;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace LineWars.Tests
{
    /// <summary>
    /// Builds cards and a simulation the way BaseGame and CardView.CreateCard join them.
    /// </summary>
    public class Battle
    {
        public readonly List<Card> Left = new List<Card>();
        public readonly List<Card> Right = new List<Card>();
        public readonly List<AbilityData> Abilities = new List<AbilityData>();
        public BattleSide? Winner;
        public Simulation Sim;

        public Battle()
        {
            EventManager.RemoveAllListeners();
            // The `??=` keeps only the first winner, so a later OnSessionEnded in the same battle
            // cannot overwrite it.
            EventManager.OnSessionEnded += w => Winner ??= w;
        }

        public static Unit NewUnit(string name, UnitArchetype archetype, int hp = 100, int melee = 10, int armor = 0)
        {
            return new Unit
            {
                Name = name, MaxHp = hp, CurrentHp = hp, Size = 500, Archetype = archetype, Speed = new UnitStat(30),
                MeleeDamage = new DamageStats(melee, 3, 9), RangedDamage = new DamageStats(0, 3, 9),
                Armor = new UnitStat(armor), ManaEmitRate = 60, ManaStarFlyTime = 30
            };
        }

        public Card AddCard(BattleSide side, Unit source, int amount)
        {
            var deck = side == BattleSide.Left ? Left : Right;
            // The card id is the unit name plus the deck's current count, so two cards of one unit
            // in a deck differ: "Soldier0", then "Soldier1".
            var card = new Card(source.Name + deck.Count) {SourceUnit = source, UnitName = source.Name, Capacity = amount};
            for (var i = 0; i < amount; i++)
            {
                var unit = source.Copy();
                // Each copy gets its own Ability bound to that copy and side; only the template's
                // AbilityData is shared between them.
                if (source.Ability != null) unit.Ability = new Ability(unit, side, source.Ability.Data);
                card.AddUnit(unit);
            }
            deck.Add(card);
            return card;
        }

        public Simulation Start(int lines = 1, bool isPve = true)
        {
            // The decks are handed over here, so every AddCard must come before Start; calling
            // Start again replaces Sim with a fresh simulation over the same decks.
            Sim = new Simulation(new SimulationConfig {LinesAmount = lines}, Abilities, Left, Right, 7, isPve);
            return Sim;
        }

        public void Spawn(Card card, BattleSide side, short line)
        {
            Sim.ScheduleInputWithDelay(new InputNode(InputType.Unit, card.Hash, line, side));
        }

        public void RunUntil(System.Func<bool> done, int maxFrames = 3000)
        {
            // The loop stops at maxFrames, when the simulation goes inactive, or when done returns
            // true; done is checked before each Update, so a condition already true runs no frame.
            for (var i = 0; i < maxFrames && Sim.IsActive && !done(); i++) Sim.Update();
        }
    }
}
