/*
 * A card filter that passes deck slots whose unit's config archetype equals the Archetype field,
 * and rejects slots with no unit id.
 */
namespace UI
{
    using LineWars.Model;
    using SwiftDeckBuilder;

    public class CardArchetypeFilter : CardFilter
    {
        public UnitArchetype Archetype;

        protected override bool Fits(object cardData)
        {
            // The cast expects DeckSlot data; any other type throws an InvalidCastException.
            var unitData = (DeckSlot)cardData;
            if (!string.IsNullOrEmpty(unitData.UnitId))
            {
                var unitConfig = BaseConfig<UnitsConfig, UnitContainer>.Find(unitData.UnitId);
                return unitConfig.Archetype == Archetype;
            }

            return false;
        }
    }
}
