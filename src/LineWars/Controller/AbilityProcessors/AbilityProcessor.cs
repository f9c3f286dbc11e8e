/*
 * The base for stat handlers that AbilityController calls to apply, refresh each frame and undo an
 * ability on one unit.
 */
using LineWars.Model;

namespace LineWars.Controller.AbilityProcessors
{
    public abstract class AbilityProcessor
    {
        public abstract bool Apply(Ability ability, Unit target);
        public abstract void UpdateAura(Ability ability, Unit target);
        public abstract void Remove(Ability ability, Unit target);
    }
}
