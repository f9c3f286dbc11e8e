/*
 * Replays a SimulationRecord: the player's hand is hidden, a record player window is shown, and
 * each step advances the simulation from the record. Restarts build a new game from a copy taken
 * before the record was consumed.
 */
using LineWars.Model;
using LineWars.UI;

namespace LineWars.View
{
	public class RecordedGame : BaseGame
	{
		private readonly SimulationRecord _record;
		private readonly SimulationRecord _recordCopy;

		public RecordedGame(SimulationRecord record) : base(record.LeftDeck, record.RightDeck, record.PlayerSide, record.RandomSeed, record.LinesAmount, false)
		{
			// The copy is taken before the first input is moved out; the record needs at least one
			// input, since Inputs[0] is read.
			_recordCopy = record.Copy();
			_record = record;
			_record.NextInput = _record.Inputs[0];
			_record.Inputs.RemoveAt(0);
		}

		protected override void OnGameStarted()
		{
			GameViewSignleton<BattleView>.Instance.PlayerHand.gameObject.SetActive(false);
			var window = Window.Show<RecordPlayerWindow>();
			window.SetUp(_record);
		}

		protected override void OnUnitQueueAmountChanged(Line line)
		{
		}

		protected override void OnUnitIconSuggestion(LineView lineView, CampView camp, CampView oppositeCamp)
		{
		}

		protected override void OnRestart()
		{
			Game.StartNew(new RecordedGame(_recordCopy), false);
		}

		protected override void OnStep()
		{
			Simulation.Update(_record);
		}

		protected override void OnSessionEnded(BattleSide winner)
		{
		}
	}
}
