/*
 * Drives whole battles through the Battle test harness: cards are added per side, the battle is
 * started, units are spawned onto lanes, and the simulation is stepped with RunUntil while spell
 * inputs are scheduled or executed on Sim. The tests check that a spell charges from its caster's
 * mana, is cast on a lane and has its timed effect expire, that death-triggered abilities and
 * kills end the battle exactly once, that side, lane and unit-state filters pick the right
 * targets, that sheet text parses to enums, and that a card built from config arms its units for
 * its side.
 */
using System.Collections.Generic;
using LineWars.Controller;
using SideFilter = LineWars.Model.SideFilter;
using LineFilter = LineWars.Model.LineFilter;
using DistanceFilter = LineWars.Model.DistanceFilter;
using UnitStateFilter = LineWars.Model.UnitStateFilter;
using LineWars.Model;
using Xunit;

namespace LineWars.Tests
{
    public class AbilityTests
    {
        /// <summary>
        /// Each call builds a new AbilityData, so a test can change its copy without touching the
        /// others; as given, it boosts Armor by 50 for allies on the caster's lane, with no
        /// distance or unit-state limit.
        /// </summary>
        private static AbilityData ArmorBoost(int duration) => new AbilityData
        {
            Name = "Shield", Value = 50, Duration = duration, TargetStat = TargetStat.Armor, Effect = AbilityEffect.Boost,
            SideFilter = SideFilter.Ally, LineFilter = LineFilter.CurrentLine,
            DistanceFilter = new[] {DistanceFilter.None}, UnitStateFilter = new[] {UnitStateFilter.None}
        };

        [Fact]
        public void SpellChargedByUnitManaIsCastOnLaneAndItsTimedEffectExpires()
        {
            var b = new Battle();
            var source = Battle.NewUnit("Monk", UnitArchetype.Mage);
            source.ManaEmitAmount = 1;
            var card = b.AddCard(BattleSide.Left, source, 1);
            card.Spell = new Spell("Shield", 30, 0, 20, BattleSide.Left, new Ability(source, BattleSide.Left, ArmorBoost(30)), 0f);
            b.AddCard(BattleSide.Right, Battle.NewUnit("Soldier", UnitArchetype.Soldier), 1);
            var emitted = new List<int>();
            // Subscribed before Start so that the monk's spawn is seen; every spawned unit then
            // adds each mana amount it emits to the list.
            EventManager.OnUnitSpawned += (u, _) => u.OnManaEmitted += emitted.Add;
            b.Start();
            b.Spawn(card, BattleSide.Left, 0);

            // Waits until the pool has reached the spell's cost, so the cast scheduled below can
            // go through.
            b.RunUntil(() => card.Spell.CurrentManaPool >= card.Spell.ManaCost);
            var monk = b.Sim.ActiveUnits[0];
            Assert.Equal(0, monk.Armor.Value);

            b.Sim.ScheduleInputWithDelay(new InputNode(InputType.Spell, card.Spell.Hash, 0, BattleSide.Left));
            b.RunUntil(() => monk.Armor.Value > 0);
            Assert.Equal(50, monk.Armor.Value);
            Assert.True(card.Spell.CurrentManaPool < card.Spell.ManaCost);
            Assert.Contains(card.Spell.Ability, monk.AffectedAbilities);

            // The boost was given Duration 30, so once it runs out, armor falls back to 0 and the
            // effect leaves AffectedAbilities.
            b.RunUntil(() => monk.Armor.Value == 0, 40);
            Assert.Equal(0, monk.Armor.Value);
            Assert.Empty(monk.AffectedAbilities);
            b.RunUntil(() => emitted.Count > 0);
            Assert.Equal(1, emitted[0]);
        }

