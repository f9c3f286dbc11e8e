/*
 * Moves queued units onto one side's lines, at most one per line per update, enforcing a spacing
 * rule and a delay after kills that covers every line of the side. TryToSpawnUnit only queues a
 * unit taken from a card; OnUpdate counts the delay down and then releases the head of each line's
 * queue when CanBeSpawned allows it.
 */
using System.Collections.Generic;
using LineWars.Model;
using UnityEngine;

namespace LineWars.Controller
{
    /// <summary>
    /// Manages spawn units processing using lines spawn queues and constraints
    /// </summary>
    public class SpawnController : SimulationListener
    {
        private readonly List<Line> _lines;
        private readonly int _redLineSize;
        private readonly BattleSide _side;
        /// <summary>
        /// Counts in the same units as FrameRate and drops by FrameRate each update before the
        /// queues are processed; with FrameRate 10 a value of 30 becomes 20 and then 10, blocking
        /// two updates, and spawning resumes on the third.
        /// </summary>
        private int _spawnDelayTimer;

        public SpawnController(Simulation simulation, int redLineSize, List<Line> lines, BattleSide side) : base(
            simulation)
        {
            _side = side;
            _redLineSize = redLineSize;
            _lines = lines;
            EventManager.OnUnitKilled += OnUnitKilled;
        }

        private void OnUnitKilled(Unit unit)
        {
            // A killed own unit still behind the spawn point blocks spawning for 30; any other
            // kill blocks it for 1 unless a longer block is running.
            if (unit.Side == _side && unit.Position < 0)
            {
                _spawnDelayTimer = 30;
            }
            else if (_spawnDelayTimer < 1)
            {
                _spawnDelayTimer = 1;
            }
        }

        /// <summary>
        /// Checks if line currently has a unit with the minimum distance constraint
        /// </summary>
        public bool CanBeSpawned(Line line)
        {
            if (_spawnDelayTimer > 0)
            {
                return false;
            }

            // The last alive unit is the rearmost, and a new unit waits until it has advanced to
            // position 0 or has died.
            var unitInFront = line.AliveUnits.Count > 0 ? line.AliveUnits[^1] : null;
            if (unitInFront != null)
            {
                return CanBeSpawnBehind(unitInFront);
            }

            return true;
        }

        protected override void OnUpdate(int frame)
        {
            if (_spawnDelayTimer > 0)
            {
                _spawnDelayTimer -= FrameRate;
            }

            ProcessSpawnQueue(_lines);
        }

        protected override void OnInputExecuted(InputNode input)
        {
        }

        private void ProcessSpawnQueue(List<Line> lines)
        {
            foreach (var line in lines)
            {
                if (line.SpawnQueue.Count > 0 && CanBeSpawned(line))
                {
                    SpawnNextUnit(line);
                }
            }
        }

        private void SpawnNextUnit(Line line)
        {
            var next = line.SpawnQueue.Dequeue();
            next.Alive = true;
            // Starting at minus its Size puts the unit behind the line start, so it counts as on
            // the red line and holds back the next spawn until it reaches 0.
            next.Position = -next.Size;
            next.Side = _side;
            next.InSpawnQueue = false;
            next.LineIndex = line.Index;
            line.AliveUnits.Add(next);
            Simulation.ActiveUnits.Add(next);
            EventManager.InvokeUnitSpawned(next, line);
        }

        private bool CanBeSpawnBehind(Unit unitInFront)
        {
            if (!unitInFront.Alive)
            {
                return true;
            }

            return unitInFront.Position >= 0;
        }

        public bool TryToSpawnUnit(Card card, Line line)
        {
            // A unit is taken from the card only while UnitsAvailable is positive; it stays queued
            // until spawning is allowed and is discarded if its lane is captured first.
            if (card.UnitsAvailable > 0)
            {
                var spawningUnit = card.PopUnit();
                line.SpawnQueue.Enqueue(spawningUnit);
                spawningUnit.InSpawnQueue = true;
                return true;
            }

            return false;
        }
    }
}
