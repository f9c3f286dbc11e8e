/*
 * Unit config synced from a spreadsheet and used to build unit lists. On download each row updates
 * the container with the row's name. On a miss it reloads from Resources and tries again, and only
 * then clones the first listed unit as a template, so fields the sheet lacks, such as views and
 * icons, come from that template. It also caches archetype icons from SpriteConfig and a deck of
 * every unit whose slot amounts are refreshed on each call.
 */
using System;
using System.Collections.Generic;
using LineWars.Controller;
using LineWars.Model;
using UnityEngine;

[CreateAssetMenu(menuName = "Configs/Unit Config")]
public class UnitsConfig : LineWars.Configs.GoogleDriveConfigGeneric<UnitsConfig, UnitContainer, UnitMap>
{
    public const string FOLDER = "Units";
    private static readonly EnumParser<UnitArchetype> ArchetypeParser = new EnumParser<UnitArchetype>();
    /// <summary>
    /// Static and filled once, on the first GetArchetypeIcon call, for every value of the enum.
    /// </summary>
    private static readonly Dictionary<UnitArchetype, Sprite> ArchetypeIcons = new Dictionary<UnitArchetype, Sprite>(4);

    [NonSerialized] private Deck _allUnitsDeck;
    private readonly List<string> _allUnitsNames = new List<string>();

    public static Sprite GetArchetypeIcon(UnitArchetype archetype)
    {
        if (ArchetypeIcons.Count == 0)
        {
            var values = Enum.GetValues(typeof(UnitArchetype));
            foreach (UnitArchetype value in values)
            {
                // Sprite named after the archetype plus the suffix, e.g. value X looks up
                // X_archetype; a missing sprite is stored as null after Find logs.
                ArchetypeIcons.Add(value, SpriteConfig.Find(value + "_archetype"));
            }
        }

        return ArchetypeIcons[archetype];
    }

    public List<string> GetAllUnitsNames()
    {
        // The same list is cleared and returned each time, so a previously returned result changes
        // on the next call.
        _allUnitsNames.Clear();
        foreach (var unit in Values)
        {
            _allUnitsNames.Add(unit.name);
        }
        return _allUnitsNames;
    }

    public Deck GetAllUnitsDeck()
    {
        // Built once from the list at the first call, so units loaded later are not in it.
        if (_allUnitsDeck == null)
        {
            _allUnitsDeck = new Deck(_values);
        }

        foreach (var slot in _allUnitsDeck.Slots)
        {
            // Amounts are reset on each call to the unit's current MaxUnitsPerCard.
            slot.Amount = Find(slot.UnitId).MaxUnitsPerCard;
        }

        return _allUnitsDeck;
    }

    [ContextMenu("Download")]
    public void Download()
    {
        StartDownloading();
    }

    protected override void OnMapDownloaded(List<UnitMap> units)
    {
        foreach (var row in units)
        {
            var container = Find(row.Name);
            if (container == null)
            {
                // Reloading picks up unit assets saved since the last load before a clone is made.
                LoadValues();
                container = Find(row.Name);
                if (container == null)
                {
                    // The clone copies every serialized field of the first unit; the lines below
                    // then overwrite the sheet's fields.
                    container = CreateScriptableObject<UnitContainer>(row.Name, Values[0]);
                }
            }

            container.MeleeDamage = new DamageStats { Damage = new UnitStat(row.MeleeDmg), AnimationDelay = row.MeleeAnimationDelay, ReloadTime = new UnitStat(row.MeleeReloadTime)};
            container.RangedDamage = new DamageStats { Damage = new UnitStat(row.RangeDmg), AnimationDelay = row.RangeAnimationDelay, ReloadTime = new UnitStat(row.RangeReloadTime)};
            container.MaxHp = row.MaxHP;
            container.Speed = row.Speed;
            container.RangeDistance = row.RangeDistance;
            container.RangeStopDistance = row.RangedStopDistance;
            container.ProjectileSpeed = row.ProjectileSpeed;
            // Spell and race are looked up by name; an unknown name logs an error and leaves null.
            container.Spell = SpellConfig.Find(row.SpellID);
            container.MaxUnitsPerCard = row.UnitsPerCard;
            container.Size = row.UnitSize;
            container.Rarity = row.Rarity;
            container.Race = RaceConfig.Find(row.Race);
            container.Ability = row.AbilityID;
            // Archetype is parsed from its name through the shared EnumParser.
            container.Archetype = ArchetypeParser[row.Archetype];
            container.ManaEmitAmount = row.ManaEmitAmount;
            container.FoodCost = row.FoodCost;
            container.ShortDesc = row.ShortDesc;
            container.FullDesc = row.FullDesc;
        }
    }
}
