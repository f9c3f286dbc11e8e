/*
 * Filters targets by their current state, such as alive, dead, attacking, moving, shooting, on the
 * red line or in the spawn queue, following the ability's UnitStateFilter list.
 */
using LineWars.Model;

namespace LineWars.Controller
{
    public class UnitStateFilter : UnitFilter
    {
        public UnitStateFilter()
        { }

        protected override bool Fits(Ability ability, int lineIndex, Unit target)
        {
            // Each entry replaces result and None resets it to true, so the last entry decides:
            // [Alive, None] accepts dead units too, and an empty list accepts every target.
            bool result = true;
            foreach (var stateFilter in ability.Data.UnitStateFilter)
            {
                if (stateFilter == Model.UnitStateFilter.None)
                {
                    result = true;
                    continue;
                }

                if (stateFilter == Model.UnitStateFilter.Alive)
                {
                    result = target.Alive;
                }
                else if (stateFilter == Model.UnitStateFilter.Dead)
                {
                    result = !target.Alive;
                }
                else if (stateFilter == Model.UnitStateFilter.Attacking)
                {
                    result = target.IsAttacking;
                }
                else if (stateFilter == Model.UnitStateFilter.Moving)
                {
                    // Any positive velocity counts as moving; zero or a negative value does not.
                    result = target.Velocity > 0;
                }
                else if (stateFilter == Model.UnitStateFilter.InQueue)
                {
                    result = target.InSpawnQueue;
                }
                else if (stateFilter == Model.UnitStateFilter.OnRedLine)
                {
                    result = target.IsOnRedLine;
                }
                else if (stateFilter == Model.UnitStateFilter.Shooting)
                {
                    // Shooting means attacking while not melee-only.
                    result = target.IsAttacking && !target.MeleeOnly;
                }

            }
            return result;
        }
    }
}
