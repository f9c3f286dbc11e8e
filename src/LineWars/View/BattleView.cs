/*
 * Presents the battle: it tracks which UnitView belongs to each simulation Unit, shows or hides
 * line views, and turns card plays into simulation inputs. Reset and hide both deactivate every
 * tracked unit view. Reset also empties the map and subscribes to unit deaths, so a killed unit's
 * view plays its death. A spawn request starts a line's spawn animation only when that line's
 * queue is empty and its side may spawn there.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using LineWars.Controller;
using LineWars.Model;
using LineWars.Utils;
using UnityEngine;

namespace LineWars.View
{
    public class BattleView : GameViewSignleton<BattleView>
    {
        /// <summary>
        /// Maps simulation units to their views; AddUnitView throws for a unit already present, and
        /// GetUnitView returns null for an unknown unit.
        /// </summary>
        readonly Dictionary<Unit, UnitView> _unitViewDict = new Dictionary<Unit, UnitView>();

        public List<LineView> Lines;

        public PlayerHandView PlayerHand;
        public PlayerHandView EnemyHand;


        protected override void OnResetState()
        {
            foreach (var unitView in _unitViewDict)
                unitView.Value.gameObject.SetActive(false);

            EnemyHand.gameObject.SetActive(false);
            _unitViewDict.Clear();

            EventManager.OnUnitKilled += OnUnitKilled;
        }

        void OnUnitKilled(Unit unit)
        {
            // Uses the indexer, so a killed unit with no registered view throws
            // KeyNotFoundException.
            var unitView = _unitViewDict[unit];
            unitView.Die();
        }

        public UnitView GetUnitView(Unit unit)
        {
            return _unitViewDict.ContainsKey(unit) ? _unitViewDict[unit] : null;
        }

        public void AddUnitView(Unit unit, UnitView view)
        {
            _unitViewDict.Add(unit, view);
        }

        protected override void OnHide()
        {
            foreach (var unitView in _unitViewDict)
                unitView.Value.gameObject.SetActive(false);
        }

        public void SetActiveLinesAmount(int amount)
        {
            for (int i = 0; i < Lines.Count; i++)
            {
                if (i >= amount)
                {
                    Lines[i].gameObject.SetActive(false);
                    continue;
                }

                Lines[i].gameObject.SetActive(true);
            }
        }

        /// <summary>
        /// Appends to the caller's list without clearing it, and tests activeSelf, so a line counts
        /// as active by its own flag even under an inactive parent.
        /// </summary>
        public void GetActiveLines(List<LineView> linesList)
        {
            for (int i = 0; i < Lines.Count; i++)
            {
                if (Lines[i].gameObject.activeSelf)
                {
                    linesList.Add(Lines[i]);
                }
            }
        }

        public void SnapAllUnitsToTargetPositions()
        {
            foreach (var view in _unitViewDict)
            {
                view.Value.SnapToTargetPosition();
            }
        }

        public void StartSpawn(InputNode input)
        {
            var line = Game.Current.Simulation.LineController.GetLine(input.LineIndex, input.Side);

            // While units are already queued on the line, no new animation is started here.
            if (line.SpawnQueue.Count == 0 && Game.Current.Simulation.GetSpawnController(input.Side).CanBeSpawned(line))
            {
                Game.Current.GetLine(input.LineIndex).StartSpawnAnimation(line);
            }
        }

        protected override void OnShow()
        {
            // Base show runs first; then both hands are hidden, and every camp's suggestion, queue
            // counter and line highlight is reset.
            base.OnShow();
            PlayerHand.gameObject.SetActive(false);
            EnemyHand.gameObject.SetActive(false);

            foreach (var view in Lines)
            {
                view.EnemyCampView.HideSuggestion();
                view.PlayerCampView.HideSuggestion();
                view.PlayerCampView.SetQueueAmount(0);
                view.EnemyCampView.SetQueueAmount(0);
                view.SetHighlighted(false);
            }
        }

        public void SpawnUnit(Card card, LineView line, BattleSide side)
        {
            // Id carries the card's hash, and the line index comes from the player camp's line,
            // narrowed to short; the side comes from the caller, so either side can use this call.
            var input = new InputNode()
            {
                Id = card.Hash,
                LineIndex = (short)line.PlayerCampView.Line.Index,
                IsVisualOnly = false,
                Side = side,
                Type = InputType.Unit
            };
            Game.Current.ProcessPlayerInput(input);
            // Reports a queue change for the player camp's line right after the input is
            // submitted.
            Game.Current.ProcessUnitQueueAmountChanged(line.PlayerCampView.Line);
        }
    }
}
