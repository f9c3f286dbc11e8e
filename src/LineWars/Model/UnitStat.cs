/*
 * Stat value with a fixed default that abilities raise or lower. Amounts are computed against
 * Default, so percentages scale from the base value. As a mutable struct, Apply and Remove change
 * only the variable they are called on.
 */
namespace LineWars.Model {

  using System;

  [Serializable]
  public struct UnitStat {
    public int Value;
    public readonly int Default;

    public UnitStat(int value) {
      Value = value;
      Default = value;
    }

    public void Reset() {
      Value = Default;
    }

    public void Remove(Ability ability)
    {
      // Non-stackable effects are undone by resetting to Default, which also discards any other
      // effect applied since.
      var value = ability.GetValue(Default);

      if (ability.Data.Effect == AbilityEffect.Boost) {
        // boost
        if (ability.Data.StackType == StackType.Stackable)
        {
          Value -= value;
        }
        else
        {
          Value = Default;
        }
      }
      else {
        // nerf
        if (ability.Data.StackType == StackType.Stackable) {
          Value += value;
        } else {
          Value = Default;
        }
      }
    }

    public void Apply(Ability ability) {
      var value = ability.GetValue(Default);

      if (ability.Data.Effect == AbilityEffect.Boost) {
        if (ability.Data.StackType == StackType.Stackable) {
          Value += value;
        } else {
          // A non-stackable boost raises Value to the amount only when that is higher: a flat 15
          // on a stat at 10 sets 15, and a later flat 12 leaves it at 15.
          if (Value < value) {
            Value = value;
          }
        }
      } else {
        if (ability.Data.StackType == StackType.Stackable) {
          // A stackable nerf never takes the value below 0.
          Value -= value;
          if (Value < 0) {
            Value = 0;
          }
        } else {
          // A non-stackable nerf lowers Value to the amount only when that is lower.
          if (Value > value) {
            Value = value;
          }
        }
      }
    }

    public override string ToString() {
      return Value.ToString();
    }
  }
}
