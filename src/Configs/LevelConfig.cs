/*
 * Level config synced from a spreadsheet. Each row updates the level of the container whose name
 * equals the row id, creating a container when none is found. Enum columns are parsed by name.
 * Levels are ordered by their Order field instead of by name, and a shared default loading screen
 * is kept here.
 */
using System.Collections.Generic;
using LineWars.Controller;
using LineWars.Meta.Campaign;
using LineWars.Model;
using UnityEngine;

namespace LineWars.Configs
{
    [CreateAssetMenu(menuName = "Configs/Level Config")]
    public class LevelConfig : GoogleDriveConfigGeneric<LevelConfig, LevelContainer, LevelDataMap>
    {
        /// <summary>
        /// Static parsers, shared across all rows and instances.
        /// </summary>
        private static readonly EnumParser<LevelState> LevelStateParser = new EnumParser<LevelState>();
        private static readonly EnumParser<LevelCollectionType> LevelCollectionTypeParser = new EnumParser<LevelCollectionType>();
        
        /// <summary>
        /// Fallback screen LevelContainer uses when a level has no loading screen of its own.
        /// </summary>
        public RectTransform BaseLoadingScreen;
        
        protected override void OnMapDownloaded(List<LevelDataMap> map)
        {
            foreach (var row in map)
            {
                var container = Find(row.Id);
                if (container == null)
                {
                    container = CreateScriptableObject<LevelContainer>(row.Id);
                }
                
                // The container's level object is edited in place.
                var level = container.Level;
                level.LinesAmount = row.LinesAmount;
                level.State = LevelStateParser[row.State];
                level.EnemyDeck = new Deck(row.EnemyDeck);
                level.BotName = row.BotName;
                // Copies the row's ids into a fresh list.
                level.NextLevels = new List<string>(row.NextLevels);
                level.Name = row.Name;
                level.Id = row.Id;
                level.PlayerDeckSize = row.PlayerDeckSize;
                level.CardCollection = new Deck(row.CardCollection);
                level.CollectionType = LevelCollectionTypeParser[row.CollectionType];
                level.Order = row.Order;
                level.FoodCapacity = row.FoodCapacity;
            }
        }

        /// <summary>
        /// LoadValues calls Sort, so after each load levels are ordered by Order; for example
        /// Orders 3, 1, 2 become 1, 2, 3.
        /// </summary>
        public override void Sort()
        {
            _values.Sort((v1, v2) => v1.Level.Order.CompareTo(v2.Level.Order));
        }

        [ContextMenu("Download")]
        public void Download()
        {
            StartDownloading();
        }
    }
}
