/*
 * Tutorial battle in which a reminder image is shown at battle start and a scripted step then
 * reinforces the enemy once it runs low. CustomStep spawns three units on the right side's active
 * lane. It holds the Mage card's mana at zero while a timer scaled by simulation speed runs down,
 * then casts the Mage spell. Shortly after, it freezes both the simulation and Unity time behind a
 * message. CustomStep reports completion only when no game exists.
 */
using System.Collections.Generic;
using LineWars.Model;
using LineWars.Utils;
using LineWars.View;

namespace LineWars.Meta
{
    public class Session11 : TutorialSession
    {
        protected override IEnumerable<TutorialStep> GetSteps()
        {
            yield return new ChoosingLevelStep(this);
            yield return new BattleStartStep(this, null, Singleton<TutorialVisualController>.Instance.ShowReminderImage, 0.5f);
            yield return new CustomStep(this);
        }

        private class CustomStep : TutorialStep
        {
            /// <summary>
            /// Counts simulation time, not real time: at SimulationSpeed 2 the 5 units drain in 2.5
            /// real seconds.
            /// </summary>
            private float _timer = 5;
            private bool _spawned;

            public CustomStep(TutorialSession session) : base(session)
            {
            }

            public override void OnStepStart()
            {
            }

            public override bool IsCompleted()
            {
                if (Game.Current == null)
                    return true;

                // Fires once the right side has 3 or fewer units left and has an active lane; with
                // none it tries again on the next poll.
                if (!_spawned && Game.Current.Simulation.DeckController.GetAvailableUnitAmount(BattleSide.Right) <= 3)
                {
                    int rightLineIndex = Game.Current.Simulation.LineController.GetActiveLineIndex(BattleSide.Right);
                    if (rightLineIndex < 0)
                        return false;
                    // Set before spawning, so the reinforcement block runs at most once however
                    // often IsCompleted is polled.
                    _spawned = true;

                    SpawnUnit("DonkeyRider", BattleSide.Right, rightLineIndex);
                    SpawnUnit("Bowman", BattleSide.Right, rightLineIndex);
                    SpawnUnit("Mage", BattleSide.Right, rightLineIndex);
                    Card card = Game.Current.Simulation.DeckController.GetDeck(BattleSide.Right).Find(c => c.UnitName == "Mage");
                    SwiftRoutine.WaitFor(() =>
                    {
                        // Runs on every evaluation of the wait condition and holds the Mage card's
                        // mana pool at zero until the scripted cast.
                        card.Spell.CurrentManaPool = 0;
                        if (Game.Current == null)
                            return true;

                        _timer -= UnityEngine.Time.deltaTime * Game.Current.SimulationSpeed;
                        // Both an expired timer and a living left-side unit on that lane index are
                        // needed; while that lane is empty the wait goes on past five seconds.
                        return _timer <= 0 &&
                               Game.Current.Simulation.LineController.GetLine((short)rightLineIndex, BattleSide.Left).AliveUnits.Count > 0;
                    }, () =>
                    {
                        if (Game.Current == null)
                            return;

                        CastSpell("Mage", BattleSide.Right, rightLineIndex);
                        SwiftRoutine.Schedule(() =>
                        {
                            TutorialMessage tutMsg = new TutorialMessage("tutor_21", 0, () =>
                            {
                                Game.Current.ResumeSimulation();
                                UnityEngine.Time.timeScale = 1;
                            });
                            Singleton<TutorialVisualController>.Instance.ShowMessage(tutMsg);
                            // Unity time and the simulation both stop after the message is shown;
                            // its close callback resumes the simulation and restores timeScale to
                            // 1.
                            UnityEngine.Time.timeScale = 0;
                            Game.Current.PauseSimulation();

                        }, 0.35f);
                    });
                }

                return false;
            }
        }
    }
}
