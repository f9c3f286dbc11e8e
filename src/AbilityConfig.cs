/*
 * Keeps ability assets in step with a spreadsheet. Each downloaded row is turned into ability data
 * by AbilityConfigConstructor.CreateConfig. That data is then written into the container with the
 * same name, or into a new container that is registered with the config. The nested row type
 * mirrors the sheet's columns, which the generic base parses from the configured tab.
 */
using LineWars.Controller;
using LineWars.Model;
using UnityEngine;

[CreateAssetMenu(menuName = "Configs/AbilityConfig")]
public class AbilityConfig : LineWars.Configs.GoogleDriveConfigGeneric<AbilityConfig, AbilityContainer, AbilityConfig.AbilityMap>
{
    /// <summary>
    /// One spreadsheet row: numeric columns are ints and every other column stays a raw string,
    /// passed unchanged to CreateConfig.
    /// </summary>
    public class AbilityMap
    {
        public int Chance;
        public int Duration;
        public string Name;
        public int Value;
        public int Distance;
        public int QueueValue;
        public int Cooldown;
        public int MaxTriggerAmount;
        public int MaxStackAmount;

        public string CastType;
        public string LineFilter;
        public string QueueFilter;
        public string DistanceFilter;
        public string StatFilter;
        public string ValueType;
        public string UnitStateFilter;
        public string TargetStat;
        public string Trigger;
        public string SideFilter;
        public string Effect;
        public string PivotUnit;
        public string StackType;
    }

    /// <summary>
    /// Editor context-menu entry; the download runs asynchronously and rows arrive later through
    /// OnMapDownloaded.
    /// </summary>
    [ContextMenu("Download")]
    public void Download()
    {
        StartDownloading();
    }

    protected override void OnMapDownloaded(System.Collections.Generic.List<AbilityMap> map)
    {
        foreach (var row in map)
        {
            var data = AbilityConfigConstructor.CreateConfig(row.Name, row.Chance, row.Duration, row.Value,
                                                             row.Distance, row.QueueValue, row.Cooldown,
                                                             row.MaxTriggerAmount, row.MaxStackAmount, row.CastType,
                                                             row.UnitStateFilter, row.LineFilter, row.QueueFilter,
                                                             row.DistanceFilter, row.StatFilter, row.ValueType,
                                                             row.TargetStat, row.Trigger, row.SideFilter, row.Effect,
                                                             row.PivotUnit, row.StackType);
            // Lookup uses the name CreateConfig put on the data, not row.Name directly; a name not
            // yet present makes Find log an error and return null, so a new container is made.
            var container = Find(data.Name);
            if (container != null)
            {
                container.Data = data;
            }
            else
            {
                container = CreateScriptableObject<AbilityContainer>(data.Name);
                container.Data = data;
                // Add appends to the list and registers the name in the lookup only when that name
                // is not already there.
                Add(container);
            }
        }
    }
}
