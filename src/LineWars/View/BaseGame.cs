/*
 * Runs one battle session. The constructor wires the battle view, builds cards from both decks
 * into a new Simulation and subscribes to its events, and StartGame sets the session running.
 * Update is called every frame from outside; it advances in fixed steps of 1/60 second divided by
 * SimulationSpeed and calls OnStep, and with it Simulation.Update, on every FrameRate-th step.
 * Player input is scheduled with a delay but shown at once through OnVisualInputExecuted. Pausing,
 * resuming, ending and termination flip Running and call virtual hooks that subclasses fill in;
 * OnRestart is the only abstract one.
 */
using System;
using System.Collections.Generic;
using LineWars.Controller;
using LineWars.Controller.AI;
using LineWars.Model;
using LineWars.UI;
using LineWars.Utils;
using UnityEngine;
using Random = UnityEngine.Random;

namespace LineWars.View
{
    public abstract class BaseGame : IDisposable
    {
        public BattleSide PlayerSide { get; }
        public BattleSide OpponentSide { get; }
        public BattleSide WinnerSide { get; private set; }
        public bool GameIsOver { get; private set; }
        public Simulation Simulation { get; }
        public bool Running { get; private set; }
        /// <summary>
        /// Seconds until a delayed input runs, taken from the measured frame rate: 10 delay frames
        /// at FrameRate 2 with 60 frames per second gives 20 / 60 ≈ 0.33 s.
        /// </summary>
        public float InputDelay => (float) (Simulation.InputDelayFrameAmount * Simulation.FrameRate) / _framesPerSecond;

        public float SimulationSpeed
        {
            get => _simulationSpeed;
            // The sprite animator receives the value as given, while stepping uses at least 0.25,
            // so a speed of 0.1 still runs steps at quarter speed.
            set
            {
                SwiftSpriteAnimator.SpriteAnimatorManager.Speed = value;
                _simulationSpeed = Mathf.Max(value, 0.25f);
            }
        }


        /// <summary>
        /// At speed 2 a step lasts 1/120 s; at the 0.25 floor it lasts 1/15 s.
        /// </summary>
        private float StepDuration => (1f / 60f) / _simulationSpeed;

        private float _simulationSpeed = 1f;

        private float _lastStepTime;
        private float _timer;
        private int _frame;
        protected List<LineView> Lines { get; }
        private bool _fastForward;
        private int _prevFrame;
        /// <summary>
        /// Simulation frames per second, recomputed about once per second in Update; the
        /// constructor starts it at -1.
        /// </summary>
        private int _framesPerSecond;
        private static Action OnTimeSkipRunning;


        protected BaseGame(Deck leftSideDeck, Deck rightSideDeck, BattleSide playerSide, int randomSeed = 0,
            int linesAmount = 1, bool isPVE = false)
        {
            // A seed of 0 means none was given, and a random seed in 0..9999 is drawn instead.
            if (randomSeed == 0)
            {
                randomSeed = Random.Range(0, 10000);
            }

            PlayerSide = playerSide;
            OpponentSide = playerSide.Opposite();

            BattleView.Instance.SetActiveLinesAmount(linesAmount);
            Lines = new List<LineView>(linesAmount);
            BattleView.Instance.GetActiveLines(Lines);

            BattleView.Instance.Show();

            // Clears listeners left by any earlier session before this one subscribes EndSession
            // below.
            EventManager.RemoveAllListeners();

            ManaStarsSystem.Instance.ResetState();
            EnemyTurnsView.Instance.ResetState();
            CardViewFactory.Instance.HideAll();

            List<AbilityData> abilityData = new List<AbilityData>();

            foreach (var data in AbilityConfig.Values)
            {
                abilityData.Add(data.Data);
            }

            var simulationConfig = new SimulationConfig
            {
                LinesAmount = Lines.Count
            };

            List<Card> leftSide = new List<Card>();
            List<Card> rightSide = new List<Card>();
            int i = 0;

            // Card indices restart at 0 for each side and follow the slot order of the deck.
            foreach (var slot in leftSideDeck.Slots)
            {
                leftSide.Add(CardView.CreateCard(slot.UnitId, i++, BattleSide.Left, slot.Amount));
            }

            i = 0;

            foreach (var slot in rightSideDeck.Slots)
            {
                rightSide.Add(CardView.CreateCard(slot.UnitId, i++, BattleSide.Right, slot.Amount));
            }

            // The simulation must exist before SetUpLines, which reads its line controller.
            Simulation = new Simulation(simulationConfig, abilityData, leftSide, rightSide, randomSeed, isPVE);

            SetUpLines(Lines);

            EventManager.OnSessionEnded += EndSession;
            EventManager.InvokeSessionStarted();

            CanvasManager.Instance.GamePlayCanvas.enabled = true;

            Simulation.AbilityController.OnAbilityTriggered += OnAbilityTriggered;

            _framesPerSecond = -1;

            Simulation.OnInputExecuted += OnInputExecuted;
            Simulation.OnVisualInputExecuted += OnVisualInputExecuted;
        }

