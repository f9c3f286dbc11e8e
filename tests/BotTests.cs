/*
 * Checks that a BotController on the right side answers a left soldier with the counter card, the
 * monster, after its reaction delay. With a counter spawn chance of 100 the choice is fixed, so
 * the test is deterministic.
 */
using System.Collections.Generic;
using LineWars.Controller.AI;
using LineWars.Model;
using Xunit;

namespace LineWars.Tests
{
    public class BotTests
    {
        [Fact]
        public void BotAnswersPlayerInputWithCounterUnit()
        {
            var b = new Battle();
            var soldier = b.AddCard(BattleSide.Left, Battle.NewUnit("Soldier", UnitArchetype.Soldier), 2);
            b.AddCard(BattleSide.Right, Battle.NewUnit("Mage", UnitArchetype.Mage), 2);
            var monster = b.AddCard(BattleSide.Right, Battle.NewUnit("Monster", UnitArchetype.Monster), 2);
            b.Start();
            // The bot object is not kept; it acts through the simulation it is given.
            new BotController(b.Sim, BattleSide.Right, new BotData {ReactionDelay = 5, CorrectCounterSpawnChance = 100});
            var executed = new List<InputNode>();
            b.Sim.OnInputExecuted += executed.Add;

            b.Spawn(soldier, BattleSide.Left, 0);
            b.RunUntil(() => executed.Count == 2);

            Assert.Equal(BattleSide.Right, executed[1].Side);
            Assert.Equal(monster.Hash, executed[1].Id);
            // The bot's input lands 5 reaction frames plus the input delay after the player's: a
            // player input at frame F gives the bot's at F + 5 + InputDelayFrameAmount.
            Assert.Equal(executed[0].Frame + 5 + b.Sim.InputDelayFrameAmount, executed[1].Frame);
        }
    }
}
