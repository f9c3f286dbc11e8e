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
            Scene.PlayLocalGame();
            var game = Assert.IsType<LocalPvpGame>(Game.Current);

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
