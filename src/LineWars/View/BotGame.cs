/*
 * Sets up a battle against a bot. The player is always Left, and the bot controls Right through a
 * BotController built on the simulation, with its tuning looked up in BotConfig by name. On start
 * the player's hand is filled from the left deck, and the end of the session shows a campaign
 * victory or defeat window.
 */
using System;
using LineWars.Controller;
using LineWars.Configs;
using LineWars.Model;
using LineWars.Controller.AI;
using UnityEngine;
using Random = UnityEngine.Random;
using LineWars.UI;

namespace LineWars.View
{
    public class BotGame : BaseGame
    {
        public BotController Bot { get; }

        public BotGame(string botName, Deck playerDeck, Deck botDeck, int linesAmount, bool isPVE)
            : base(playerDeck, botDeck, BattleSide.Left, Random.Range(0, 1000), linesAmount, isPVE)
        {
            var botConfig = BotConfig.Find(botName);
            BotData data;
            if (botConfig != null)
            {
                data = botConfig.Data;
            }
            else
            {
                // An unknown bot name gets a bot that never counters, has zero aggression and
                // waits int.MaxValue before reacting.
                data = new BotData
                {
                    CorrectCounterSpawnChance = 0,
                    Aggresiveness = 0,
                    ReactionDelay = int.MaxValue
                };
            }

            Bot = new BotController(Simulation, BattleSide.Right, data);
        }

        protected override void OnGameStarted()
        {
            BattleView.Instance.PlayerHand.SetHand(Simulation.DeckController.LeftDeck, BattleSide.Left, true);
        }

        protected override void OnSessionEnded(BattleSide winner)
        {
            if (winner == PlayerSide)
            {
                Window.Show<CampaignVictoryWindow>();
            }
            else
            {
                Window.Show<CampaignDefeatWindow>();
            }
        }

        /// <summary>
        /// Restart does nothing beyond the pause done in the base class.
        /// </summary>
        protected override void OnRestart()
        {
        }
    }
}
