/*
 * Builds and drives the visuals of one battle lane, which has a player camp, an enemy camp and a
 * bridge between them. SetUp must run first: it takes the input system and lane index, sets up
 * both camps and subscribes to the static EventManager events. From then on, spawn, kill and
 * occupy events create and place unit views, hide the bridge and refresh queue counts and
 * suggestion icons. Lane units are turned into world distances through the spacing of the two
 * spawn points. GetCounterUnit chooses which unit to suggest from a deck based on what is standing
 * in the lane.
 */
using System;
using System.Collections.Generic;
using LineWars.Controller;
using LineWars.Model;
using LineWars.Utils;
using UnityEngine;
using UnityEngine.EventSystems;

namespace LineWars.View
{
    /// <summary>
    /// Unity component that receives pointer clicks for a whole lane through IPointerClickHandler.
    /// </summary>
    public class LineView : MonoBehaviour, IPointerClickHandler
    {
        public CampView PlayerCampView;
        public GameObject Bridge;
        public CampView EnemyCampView;
        public GameObject HighlightObject;

        /// <summary>
        /// Distance between the two camps' spawn points, cached lazily by ToWorldUnits; zero means
        /// it has not been measured yet.
        /// </summary>
        private float _worldLength;

        /// <summary>
        /// Taken from the player line in SetUp, and compared with Line.Index so each view only
        /// places units that belong to its own lane.
        /// </summary>
        public int Index { get; private set; }

        private InputSystem _input;

        /// <summary>
        /// Both lines are expected to belong to the same lane. The bridge starts visible and both
        /// suggestion icons start hidden until events arrive.
        /// </summary>
        public void SetUp(Line playerLine, Line enemyLine)
        {
            _input = CardViewFactory.Instance.playerInput;
            Index = playerLine.Index;
            SetHighlighted(false);
            PlayerCampView.SetUp(playerLine);
            EnemyCampView.SetUp(enemyLine);
            EventManager.OnLineOccupied += OnLineOccupied;
            EventManager.OnUnitSpawned += OnUnitSpawned;
            EventManager.OnUnitKilled += OnUnitKilled;
            Bridge.gameObject.SetActive(true);
            PlayerCampView.HideSuggestion();
            EnemyCampView.HideSuggestion();
        }

        /// <summary>
        /// If either side of this lane becomes occupied, the bridge is hidden and that camp shows
        /// its occupied state. Lines from other lanes match neither camp and are ignored.
        /// </summary>
        private void OnLineOccupied(Line line)
        {
            if (line == EnemyCampView.Line)
            {
                Bridge.gameObject.SetActive(false);
                EnemyCampView.Occupy();
            }
            else if (line == PlayerCampView.Line)
            {
                Bridge.gameObject.SetActive(false);
                PlayerCampView.Occupy();
            }
        }

        /// <summary>
        /// Any kill refreshes the suggestion icons for the dead unit's side, even when the unit was
        /// on another lane.
        /// </summary>
        private void OnUnitKilled(Unit unit)
        {
            SetSuggestionIcons(unit.Side);
        }

        public CampView GetCamp(BattleSide side)
        {
            return side == Game.Current.PlayerSide ? PlayerCampView : EnemyCampView;
        }

        /// <summary>
        /// A lane counts as occupied as soon as either of its two lines is, and an occupied lane
        /// ignores clicks.
        /// </summary>
        public bool IsOccupied()
        {
            return EnemyCampView.Line.Occupied || PlayerCampView.Line.Occupied;
        }

        private void OnDrawGizmos()
        {
        }

        public void SetHighlighted(bool highlighted)
        {
            HighlightObject.SetActive(highlighted);
        }

        /// <summary>
        /// The spawn-point distance is measured on the first call only. If that distance really is
        /// zero, it is measured again on every call. Lane units from 0 to the configured LineLength
        /// are passed to Helper.Remap with a world range of 0 to that distance.
        /// </summary>
        public float ToWorldUnits(int lineUnits)
        {
            if (_worldLength == 0) {
                _worldLength = Mathf.Abs(EnemyCampView.SpawnPoint.position.x - PlayerCampView.SpawnPoint.position.x);
            }
            return Helper.Remap(lineUnits, 0, Game.Current.Simulation.Config.LineLength, 0, _worldLength);
        }

        /// <summary>
        /// Suggests a unit only when this camp has living units and the opposite camp has none
        /// alive and none queued. In every other case it returns null.
        /// </summary>
        public UnitContainer GetCounterUnit(CampView camp)
        {
            if (camp.Line.AliveUnits.Count == 0) return null;
            // The deck searched is the one belonging to this camp's own side.
            var deck = Game.Current.Simulation.DeckController.GetDeck(camp.Line.Side);
            var other = camp == PlayerCampView ? EnemyCampView : PlayerCampView;
            var unit = camp.Line.AliveUnits[0];
            if (other.Line.AliveUnits.Count > 0 || other.Line.SpawnQueue.Count > 0) return null;
            // The front unit is matched first. Shooters get no match from the helper, so while the
            // front unit is a Shooter the loop tries the following living units in order.
            var counter = GetCounterUnit(unit, deck);
            var i = 1;
            while (counter == null && unit.Archetype == UnitArchetype.Shooter && i < camp.Line.AliveUnits.Count)
            {
                counter = GetCounterUnit(camp.Line.AliveUnits[i++], deck);
            }

            // If nothing matched, it falls back to the first card in the deck that still has units
            // available. This can still be null.
            if (counter == null)
            {
                var card = deck.Find(c => c.UnitsAvailable > 0);
                if (card != null) counter = UnitsConfig.Find(card.UnitName);
            }
            return counter;
        }
        
