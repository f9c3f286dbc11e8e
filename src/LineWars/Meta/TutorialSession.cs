/*
 * Runs one tutorial battle as a queue of steps. Prepare fills the queue from the subclass's
 * GetSteps and resets the castle UI, Start launches a TutorialGame through OnStart, and BeginSteps
 * starts the first step. After that, Update advances whenever the current step reports completion.
 * Config and Level are looked up by Id on every read, so SetConfigId must come before Prepare.
 * OnCompleted logs the result and saves progress on a win, and the result window's callback then
 * prepares the next session or the same one again.
 */
using System.Collections.Generic;
using LineWars.Configs;
using Firebase.Analytics;
using LineWars.Controller;
using LineWars.Meta.Campaign;
using LineWars.Model;
using LineWars.UI;
using LineWars.View;
using UnityEngine;

namespace LineWars.Meta
{
    public abstract class TutorialSession
    {
        public string Id { get; private set; }
        /// <summary>
        /// Nothing is cached; each read searches TutorialSessionConfig by the current Id.
        /// </summary>
        public TutorialSessionConfigData Config => TutorialSessionConfig.Find(Id).Config;
        public Level Level => TutorialSessionConfig.Instance.GetLevel(Config);

        public bool ShowBattleTip { get; set; }

        /// <summary>
        /// Null before the first step, after Prepare and once the queue runs out, and in each of
        /// these cases Update does nothing.
        /// </summary>
        private TutorialStep _currentStep;

        private readonly Queue<TutorialStep> _steps = new Queue<TutorialStep>();

        protected TutorialSession()
        { }

        protected abstract IEnumerable<TutorialStep> GetSteps();

        public void Update()
        {
            if (_currentStep != null && _currentStep.IsCompleted())
            {
                ProceedToNextStep();
            }
        }

        /// <summary>
        /// Returns this so the Set methods can be chained.
        /// </summary>
        public TutorialSession SetConfigId(string id)
        {
            Id = id;
            return this;
        }

        public TutorialSession SetBattleTipEnabled()
        {
            ShowBattleTip = true;
            return this;
        }

        public void Prepare()
        {
            TutorialVisualController.Instance.ShowElementsDuringTutorial(false);

            _steps.Clear();
            foreach (var step in GetSteps())
            {
                _steps.Enqueue(step);
            }

            OnPrepare();
        }

        /// <summary>
        /// -1 matches no tip image, so by default the loading screen shows none.
        /// </summary>
        private int _loadingScreenTipIndex = -1;

        public TutorialSession SetLoadingScreenTipImage(int index)
        {
            _loadingScreenTipIndex = index;
            return this;
        }

        public void BeginSteps()
        {
            if (!string.IsNullOrEmpty(Config.BannerMessage))
            {
                TutorialVisualController.Instance.ShowBannerMessage(Config.BannerMessage);
            }

            // A step starts only when none is running, so a repeated call does not skip the
            // current step.
            if (_currentStep == null)
            {
                ProceedToNextStep();
            }
        }

        public virtual void OnLoadingStarted()
        {
            TutorialVisualController.Instance.ShowLoadingScreenTipImage(_loadingScreenTipIndex);
        }

        public virtual void OnPrepare()
        {
            // Drops the current step without calling its OnStepFinish.
            _currentStep = null;
            Game.ShowCastle();
            Window.Hide<CampaignMapWindow>();
            TutorialVisualController.Instance.PrepareCastle();
            TutorialVisualController.Instance.SetFightButtonInteractable(true);
            // The deck builder can be used only on Free levels, which fight with the player's own
            // deck.
            TutorialVisualController.Instance.SetDeckBuilderInteractable(Level.CollectionType == LevelCollectionType.Free);
            TutorialVisualController.Instance.HideBannerMessage();
            TutorialVisualController.Instance.StopMovingFinger(true);
        }

