/*
 * Runs headless battles through the Battle helper to check the combat rules. Covered are the
 * winner of a meeting, archetype multipliers on melee damage, and armor with a floor of one
 * damage. Further tests cover losing by running out of units, lane-capture win rules in PvE versus
 * PvP, a game-over condition that holds the end, and lane unit queries. The last test checks an
 * archer whose every shot lands once while another combat finishes. Most tests spawn cards and run
 * until the simulation stops or a condition holds.
 */
using System.Collections.Generic;
using LineWars.Controller;
using LineWars.Model;
using Xunit;

namespace LineWars.Tests
{
    public class BattleTests
    {
        [Fact]
        public void UnitsMeetFightAndTheStrongerSideWins()
        {
            var b = new Battle();
            var monster = b.AddCard(BattleSide.Left, Battle.NewUnit("Monster", UnitArchetype.Monster), 1);
            var soldier = b.AddCard(BattleSide.Right, Battle.NewUnit("Soldier", UnitArchetype.Soldier), 1);
            b.Start();
            b.Spawn(monster, BattleSide.Left, 0);
            b.Spawn(soldier, BattleSide.Right, 0);

            b.RunUntil(() => false);

            Assert.Equal(BattleSide.Left, b.Winner);
            Assert.False(b.Sim.IsActive);
            // Both spawns are kept in the record as inputs, so the count is 2.
            Assert.Equal(2, b.Sim.Record.Inputs.Count);
        }

        [Fact]
        public void ArchetypeDoublesOrHalvesMeleeDamage()
        {
            var b = new Battle();
            var monster = b.AddCard(BattleSide.Left, Battle.NewUnit("Monster", UnitArchetype.Monster, hp: 1000), 1);
            var soldier = b.AddCard(BattleSide.Right, Battle.NewUnit("Soldier", UnitArchetype.Soldier, hp: 1000), 1);
            var hits = new List<(UnitArchetype, int)>();
            // This stores the attacker's archetype and the defender's total lost HP; for each
            // side's first hit that total equals the single hit. With melee 10, the Monster deals
            // 20 to the Soldier and the Soldier deals 5 to the Monster.
            EventManager.OnUnitDamagedOtherUnit += p => hits.Add((p.Attacker.Archetype, p.Defender.MaxHp - p.Defender.CurrentHp));
            b.Start();
            b.Spawn(monster, BattleSide.Left, 0);
            b.Spawn(soldier, BattleSide.Right, 0);

            // The run stops after the first two hits, before either unit takes a second one.
            b.RunUntil(() => hits.Count >= 2);

            Assert.Contains((UnitArchetype.Monster, 20), hits);
            Assert.Contains((UnitArchetype.Soldier, 5), hits);
        }

        [Fact]
        public void ArmorReducesDamageButEveryHitDoesAtLeastOne()
        {
            var unit = Battle.NewUnit("Soldier", UnitArchetype.Soldier, armor: 25);
            // With armor 25, a 10-damage hit takes 8 HP, from 100 to 92.
            unit.TakeDamage(10);
            Assert.Equal(92, unit.CurrentHp);

            unit.Armor = new UnitStat(100);
            // Armor 100 would cancel the whole hit, yet 1 HP is still lost: 92 to 91.
            unit.TakeDamage(10);
            Assert.Equal(91, unit.CurrentHp);
        }

        [Fact]
        public void SideThatRunsOutOfUnitsLoses()
        {
            var b = new Battle();
            var weak = b.AddCard(BattleSide.Left, Battle.NewUnit("Soldier", UnitArchetype.Soldier, hp: 20), 1);
            // The right card holds two 500-HP monsters against one 20-HP soldier.
            var strong = b.AddCard(BattleSide.Right, Battle.NewUnit("Monster", UnitArchetype.Monster, hp: 500), 2);
            b.Start();
            b.Spawn(weak, BattleSide.Left, 0);
            b.Spawn(strong, BattleSide.Right, 0);

            b.RunUntil(() => false);

            Assert.Equal(BattleSide.Right, b.Winner);
            // The right side wins because the left runs out of units, not by capturing a lane;
            // LeftLines mark lanes taken by the right side, as Captured in RecordTests reads them.
            Assert.False(b.Sim.LineController.LeftLines[0].Occupied);
        }

        [Fact]
        public void PveWithTwoLanesOneCaptureByTheBotWinsButOneByThePlayerDoesNot()
        {
            var b = new Battle();
            var player = b.AddCard(BattleSide.Left, Battle.NewUnit("Soldier", UnitArchetype.Soldier), 3);
            var bot = b.AddCard(BattleSide.Right, Battle.NewUnit("Soldier", UnitArchetype.Soldier), 3);
            b.Start(lines: 2);
            b.Spawn(player, BattleSide.Left, 0);

            // The player's units walk lane 0 unopposed until they capture the bot's lane.
            b.RunUntil(() => b.Sim.LineController.RightLines[0].Occupied);
            Assert.True(b.Sim.LineController.RightLines[0].Occupied);
            // In PvE with two lanes, a single capture by the player does not end the session.
            Assert.Null(b.Winner);

            // The bot spawns on lane 1, where nothing opposes it; its capture of LeftLines[1]
            // alone ends the session for the right side.
            b.Spawn(bot, BattleSide.Right, 1);
            b.RunUntil(() => false);

            Assert.True(b.Sim.LineController.LeftLines[1].Occupied);
            Assert.Equal(BattleSide.Right, b.Winner);
        }

