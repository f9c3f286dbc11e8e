/*
 * Mutable battle unit: stats, line position, combat and mana state, plus events that let listeners
 * follow it. Most action methods only raise their event. TakeDamage applies armor, and the
 * CurrentHp setter clamps HP and raises OnDeath once, when HP first reaches zero. Copy builds a
 * new unit from part of its fields.
 */
namespace LineWars.Model {

  using System;
  using System.Collections.Generic;
  using Controller;

  [Serializable]
  public class Unit {

    public int ManaEmitRate;
    public int ManaEmitAmount;
    public int ManaStarFlyTime;

    public bool StarIsFlying;
    public int ManaStarCurrentTime;
    public int LastManaEmitFrame;

    public event Action<CombatPair> OnAttackStarted;
    public event Action<Projectile> OnProjectileProcess;
    public event Action OnTookDamage;
    public event Action<bool> OnDealDamage;
    public event Action<int> OnManaEmitted;
    public event Action OnCurrentHPChanged;
    public event Action OnSpellCasted;
    public event Action<Ability> OnAbilityApplied;
    public event Action<Ability> OnAbilityRemoved;
    public event Action<UnitSpeed, UnitSpeed> OnSpeedChanged;
    public event Action OnDeath;
    public event Action<Projectile> OnProjectileShot;
    
    public void StartAttack(CombatPair pair)
    {
      OnAttackStarted?.Invoke(pair);
    }

    public void EmitMana()
    {
      OnManaEmitted?.Invoke(ManaEmitAmount);
    }

    /// <summary>
    /// Armor is a percent cut rounded to even: 10 damage at armor 25 loses 2.5, which rounds to 2,
    /// leaving 8. A hit that drops to exactly 0 still deals 1, as with 1 damage at armor 60.
    /// </summary>
    public void TakeDamage(int dmg)
    {
      if (Armor.Value > 0) {
        dmg -= (int)Math.Round(dmg * ((decimal) Armor.Value / 100));
      }

      if (dmg == 0) {
        dmg = 1;
      }
      CurrentHp -= dmg;
      OnTookDamage?.Invoke();
    }

    public void ApplyAbility(Ability ability)
    {
      AffectedAbilities.Add(ability);
      OnAbilityApplied?.Invoke(ability);
    }

    public void RemoveAbility(Ability ability)
    {
      AffectedAbilities.Remove(ability);
      OnAbilityRemoved?.Invoke(ability);
    }

    public void DealDamage(bool isMelee) {
      OnDealDamage?.Invoke(isMelee);
    }

    public void ShootProjectile(Projectile projectile) {
      OnProjectileShot?.Invoke(projectile);
    }

    public void ProcessProjectile(Projectile p) {
      OnProjectileProcess?.Invoke(p);
    }

    /// <summary>
    /// Half the size by integer division: a size of 5 gives 2.
    /// </summary>
    public int Extends => Size / 2;
    public bool MeleeOnly => RangeDistance == 0;

    /// <summary>
    /// OnSpeedChanged receives the old and new speed and fires only on a real change. The field is
    /// written afterwards, so handlers still read the old value from CurrentSpeed.
    /// </summary>
    public UnitSpeed CurrentSpeed {
      get => _currentSpeed;
      set {
        if (value != _currentSpeed) {
          OnSpeedChanged?.Invoke(_currentSpeed, value);
        }

        _currentSpeed = value;
      }
    }

    public int GetRelativePosition(int lineLength) {
      // Right-side positions are mirrored into the left side's frame: line length 10000 and
      // position 3000 give 7000. Left-side positions pass unchanged.
      return Side == BattleSide.Right ? lineLength - Position : Position;
    }

    public int MaxHp;


    private int _currentHP;
    private UnitSpeed _currentSpeed = UnitSpeed.Zero;

    /// <summary>
    /// Clamps to the range 0 to MaxHp, so MaxHp must be set first; on a fresh unit it is 0 and any
    /// HP clamps to 0. Reaching 0 while Alive clears IsAttacking, marks the unit dead and raises
    /// OnDeath once. OnCurrentHPChanged fires on every set.
    /// </summary>
    public int CurrentHp {
      get => _currentHP;
      set {
       
        if (value > MaxHp) {
          value = MaxHp;
        }

        if (value < 0) {
          value = 0;
        }

        _currentHP = value;

        if (_currentHP == 0 && Alive) {
          IsAttacking = false;
          Alive = false;
          OnDeath?.Invoke();
        }

        OnCurrentHPChanged?.Invoke();
      }
    }

    public UnitStat Armor;
    public bool FilterFlag;
    public int RangeDistance;
    public int RangeStopDistance;
    public UnitStat Speed;
    public int Size;
    public int Velocity;
    public string Name;
    public string Rarity;
    public bool Alive;
    public bool IsAttacking;
    public int Position;
    public int PreviousPosition;
    public int ProjectileSpeed;
    public int LineIndex;
    public bool InSpawnQueue;
    public bool IsOnRedLine;
    public BattleSide Side;
    /// <summary>
    /// Abilities now affecting this unit, kept by ApplyAbility and RemoveAbility. Remove drops only
    /// the first matching entry.
    /// </summary>
    public readonly List<Ability> AffectedAbilities = new List<Ability>(10);
    public DamageStats MeleeDamage;
    public DamageStats RangedDamage;

    public int PositionIndex;
    public bool IsFirst;
    public int DistanceToUnitInFront;
    public int DistanceToUnitBehind;
    public bool IsLast;

    public int FoodCost;
    public UnitArchetype Archetype;
    public Race Race;
    public Ability Ability;
    public Card ParentCard;
    public int SpellCastFrame;

    public Unit Copy()
    {
      // Initializer order matters: MaxHp comes before CurrentHp so HP is not clamped to 0, and
      // Alive comes after, so copying a unit at 0 HP raises no OnDeath. DamageStats, Race, Ability
      // and ParentCard are shared references, and UnitStats are copied as structs. Affected
      // abilities, line state and event handlers are not carried over.
      return new Unit
      {
        MaxHp = MaxHp,
        CurrentHp = CurrentHp,
        Size = Size,
        MeleeDamage = MeleeDamage,
        RangedDamage = RangedDamage,
        Archetype = Archetype,
        Speed = Speed,
        Name = Name,
        Side = Side,
        ProjectileSpeed = ProjectileSpeed,
        Alive = Alive,
        ParentCard = ParentCard,
        Rarity = Rarity,
        Position = Position,
        Race = Race,
        RangeDistance = RangeDistance,
        RangeStopDistance = RangeStopDistance,
        Ability = Ability,
        ManaEmitAmount = ManaEmitAmount,
        ManaEmitRate = ManaEmitRate,
        LastManaEmitFrame = LastManaEmitFrame,
        ManaStarFlyTime = ManaStarFlyTime,
        Armor = Armor
      };
    }
  }

}