        /// <summary>
        /// Returns the config of the first card in the deck whose source archetype matches a
        /// preference order. A Soldier prefers Soldier, then Mage, then Monster. A Monster prefers
        /// Mage, then Monster. Any other archetype gets null.
        /// </summary>
        private UnitContainer GetCounterUnit(Unit other, List<Card> deck)
        {
            if (other.Archetype == UnitArchetype.Soldier) {
                var card = deck.Find(c => c.SourceUnit.Archetype == UnitArchetype.Soldier);
                if (card != null) return UnitsConfig.Find(card.UnitName);
                card = deck.Find(c => c.SourceUnit.Archetype == UnitArchetype.Mage);
                if (card != null) return UnitsConfig.Find(card.UnitName);
            }
            if (other.Archetype == UnitArchetype.Monster) {
                var card = deck.Find(c => c.SourceUnit.Archetype == UnitArchetype.Mage);
                if (card != null) return UnitsConfig.Find(card.UnitName);
                card = deck.Find(c => c.SourceUnit.Archetype == UnitArchetype.Monster);
                if (card != null) return UnitsConfig.Find(card.UnitName);
            }
            if (other.Archetype == UnitArchetype.Soldier) {
                var card = deck.Find(c => c.SourceUnit.Archetype == UnitArchetype.Monster);
                if (card != null) return UnitsConfig.Find(card.UnitName);
                card = deck.Find(c => c.SourceUnit.Archetype == UnitArchetype.Soldier);
                if (card != null) return UnitsConfig.Find(card.UnitName);
            }
            return null;
        }

        /// <summary>
        /// The unit is placed just outside its camp's spawn point, shifted by its size in world
        /// units. It goes toward +x on the enemy camp and toward -x on the player camp, so larger
        /// units stand further back.
        /// </summary>
        public void PlaceUnitView(UnitView unitView, Line line)
        {
            if (Index != line.Index) return;
            var camp = line == EnemyCampView.Line ? EnemyCampView : PlayerCampView;
            camp.HideSuggestion();
            var spawnPoint = camp.SpawnPoint.position;
            if (camp == EnemyCampView)
                spawnPoint.x += ToWorldUnits(unitView.Unit.Size);
            else
                spawnPoint.x -= ToWorldUnits(unitView.Unit.Size);
            unitView.Place(spawnPoint);
            unitView.DebugSize = unitView.Unit.Size;
            unitView.Animator.PlayAnimation(unitView.IdleHash);
        }

        /// <summary>
        /// The camp is chosen by comparing the line's side with the player's side, not by comparing
        /// line references.
        /// </summary>
        public void StartSpawnAnimation(Line line)
        {
            var camp = line.Side == Game.Current.PlayerSide ? PlayerCampView : EnemyCampView;
            camp.PlaySummonAnimation();
        }



        /// <summary>
        /// Chooses the camp for the given side and its opposite, then hands both camps with this
        /// lane to the game, which decides what icons to show.
        /// </summary>
        public void SetSuggestionIcons(BattleSide side)
        {
            var camp = side == EnemyCampView.Line.Side ? EnemyCampView : PlayerCampView;
            var otherCamp = camp == PlayerCampView ? EnemyCampView : PlayerCampView;
            Game.Current.ProcessUnitIconSuggestions(this, camp, otherCamp);
        }

        /// <summary>
        /// The displayed count is the line's spawn queue, plus, when the flag is set, the
        /// simulation's scheduled unit inputs for that line's side. For example, 2 queued and 1
        /// scheduled shows 3. A line matching neither camp is ignored.
        /// </summary>
        public void SetQueueAmount(Line line, bool addValueFromInputQueue)
        {
            var value = addValueFromInputQueue
                ? Game.Current.Simulation.GetScheduledInputsCount(line.Side, InputType.Unit)
                : 0;
            if (line == PlayerCampView.Line)
            {
                PlayerCampView.SetQueueAmount(line.SpawnQueue.Count + value);
            }
            else if (line == EnemyCampView.Line)
            {
                EnemyCampView.SetQueueAmount(line.SpawnQueue.Count + value);
            }
        }

        /// <summary>
        /// No view is created for lines from other lanes or for a line that is already occupied.
        /// </summary>
        private void OnUnitSpawned(Unit unit, Line line)
        {
            if (line != EnemyCampView.Line && line != PlayerCampView.Line) return;
            if (line.Occupied) return;
            var config = UnitsConfig.Find(unit.Name);
            var view = config.CreateUnitView();
            view.SetVisuals(unit);
            // The view is placed before it is wired to the unit's events and registered with
            // BattleView. After that the game is told the queue changed and the enemy-turn view is
            // updated, and finally the suggestions for that side are refreshed.
            PlaceUnitView(view, line);
            view.ListenToUnitEvents(unit);
            view.SetLine(this);
            GameViewSignleton<BattleView>.Instance.AddUnitView(unit, view);
            Game.Current.ProcessUnitQueueAmountChanged(line);
            Game.Current.ProcessEnemyTurnsView(unit, line);
            SetSuggestionIcons(line.Side);
        }

        public void OnPointerClick(PointerEventData eventData)
        {
            if (IsOccupied()) return;
            _input.ClickLine(this);
        }
    }
}
