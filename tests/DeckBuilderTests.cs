/*
 * Builds a deck in the deck builder window through taps. The test checks that the food budget
 * limits what can be added and that Quit saves the deck to player prefs.
 */
using System.Linq;
using LineWars.Model;
using LineWars.UI;
using UnityEngine;
using Xunit;

namespace LineWars.Tests
{
    public class DeckBuilderTests
    {
        [Fact]
        public void CardsGoIntoTheDeckWithinTheFoodCapacityAndQuitSavesIt()
        {
            // Militia and Bowman cost 3, Mage 4: 23 of the 30 food.
            Scene.Start(Scene.Veteran("Militia", "Militia", "Militia", "Bowman", "Bowman", "Mage", "Mage"));
            Scene.Run("frames 30", "click Deck", "frames 30");
            var window = Window.Get<DeckBuilderWindow>();
            // The food left is 30 − 23 = 7.
            Assert.Equal(7, window.FoodLeft);

            // The collection's first card is the Bowman, the second the DonkeyRider (4 food).
            Scene.Run("click collectionContainer/cardSlotPrefab(Clone)#0", "frames 2", "click deckContainer/cardSlotPrefab(Clone)#3", "frames 60");
            Scene.Run("click collectionContainer/cardSlotPrefab(Clone)#0", "frames 2", "click deckContainer/cardSlotPrefab(Clone)#4", "frames 60");
            // Two more Bowmen at 3 food each leave 7 − 6 = 1.
            Assert.Equal(1, window.FoodLeft);
            Scene.Run("click collectionContainer/cardSlotPrefab(Clone)#1", "frames 2", "click deckContainer/cardSlotPrefab(Clone)#5", "frames 60");
            // The DonkeyRider costs 4 and does not fit into the remaining 1, so the food left
            // stays 1 and the card is not added.
            Assert.Equal(1, window.FoodLeft);

            Scene.Run("click DeckBuilderWindow/Quit", "frames 60");
            Assert.False(window.IsShown);
            // Reloading the prefs checks what Quit wrote to storage.
            PlayerPrefs.Reload();
            LocalPlayerPrefs.Instance.LoadFromUnityPlayerPrefs();
            var deck = LocalPlayerPrefs.Data.PlayerDeck.Slots;
            // The two Bowmen from the start plus the two added make 4.
            Assert.Equal(4, deck.Where(s => s.UnitId == "Bowman").Sum(s => s.Amount));
            Assert.DoesNotContain(deck, s => s.UnitId == "DonkeyRider");
        }
    }
}
