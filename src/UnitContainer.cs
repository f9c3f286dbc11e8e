/*
 * Unit asset that holds a unit's stats, texts and view references and turns them into runtime
 * objects. CreateUnitView takes a view from the pool and attaches the projectile pool. GetUnit
 * builds a new Unit at full health from the stored values. UnitsConfig overwrites most of these
 * fields when the spreadsheet is synced.
 */
using LineWars.Model;
using LineWars.View;
using UnityEngine;

[CreateAssetMenu(menuName = "Containers/Unit Container")]
public class UnitContainer : ScriptableObject
{
    public DamageStats MeleeDamage;
    public DamageStats RangedDamage;
    
    public int MaxHp = 200;
    public int Speed = 30;
    public int RangeDistance;
    public int RangeStopDistance;
    [Tooltip("Time between dealing damage/shooting projectile and start of next attack animation")]
    public int ProjectileSpeed = 50;
    public string Rarity = "Common";
    public int ManaEmitAmount = 1;
    public int ManaEmitRate = 60;
    public int ManaStarFlyTime = 30;
    public int FoodCost = 3;
    public int Size = 500;
    /// <summary>
    /// UnitsConfig.GetAllUnitsDeck uses this as each unit's slot amount.
    /// </summary>
    public int MaxUnitsPerCard = 5;

    [Tooltip("Time between animation attack animation start and dealing damage/shooting projectile.")]
    public string Ability;

    public string FullDesc = "Ludum possum";
    public string ShortDesc = "Splash Damage";
    public SpellContainer Spell;
    public RaceContainer Race;
    public UnitArchetype Archetype;
    public Sprite MainIcon;
    public Sprite InfoSprite;
    public UnitViewPool Pool;
    public ProjectileViewPool ProjectilePool;

    public UnitView CreateUnitView()
    {
        var view = Pool.Pick();
        view.ProjectileViewPool = ProjectilePool;
        return view;
    }
    
    public Unit GetUnit()
    {
        // CurrentHp starts equal to MaxHp, so every new unit is at full health.
        var unit = new Unit
        {
            MaxHp = MaxHp,
            CurrentHp = MaxHp,
            Name = name,
            Size = Size,
            Archetype = Archetype,
            MeleeDamage = new DamageStats(MeleeDamage.Damage.Value, MeleeDamage.AnimationDelay, MeleeDamage.ReloadTime.Value),
            RangedDamage = new DamageStats(RangedDamage.Damage.Value, RangedDamage.AnimationDelay, RangedDamage.ReloadTime.Value),
            Speed = new UnitStat(Speed), ProjectileSpeed = ProjectileSpeed,
            Rarity = Rarity, RangeDistance = RangeDistance, RangeStopDistance = RangeStopDistance,
            Race = Race.GetRace(), ManaEmitAmount = ManaEmitAmount, ManaEmitRate = ManaEmitRate, ManaStarFlyTime = ManaStarFlyTime,
            FoodCost = FoodCost
        };
        return unit;
    }
}
