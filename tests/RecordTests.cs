using System.IO;
using System.Linq;
using LineWars.Model;
using LineWars.View;
using Xunit;

namespace LineWars.Tests
{
    public class RecordTests
    {
        /// <summary>The lanes each side has captured, which decide the winner.</summary>
        private static string Captured()
        {
            var lines = Game.Current.Simulation.LineController;
            return string.Concat(lines.RightLines.Select(l => l.Occupied ? "L" : "-")) + string.Concat(lines.LeftLines.Select(l => l.Occupied ? "R" : "-"));
        }

        [Fact]
        public void ASavedLocalGameReplaysToTheSameWinnerAtTheSameFrame()
        {
            var data = Scene.Start(Scene.Veteran("Militia", "Militia", "Militia", "Bowman", "Bowman", "Mage"));
            Scene.PlayLocalGame();
            var frame = Game.Current.Simulation.Frame;
            var original = Captured();
            // One side must hold two captures.
            Assert.Contains(2, new[] {original.Count(c => c == 'L'), original.Count(c => c == 'R')});

            Scene.Run("type recordNameField duel", "click SaveRecordWindow/Save", "frames 5", "click ExitToMainMenu", "frames 60");
            Assert.True(File.Exists(Path.Combine(data, "Records", "duel.json")));

            // A malformed record in the Records folder must not raise an exception when the list
            // is opened.
            File.WriteAllText(Path.Combine(data, "Records", "broken.json"), "{");
            var exceptions = 0;
            UnityEngine.Application.logMessageReceived += (message, stack, type) => exceptions += type == UnityEngine.LogType.Exception ? 1 : 0;
            Scene.Run("click Records", "frames 5");
            Assert.Equal(0, exceptions);
            Scene.Run("click itemPrefab(Clone)/Play", "frames 3000");
            Assert.IsType<RecordedGame>(Game.Current);
            Assert.False(Game.Current.Simulation.IsActive);
            // The replay must stop at the same frame with the same captured lanes.
            Assert.Equal(frame, Game.Current.Simulation.Frame);
            Assert.Equal(original, Captured());
        }

        [Fact]
        public void AReplayRunsTheActionsScheduledDuringIt()
        {
            var b = new Battle();
            var card = b.AddCard(BattleSide.Left, Battle.NewUnit("Soldier", UnitArchetype.Soldier), 2);
            b.AddCard(BattleSide.Right, Battle.NewUnit("Soldier", UnitArchetype.Soldier), 1);
            b.Start();
            b.Spawn(card, BattleSide.Left, 0);
            b.RunUntil(() => b.Sim.Record.Inputs.Count > 0);
            var record = b.Sim.Record.Copy();
            // In the copy, the first input becomes NextInput and the rest stay in Inputs.
            record.NextInput = record.Inputs[0];
            record.Inputs.RemoveAt(0);

            // Start again creates a fresh simulation over the same decks for the replay.
            var replay = b.Start();
            var ran = false;
            // The action is scheduled 5 frames ahead; ten updates driven by the record must run
            // it.
            replay.ScheduleAction(() => ran = true, 5, BattleSide.Right);
            for (var i = 0; i < 10; i++) replay.Update(record);
            Assert.True(ran);
        }
    }
}
