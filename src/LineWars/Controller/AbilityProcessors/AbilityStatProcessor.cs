/*
 * Applies and undoes an ability's effect on one unit's stat, chosen by the config's TargetStat. HP
 * changes current health: Reduce deals damage through TakeDamage and raises the took-damage event,
 * and any other Effect adds to CurrentHp. MaxHP raises the maximum. MeleeReloadTime and Armor hand
 * the ability itself to the stat object. Amounts come from ability.GetValue with the unit's MaxHp
 * as the base, and Remove makes the opposite change for each of these stats. Apply returns true
 * for HP, MaxHP, MeleeReloadTime and Armor.
 */
using System;
using LineWars.Model;
using UnityEngine;

namespace LineWars.Controller.AbilityProcessors
{
    public class AbilityStatProcessor : AbilityProcessor
    {
        public override bool Apply(Ability ability, Unit target)
        {
            // None means the ability has no stat effect, so nothing changes and Apply returns
            // false.
            if (ability.Data.TargetStat == TargetStat.None)
            {
                return false;
            }

            if (ability.Data.TargetStat == TargetStat.HP)
            {
                if (ability.Data.Effect == AbilityEffect.Reduce)
                {
                    // The amount is computed by GetValue from MaxHp, so any value taken as a share
                    // of the base is measured against maximum health, not current health.
                    target.TakeDamage(ability.GetValue(target.MaxHp));
                    EventManager.InvokeUnitTookDamage(target);
                }
                else
                {
                    // This path adds to CurrentHp directly and raises no event.
                    target.CurrentHp += ability.GetValue(target.MaxHp);
                }

                return true;
            }
            else if (ability.Data.TargetStat == TargetStat.MaxHP)
            {
                // GetValue sees MaxHp before the increase; Remove's MaxHP branch recovers that
                // same base to take back the same amount.
                target.MaxHp += ability.GetValue(target.MaxHp);
                return true;
            }
            else if (ability.Data.TargetStat == TargetStat.MeleeDamage)
            {
                Debug.LogError(ability.Data.TargetStat + " not implemented");
                return false;
            }
            else if (ability.Data.TargetStat == TargetStat.RangeDamage)
            {
                Debug.LogError(ability.Data.TargetStat + " not implemented");
                return false;
            }
            else if (ability.Data.TargetStat == TargetStat.RangeReloadTime)
            {
                Debug.LogError(ability.Data.TargetStat + " not implemented");
                return false;
            }
            else if (ability.Data.TargetStat == TargetStat.Speed)
            {
                Debug.LogError(ability.Data.TargetStat + " not implemented");
                return false;
            }
            else if (ability.Data.TargetStat == TargetStat.MeleeReloadTime)
            {
                Debug.Log("before: " + target.MeleeDamage.ReloadTime.Value);
                // The reload-time stat receives the ability itself; the surrounding logs show its
                // value before and after.
                target.MeleeDamage.ReloadTime.Apply(ability);
                Debug.Log("after: " + target.MeleeDamage.ReloadTime.Value);
                return true;
            }
            else if (ability.Data.TargetStat == TargetStat.Armor)
            {
                // Armor receives the ability here and is given the same ability again in Remove.
                target.Armor.Apply(ability);
                return true;
            }

            return false;
        }

        public override void UpdateAura(Ability ability, Unit target)
        {
            if (ability.Data.TargetStat == TargetStat.None)
            {
                return;
            }
        }

        public override void Remove(Ability ability, Unit target)
        {
            if (ability.Data.TargetStat == TargetStat.None)
            {
                return;
            }

            // A Reduce ability gives back the amount it took, and any other effect takes back what
            // it added. The amount is recomputed from the current MaxHp, so it matches Apply's
            // amount only if MaxHp is unchanged since then.
            if (ability.Data.TargetStat == TargetStat.HP)
            {
                if (ability.Data.Effect == AbilityEffect.Reduce)
                {
                    target.CurrentHp += ability.GetValue(target.MaxHp);
                }
                else
                {
                    target.CurrentHp -= ability.GetValue(target.MaxHp);
                }
            }
            else if (ability.Data.TargetStat == TargetStat.MaxHP)
            {
                // The percentage base is the MaxHp before the bonus. Example: 10% of 100 adds 10,
                // and 110 * 100 / 110 gives back the base 100, so 10 is removed.
                target.MaxHp -= ability.GetValue((int)Math.Round(target.MaxHp * 100m / (100 + ability.Data.Value)));
            }
            else if (ability.Data.TargetStat == TargetStat.MeleeDamage)
            {
                Debug.LogError(ability.Data.TargetStat + " not implemented");
            }
            else if (ability.Data.TargetStat == TargetStat.RangeDamage)
            {
                Debug.LogError(ability.Data.TargetStat + " not implemented");
            }
            else if (ability.Data.TargetStat == TargetStat.RangeReloadTime)
            {
                Debug.LogError(ability.Data.TargetStat + " not implemented");
            }
            else if (ability.Data.TargetStat == TargetStat.Speed)
            {
                Debug.LogError(ability.Data.TargetStat + " not implemented");
            }
            else if (ability.Data.TargetStat == TargetStat.MeleeReloadTime)
            {
                Debug.Log("before: " + target.MeleeDamage.ReloadTime.Value);
                // The same ability object that Apply passed in is handed to the stat's Remove.
                target.MeleeDamage.ReloadTime.Remove(ability);
                Debug.Log("after: " + target.MeleeDamage.ReloadTime.Value);
            }
            else if (ability.Data.TargetStat == TargetStat.Armor)
            {
                target.Armor.Remove(ability);
            }
        }
    }
}