        public void StartGame()
        {
            _timer = 0;
            _frame = 0;
            Running = true;
            _lastStepTime = Time.time;
            OnGameStarted();
            BattleView.Instance.PlayerHand.Show();
        }

        public void Restart()
        {
            // Only stops stepping; what a restart does is left to OnRestart.
            Running = false;
            OnRestart();
        }

        public void ProcessUnitIconSuggestions(LineView lineView, CampView camp, CampView oppositeCamp)
        {
            OnUnitIconSuggestion(lineView, camp, oppositeCamp);
        }

        public void ProcessUnitQueueAmountChanged(Line line)
        {
            OnUnitQueueAmountChanged(line);
        }

        public void ProcessEnemyTurnsView(Unit unit, Line line)
        {
            // Only opponent units refresh the enemy-turns panel.
            if (unit.Side == OpponentSide)
            {
                OnEnemyTurnsProcessed(unit, line);
            }
        }

        public void ResumeSimulation()
        {
            Running = true;
            OnSimulationResumed();
        }

        public void TerminateGame()
        {
            OnGameTerminated();
        }

        public void PauseSimulation()
        {
            Running = false;
            OnSimulationPaused();
        }

        protected virtual void OnUnitQueueAmountChanged(Line line)
        {
            foreach (var view in Lines)
            {
                // Each line view receives its own player line, flagged true when it is the line
                // whose queue changed.
                var disable = view.PlayerCampView.Line == line;
                view.SetQueueAmount(view.PlayerCampView.Line, disable);
            }
        }

        protected virtual void OnGameStarted()
        {
        }

        protected virtual void OnEnemyTurnsProcessed(Unit unit, Line line)
        {
            EnemyTurnsView.Instance.UpdateCards();
        }

        public void EndSession(BattleSide winner)
        {
            // PauseSimulation runs OnSimulationPaused with GameIsOver already true but WinnerSide
            // not yet set; subclasses then react through OnSessionEnded.
            GameIsOver = true;

            PauseSimulation();

            WinnerSide = winner;

            OnSessionEnded(winner);
        }

        protected virtual void OnSessionEnded(BattleSide winner)
        {
        }

        protected virtual void OnInputExecuted(InputNode input)
        {
        }

        protected virtual void OnVisualInputExecuted(InputNode input)
        {
            // A spell plays a pooled view aimed at its ability's pivot unit, and a spell whose
            // config has no view pool shows nothing. A unit input starts its spawn animation in
            // the battle view.
            if (input.Type == InputType.Spell)
            {
                var spell = Simulation.SpellController.GetSpell(input.Id);
                var spellContainer = SpellConfig.Find(spell.Name);

                if (spellContainer.SpellViewPool != null)
                {
                    SpellView spellView = spellContainer.SpellViewPool.Pick();
                    // Resolves the pivot unit for this side and line before
                    // spell.Ability.PivotUnit is read.
                    Simulation.AbilityController.CheckAbilityPivotUnit(spell.Ability, input.Side, input.LineIndex);
                    var pivotUnit = spell.Ability.PivotUnit;
                    // Without a pivot unit the animation targets the world origin.
                    Vector2 unitPosition = Vector2.zero;

                    if (pivotUnit != null)
                    {
                        unitPosition = GetWorldPosition(pivotUnit);

                        if (spellView.DragEffect)
                        {
                            spellView.DragEffect.gameObject.SetActive(false);
                        }
                    }

                    spellView.StartSpellAnimation(unitPosition, spell, input);
                }
            }
            else if (input.Type == InputType.Unit)
            {
                BattleView.Instance.StartSpawn(input);
            }
        }

        protected virtual void OnAbilityTriggered(Ability ability, List<Unit> targets)
        {
        }

        protected virtual void OnStep()
        {
            Simulation.Update();
        }

