/*
 * Battle tutorial in which the bot runs out of cards. Preparing points a finger at the fight
 * button and shows a battle-start message, which is hidden again if the deck builder opens or when
 * loading starts. OnStart begins the steps. First the game-over check is forced to fail until the
 * right side has no units left. Then one enemy DonkeyRider is spawned with a speech bubble, and a
 * paused message appears whose dismissal forces the game-over check to pass.
 */
using System.Collections.Generic;
using LineWars.Model;
using LineWars.UI;
using LineWars.Utils;
using LineWars.View;
using UnityEngine;

namespace LineWars.Meta
{
    public class Session3 : TutorialSession
    {
        protected override void OnStart()
        {
            base.OnStart();
            BeginSteps();
        }

        public override void OnLoadingStarted()
        {
            base.OnLoadingStarted();
            Singleton<TutorialVisualController>.Instance.ShowBattleStartMessage(false);
            Window.Get<DeckBuilderWindow>().OnWindowShown.RemoveListener(OnDeckBuilderShown);
        }

        public override void OnPrepare()
        {
            base.OnPrepare();
            TutorialFingerAction action = new TutorialFingerAction(Singleton<TutorialVisualController>.Instance.FightButton.transform.position);
            Singleton<TutorialVisualController>.Instance.ShowMovingFinger(action, true);
            Singleton<TutorialVisualController>.Instance.ShowBattleStartMessage(true);

            // Removed once the battle loads, so later sessions keep their message.
            Window.Get<DeckBuilderWindow>().OnWindowShown.AddListener(OnDeckBuilderShown);
        }

        private void OnDeckBuilderShown()
        {
            Singleton<TutorialVisualController>.Instance.ShowBattleStartMessage(false);
        }

        protected override IEnumerable<TutorialStep> GetSteps()
        {
            yield return new ChoosingLevelStep(this);
            yield return new LevelLoadedStep(this);
            yield return new BotRanOutOfCardsStep(this);
        }

        private class BotRanOutOfCardsStep : TutorialStep
        {
            public BotRanOutOfCardsStep(TutorialSession session) : base(session)
            {
            }

            public override void OnStepStart()
            {
                Unit unit = SpawnUnit("DonkeyRider", BattleSide.Right, 0);

                // The unit view is looked up after a delay of 1; if it is still missing, the
                // bubble waits until GetUnitView returns one.
                SwiftRoutine.Schedule(() =>
                {
                    UnitView view = GameViewSignleton<BattleView>.Instance.GetUnitView(unit);
                    if (view)
                    {
                        SpawnBubble(view);
                    }
                    else
                    {
                        SwiftRoutine.WaitFor(() => GameViewSignleton<BattleView>.Instance.GetUnitView(unit) != null,
                            () => { SpawnBubble(GameViewSignleton<BattleView>.Instance.GetUnitView(unit)); });
                    }
                }, 1);
            }

            private void SpawnBubble(UnitView unit)
            {
                Singleton<TutorialVisualController>.Instance.ShowUnitBubble(unit, "tutor_10");

                Game.Current.PauseSimulation();

                TutorialMessage tutMsg = new TutorialMessage("tutor_9", 1, () =>
                {
                    Game.Current.ResumeSimulation();
                    // The game-over condition now always holds, replacing the always-false
                    // condition set by LevelLoadedStep.
                    Game.Current.Simulation.SetGameOverCondition(() => true);
                });

                Singleton<TutorialVisualController>.Instance.ShowMessage(tutMsg);
            }

            /// <summary>
            /// This step never reports completion.
            /// </summary>
            public override bool IsCompleted()
            {
                return false;
            }
        }

        private class LevelLoadedStep : TutorialStep
        {
            public LevelLoadedStep(TutorialSession session) : base(session)
            {
            }

            public override void OnStepStart()
            {
                // Game.Current is used without a null check; ChoosingLevelStep, yielded just
                // before, only completes while a game exists. The always-false condition keeps the
                // battle from ending while the bot spends its cards.
                Game.Current.Simulation.SetGameOverCondition(() => false);
            }

            public override bool IsCompleted()
            {
                // Keeps the zero-unit test from being made before the simulation is active.
                if (Game.Current == null || !Game.Current.Simulation.IsActive)
                    return false;

                int amount = Game.Current.Simulation.DeckController.GetAvailableUnitAmount(BattleSide.Right);
                return amount == 0;
            }
        }
    }
}
