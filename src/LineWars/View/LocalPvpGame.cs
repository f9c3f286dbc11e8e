/*
 * Sets up a two-player game on one device. Both decks come from the locally stored preferences,
 * the player is on the left, and the seed is random. Both hands are shown to the screen at once.
 * Restarting starts a new game with the same number of lines.
 */
using LineWars.Model;
using LineWars.Utils;

namespace LineWars.View
{
    public class LocalPvpGame : BaseGame
    {
        private readonly int _linesAmount;

        /// <summary>
        /// UnityEngine.Random.Range with integer arguments excludes the upper bound, so the seed
        /// falls between 0 and 9999.
        /// </summary>
        public LocalPvpGame(int linesAmount) :
            base(ScriptableObjectJSON<LocalPlayerPrefsContainer, LocalPlayerPrefs>.Data.PlayerDeck,
                ScriptableObjectJSON<LocalPlayerPrefsContainer, LocalPlayerPrefs>.Data.EnemyDeck, BattleSide.Left, UnityEngine.Random.Range(0, 10000),
                linesAmount, false)
        {
            _linesAmount = linesAmount;
        }

        /// <summary>
        /// Both hands are laid out in local PvP mode, which turns the right-hand cards 180 degrees
        /// about Y.
        /// </summary>
        protected override void OnGameStarted()
        {
            GameViewSignleton<BattleView>.Instance.PlayerHand.SetHand(Simulation.DeckController.LeftDeck,
                BattleSide.Left, true);
            GameViewSignleton<BattleView>.Instance.EnemyHand.SetHand(Simulation.DeckController.RightDeck,
                BattleSide.Right, true);
        }

        /// <summary>
        /// The line count is stored only so that a restart can build an identical new game.
        /// </summary>
        protected override void OnRestart()
        {
            Game.StartNew(new LocalPvpGame(_linesAmount), true);
        }

        protected override void OnSessionEnded(BattleSide winner)
        {
            var gameOverWindow = Window.Show<LocalPVPGameOverWindow>();
            gameOverWindow.SetUp(winner == PlayerSide);
        }

        protected override void OnEnemyTurnsProcessed(Unit unit, Line line)
        {
            
        }

        /// <summary>
        /// Each lane refreshes both of its camps. A camp adds the scheduled unit inputs only when
        /// the changed line is the opposite camp's line in that same lane. All other camps show
        /// just their spawn queue.
        /// </summary>
        protected override void OnUnitQueueAmountChanged(Line line)
        {
            foreach (var view in Lines)
            {
                view.SetQueueAmount(view.PlayerCampView.Line, view.EnemyCampView.Line == line);
                view.SetQueueAmount(view.EnemyCampView.Line, view.PlayerCampView.Line == line);
            }
        }
    }
}
