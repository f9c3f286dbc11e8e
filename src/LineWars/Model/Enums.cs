/*
 * Small value sets for battle sides, units, abilities and their target filters. Each enum's first
 * member has the value 0, so an unset field of that type reads as that member: for example, an
 * unset Trigger is OnSpawn and an unset LineFilter is None.
 */
namespace LineWars.Model {

  /// <summary>
  /// Player and Ally are other names for Left, Enemy for Right.
  /// </summary>
  public enum BattleSide {
    Left,
    Right,
    /// <summary>
    /// Because these aliases share values with Left and Right, a switch can't have both Left and
    /// Player as cases, and ToString of such a value may give any of its names.
    /// </summary>
    Player = Left,
    Ally = Left,
    Enemy = Right
  }

  public enum UnitArchetype {
    Soldier,
    Shooter,
    Monster,
    Mage
  }

  public enum UnitSpeed {
    Zero,
    Slow,
    Normal,
    Fast
  }

  public enum InputType {
    Unit,
    Spell
  }

  public enum AbilityOrigin {
    Unit,
    Spell
  }

  public enum CastType {
    Instant,
    Aura
  }

  public enum LineFilter {
    None,
    CurrentLine,
    AllLines,
    OtherLines
  }

  public enum QueueFilter {
    None,
    First,
    Last,
    Neighbours,
    PositionInQueue,
    RadiusNeighbours
  }

  public enum DistanceFilter {
    None,
    BehindPivotUnit,
    InFrontOfPivotUnit,
    FromEnemyCamp,
    FromPlayerCamp,
    Radius
  }

  /// <summary>
  /// None is its only member, so every StatFilter value is None.
  /// </summary>
  public enum StatFilter {
    None
  }

  public enum ValueType {
    Flat,
    Percentage
  }

  public enum UnitStateFilter {
    None,
    Alive,
    Dead,
    Attacking,
    Moving,
    InQueue,
    OnRedLine,
    Shooting
  }

  public enum TargetStat {
    None,
    HP,
    MaxHP,
    MeleeDamage,
    RangeDamage,
    MeleeReloadTime,
    RangeReloadTime,
    Speed,
    Armor
  }

  public enum Trigger {
    OnSpawn,
    OnAttack,
    OnDeath
  }

  public enum SideFilter {
    All,
    Enemy,
    Ally,
    AllExceptOwner,
    AbilityOwner
  }

  public enum AbilityEffect {
    Boost,
    Reduce
  }

  public enum PivotUnit {
    Owner,
    FirstAlly,
    FirstEnemy
  }

  public enum StackType {
    NotStackable,
    Stackable
  }

}
