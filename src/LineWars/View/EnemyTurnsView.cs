/*
 * Shows which opponent cards have units out, using a pool of six card views made once in Init.
 * ResetState hides them all between sessions. UpdateCards is called from BaseGame when an opponent
 * unit acts; it scans the opponent deck, counts that side's active units per card, shows each such
 * card with its capacity minus that count, and lines the shown cards up leftward.
 */
using System.Collections.Generic;
using LineWars.Model;
using UnityEngine;

namespace LineWars.View
{
    public class EnemyTurnsView : Singleton<EnemyTurnsView>
    {
        [SerializeField] private EnemyTurnCard _cardPrefab;

        private List<EnemyTurnCard> _pool;
        private const int POOL_SIZE = 6;
        private int _poolIndex;

        [SerializeField] private float _spacing = 1f;

        private readonly List<EnemyTurnCard> _activeCards = new List<EnemyTurnCard>(POOL_SIZE);

        public void Init()
        {
            _pool = new List<EnemyTurnCard>(POOL_SIZE);

            for (var i = 0; i < POOL_SIZE; i++)
            {
                var card = Instantiate(_cardPrefab);
                card.Init();
                card.transform.SetParent(transform);
                card.gameObject.SetActive(false);
                _pool.Add(card);
            }

            // Hides the prefab itself in case it is a scene object.
            _cardPrefab.gameObject.SetActive(false);
        }

        public void ResetState()
        {
            _activeCards.Clear();
            // Rewinds the pool index so the next session takes views from the start of the pool.
            _poolIndex = 0;

            foreach (var card in _pool)
            {
                card.Card = null;
                card.gameObject.SetActive(false);
            }
        }

        public void UpdateCards()
        {
            var side = Game.Current.OpponentSide;
            var deck = Game.Current.Simulation.DeckController.GetDeck(side);
            var activeUnits = Game.Current.Simulation.ActiveUnits;

            for (var j = 0; j < deck.Count; j++)
            {
                var card = deck[j];

                var builtUnit = 0;
                // Cards with every unit available are skipped. Once any unit is out, for example 2
                // active units on a card of capacity 3, the card shows 1.
                if (card.UnitsAvailable < card.Capacity)
                {
                    foreach (var unit in activeUnits)
                    {
                        // Units are matched to the card by reference.
                        if (unit.Side == side && unit.ParentCard == card)
                        {
                            builtUnit++;
                        }
                    }

                    // A card already shown is refreshed even when none of its units is left.
                    if (builtUnit > 0 || _activeCards.Exists(c => c.Card == card))
                    {
                        var enemyCard = GetCard(card);
                        enemyCard.gameObject.SetActive(true);
                        enemyCard.SetUp(card, card.Capacity - builtUnit);

                        // Keeps the order in which cards were first shown, which decides their
                        // position.
                        if (!_activeCards.Contains(enemyCard))
                        {
                            _activeCards.Add(enemyCard);
                        }
                    }
                }
            }

            SetLayout();
        }

        private EnemyTurnCard GetCard(Card card)
        {
            foreach (var active in _activeCards)
            {
                if (active.Card == card)
                {
                    return active;
                }
            }

            // A new card takes the next unused pool view; the index rewinds only in ResetState.
            return _pool[_poolIndex++];
        }

        private void SetLayout()
        {
            for (var i = 0; i < _activeCards.Count; i++)
            {
                var card = _activeCards[i];
                // Cards are laid out right to left from the panel origin, so with a spacing of 1
                // the third card sits at x = -2.
                card.transform.localPosition = new Vector3(-i * _spacing, 0f, 0f);
            }
        }
    }
}
