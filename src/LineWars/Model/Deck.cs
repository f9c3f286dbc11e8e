/*
 * Holds a deck as a list of unit-id slots with counts, which can be built from another deck, a
 * list of ids, cards or unit configs, and is serialized together with its slots. Each list
 * constructor merges repeated units into one slot and keeps slots in first-seen order. Callers
 * read Slots to create one card per slot, and the food cost is looked up per slot in the units
 * config.
 */
using System.Collections.Generic;
using LineWars.Configs;

namespace LineWars.Model
{
    [System.Serializable]
    public class Deck
    {
        public List<DeckSlot> Slots = new List<DeckSlot>();

        public Deck()
        {
        }

        public Deck(Deck source)
        {
            // Copies each slot into a new DeckSlot, so changing amounts in this deck leaves the
            // source deck's slots untouched.
            Slots = new List<DeckSlot>(source.Slots.Count);

            for (int i = 0; i < source.Slots.Count; i++)
            {
                Slots.Add(new DeckSlot(source.Slots[i].UnitId, source.Slots[i].Amount));
            }
        }

        public Deck(IEnumerable<string> units)
        {
            foreach (var unit in units)
            {
                // Linear search per unit, so the ids ["a", "b", "a"] give the slots a=2 and b=1.
                var slot = Slots.Find(c => c.UnitId == unit);
                if (slot != null)
                {
                    slot.Amount++;
                }
                else
                {
                    slot = new DeckSlot(unit, 1);
                    Slots.Add(slot);
                }
            }
        }

        public Deck(ICollection<Card> cards)
        {
            foreach (var card in cards)
            {
                var slot = Slots.Find(c => c.UnitId == card.UnitName);
                if (slot != null)
                {
                    slot.Amount++;
                }
                else
                {
                    // The first card of a unit seeds the slot with its UnitsAvailable, and each
                    // later card with the same UnitName adds only one.
                    slot = new DeckSlot(card.UnitName, card.UnitsAvailable);
                    Slots.Add(slot);
                }
            }
        }

        public Deck(ICollection<UnitContainer> units)
        {
            foreach (var unit in units)
            {
                var slot = Slots.Find(c => c.UnitId == unit.name);
                if (slot != null)
                {
                    slot.Amount++;
                }
                else
                {
                    // The first config of a unit seeds the amount with MaxUnitsPerCard, and
                    // repeats add one each.
                    slot = new DeckSlot(unit.name, unit.MaxUnitsPerCard);
                    Slots.Add(slot);
                }
            }
        }

        public void RemoveFirstCard()
        {
            // A first slot whose Amount is 0 is removed; otherwise only its amount drops, so a
            // slot holding 2 needs three calls to vanish.
            if (Slots.Count > 0)
            {
                if (Slots[0].Amount > 0)
                {
                    Slots[0].Amount--;
                }
                else
                {
                    Slots.RemoveAt(0);
                }
            }
        }

        public int GetFoodCost()
        {
            int cost = 0;

            foreach (var slot in Slots)
            {
                // Food per slot is the unit's FoodCost times Amount: a cost of 3 with 2 units adds
                // 6.
                cost += BaseConfig<UnitsConfig, UnitContainer>.Find(slot.UnitId).FoodCost * slot.Amount;
            }

            return cost;
        }

        public Deck Subtract(Deck deck)
        {
            foreach (var slot in Slots)
            {
                foreach (var otherSlot in deck.Slots)
                {
                    // Changes this deck in place and returns it. Slots already at 0 or below are
                    // skipped, and each matching slot of the other deck is subtracted, so 5 minus
                    // 2 leaves 3.
                    if (slot.Amount > 0 && slot.UnitId == otherSlot.UnitId)
                    {
                        slot.Amount -= otherSlot.Amount;
                    }
                }
            }

            return this;
        }
    }

    [System.Serializable]
    public class DeckSlot
    {
        public string UnitId;
        public int Amount;

        public DeckSlot(string unit, int amount)
        {
            Amount = amount;
            UnitId = unit;
        }
    }
}
