/*
 * Scene entry point that owns the current battle as a static BaseGame and drives it every frame
 * from Update. Init registers analytics, prepares the enemy turns pool and every GameView, then
 * starts the tutorial or shows the castle. StartNew replaces the current battle, resets views and
 * pools, and starts the game directly or behind the loading window. ShowCastle terminates the
 * battle and returns to the castle and the start window.
 */
using LineWars.Controller;
using LineWars.Meta;
using LineWars.Utils;
using LineWars.Model;
using System;
using LineWars.UI;
using UnityEngine;
using Random = UnityEngine.Random;

namespace LineWars.View
{
    public class Game : MonoBehaviour
    {
        public static BaseGame Current { get; private set; }

        private static GameView[] _views;

        private void Start()
        {
            Init();
        }

        private void Init()
        {
            Analytics.AddProvider(new FireBaseAnalytics());
            EnemyTurnsView.Instance.Init();
            // Views are collected once here, and StartNew relies on this having run first.
            _views = FindObjectsOfType<GameView>();

            foreach (var view in _views)
            {
                view.Init();
            }

            TutorialController.Instance.Init();

            if (!LocalPlayerPrefs.Data.TutorialCompleted)
            {
                TutorialController.Instance.PrepareSession(LocalPlayerPrefs.Data.TutorialStep);
            }
            else
            {
                ShowCastle();
            }
        }

        public static void FadeAction(Action action)
        {
            FadeTransition.Instance.FadeOut(action);
        }

        public static void ShowCastle()
        {
            Current?.TerminateGame();
            Current = null;
            CastleView.Instance.Show();
            BattleView.Instance.Hide();
            PoolManager.Instance.CleanUp();
            Window.Show<StartSessionWindow>();
        }

        public static void StartNew(BaseGame game, bool showLoadingScreen = true)
        {
            PoolManager.Instance.CleanUp();
            // The previous game is disposed so its handlers stop reacting to events before the new
            // game becomes Current.
            Current?.Dispose();
            // Current is set before the views reset, so they can read the new game.
            Current = game;

            foreach (var view in _views)
            {
                view.ResetState();
            }

            CastleView.Instance.Hide();
            BattleView.Instance.Show();

            // Resets the animator speed, which an earlier game may have changed through
            // SimulationSpeed.
            SwiftSpriteAnimator.SpriteAnimatorManager.Speed = 1f;
            SwiftSpriteAnimator.SpriteAnimatorManager.IsPlaying = true;

            if (showLoadingScreen)
                LoadingWindow.StartLoading(Current.StartGame);
            else
                Current.StartGame();
        }

        private void Update()
        {
            Current?.Update();
        }
    }
}
