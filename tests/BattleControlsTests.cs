/*
 * Drives the full game scene through scripted commands (frames, click, down, up) to check
 * in-battle controls. The first test casts a card's spell onto a lane, pauses and resumes, and
 * checks that a pause held from elsewhere survives closing the pause window. The second test
 * checks a non-looping sprite animation on a bare GameObject.
 */
using System.Collections.Generic;
using LineWars.Model;
using LineWars.UI;
using LineWars.View;
using SwiftSpriteAnimator;
using UnityEngine;
using Xunit;

namespace LineWars.Tests
{
    public class BattleControlsTests
    {
        [Fact]
        public void AReadySpellTappedOnItsCardIsCastOnALaneAndPauseStopsTheGame()
        {
            Scene.Start(Scene.Veteran("Mage", "Militia"));
            Scene.Run("frames 30", "click LocalGame", "frames 60");
            var game = Game.Current;
            var cast = new List<string>();
            // The subscription is made after the game has started, so only abilities cast in this
            // game are collected.
            game.Simulation.AbilityController.OnAbilityTriggered += (ability, targets) => cast.Add(ability.Data.Name);

            // The left hand's Mage and Militia and the right hand's Mage meet on the first lane.
            Scene.Run("click PlayerHand/Card(Clone)#0", "frames 3", "click Line0", "frames 3",
                "click PlayerHand/Card(Clone)#1", "frames 3", "click Line0", "frames 3",
                "down EnemyHand/Card(Clone)#1", "frames 3", "up Line0", "frames 60");
            // The spell checked belongs to the first card of the left deck; after 60 frames of
            // battle its mana must already cover the cost before its spell area is tapped.
            var spell = game.Simulation.DeckController.GetDeck(BattleSide.Left)[0].Spell;
            var mana = spell.CurrentManaPool;
            Assert.True(mana >= spell.ManaCost);

            Scene.Run("click PlayerHand/Card(Clone)/spellRect#0", "frames 3", "click Line0", "frames 20");
            Assert.Contains("Fireball", cast);
            // Casting spends mana, so the pool ends below the value read just before the tap.
            Assert.True(spell.CurrentManaPool < mana);

            Scene.Run("click PauseButton", "frames 3");
            var frame = game.Simulation.Frame;
            Scene.Run("frames 60");
            Assert.True(Window.Get<PauseWindow>().IsShown);
            // While the pause window is open, the simulation frame stays fixed across 60 rendered
            // frames.
            Assert.Equal(frame, game.Simulation.Frame);
            Scene.Run("click Resume", "frames 30");
            Assert.True(game.Simulation.Frame > frame);

            // A pause held by something else, such as a tutorial message, outlasts the pause window.
            Scene.Run("click PauseButton", "frames 3", "click MainMenu", "frames 60", "click LocalGame", "frames 60");
            // The pause is taken directly on the new game before the window is opened and closed;
            // Resume from the window does not clear it, so Running stays false.
            Game.Current.PauseSimulation();
            Scene.Run("click PauseButton", "frames 3", "click Resume", "frames 3");
            Assert.False(Game.Current.Running);
        }

        [Fact]
        public void AOneShotAnimationStopsOnItsLastFrameAndPlaysAgainFromItsStart()
        {
            var attack = ScriptableObject.CreateInstance<SpriteAnimation>();
            attack.Loop = false;
            attack.Rate = 1;
            attack.Frames.AddRange(new[] {new Sprite(), new Sprite()});
            var go = new GameObject("Body");
            go.AddComponent<SpriteRenderer>();
            var animator = go.AddComponent<SpriteAnimator>();

            // With Rate 1 and two frames, two updates reach the last frame, index 1, and playback
            // stops because Loop is false.
            animator.PlayAnimation(attack);
            animator.UpdateAnimation();
            animator.UpdateAnimation();
            Assert.Equal(1, animator.Frame);
            Assert.False(animator.IsPlaying);

            // Playing the same clip again restarts it at frame 0 and sets it playing.
            animator.PlayAnimation(attack);
            Assert.Equal(0, animator.Frame);
            Assert.True(animator.IsPlaying);
        }
    }
}
