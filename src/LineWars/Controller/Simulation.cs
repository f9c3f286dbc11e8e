/*
 * Runs one deterministic match frame by frame: it builds the controllers, takes player inputs,
 * executes them when their frame comes and steps every registered listener. Controllers derived
 * from SimulationListener register themselves in their base constructor, so each frame updates
 * them in construction order; LineController moves units before the right and then the left
 * SpawnController drain spawn queues, and SpellController follows. Inputs arrive live through
 * ScheduleInputWithDelay and Update(), or are replayed from a SimulationRecord through
 * Update(record), and executed inputs are appended to Record in both cases. Scheduled actions run
 * when Frame advances to their frame, or at once if already due.
 */
using System;
using System.Collections.Generic;
using LineWars.Model;
using UnityEngine;

namespace LineWars.Controller
{
    /// <summary>
    /// A pooled callback that waits in the action queue until the simulation frame equals its
    /// Frame.
    /// </summary>
    public class SimulationAction
    {
        public int Frame;
        public BattleSide Side;
        public Action Action;
    }

    public class Simulation
    {
        public readonly SimulationRecord Record;
        public readonly LineController LineController;
        public readonly BattleController BattleController;
        public readonly DeckController DeckController;
        public readonly AbilityController AbilityController;
        public readonly SpellController SpellController;
        public readonly SimulationConfig Config;
        /// <summary>
        /// SpawnController appends each spawned unit here; SpellController charges mana from this
        /// list and passes it to abilities as their targets.
        /// </summary>
        public readonly List<Unit> ActiveUnits = new(100);
        private readonly Pool<SimulationAction> _actionsPool;
        private readonly List<SimulationListener> _simulationListeners = new List<SimulationListener>();
        private readonly Queue<SimulationAction> _actionQueue = new Queue<SimulationAction>(100);
        private readonly Queue<InputNode> _inputQueue = new Queue<InputNode>(100);
        private readonly SpawnController _leftSpawnController;
        private readonly SpawnController _rightSpawnController;
        private const int ACTION_POOL_SIZE = 100;
        private Func<bool> _canBeOver;

        public Simulation(SimulationConfig config, ICollection<AbilityData> abilities, ICollection<Card> leftSideCards, ICollection<Card> rightSideCards, int randomSeed,
            bool isPVE)
        {
            // Construction order sets dependencies and listener order: LineController needs
            // BattleController, the spawn controllers need its lines, and DeckController needs
            // SpellController.
            FrameRate = config.FrameRate;
            IsActive = true;
            BattleController = new BattleController(this, config.LineLength, ACTION_POOL_SIZE);
            LineController =
                new LineController(this, config.LinesAmount, config.LineLength, config.RedLineLength, BattleController, isPVE);
            _rightSpawnController = new SpawnController(this, config.RedLineLength, LineController.RightLines, BattleSide.Right);
            _leftSpawnController = new SpawnController(this, config.RedLineLength, LineController.LeftLines, BattleSide.Left);
            AbilityController = new AbilityController(this, LineController, abilities);
            SpellController = new SpellController(this, AbilityController);
            DeckController = new DeckController(this, LineController, leftSideCards, rightSideCards, SpellController);
            // Each slot stores a card's unit name and its UnitsAvailable at the start of the
            // match, for the record.
            var leftDeck = new Deck();
            var rightDeck = new Deck();
            foreach (var card in leftSideCards)
            {
                leftDeck.Slots.Add(new DeckSlot(card.UnitName, card.UnitsAvailable));
            }

            foreach (var card in rightSideCards)
            {
                rightDeck.Slots.Add(new DeckSlot(card.UnitName, card.UnitsAvailable));
            }

            // Random is seeded from randomSeed, and the same seed is stored in Record below.
            Random = new DeterministicRandom(randomSeed);
            Record = new SimulationRecord("New Record", config.RecordCapacity, config.LinesAmount, leftDeck, rightDeck,
                BattleSide.Left, randomSeed);
            Config = config;
            _actionsPool = new Pool<SimulationAction>(ACTION_POOL_SIZE);
        }

