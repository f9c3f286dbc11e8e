/*
 * Keeps or drops a target by its line index. None and AllLines accept every target, OtherLines
 * keeps targets on other lines, and any other setting keeps only targets on lineIndex.
 */
using LineWars.Model;

namespace LineWars.Controller
{
    public class LineFilter : UnitFilter
    {
        public LineFilter()
        {
        }

        protected override bool Fits(Ability ability, int lineIndex, Unit target)
        {
            if (ability.Data.LineFilter == Model.LineFilter.None)
            {
                return true;
            }

            if (ability.Data.LineFilter == Model.LineFilter.AllLines)
            {
                return true;
            }

            if (ability.Data.LineFilter == Model.LineFilter.OtherLines)
            {
                return target.LineIndex != lineIndex;
            }

            return target.LineIndex == lineIndex;
        }
    }
}
