/*
 * Filters targets by their PositionIndex: the first place, the last unit, a fixed slot from
 * QueueValue, or next to the pivot unit. Settings it does not handle accept every target.
 */
using LineWars.Model;
using System;

namespace LineWars.Controller
{
    public class QueueFilter : UnitFilter
    {
        public QueueFilter()
        {
        }

        protected override bool Fits(Ability ability, int lineIndex, Unit target)
        {
            Model.QueueFilter queueFilter = ability.Data.QueueFilter;
            if (queueFilter == Model.QueueFilter.None)
            {
                return true;
            }

            if (queueFilter == Model.QueueFilter.First)
            {
                return target.PositionIndex == 0;
            }

            if (queueFilter == Model.QueueFilter.Last)
            {
                return target.IsLast;
            }

            if (queueFilter == Model.QueueFilter.Neighbours)
            {
                // Only a gap of exactly one index passes, so the pivot itself and units two or
                // more places away are rejected.
                return Math.Abs(ability.PivotUnit.PositionIndex - target.PositionIndex) == 1;
            }

            if (queueFilter == Model.QueueFilter.PositionInQueue)
            {
                return ability.Data.QueueValue == target.PositionIndex;
            }

            if (queueFilter == Model.QueueFilter.RadiusNeighbours)
            {
                // The position gap must also stay within Distance: pivot at index 3 and position
                // 20, target at index 4 and position 26, with Distance 5, fails because 6 > 5.
                return Math.Abs(ability.PivotUnit.PositionIndex - target.PositionIndex) == 1
                    && !(Math.Abs(ability.PivotUnit.Position - target.Position) > ability.Data.Distance);
            }

            return true;
        }
    }
}
