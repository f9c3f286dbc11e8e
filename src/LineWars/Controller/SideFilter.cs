/*
 * Filters targets by side relative to the ability's OwnerSide, or by identity with the ability's
 * Owner; settings it does not handle accept every target.
 */
using LineWars.Model;

namespace LineWars.Controller
{
    public class SideFilter : UnitFilter
    {
        public SideFilter()
        {
        }

        protected override bool Fits(Ability ability, int lineIndex, Unit target)
        {
            if (ability.Data.SideFilter == Model.SideFilter.All)
            {
                return true;
            }

            if (ability.Data.SideFilter == Model.SideFilter.Enemy)
            {
                return ability.OwnerSide != target.Side;
            }

            if (ability.Data.SideFilter == Model.SideFilter.Ally)
            {
                return ability.OwnerSide == target.Side;
            }

            if (ability.Data.SideFilter == Model.SideFilter.AllExceptOwner)
            {
                // Without an Owner neither owner-based setting can exclude anything, so every
                // target passes here and in the next check.
                return ability.Owner == null || ability.Owner != target;
            }

            if (ability.Data.SideFilter == Model.SideFilter.AbilityOwner)
            {
                return ability.Owner == null || ability.Owner == target;
            }

            return true;
        }
    }
}