        public bool IsActive { get; set; }
        public short Frame { get; private set; }
        public short FrameRate { get; private set; }
        public DeterministicRandom Random { get; private set; }
        public int ScheduledInputsCount => _inputQueue.Count;
        /// <summary>
        /// Live inputs run this many frames after scheduling; an input queued on frame 120 is due
        /// on frame 130.
        /// </summary>
        public int InputDelayFrameAmount => 10;


        public void SetGameOverCondition(Func<bool> canBeOver)
        {
            _canBeOver = canBeOver;
        }

        /// <summary>
        /// Only the queue head is compared with Frame, and for equality, so actions must be queued
        /// in frame order for the current or a later frame; one due now runs before this method
        /// returns.
        /// </summary>
        public void ScheduleAction(Action action, int frame, BattleSide side)
        {
            var a = _actionsPool.Pick();
            a.Action = action;
            a.Frame = frame;
            a.Side = side;
            _actionQueue.Enqueue(a);
            ExecutePendingActions();
        }

        private void ExecutePendingActions()
        {
            while (_actionQueue.Count > 0 && _actionQueue.Peek().Frame == Frame)
            {
                var pending = _actionQueue.Dequeue();
                // The node goes back to the pool before its delegate runs, so a delegate that
                // schedules another action may be handed this same node.
                _actionsPool.Return(pending);
                pending.Action();
            }
        }

        public IEnumerable<InputNode> GetScheduledInputs(BattleSide side, InputType type)
        {
            foreach (var input in _inputQueue)
            {
                if (input.Side == side && input.Type == type)
                {
                    yield return input;
                }
            }
        }

        public int GetScheduledInputsCount(BattleSide side, InputType type)
        {
            var result = 0;
            foreach (var input in _inputQueue)
            {
                if (input.Side == side && input.Type == type)
                {
                    result++;
                }
            }

            return result;
        }

        public SpawnController GetSpawnController(BattleSide side)
        {
            return side == BattleSide.Left ? _leftSpawnController : _rightSpawnController;
        }

        public void AddListener(SimulationListener listener)
        {
            _simulationListeners.Add(listener);
        }

        /// <summary>
        /// With no condition set the match may always be over.
        /// </summary>
        public bool CanBeOver()
        {
            return _canBeOver == null || _canBeOver();
        }

        /// <summary>
        /// Only the first call has an effect: it deactivates the simulation, which makes both
        /// Update methods return at once, and raises the session-ended event a single time.
        /// </summary>
        public void End(BattleSide winner)
        {
            if (!IsActive)
            {
                return;
            }

            IsActive = false;
            EventManager.InvokeSessionEnded(winner);
        }

        public bool TryToExecuteInput(InputNode input)
        {
            // A unit input only moves a unit from the card into that side's spawn queue, where
            // SpawnController releases it later. On success the input fires OnInputExecuted,
            // reaches every listener and is appended to Record; a failed input leaves no trace,
            // and any other input type returns false.
            switch (input.Type)
            {
                case InputType.Unit:
                    bool spawned;
                    if (input.Side == BattleSide.Left)
                    {
                        spawned = _leftSpawnController.TryToSpawnUnit(
                            DeckController.GetCard(input.Id, input.Side),
                            LineController.LeftLines[input.LineIndex]);
                    }
                    else
                    {
                        spawned = _rightSpawnController.TryToSpawnUnit(
                            DeckController.GetCard(input.Id, input.Side),
                            LineController.RightLines[input.LineIndex]);
                    }

                    if (spawned)
                    {
                        OnInputExecuted?.Invoke(input);
                        foreach (var listener in _simulationListeners)
                        {
                            listener.Execute(input);
                        }

                        Record.Inputs.Add(input);
                    }

                    return spawned;
                case InputType.Spell:
                    var casted = SpellController.CastSpell(SpellController.GetSpell(input.Id),
                        LineController, input.Side, input.LineIndex);
                    if (casted)
                    {
                        OnInputExecuted?.Invoke(input);
                        foreach (var listener in _simulationListeners)
                        {
                            listener.Execute(input);
                        }

                        Record.Inputs.Add(input);
                    }

                    return casted;
            }

            return false;
        }

