// CombatPair.cs
// Storing information about attack animation for a pair

namespace LineWars.Model {

  public class CombatPair {

    public Unit Attacker;
    public Unit Defender;

    public bool DamageDealt;
    public bool AttackStarted;

    public int AttackTimer;
    public int AttackDelayTimer;
    public int AfterCombatDelayTimer;

    public bool IsMelee;

    /// <summary>
    /// False if either side is missing or already dead.
    /// </summary>
    public bool CanCombat => Attacker != null && Defender != null && Attacker.Alive && Defender.Alive;
    /// <summary>
    /// Melee pairs read the attacker's melee stats and others its ranged stats. Reload time is the
    /// UnitStat's current Value, which abilities may have changed, not its Default.
    /// </summary>
    public int ReloadTime => IsMelee ? Attacker.MeleeDamage.ReloadTime.Value : Attacker.RangedDamage.ReloadTime.Value;
    public int AnimationDelay => IsMelee ? Attacker.MeleeDamage.AnimationDelay : Attacker.RangedDamage.AnimationDelay;
  }

}