        [Fact]
        public void PvpWithTwoLanesOneCaptureWins()
        {
            var b = new Battle();
            var player = b.AddCard(BattleSide.Left, Battle.NewUnit("Soldier", UnitArchetype.Soldier), 3);
            b.AddCard(BattleSide.Right, Battle.NewUnit("Soldier", UnitArchetype.Soldier), 3);
            // In PvP, one capture on lane 1 is enough for the left side to win.
            b.Start(lines: 2, isPve: false);
            b.Spawn(player, BattleSide.Left, 1);

            b.RunUntil(() => false);

            Assert.True(b.Sim.LineController.RightLines[1].Occupied);
            Assert.Equal(BattleSide.Left, b.Winner);
        }

        [Fact]
        public void GameOverConditionHoldsTheEndUntilItAllows()
        {
            var b = new Battle();
            var monster = b.AddCard(BattleSide.Left, Battle.NewUnit("Monster", UnitArchetype.Monster), 1);
            var soldier = b.AddCard(BattleSide.Right, Battle.NewUnit("Soldier", UnitArchetype.Soldier, hp: 10), 1);
            b.Start(lines: 2);
            var canEnd = false;
            // The condition is set after Start and before any spawn; while it returns false, the
            // end of the session is held.
            b.Sim.SetGameOverCondition(() => canEnd);
            b.Spawn(monster, BattleSide.Left, 0);
            b.Spawn(soldier, BattleSide.Right, 0);

            // The run continues until the right soldier is dead, within 600 frames; five more
            // frames still produce no winner.
            b.RunUntil(() => b.Sim.ActiveUnits.Exists(u => u.Side == BattleSide.Right && !u.Alive), 600);
            b.RunUntil(() => false, 5);
            Assert.Null(b.Winner);

            canEnd = true;
            // Once the condition allows, a UnitKilled event is raised by hand so the end is
            // checked again; within five frames the left side wins.
            EventManager.InvokeUnitKilled(b.Sim.ActiveUnits[0]);
            b.RunUntil(() => false, 5);
            Assert.Equal(BattleSide.Left, b.Winner);
        }

        [Fact]
        public void LaneQueriesListEveryAliveUnitOnce()
        {
            var b = new Battle();
            // Melee 0 keeps all units alive, so lane counts stay stable while they are read.
            var left = b.AddCard(BattleSide.Left, Battle.NewUnit("Soldier", UnitArchetype.Soldier, hp: 1000, melee: 0), 2);
            var right = b.AddCard(BattleSide.Right, Battle.NewUnit("Soldier", UnitArchetype.Soldier, hp: 1000, melee: 0), 1);
            b.Start();
            b.Spawn(left, BattleSide.Left, 0);
            b.Spawn(left, BattleSide.Left, 0);
            b.Spawn(right, BattleSide.Right, 0);
            b.RunUntil(() => b.Sim.LineController.LeftLines[0].AliveUnits.Count == 2 && b.Sim.LineController.RightLines[0].AliveUnits.Count == 1);

            // GetUnits(0) lists both sides on lane 0 once each (2 + 1 = 3), while
            // GetAllUnits(Left) lists only the left side's 2.
            Assert.Equal(3, b.Sim.LineController.GetUnits(0).Count);
            Assert.Equal(2, b.Sim.LineController.GetAllUnits(BattleSide.Left).Count);
        }

        [Fact]
        public void AnArcherShootingAsAnotherCombatFinishesStillLandsOneHitPerShot()
        {
            var b = new Battle();
            b.Start();
            var fighter = Battle.NewUnit("Soldier", UnitArchetype.Soldier);
            var fallen = Battle.NewUnit("Soldier", UnitArchetype.Soldier);
            var archer = Battle.NewUnit("Bowman", UnitArchetype.Soldier);
            var target = Battle.NewUnit("Soldier", UnitArchetype.Soldier, hp: 1000);
            archer.RangedDamage = new DamageStats(10, 3, 0);
            archer.RangeDistance = 5000;
            archer.ProjectileSpeed = 10000;
            // These units never pass through a spawn, so they are marked alive by hand before
            // StartCombat is called on them directly.
            fighter.Alive = fallen.Alive = archer.Alive = target.Alive = true;
            CombatPair archerPair = null;
            var shots = 0;
            // The first combat pair seen is taken as the archer's, and only attack starts in that
            // pair count as shots.
            archer.OnAttackStarted += p => { archerPair ??= p; if (p == archerPair) shots++; };
            b.Sim.BattleController.StartCombat(fighter, fallen);
            b.Sim.BattleController.StartCombat(archer, target);

            // The fighter's combat finishes on the 11th update, as the archer shoots.
            b.Sim.BattleController.Update();
            // Dropping the fallen unit's HP after the first update lets the fighter's combat
            // finish while the archer is still shooting.
            fallen.CurrentHp = 0;
            for (var i = 0; i < 20; i++) b.Sim.BattleController.Update();

            // Over 21 updates the archer fires 9 shots, and the target must lose exactly 10 HP per
            // shot (90 in all), so no shot lands twice or goes missing.
            Assert.Equal(9, shots);
            Assert.Equal(shots * 10, target.MaxHp - target.CurrentHp);
        }
    }
}