        /// <summary>
        /// Visual-only inputs change no game state: they are stamped with the current frame,
        /// recorded and passed to OnVisualInputExecuted.
        /// </summary>
        public void ExecuteVisualInput(InputNode input)
        {
            input.Frame = Frame;
            input.IsVisualOnly = true;
            Record.Inputs.Add(input);
            OnVisualInputExecuted?.Invoke(input);
        }

        public void ScheduleInputWithDelay(InputNode input)
        {
            input.IsVisualOnly = false;
            // The due frame is Frame plus a fixed delay, so inputs queued later never fall due
            // earlier, which Update needs because it inspects only the queue head.
            input.Frame = (short)(Frame + InputDelayFrameAmount);
            _inputQueue.Enqueue(input);
        }

        public bool IsScheduled(InputNode input)
        {
            foreach (var node in _inputQueue)
            {
                if (input == node)
                {
                    return true;
                }
            }

            return false;
        }

        public bool IsScheduled(int id, BattleSide side) {
            foreach (var node in _inputQueue) {
                if (node.Id == id && node.Side == side) {
                    return true;
                }
            }

            return false;
        }

        public event Action<InputNode> OnInputExecuted;
        public event Action<InputNode> OnVisualInputExecuted;

        /// <summary>
        /// Replay step: inputs are taken from record.NextInput while its Frame equals the current
        /// frame, with record.Inputs as the remaining queue, so NextInput must be set before the
        /// first call. When Inputs runs out the last NextInput stays but is not run again, because
        /// its frame has passed. Replayed inputs are also appended to this simulation's own Record.
        /// </summary>
        public void Update(SimulationRecord record)
        {
            if (!IsActive)
            {
                return;
            }

            while (record.NextInput.Frame == Frame)
            {
                if (record.NextInput.IsVisualOnly)
                {
                    ExecuteVisualInput(record.NextInput);
                }
                else
                {
                    TryToExecuteInput(record.NextInput);
                }

                if (record.Inputs.Count > 0)
                {
                    record.NextInput = record.Inputs[0];
                    record.Inputs.RemoveAt(0);
                }
                else
                {
                    break;
                }
            }

            foreach (var listener in _simulationListeners)
            {
                listener.Update();
            }

            Frame++;
            ExecutePendingActions();
        }

        /// <summary>
        /// Live step: due inputs run first, then the listeners, then Frame advances, FinalFrame
        /// records it, and actions due at the new frame run.
        /// </summary>
        public void Update()
        {
            if (!IsActive)
            {
                return;
            }

            while (_inputQueue.Count > 0 && _inputQueue.Peek().Frame == Frame)
            {
                TryToExecuteInput(_inputQueue.Dequeue());
            }

            foreach (var listener in _simulationListeners)
            {
                listener.Update();
            }

            Frame++;
            Record.FinalFrame = Frame;
            ExecutePendingActions();
        }
    }

    /// <summary>
    /// Base for per-frame controllers: the constructor caches FrameRate and registers the instance
    /// with the simulation, so a subclass gets OnUpdate every frame with the current frame number
    /// and OnInputExecuted for every successful input.
    /// </summary>
    public abstract class SimulationListener
    {
        protected readonly short FrameRate;

        protected Simulation Simulation { get; private set; }

        protected SimulationListener(Simulation simulation)
        {
            FrameRate = simulation.FrameRate;
            Simulation = simulation;
            simulation.AddListener(this);
        }

        public void Update()
        {
            OnUpdate(Simulation.Frame);
        }

        public void Execute(InputNode input)
        {
            OnInputExecuted(input);
        }

        protected abstract void OnUpdate(int frame);
        protected abstract void OnInputExecuted(InputNode input);
    }
}
