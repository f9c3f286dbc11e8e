/*
 * Holds both sides' decks, looks cards up by the stable hash of their ID, and registers each
 * card's spell with the SpellController. It listens to unit kill, damage and line-occupied events
 * only to record the frame of a death, and on the following update checks whether a side has no
 * units left in its deck and none alive, which ends the battle for the other side. A line becoming
 * occupied also returns queued spawns on both sides of that lane to their cards.
 */
using System.Collections.Generic;
using LineWars.Model;
using LineWars.Utils;
using UnityEngine;

namespace LineWars.Controller
{
    public class DeckController : SimulationListener
    {
        public readonly List<Card> LeftDeck;
        public readonly List<Card> RightDeck;

        private readonly LineController _lineController;
        /// <summary>
        /// Keyed by card.ID.StableHash(); GetCard looks hashes up here.
        /// </summary>
        private readonly Dictionary<int, Card> _leftCardsDict;
        private readonly Dictionary<int, Card> _rightCardsDict;
        /// <summary>
        /// Frame of the latest recorded death; it starts at 0, so an update at frame 1 also runs a
        /// check.
        /// </summary>
        private int _unitDeathFrame;
        private SpellController _spellController;

        public DeckController(Simulation simulation, LineController lineController, IEnumerable<Card> leftDeck, IEnumerable<Card> rightDeck, SpellController spellController) : base(simulation)
        {
            _spellController = spellController;
            _lineController = lineController;
            LeftDeck = new List<Card>();
            RightDeck = new List<Card>();
            _leftCardsDict = new Dictionary<int, Card>();
            _rightCardsDict = new Dictionary<int, Card>();
            
            foreach (var card in leftDeck)
            {
                AddCard(card, BattleSide.Left);
            }
            
            foreach (var card in rightDeck)
            {
                AddCard(card, BattleSide.Right);
            }
            
            // Static events keep this instance subscribed until its handlers are removed, for
            // example by EventManager.RemoveAllListeners.
            EventManager.OnUnitKilled += OnUnitKilled;
            EventManager.OnUnitTookDamage += OnUnitTookDamage;
            EventManager.OnLineOccupied += OnLineOccupied;
        }

        public void AddCard(Card card, BattleSide side)
        {
            if (side == BattleSide.Left)
            {
                LeftDeck.Add(card);
                // Dictionary.Add throws ArgumentException when two cards on one side share the
                // same ID hash.
                _leftCardsDict.Add(card.ID.StableHash(), card);
            }
            else
            {
                RightDeck.Add(card);
                _rightCardsDict.Add(card.ID.StableHash(), card);
            }
            
            if(card.Spell != null)
                _spellController.AddSpell(card.Spell);
        }

        public int GetAvailableUnitAmount(BattleSide side)
        {
            var amount = 0;
            var deck = side == BattleSide.Left ? LeftDeck : RightDeck;
            foreach (var card in deck)
            {
                amount += card.UnitsAvailable;
            }

            return amount;
        }
        
        /// <summary>
        /// Returns the live list, so callers share later changes to the deck.
        /// </summary>
        public List<Card> GetDeck(BattleSide side)
        {
            return side == BattleSide.Left ? LeftDeck : RightDeck;
        }
        
        public Card GetCard(int hash, BattleSide side)
        {
            // The indexer throws KeyNotFoundException for a hash not in that side's deck.
            return side == BattleSide.Left ? _leftCardsDict[hash] : _rightCardsDict[hash];
        }
        
        private void OnUnitKilled(Unit unit)
        {
            _unitDeathFrame = Simulation.Frame;
        }

        /// <summary>
        /// A spell's damage kills without OnUnitKilled.
        /// </summary>
        private void OnUnitTookDamage(Unit unit)
        {
            if (!unit.Alive)
                _unitDeathFrame = Simulation.Frame;
        }

        /// <summary>
        /// Spawn queues on both sides of the lane go back to their cards once the lane becomes
        /// occupied. The capture also kills every unit on the lane.
        /// </summary>
        private void OnLineOccupied(Line line)
        {
            _unitDeathFrame = Simulation.Frame;
            // The opposite line's queue is emptied first, then the captured line's.
            ReturnUnitsFromQueueToDeck(line.OppositeLine);
            ReturnUnitsFromQueueToDeck(line);
        }

        private void ReturnUnitsFromQueueToDeck(Line line)
        {
            foreach (var unit in line.SpawnQueue)
            {
                var card = unit.ParentCard;
                // Each queued unit goes back to the card it came from.
                card.AddUnit(unit);
            }
            
            line.SpawnQueue.Clear();
        }

        private void CheckUnitsAvailable()
        {
            var playerUnitsAvailable = 0;
            foreach (var card in LeftDeck)
            {
                playerUnitsAvailable += card.UnitsAvailable;
            }
            
            var rightUnitsAvailable = 0;
            foreach (var card in RightDeck)
            {
                rightUnitsAvailable += card.UnitsAvailable;
            }

            // Only the left side's win is gated by CanBeOver.
            if (rightUnitsAvailable == 0 && _lineController.GetAliveUnitsCount(BattleSide.Right) == 0 &&
                Simulation.CanBeOver())
            {
                // With CanBeOver false the right side's defeat is not declared, and the check
                // waits for the next recorded death.
                Simulation.End(BattleSide.Left);
            }
            
            if (playerUnitsAvailable == 0 && _lineController.GetAliveUnitsCount(BattleSide.Left) == 0)
            {
                Simulation.End(BattleSide.Right);
            }
        }

        protected override void OnUpdate(int frame)
        {
            // A check runs once, on the update right after a death frame, so several deaths in one
            // frame give one check; a death at frame 120 is checked at frame 121.
            if (_unitDeathFrame == frame - 1)
                CheckUnitsAvailable();
        }

        protected override void OnInputExecuted(InputNode input)
        {
        }
    }
}
