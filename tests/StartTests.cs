/*
 * Starts the scene and steps frames, checking that the loading window shows tutorial Session0,
 * then that a tutorial game starts with one left deck entry and PlayerPrefs.json is written under
 * the returned path.
 */
using System;
using System.IO;
using LineWars.Meta;
using LineWars.UI;
using LineWars.View;
using UnityEngine;
using Xunit;

namespace LineWars.Tests
{
    public class StartTests
    {
        [Fact]
        public void FirstRunGoesFromBootThroughLoadingIntoTheFirstTutorialBattle()
        {
            var data = Scene.Start();
            for (var i = 0; i < 10; i++) Engine.Frame();
            Assert.True(Window.Get<CampaignLoadingWindow>().IsShown);
            Assert.Equal("Session0", TutorialController.Instance.Current.Id);

            // The loading window is seen after 10 frames; 120 more frames pass before the game is
            // checked.
            for (var i = 0; i < 120; i++) Engine.Frame();
            Assert.IsType<TutorialGame>(Game.Current);
            Assert.Single(Game.Current.Simulation.DeckController.GetDeck(Model.BattleSide.Left));
            Assert.True(File.Exists(Path.Combine(data, "PlayerPrefs.json")));
        }
    }
}
