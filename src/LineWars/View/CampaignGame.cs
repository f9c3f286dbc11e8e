/*
 * Runs a campaign level as a bot battle and sends its outcome to the campaign windows. StartLevel
 * is the entry point: it stores the chosen campaign and level in static pending fields. It then
 * either opens the deck builder for Blockage levels, or fills the pending decks straight from the
 * level and starts loading. BeginWithPendingParameters later builds the game from those static
 * fields, so StartLevel must run first, and for Blockage levels so must a deck change. A win marks
 * the level complete and saves the campaign with the pending player deck; a loss logs an analytics
 * event.
 */
using System.Collections.Generic;
using UnityEngine;
using LineWars.Meta;
using LineWars.Meta.Campaign;
using LineWars.Model;
using LineWars.UI;

namespace LineWars.View
{
	public class CampaignGame : BotGame
	{
		private static Meta.Campaign.Campaign _pendingCampaign;
		private static Meta.Campaign.Level _pendingLevel;
		private static Deck _pendingPlayerDeck;
		private static Deck _pendingEnemyDeck;

		public CampaignGame(Meta.Campaign.Campaign campaign, Meta.Campaign.Level level, Deck playerDeck, Deck enemyDeck) : base(level.BotName, playerDeck, enemyDeck, level.LinesAmount, false)
		{
			// Copies the player's deck so that OnRestart can rebuild the same battle from it.
			_deck = new Deck(playerDeck);
			Level = level;
			Campaign = campaign;
		}

		public Meta.Campaign.Level Level { get; }
		public Meta.Campaign.Campaign Campaign { get; }

		protected override void OnSessionEnded(BattleSide winner)
		{
			if (winner == PlayerSide)
			{
				Campaign.CompleteLevel(Level);
				LocalPlayerPrefs.Instance.SaveCampaign(_pendingCampaign, _pendingPlayerDeck);
				Window.Show<CampaignVictoryWindow>();
			}
			else
			{
				Analytics.LogEvent("campaign_mission_failed", new Dictionary<string, object>
				{
					{"mission_id", Level.Name},
				});
				
				Window.Show<CampaignDefeatWindow>();
			}
		}

		private readonly Deck _deck;
		
		protected override void OnRestart()
		{
			// A restart reuses the copied deck and the level's own enemy deck, and passes true
			// where the first start in BeginWithPendingParameters passes false.
			Game.StartNew(new CampaignGame(Campaign, Level, _deck, Level.EnemyDeck), true);
		}

		protected override void OnUnitIconSuggestion(LineView lineView, CampView camp, CampView oppositeCamp)
		{
			// disable suggestion for enemies
			if (camp.Line.Side == Game.Current.PlayerSide) return;
			
			camp.HideSuggestion();

			var counterUnit = lineView.GetCounterUnit(camp);
			if (counterUnit)
				oppositeCamp.ShowSuggestionIcon(counterUnit);
			else
				oppositeCamp.HideSuggestion();
		}

		public static void StartLevel(Meta.Campaign.Level level, Meta.Campaign.Campaign campaign)
		{
			_pendingCampaign = campaign;
			_pendingLevel = level;
			Window.Hide<CampaignMapWindow>();

			if (level.CollectionType == LevelCollectionType.Blockage)
			{
				var window = Window.Get<DeckBuilderWindow>();
				window.ShowWithFallback(Window.Get<CampaignMapWindow>());
				
				// The pick pool is the level's card collection, or every unit name from the config
				// when that collection has no slots. Cards already in the saved level deck are
				// subtracted so they are not offered twice.
				var blockageDeck = level.CardCollection.Slots.Count > 0 ? new Deck(level.CardCollection) : new Deck(UnitsConfig.Instance.GetAllUnitsNames());
				
				var playerLevel = LocalPlayerPrefs.Instance.GetLevel(campaign, level);
				
				blockageDeck.Subtract(playerLevel.Deck);
				window.SetUp(level.PlayerDeckSize, true, ConfirmDeckChoice, OnDeckChanged, deck: playerLevel.Deck, collection: blockageDeck, foodCapacity: level.FoodCapacity);
			}
			else
			{
				// Non-Blockage levels give the player no choice: the level's card collection
				// becomes the deck as it is.
				var playerDeck = new Deck(_pendingLevel.CardCollection);
				
				_pendingPlayerDeck = playerDeck;
				_pendingEnemyDeck = _pendingLevel.EnemyDeck;
				
				CampaignLoadingWindow.StartLoading(_pendingLevel, _pendingCampaign);
			}
		}

		public static void BeginWithPendingParameters()
		{
			Game.StartNew(new CampaignGame(_pendingCampaign, _pendingLevel, _pendingPlayerDeck, _pendingEnemyDeck), false);
		}

		private static void ConfirmDeckChoice()
		{
			var window = Window.Get<DeckBuilderWindow>();
			window.Quit();
			CampaignLoadingWindow.StartLoading(_pendingLevel, _pendingCampaign);
			// Quitting the builder showed its fallback, the map, which the battle replaces.
			Window.Hide<CampaignMapWindow>();
		}

		private static void OnDeckChanged(Deck deck)
		{
			var playerLevel = LocalPlayerPrefs.Instance.GetLevel(_pendingCampaign, _pendingLevel);

			// The saved level deck is refilled in place rather than replaced, so the object held
			// by LocalPlayerPrefs keeps the new choice.
			playerLevel.Deck.Slots.Clear();
			
			foreach (var slot in deck.Slots)
				playerLevel.Deck.Slots.Add(slot);
			
			_pendingPlayerDeck = playerLevel.Deck;
			_pendingEnemyDeck = _pendingLevel.EnemyDeck;
		}
	}
}
