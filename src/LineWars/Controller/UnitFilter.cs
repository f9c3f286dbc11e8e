/*
 * Base for the target filters: Filter asks the subclass's Fits about each unit and removes the
 * rejected ones from the caller's list in place.
 */
using System.Collections.Generic;
using LineWars.Model;

namespace LineWars.Controller
{
    public abstract class UnitFilter
    {
        protected abstract bool Fits(Ability ability, int lineIndex, Unit target);

        protected UnitFilter()
        {
        }

        public void Filter(Ability ability, int lineIndex, List<Unit> units)
        {
            for (int i = 0; i < units.Count; i++)
            {
                Unit unit = units[i];
                // Every flag is written before RemoveAll reads it, and it stays on the unit until
                // the next Filter call overwrites it.
                unit.FilterFlag = !Fits(ability, lineIndex, unit);
            }

            units.RemoveAll(u => u.FilterFlag);
        }
    }
}
