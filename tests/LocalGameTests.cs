/*
 * Plays local two-hand games through the scene. The tests check that a game reaches the game-over
 * window and that a battle whose last units die while capturing ends exactly once. A last test
 * checks that card ids are fixed.
 */
using System.Linq;
using LineWars.Controller;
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
            // Both hands must have contributed unit inputs to the record.
            Assert.Contains(inputs, n => n.Side == BattleSide.Left && n.Type == InputType.Unit);
            Assert.Contains(inputs, n => n.Side == BattleSide.Right && n.Type == InputType.Unit);
            Assert.False(game.Simulation.IsActive);
            Assert.True(Window.Get<LocalPVPGameOverWindow>().IsShown);
        }

        [Fact]
        public void ABattleWhoseLastUnitsDieInCapturesEndsOnce()
        {
            Scene.Start(Scene.Veteran("Militia"));
            // The left card goes to lane 0 and the right card is dragged to lane 1, so the two
            // never meet and each captures.
            Scene.Run("frames 30", "click LocalGame", "frames 60", "click PlayerHand/Card(Clone)", "frames 3", "click Line0", "frames 1",
                "down EnemyHand/Card(Clone)", "frames 3", "up Line1");
            var ends = 0;
            var captured = 0;
            EventManager.OnSessionEnded += _ => ends++;
            // The frame of the latest capture is kept.
            EventManager.OnLineOccupied += _ => captured = Game.Current.Simulation.Frame;
            Scene.Run("frames 3000");

            Assert.True(Game.Current.Simulation.LineController.RightLines[0].Occupied);
            // The session ends 1 to 5 frames after the last capture, and only one end event fires.
            Assert.InRange(Game.Current.Simulation.Frame - captured, 1, 5);
            Assert.Equal(1, ends);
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
