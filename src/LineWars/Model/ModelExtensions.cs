/*
 * Helpers for battle sides and the archetype cycle. Archetypes form a loop in which Monster beats
 * Soldier, Mage beats Monster and Soldier beats Mage. Shooter is checked first in both strength
 * tests, so it is neither strong nor weak against anything.
 */
namespace LineWars.Model {

  public static class BattleSideExtensions {

    public static BattleSide Opposite(this BattleSide side) {
      // Left maps to Right, and any other value, Right included, maps to Left.
      return side == BattleSide.Left ? BattleSide.Right : BattleSide.Left;
    }

  }

  public static class UnitArchetypeExtensions {

    /// <summary>
    /// Return true if passed unit has weak against from this unit
    /// E.g. Soldier.IsStrongAgainst(Mage) is true
    /// </summary>
    public static bool IsStrongAgainst(this UnitArchetype thisArchetype, UnitArchetype archetype) {
      if (thisArchetype == UnitArchetype.Shooter) {
        return false;
      }

      if (thisArchetype == UnitArchetype.Monster && archetype == UnitArchetype.Soldier) {
        return true;
      }

      if (thisArchetype == UnitArchetype.Mage && archetype == UnitArchetype.Monster) {
        return true;
      }

      if (thisArchetype == UnitArchetype.Soldier && archetype == UnitArchetype.Mage) {
        return true;
      }

      return false;
    }

    /// <summary>
    /// Returns the archetype that beats this one: Soldier gives Monster, Monster gives Mage and
    /// Mage gives Soldier. Shooter gives Monster, and any other value falls back to Soldier.
    /// </summary>
    public static UnitArchetype GetCounter(this UnitArchetype thisArchetype) {
      if (thisArchetype == UnitArchetype.Shooter) {
        return UnitArchetype.Monster;
      }

      if (thisArchetype == UnitArchetype.Soldier) {
        return UnitArchetype.Monster;
      }

      if (thisArchetype == UnitArchetype.Monster) {
        return UnitArchetype.Mage;
      }

      if (thisArchetype == UnitArchetype.Mage) {
        return UnitArchetype.Soldier;
      }

      return UnitArchetype.Soldier;
    }

    /// <summary>
    /// Returns the archetype this one beats: Soldier gives Mage, Monster gives Soldier and Mage
    /// gives Monster. Shooter gives Mage, and any other value falls back to Soldier.
    /// </summary>
    public static UnitArchetype GetAntiCounter(this UnitArchetype thisArchetype) {
      if (thisArchetype == UnitArchetype.Shooter) {
        return UnitArchetype.Mage;
      }

      if (thisArchetype == UnitArchetype.Soldier) {
        return UnitArchetype.Mage;
      }

      if (thisArchetype == UnitArchetype.Monster) {
        return UnitArchetype.Soldier;
      }

      if (thisArchetype == UnitArchetype.Mage) {
        return UnitArchetype.Monster;
      }

      return UnitArchetype.Soldier;
    }

    /// <summary>
    /// Return true if passed unit has strong against from this unit
    /// E.g. Soldier.IsWeakAgainst(Monster) is true
    /// </summary>
    public static bool IsWeakAgainst(this UnitArchetype thisArchetype, UnitArchetype archetype) {
      if (thisArchetype == UnitArchetype.Shooter) {
        return false;
      }

      if (thisArchetype == UnitArchetype.Soldier && archetype == UnitArchetype.Monster) {
        return true;
      }

      if (thisArchetype == UnitArchetype.Monster && archetype == UnitArchetype.Mage) {
        return true;
      }

      if (thisArchetype == UnitArchetype.Mage && archetype == UnitArchetype.Soldier) {
        return true;
      }

      return false;
    }
  }

}
