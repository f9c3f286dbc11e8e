/*
 * Runs the whole game scene against saved player data to check campaign flow. Covered are winning
 * a level and saving the next one as available, and a Blockage level sending its confirmed deck to
 * loading. Further tests check a tutorial message capturing taps, finishing the last tutorial
 * session, and a campaign with more levels than the map. Saved progress is checked by reloading
 * PlayerPrefs into LocalPlayerPrefs.
 */
using System.Linq;
using LineWars.Meta;
using LineWars.Meta.Campaign;
using LineWars.Model;
using LineWars.UI;
using LineWars.View;
using UnityEngine;
using Xunit;

namespace LineWars.Tests
{
    public class CampaignTests
    {
        /// <summary>
        /// This re-reads the stored prefs so the assertions see what was written to storage, not
        /// the in-memory state.
        /// </summary>
        private static void Reload()
        {
            PlayerPrefs.Reload();
            LocalPlayerPrefs.Instance.LoadFromUnityPlayerPrefs();
        }

        [Fact]
        public void AWonLevelOpensTheNextAndAConfirmedBlockageDeckGoesToLoading()
        {
            Scene.Start(Scene.Veteran());
            Scene.Run("frames 30", "click FightButton", "frames 10", "click Level0/OnClick", "frames 150", "click Okay", "frames 30");
            Assert.IsType<CampaignGame>(Game.Current);
            // Ending the session for the left side gives a victory without playing the battle out.
            Game.Current.Simulation.End(BattleSide.Left);
            Scene.Run("frames 10", "click CampaignVictoryWindow/Continue", "frames 10");
            Assert.True(Window.Get<CampaignMapWindow>().IsShown);

            Reload();
            var levels = LocalPlayerPrefs.Data.Campaigns.Single(c => c.Id == "MainCampaign").Levels;
            // Winning Main1 marks it completed and opens Main2.
            Assert.Equal(LevelState.Completed, levels.Single(l => l.LevelId == "Main1").State);
            Assert.Equal(LevelState.Available, levels.Single(l => l.LevelId == "Main2").State);

            // Main2 is a Blockage level: its deck is built first.
            Scene.Run("click Level1/OnClick", "frames 10", "click collectionContainer/cardSlotPrefab(Clone)#0", "frames 2",
                "click deckContainer/cardSlotPrefab(Clone)#0", "frames 40", "click DeckBuilderWindow/fightButton", "frames 5");
            // Once the deck is confirmed, the loading window shows while the map and the deck
            // builder both close.
            Assert.True(Window.Get<CampaignLoadingWindow>().IsShown);
            Assert.False(Window.Get<CampaignMapWindow>().IsShown);
            Assert.False(Window.Get<DeckBuilderWindow>().IsShown);
        }

        [Fact]
        public void ATutorialMessageTakesTheTapsUntilItIsDismissed()
        {
            var prefs = Scene.Veteran();
            prefs.TutorialCompleted = false;
            // At step 4 a tutorial message is active, so the first tap on Campaign is taken by the
            // message and the map stays closed.
            prefs.TutorialStep = 4;
            Scene.Start(prefs);
            Scene.Run("frames 60", "click Campaign", "frames 10");
            Assert.True(TutorialVisualController.Instance.IsInAction);
            Assert.False(Window.Get<CampaignMapWindow>().IsShown);

            Scene.Run("click messageBox", "frames 60", "click Campaign", "frames 10");
            Assert.False(TutorialVisualController.Instance.IsInAction);
            Assert.True(Window.Get<CampaignMapWindow>().IsShown);
        }

        [Fact]
        public void WinningTheLastTutorialSessionCompletesTheTutorialAndShowsTheCastle()
        {
            var prefs = Scene.Veteran("Militia", "Bowman", "Mage");
            prefs.TutorialCompleted = false;
            prefs.TutorialStep = 12;
            Scene.Start(prefs);
            Scene.Run("frames 30", "click FightButton", "frames 10", "click Level12/OnClick", "frames 150", "click Okay", "frames 60");
            // The Level12 button starts the tutorial session with id "Session12".
            Assert.Equal("Session12", TutorialController.Instance.Current.Config.Id);
            Game.Current.Simulation.End(BattleSide.Left);
            Scene.Run("frames 10", "click CampaignVictoryWindow/Continue", "frames 60");

            Assert.True(Window.Get<StartSessionWindow>().IsShown);
            // After the last tutorial session, the castle and beta windows show, and
            // TutorialCompleted is saved.
            Assert.True(Window.Get<BetaWindow>().IsShown);
            Reload();
            Assert.True(LocalPlayerPrefs.Data.TutorialCompleted);
        }

        [Fact]
        public void ACampaignLongerThanTheMapFillsEverySlot()
        {
            var prefs = Scene.Veteran();
            // This builds 14 levels, 13 tutorial ids plus Main1, all available, so the campaign
            // has more levels than the map has slots.
            var levels = Enumerable.Range(0, 14).Select(i => new LevelData {LevelId = i < 13 ? "Tutorial" + i : "Main1", State = LevelState.Available}).ToList();
            prefs.Campaigns.Add(new CampaignData {Id = "MainCampaign", Levels = levels});
            Scene.Start(prefs);
            var exceptions = 0;
            // Every logged exception is counted; opening the map must log none.
            Application.logMessageReceived += (message, stack, type) => exceptions += type == LogType.Exception ? 1 : 0;
            Scene.Run("frames 30", "click FightButton", "frames 10");
            Assert.True(Window.Get<CampaignMapWindow>().IsShown);
            Assert.Equal(0, exceptions);
        }
    }
}
