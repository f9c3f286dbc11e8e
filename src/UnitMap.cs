/// <summary>
/// Row shape for the unit sheet; UnitsConfig copies it into UnitContainer, resolving SpellID and
/// Race through their configs and parsing Archetype by name.
/// </summary>
public class UnitMap
{
    public string Name;
    public int MeleeDmg;
    public int MeleeReloadTime;
    public int RangeDmg;
    public int RangeReloadTime;
    public int RangeDistance;
    public string AbilityID;
    public int MaxHP;
    public int Speed;
    /// <summary>
    /// Copied into UnitContainer.RangeStopDistance.
    /// </summary>
    public int RangedStopDistance;
    public int ProjectileSpeed;
    public int RangeAnimationDelay;
    public int MeleeAnimationDelay;
    public string Archetype;
    public string Rarity;
    public string Race;
    public int UnitSize;
    public string SpellID;
    /// <summary>
    /// Copied into UnitContainer.MaxUnitsPerCard.
    /// </summary>
    public int UnitsPerCard;
    public int ManaEmitAmount;
    public int FoodCost;

    public string ShortDesc;

    public string FullDesc;
}
