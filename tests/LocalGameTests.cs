using System.Linq;
using LineWars.Model;
using LineWars.View;
using Xunit;

namespace LineWars.Tests
{
    public class LocalGameTests
    {
        [Fact]
        public void BothHandsPlayALocalGameToTheGameOverWindow()
        {
            Scene.Start(Scene.Veteran("Militia", "Militia", "Militia", "Bowman", "Bowman", "Mage"));
            Scene.Run("frames 30", "click LocalGame", "frames 60");
            var game = Assert.IsType<LocalPvpGame>(Game.Current);

            // The left hand taps a card, then a lane in a later frame; the right hand drags.
            for (var i = 0; i < 6; i++)
            {
                Scene.Run($"click PlayerHand/Card(Clone)#{i % 3}", "frames 3", $"click Line{i % 3}", "frames 30",
                    $"down EnemyHand/Card(Clone)#{i % 3}", "frames 3", $"up Line{(i + 1) % 3}", "frames 300");
            }
            Scene.Run("frames 1500");

            var inputs = game.Simulation.Record.Inputs;
            Assert.Contains(inputs, n => n.Side == BattleSide.Left && n.Type == InputType.Unit);
            Assert.Contains(inputs, n => n.Side == BattleSide.Right && n.Type == InputType.Unit);
            Assert.False(game.Simulation.IsActive);
            Assert.True(Window.Get<LocalPVPGameOverWindow>().IsShown);
        }

        [Fact]
        public void CardAndSpellIdsAreTheSameInEveryProcess()
        {
            // Saved records and the other player's inputs name cards by these ids.
            Assert.Equal(1503146182, new Card("Militia").Hash);
        }
    }
}