        public virtual void ProcessPlayerInput(InputNode input)
        {
            // The simulation runs the input after the delay, while its visuals start immediately.
            Simulation.ScheduleInputWithDelay(input);
            Simulation.ExecuteVisualInput(input);
        }

        protected virtual void OnSimulationPaused()
        {
        }

        protected virtual void OnUnitIconSuggestion(LineView lineView, CampView camp, CampView oppositeCamp)
        {
            camp.HideSuggestion();

            // This camp's suggestion is hidden first. The counter unit for this camp is then shown
            // on the opposite camp, or the opposite camp's suggestion is hidden if there is no
            // counter.
            var unit = lineView.GetCounterUnit(camp);
            if (unit)
            {
                oppositeCamp.ShowSuggestionIcon(unit);
            }
            else
            {
                oppositeCamp.HideSuggestion();
            }
        }

        protected virtual void OnGameTerminated()
        {
            LoadingWindow.StartLoading(() => { Window.Show<StartSessionWindow>(); });
        }

        public LineView GetLine(int index)
        {
            // Linear search by the view's Index rather than its list position; returns null when
            // no line has that index.
            foreach (var view in Lines)
            {
                if (view.Index == index)
                {
                    return view;
                }
            }

            return null;
        }

        protected abstract void OnRestart();

        protected virtual void OnSimulationResumed()
        {
        }

        private void SetUpLines(List<LineView> lines)
        {
            for (var i = 0; i < lines.Count; i++)
            {
                // View line i is paired with line i of each side; the simulation has as many lines
                // as views because LinesAmount was set from Lines.Count.
                var leftLine = Simulation.LineController.LeftLines[i];
                var rightLine = Simulation.LineController.RightLines[i];

                // The player's line always goes first to SetUp, so the view shows the player at
                // its own camp whichever side they play.
                var playerLine = PlayerSide == BattleSide.Left ? leftLine : rightLine;
                var opponentLine = PlayerSide == BattleSide.Left ? rightLine : leftLine;

                lines[i].SetUp(playerLine, opponentLine);
            }
        }

        private Vector3 GetWorldPosition(Unit unit)
        {
            var line = GetLine(unit.LineIndex);

            // Opponent positions are mirrored along the line, so on a length of 100 a unit at 30
            // maps to 70. The range 0..LineLength is then remapped from the player spawn x to the
            // enemy spawn x.
            var position = unit.Side == Game.Current.OpponentSide
                ? Simulation.LineController.Length - unit.Position
                : unit.Position;

            var x = Helper.Remap(position, 0, Simulation.Config.LineLength, line.PlayerCampView.SpawnPoint.position.x,
                line.EnemyCampView.SpawnPoint.position.x);

            // The height is taken from the enemy spawn point.
            var y = line.EnemyCampView.SpawnPoint.position.y;
            return new Vector3(x, y, 0);
        }

        private void Step()
        {
            // Returns without counting the frame. Update still advances _lastStepTime, so a paused
            // game does not rush through missed steps on resume.
            if (!Running)
            {
                return;
            }

            // With FrameRate 3, OnStep runs on steps 0, 3, 6 and so on.
            if ((_frame % Simulation.Config.FrameRate) == 0)
            {
                OnStep();
            }

            _frame++;
        }

        public void Dispose()
        {
            // Removes the session-end and input handlers that the constructor added; Game.StartNew
            // calls this before replacing the game.
            EventManager.OnSessionEnded -= EndSession;
            Simulation.OnInputExecuted -= OnInputExecuted;
            Simulation.OnVisualInputExecuted -= OnVisualInputExecuted;
        }

        public void Update()
        {
            int batch = 1;

            // The one-second timer adds unscaled time multiplied by SimulationSpeed, so at speed 2
            // the frame rate is sampled every half second of real time.
            _timer += Time.unscaledDeltaTime * _simulationSpeed;

            if (_timer >= 1f && Simulation != null)
            {
                // 30 simulation frames in the window at FrameRate 2 gives 60.
                _framesPerSecond = (Simulation.Frame - _prevFrame) * Simulation.FrameRate;
                _prevFrame = Simulation.Frame;
                _timer = 0;
            }

            // Catches up on lost time: after a 50 ms hitch at speed 1 (16.7 ms steps), three steps
            // run in one call.
            while (Time.time - _lastStepTime >= StepDuration)
            {
                for (int i = 0; i < batch; i++)
                {
                    Step();
                }

                _lastStepTime += StepDuration;
            }
        }
    }
}
