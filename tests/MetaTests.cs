/*
 * Unit tests for campaign level unlocking and deck slot counting, built without the scene.
 */
using System.Collections.Generic;
using LineWars.Meta.Campaign;
using LineWars.Model;
using Xunit;

namespace LineWars.Tests
{
    public class MetaTests
    {
        [Fact]
        public void CompletingALevelUnlocksOnlyLockedNextLevels()
        {
            Level NewLevel(string id, LevelState state, params string[] next)
            {
                // The Level is created without running its constructor; only the fields set below
                // are filled.
                var level = (Level)System.Runtime.CompilerServices.RuntimeHelpers.GetUninitializedObject(typeof(Level));
                level.Id = id;
                level.State = state;
                level.NextLevels = new List<string>(next);
                return level;
            }
            // The next list holds a locked level, a completed level and an id with no level;
            // completing must skip the unknown id and leave the completed level as it is.
            var first = NewLevel("1", LevelState.Available, "2", "3", "missing");
            var locked = NewLevel("2", LevelState.Locked);
            var done = NewLevel("3", LevelState.Completed);
            // The levels are passed out of order, so lookups must go by id.
            var campaign = new Campaign("Main", new List<Level> {done, locked, first});

            campaign.CompleteLevel(campaign.AllLevels.Find(l => l.Id == "1"));

            Assert.Equal(LevelState.Completed, campaign.AllLevels.Find(l => l.Id == "1").State);
            Assert.Equal(LevelState.Available, campaign.AllLevels.Find(l => l.Id == "2").State);
            Assert.Equal(LevelState.Completed, campaign.AllLevels.Find(l => l.Id == "3").State);
        }

        [Fact]
        public void DeckCountsRepeatsAndSubtractsOnlyFromFilledSlots()
        {
            var deck = new Deck(new[] {"Peasant", "Bowman", "Peasant"});
            Assert.Equal(2, deck.Slots.Find(s => s.UnitId == "Peasant").Amount);

            // Subtraction works per id: Peasant 2 − 1 = 1, Bowman 1 − 2 = −1, so amounts can go
            // negative.
            deck.Subtract(new Deck(new[] {"Peasant", "Bowman", "Bowman"}));

            Assert.Equal(1, deck.Slots.Find(s => s.UnitId == "Peasant").Amount);
            Assert.Equal(-1, deck.Slots.Find(s => s.UnitId == "Bowman").Amount);
        }
    }
}
