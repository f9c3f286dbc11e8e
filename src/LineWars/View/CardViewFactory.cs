/*
 * Creates pooled CardViews for a side's deck and keeps a Card-to-view map for lookups. Each view
 * is routed to the player or the enemy InputSystem by comparing the side with the game's player
 * side, and that input is then given the whole list. HideAll deactivates every pooled view and
 * clears the map, and it must run before views are created again for cards already mapped.
 */
using System.Collections.Generic;
using LineWars.Model;

using LineWars.Utils;

namespace LineWars.View
{
    public class CardViewFactory : Singleton<CardViewFactory>
    {
        public CardViewPool baseCardViewPool;
        public InputSystem playerInput;
        public InputSystem enemyInput;

        private readonly Dictionary<Card, CardView> _cardViewDict = new Dictionary<Card, CardView>(12);

        private void Awake()
        {
            baseCardViewPool.Init();
        }

        public List<CardView> GetCards(IList<Card> deck, BattleSide side)
        {
            // Each call returns a new list sized to the deck.
            return GetCards(deck, new List<CardView>(deck.Count), side);
        }

        public void HideAll()
        {
            foreach (var card in baseCardViewPool.Pool.Objects)
            {
                card.gameObject.SetActive(false);
            }

            _cardViewDict.Clear();
        }

        private List<CardView> GetCards(IList<Card> deck, List<CardView> cardsBuffer, BattleSide side)
        {
            cardsBuffer.Clear();
            foreach (var c in deck)
            {
                var unit = BaseConfig<UnitsConfig, UnitContainer>.Find(c.UnitName);
                var card = CreateCardView(c, unit, side);
                cardsBuffer.Add(card);
            }

            // The input receives the full list for its side after all views are set up.
            if (side == Game.Current.PlayerSide)
            {
                playerInput.SetUp(cardsBuffer);
            }
            else
            {
                enemyInput.SetUp(cardsBuffer);
            }
            return cardsBuffer;
        }

        private CardView CreateCardView(Card card, UnitContainer unit, BattleSide side)
        {
            var view = baseCardViewPool.Pick();
            view.SetUp(card, unit, side == Game.Current.PlayerSide ? playerInput : enemyInput);
            // Dictionary.Add throws if the card already has a view, so each card maps to one view
            // until HideAll.
            _cardViewDict.Add(card, view);
            return view;
        }

        public CardView GetCardView(Card card)
        {
            // Returns null for a card with no view.
            return _cardViewDict.ContainsKey(card) ? _cardViewDict[card] : null;
        }
    }
}
