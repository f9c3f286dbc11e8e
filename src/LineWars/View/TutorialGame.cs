/*
 * Runs a tutorial battle against a bot, passing true to BotGame where campaign battles pass false.
 * The player's hand is set from the left deck on the left side. The winner goes to the session's
 * OnCompleted, and a restart goes through TutorialController instead of rebuilding this object.
 */
using LineWars.Meta;
using LineWars.Model;

namespace LineWars.View
{
	public class TutorialGame : BotGame
	{
		private readonly Deck _playerDeck;
		private readonly Deck _enemyDeck;
		private readonly int _linesAmount;

		private TutorialSession _session;

		public TutorialGame(Deck playerDeck, Deck enemyDeck, int linesAmount, string botName, TutorialSession session) : base(botName, playerDeck, enemyDeck, linesAmount, true)
		{
			_playerDeck = new Deck(playerDeck);
			_enemyDeck = new Deck(enemyDeck);
			_linesAmount = linesAmount;
			_session = session;
		}

		protected override void OnGameStarted()
		{
			GameViewSignleton<BattleView>.Instance.PlayerHand.SetHand(Simulation.DeckController.LeftDeck, BattleSide.Left, true);
		}
		
		protected override void OnSessionEnded(BattleSide winner)
		{
			_session.OnCompleted(winner);
		}

		protected override void OnRestart()
		{
			TutorialController.Instance.StartCurrentSession();
		}

		protected override void OnUnitIconSuggestion(LineView lineView, CampView camp, CampView oppositeCamp)
		{
		}
	}
}