        public void ShowMessage(string message)
        {
            // The empty callback means nothing runs after this message is dismissed.
            var tutorialMessage = new TutorialMessage(message, 0.5f, () => { });
            TutorialVisualController.Instance.ShowMessage(tutorialMessage);
        }

        public void ShowMessageWithSimulationPause(string message)
        {
            // The simulation stays paused until the message's OnFinish resumes it after dismissal.
            Game.Current.PauseSimulation();
            var tutorialMessage = new TutorialMessage(message, 0.5f, Game.Current.ResumeSimulation);
            TutorialVisualController.Instance.ShowMessage(tutorialMessage);
        }

        public void Start()
        {
            TutorialVisualController.Instance.ShowBattleStartMessage(false);
            TutorialVisualController.Instance.HideBannerMessage();
            TutorialVisualController.Instance.StopMovingFinger(true);
            TutorialVisualController.Instance.ShowBattleTip(ShowBattleTip);
            OnStart();
        }

        protected virtual void OnStart()
        {
            // A Free level fights with the player's saved deck and any other with the level's
            // fixed card collection, against the level's enemy deck and line count.
            Game.StartNew(new TutorialGame(Level.CollectionType == LevelCollectionType.Free ? LocalPlayerPrefs.Data.PlayerDeck : Level.CardCollection, Level.EnemyDeck, Level.LinesAmount, Level.BotName, this), false);
        }

        public virtual void OnCompleted(BattleSide winner)
        {
            if (winner == BattleSide.Player)
            {
                // Progress advances and is saved before the victory window opens, so its callback
                // reads the new step.
                LocalPlayerPrefs.Data.TutorialStep++;
                LogCompleted();
                LocalPlayerPrefs.Instance.SaveToUnityPlayerPrefs();
                Window.Show<CampaignVictoryWindow>().SetCallback(() =>
                {
                    // After the last session the counter goes back to 0, the tutorial and its
                    // campaign's levels count as completed, and the player returns to the castle.
                    if (LocalPlayerPrefs.Data.TutorialStep >= TutorialController.Sessions.Count)
                    {
                        LocalPlayerPrefs.Data.TutorialStep = 0;
                        LocalPlayerPrefs.Data.TutorialCompleted = true;
                        LocalPlayerPrefs.Instance.FindCampaign("Tutorial").Levels.ForEach(l => l.State = Campaign.LevelState.Completed);
                        LocalPlayerPrefs.Instance.SaveToUnityPlayerPrefs();
                        Game.ShowCastle();
                        Window.Show<BetaWindow>();
                    }
                    else
                    {
                        TutorialController.Instance.PrepareSession(LocalPlayerPrefs.Data.TutorialStep);
                    }
                });

            }
            else
            {
                LogFail();
                Window.Show<CampaignDefeatWindow>().SetCallback(() =>
                {
                    // A defeat leaves TutorialStep unchanged, so the same session is prepared
                    // again.
                    TutorialController.Instance.PrepareSession(LocalPlayerPrefs.Data.TutorialStep);
                });
            }

            TutorialVisualController.Instance.HideBannerMessage();
        }

        public void LogCompleted()
        {
            // The event name is a fixed prefix plus the lower-cased config id, e.g. id Intro gives
            // completed_tutorial_intro, and it is sent with no parameters.
            Analytics.LogEvent("completed_tutorial_" + Config.Id.ToLower(), new Dictionary<string, object>());
        }

        public void LogFail()
        {
            Analytics.LogEvent("failed_tutorial_" + Config.Id.ToLower(), new Dictionary<string, object>());
        }

        protected void ProceedToNextStep()
        {
            // The finished step gets its OnStepFinish before the next step's OnStepStart.
            _currentStep?.OnStepFinish();
            _currentStep = null;

            // With no steps left the session stays idle with no current step.
            if (_steps.Count == 0)
            {
                return;
            }

            _currentStep = _steps.Dequeue();
            _currentStep.OnStepStart();
        }
    }
}