        [Fact]
        public void ASpellThatKillsTheLastEnemyEndsTheBattle()
        {
            var b = new Battle();
            var source = Battle.NewUnit("Monk", UnitArchetype.Mage, melee: 0);
            source.ManaEmitAmount = 30;
            var card = b.AddCard(BattleSide.Left, source, 1);
            var bolt = ArmorBoost(0);
            bolt.TargetStat = TargetStat.HP;
            bolt.Effect = AbilityEffect.Reduce;
            bolt.SideFilter = SideFilter.Enemy;
            // Both units have melee 0, so only the spell can deal damage: the bolt's 5000 exceeds
            // the soldier's 3000 HP.
            bolt.Value = 5000;
            card.Spell = new Spell("Bolt", 30, 0, 20, BattleSide.Left, new Ability(source, BattleSide.Left, bolt), 0f);
            var soldier = b.AddCard(BattleSide.Right, Battle.NewUnit("Soldier", UnitArchetype.Soldier, hp: 3000, melee: 0), 1);
            b.Start();
            b.Spawn(card, BattleSide.Left, 0);
            b.Spawn(soldier, BattleSide.Right, 0);
            b.RunUntil(() => card.Spell.CurrentManaPool >= card.Spell.ManaCost);

            b.Sim.ScheduleInputWithDelay(new InputNode(InputType.Spell, card.Spell.Hash, 0, BattleSide.Left));
            // A condition that is never true runs the simulation for the whole 100, so the battle
            // has time to end.
            b.RunUntil(() => false, 100);
            Assert.Equal(BattleSide.Left, b.Winner);
        }

        [Fact]
        public void SpellOnLaneWithoutOwnUnitsFails()
        {
            var b = new Battle();
            var source = Battle.NewUnit("Monk", UnitArchetype.Mage);
            var card = b.AddCard(BattleSide.Left, source, 1);
            card.Spell = new Spell("Shield", 30, 0, 20, BattleSide.Left, new Ability(source, BattleSide.Left, ArmorBoost(30)), 1f);
            // There are two lanes and only lane 0 gets a unit, so lane 1 holds none of the caster
            // side's units.
            b.Start(lines: 2);
            b.Spawn(card, BattleSide.Left, 0);
            b.RunUntil(() => b.Sim.ActiveUnits.Count > 0);

            // Executed at once rather than scheduled, so the result is seen directly: the cast
            // fails and the pool keeps its 30.
            Assert.False(b.Sim.TryToExecuteInput(new InputNode(InputType.Spell, card.Spell.Hash, 1, BattleSide.Left)));
            Assert.Equal(30, card.Spell.CurrentManaPool);
        }

        /// <summary>A left bomber whose death blasts the enemies on its lane, facing a right monster.</summary>
        private static Battle BomberAgainstMonster(int blast)
        {
            var b = new Battle();
            // HP 10 against the monster's melee of 50, so the bomber dies and its OnDeath blast
            // fires.
            var bomber = Battle.NewUnit("Bomber", UnitArchetype.Soldier, hp: 10);
            // Targets living enemies on the bomber's lane and takes Value HP from each of them
            // when the bomber dies.
            var data = new AbilityData
            {
                Name = "Blast", Value = blast, Trigger = Trigger.OnDeath, TargetStat = TargetStat.HP, Effect = AbilityEffect.Reduce,
                SideFilter = SideFilter.Enemy, LineFilter = LineFilter.CurrentLine,
                DistanceFilter = new[] {DistanceFilter.None}, UnitStateFilter = new[] {UnitStateFilter.Alive}
            };
            bomber.Ability = new Ability(bomber, BattleSide.Left, data);
            var left = b.AddCard(BattleSide.Left, bomber, 1);
            var right = b.AddCard(BattleSide.Right, Battle.NewUnit("Monster", UnitArchetype.Monster, hp: 1000, melee: 50), 1);
            b.Abilities.Add(data);
            b.Start();
            b.Spawn(left, BattleSide.Left, 0);
            b.Spawn(right, BattleSide.Right, 0);
            return b;
        }

        [Fact]
        public void DeathTriggerHitsOnlyEnemiesOnItsLane()
        {
            var b = BomberAgainstMonster(25);
            var killed = false;
            // The flag is set on the bomber's death and never cleared, because |= keeps it true.
            EventManager.OnUnitKilled += u => killed |= u.Name == "Bomber";
            b.RunUntil(() => killed);

            var monster = b.Sim.ActiveUnits.Find(u => u.Side == BattleSide.Right);
            // Of the monster's 1000 HP, the blast takes 25 and the test expects 5 more to be lost
            // besides.
            Assert.Equal(1000 - 25 - 5, monster.CurrentHp);
        }

        [Fact]
        public void BothSidesRunningOutInOneFrameEndTheBattleOnce()
        {
            // The bomber's blast kills the last monster in the frame the bomber dies.
            var b = BomberAgainstMonster(2000);
            var ends = 0;
            EventManager.OnSessionEnded += _ => ends++;
            // Runs to the default limit, so a second end of the session would also be counted.
            b.RunUntil(() => false);

            // 2000 is twice the monster's 1000 HP, so the right lane empties in the same frame as
            // the left.
            Assert.Empty(b.Sim.LineController.RightLines[0].AliveUnits);
            Assert.Equal(1, ends);
        }

