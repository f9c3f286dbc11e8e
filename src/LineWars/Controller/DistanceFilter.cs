/*
 * Decides whether a target unit lies within an ability's distance limits along a line of
 * _lineLength. Each limit is measured from the pivot unit or from either camp, and
 * UnitFilter.Filter calls Fits for every candidate and drops the ones that fail.
 */
using LineWars.Model;

namespace LineWars.Controller
{
    public class DistanceFilter : UnitFilter
    {
        /// <summary>
        /// Full line length, used to turn a position into a distance from the far end of the line.
        /// </summary>
        private readonly int _lineLength;

        public DistanceFilter(int lineLength)
        {
            _lineLength = lineLength;
        }

        protected override bool Fits(Ability ability, int lineIndex, Unit target)
        {
            // Every entry other than None overwrites result, so the last such entry decides; an
            // empty list, or one holding only None, leaves the target accepted.
            bool result = true;
            foreach (var filter in ability.Data.DistanceFilter)
            {
                if (filter == Model.DistanceFilter.None)
                {
                    continue;
                }

                if (filter == Model.DistanceFilter.BehindPivotUnit)
                {
                    if (ability.PivotUnit.Side == target.Side)
                    {
                        // Gap from the pivot's back edge to the target's front edge: pivot at 10
                        // with Extends 1 and target at 5 with Extends 1 give 10 - 1 - 6 = 3,
                        // accepted when Distance is at least 3.
                        result = ability.PivotUnit.Position - ability.PivotUnit.Extends - (target.Position + target.Extends) <= ability.Data.Distance;
                    }
                    else
                    {
                        result = _lineLength - ability.PivotUnit.Position + ability.PivotUnit.Extends - (target.Position + target.Extends) <= ability.Data.Distance;
                    }
                }
                else if (filter == Model.DistanceFilter.InFrontOfPivotUnit)
                {
                    if (ability.PivotUnit.Side == target.Side)
                    {
                        result = target.Position - target.Extends - (ability.PivotUnit.Position + ability.PivotUnit.Extends) <= ability.Data.Distance;
                    }
                    else
                    {
                        result = _lineLength - target.Position + target.Extends - (ability.PivotUnit.Position + ability.PivotUnit.Extends) <= ability.Data.Distance;
                    }
                }
                else if (filter == Model.DistanceFilter.FromEnemyCamp)
                {
                    // Measured from the far end of the line: _lineLength 100, Position 90 and
                    // Extends 2 give 12.
                    result = _lineLength - target.Position + target.Extends <= ability.Data.Distance;
                }
                else if (filter == Model.DistanceFilter.FromPlayerCamp)
                {
                    // Measured from the start of the line: Position 10 with Extends 2 gives 12.
                    result = target.Position + target.Extends <= ability.Data.Distance;
                }
                else if (filter == Model.DistanceFilter.Radius)
                {
                    // LineController computes the gap between both units' bounds, which is then
                    // compared with Distance.
                    int boundsDistance = LineController.GetBoundsDistance(ability.PivotUnit, target, _lineLength);
                    result = boundsDistance <= ability.Data.Distance;
                }
            }
            return result;
        }
    }
}
