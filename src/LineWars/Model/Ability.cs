// Ability.cs
// Definition of abilities including DTO

namespace LineWars.Model {

  using System;

  // ---------------- CLASS ABILITY ----------------- //
  public class Ability {

    public AbilityOrigin Origin;
    public int OriginId;
    public BattleSide OwnerSide;
    public Unit Owner;
    public Unit PivotUnit;

    public int TriggerFrame;
    public int TriggeredAmount;
    public bool IsActive;
    public readonly AbilityData Data;

    /// <summary>
    /// Origin, pivot, trigger and activity fields keep their defaults here. Data cannot be
    /// reassigned after construction.
    /// </summary>
    public Ability(Unit unit, BattleSide ownerSide, AbilityData data) {
      Owner = unit;
      OwnerSide = ownerSide;
      Data = data;
    }

    /// <summary>
    /// A percentage Value scales max and is rounded to even by decimal Math.Round: 25% of 200 gives
    /// 50, and 25% of 10 is 2.5, which gives 2. A flat Value ignores max. With the default max of
    /// 1, any percentage of 50 or less yields 0.
    /// </summary>
    public int GetValue(int max=1) {
      return Data.ValueType == ValueType.Percentage ? (int)Math.Round(max * ((decimal) Data.Value / 100)) : 
        Data.Value;
    }
  }

  // ---------------- DATA TRANSFER OBJECT ------------------- //
  [Serializable]
  public class AbilityData {
    /// <summary>
    /// Serializable settings for an ability. Whether Value is a percent or a flat amount depends on
    /// ValueType, as GetValue shows.
    /// </summary>
    public int Chance;
    public int Duration;
    public string Name;
    public int Value;
    public int Distance;
    public int QueueValue;
    public int Cooldown;
    public int MaxTriggerAmount;
    public int MaxStackAmount;
    public CastType CastType;
    public LineFilter LineFilter;
    public QueueFilter QueueFilter;
    public DistanceFilter[] DistanceFilter;
    public StatFilter StatFilter;
    public ValueType ValueType;
    public UnitStateFilter[] UnitStateFilter;
    public TargetStat TargetStat;
    public Trigger Trigger;
    public SideFilter SideFilter;
    public AbilityEffect Effect;
    public PivotUnit PivotUnit;
    public StackType StackType;
  }

}