        [Fact]
        public void EnumParserReadsSheetText()
        {
            var parser = new EnumParser<DistanceFilter>();
            // Empty text and an unknown name both fall back to None.
            Assert.Equal(DistanceFilter.None, parser[""]);
            Assert.Equal(DistanceFilter.None, parser["Nowhere"]);
            // A comma-separated list gives its values in order, with the space after the comma
            // ignored.
            Assert.Equal(new[] {DistanceFilter.Radius, DistanceFilter.FromEnemyCamp}, parser.GetValues("Radius, FromEnemyCamp"));
        }

        [Fact]
        public void PercentMaxHpBoostExpiresBackToTheBase()
        {
            var b = new Battle();
            var source = Battle.NewUnit("Monk", UnitArchetype.Mage);
            source.ManaEmitAmount = 30;
            var card = b.AddCard(BattleSide.Left, source, 1);
            var vigour = ArmorBoost(30);
            vigour.TargetStat = TargetStat.MaxHP;
            // Percentage makes Value 10 a share of max HP: 10% of 100 gives 110, and expiry
            // restores 100.
            vigour.ValueType = Model.ValueType.Percentage;
            vigour.Value = 10;
            card.Spell = new Spell("Vigour", 30, 0, 20, BattleSide.Left, new Ability(source, BattleSide.Left, vigour), 0f);
            b.AddCard(BattleSide.Right, Battle.NewUnit("Soldier", UnitArchetype.Soldier), 1);
            b.Start();
            b.Spawn(card, BattleSide.Left, 0);
            b.RunUntil(() => card.Spell.CurrentManaPool >= card.Spell.ManaCost);
            var monk = b.Sim.ActiveUnits[0];

            b.Sim.ScheduleInputWithDelay(new InputNode(InputType.Spell, card.Spell.Hash, 0, BattleSide.Left));
            b.RunUntil(() => monk.MaxHp > 100);
            Assert.Equal(110, monk.MaxHp);
            b.RunUntil(() => monk.AffectedAbilities.Count == 0, 40);
            Assert.Equal(100, monk.MaxHp);
        }

        [Fact]
        public void AttackingStateFilterKeepsOnlyAttackingUnits()
        {
            var b = new Battle();
            var card = b.AddCard(BattleSide.Left, Battle.NewUnit("Soldier", UnitArchetype.Soldier), 2);
            b.AddCard(BattleSide.Right, Battle.NewUnit("Soldier", UnitArchetype.Soldier), 1);
            b.Start(lines: 2);
            b.Spawn(card, BattleSide.Left, 0);
            // The card was added with 2, and two spawns put two left units on lane 0.
            b.Spawn(card, BattleSide.Left, 0);
            // The wait below reads Count on this same list object, so the test depends on the
            // simulation adding units to it.
            var alive = b.Sim.LineController.LeftLines[0].AliveUnits;
            b.RunUntil(() => alive.Count == 2);
            // Only the second unit is marked as attacking, so the caster alive[0], an ally on the
            // same lane, must be left out.
            alive[1].IsAttacking = true;
            var data = ArmorBoost(0);
            data.UnitStateFilter = new[] {UnitStateFilter.Attacking};

            var targets = new List<Unit>();
            b.Sim.AbilityController.FillAbilityTargets(new Ability(alive[0], BattleSide.Left, data), targets, 0, BattleSide.Left);
            Assert.Equal(new[] {alive[1]}, targets);
        }

        [Fact]
        public void ACardOfAUnitWithAnAbilityButNoSpellArmsEachUnitForItsSide()
        {
            // The config container is shared, so the change to Ability is undone in finally, even
            // when an assertion fails.
            var container = BaseConfig<UnitsConfig, UnitContainer>.Find("MonkNoSpell");
            container.Ability = "Heal";
            try
            {
                // Each unit's ability must belong to the side the card was made for, Right.
                var card = View.CardView.CreateCard("MonkNoSpell", 0, BattleSide.Right, 2);
                Assert.Null(card.Spell);
                Assert.All(card.Units, u => Assert.Equal(BattleSide.Right, u.Ability.OwnerSide));
            }
            finally
            {
                container.Ability = "";
            }
        }
    }
}
