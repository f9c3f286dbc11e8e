/*
 * Spell config synced from a spreadsheet. Each row updates the spell container with the row's
 * name. New containers are registered with Add and take their icon and view pool from the first
 * spell in the list.
 */
using System.Collections.Generic;
using LineWars.View;
using UnityEngine;

[CreateAssetMenu(menuName = "Configs/SpellConfig")]
public class SpellConfig : LineWars.Configs.GoogleDriveConfigGeneric<SpellConfig, SpellContainer, SpellMap>
{
    protected override void OnMapDownloaded(List<SpellMap> map)
    {
        foreach (var row in map)
        {
            var container = Find(row.Name);
            if (container == null)
            {
                container = CreateScriptableObject<SpellContainer>(row.Name);
                // сужествующие спеллы теряют настройки атласа при десериализации,
                // присваиваем им атлас созданного в любом случае спелла
                container.Icon = Values[0].Icon;
                // The view pool is taken from the same first spell as the icon.
                container.SpellViewPool = Values[0].SpellViewPool;
                Add(container);
            }
            // Numeric fields are overwritten for new and existing containers alike.
            container.AbilityID = row.AbilityID;
            container.ManaCost = row.ManaCost;
            container.CastDuration = row.CastDuration;
            // The int column is widened into the float field.
            container.StartMana = row.StartMana;
        }
    }

    [ContextMenu("Download")]
    public void Download()
    {
        StartDownloading();
    }
}
