/*
 * First tutorial battle. Preparing it loads the "Tutorial" campaign level with the player's card
 * input switched off. SpawnPeasantStep points a moving finger from the first hand card to lane 0
 * and turns input on, and the player's spawn is answered with one enemy unit on lane 0.
 * WaitForMilitiaStep then pauses the battle with a message once that enemy reaches the middle of
 * the line, and brings back the finger, input and a banner. Both steps listen to the same
 * OnUnitSpawned event and detach their handler the first time it fires.
 */
using LineWars.Model;
using LineWars.UI;
using LineWars.View;
using System.Collections.Generic;
using UnityEngine;

namespace LineWars.Meta
{
    public class Session0 : TutorialSession
    {
        protected override IEnumerable<TutorialStep> GetSteps()
        {
            yield return new SpawnPeasantStep(this);
            yield return new WaitForMilitiaStep(this);
        }

        public override void OnPrepare()
        {
            base.OnPrepare();
            // The loading-started call goes to the session picked by the saved tutorial step,
            // which need not be this one.
            Singleton<TutorialController>.Instance.Current.OnLoadingStarted();
            var campaign = BaseConfig<Configs.CampaignConfig, Configs.CampaignContainer>
                .Find("Tutorial")
                .CreateCampaign();

            CampaignLoadingWindow.StartLoading(Singleton<TutorialController>.Instance.Current.Level, campaign);
            // Input stays off until SpawnPeasantStep starts and switches it back on, so no card
            // can be played before the finger hint appears.
            GameViewSignleton<BattleView>.Instance.PlayerHand.cardFactory.playerInput.Active = false;
        }

        private class WaitForMilitiaStep : TutorialStep
        {
            private bool _msgShown;

            public WaitForMilitiaStep(TutorialSession session) : base(session)
            {
            }

            public override bool IsCompleted()
            {
                // Every path returns false, so this step never reports completion; _msgShown lets
                // the pause-and-message block run at most once.
                if (_msgShown || Game.Current == null)
                    return false;

                List<Unit> allUnits = Game.Current.Simulation.ActiveUnits;
                // Find returns the first right-side unit in the active list, so only that one
                // unit's position is tested.
                Unit enemyUnit = allUnits.Find(u => u.Side == BattleSide.Right);

                // Integer division: a line of length 9 gives middle 4, so the enemy triggers the
                // message at position 4 or beyond.
                int middle = Game.Current.Simulation.LineController.Length / 2;
                if (enemyUnit != null && enemyUnit.Position >= middle)
                {
                    Game.Current.PauseSimulation();
                    TutorialMessage tutorialMessage = new TutorialMessage("tutor_1", 1, () =>
                    {
                        Game.Current.ResumeSimulation();
                        SpawnPeasantStep.ShowSpawnUnitFinger();
                        // The spawn handler is attached again here, so the player's next spawn
                        // stops the finger shown just above.
                        GameViewSignleton<BattleView>.Instance.PlayerHand.cardFactory.playerInput.OnUnitSpawned += OnInputExecuted;
                        GameViewSignleton<BattleView>.Instance.PlayerHand.cardFactory.playerInput.Active = true;
                        Singleton<TutorialVisualController>.Instance.ShowBannerMessage("tutor_2");
                    });
                    Singleton<TutorialVisualController>.Instance.ShowMessage(tutorialMessage);
                    _msgShown = true;
                }

                return false;
            }

            private void OnInputExecuted()
            {
                Singleton<TutorialVisualController>.Instance.StopMovingFinger();
                GameViewSignleton<BattleView>.Instance.PlayerHand.cardFactory.playerInput.OnUnitSpawned -= OnInputExecuted;
            }

            public override void OnStepFinish()
            {
            }
        }

        private class SpawnPeasantStep : TutorialStep
        {
            private bool _completed;

            public SpawnPeasantStep(TutorialSession session) : base(session)
            {
            }

            public override void OnStepStart()
            {
                ShowSpawnUnitFinger();
                GameViewSignleton<BattleView>.Instance.PlayerHand.cardFactory.playerInput.OnUnitSpawned += OnInputExecuted;
                GameViewSignleton<BattleView>.Instance.PlayerHand.cardFactory.playerInput.Active = true;
            }

            public static void ShowSpawnUnitFinger()
            {
                TutorialFingerAction action = new TutorialFingerAction();

                action.Destinations.Add(GameViewSignleton<BattleView>.Instance.PlayerHand.Cards[0].transform.position);
                action.Destinations.Add(GameViewSignleton<BattleView>.Instance.Lines.Find(l => l.PlayerCampView.Line.Index == 0).transform.position);
                Singleton<TutorialVisualController>.Instance.ShowMovingFinger(action);
            }

            private void OnInputExecuted()
            {
                Singleton<TutorialVisualController>.Instance.StopMovingFinger();
                InputSystem playerInput = GameViewSignleton<BattleView>.Instance.PlayerHand.cardFactory.playerInput;
                // Input goes off right after the first spawn, so the player can play only one card
                // until WaitForMilitiaStep turns it back on.
                playerInput.Active = false;
                // The enemy answer uses the hash of the first card in the right deck and is queued
                // on lane 0, the lane the finger pointed at.
                int unitId = Game.Current.Simulation.DeckController.RightDeck[0].Hash;
                Game.Current.Simulation.ScheduleInputWithDelay(new InputNode()
                {
                    Side = BattleSide.Right,
                    Id = unitId,
                    Type = InputType.Unit,
                    LineIndex = 0
                });
                _completed = true;
                GameViewSignleton<BattleView>.Instance.PlayerHand.cardFactory.playerInput.OnUnitSpawned -= OnInputExecuted;
            }

            public override bool IsCompleted() => _completed;

            public override void OnStepFinish()
            {
            }
        }
    }
}
