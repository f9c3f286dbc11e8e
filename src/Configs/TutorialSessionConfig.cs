/*
 * Tutorial session config synced from a spreadsheet. Each row's fields are copied into the data of
 * the container named by the row id, and a new container is made when Find misses. GetLevel
 * resolves a session's level id through LevelConfig.
 */
using System.Collections.Generic;
using LineWars.Meta.Campaign;
using LineWars.Model;
using UnityEngine;

namespace LineWars.Configs
{
    [CreateAssetMenu(menuName = "Configs/Tutorial Session Config")]
    public class TutorialSessionConfig : GoogleDriveConfigGeneric<TutorialSessionConfig, TutorialSessionContainer, TutorialSessionDataMap>
    {
        public Level GetLevel(TutorialSessionConfigData data)
        {
            // Looks up the level container by LevelId through LevelConfig's static Find and
            // returns its level.
            return BaseConfig<LevelConfig, LevelContainer>.Find(data.LevelId).Level;
        }

        protected override void OnMapDownloaded(List<TutorialSessionDataMap> map)
        {
            foreach (var row in map)
            {
                var container = Find(row.Id);
                if (container == null)
                {
                    container = CreateScriptableObject<TutorialSessionContainer>(row.Id);
                }

                // Config is a class, so writing to data changes the container's own object.
                var data = container.Config;
                data.Id = row.Id;
                data.Index = row.Index;
                data.LevelId = row.LevelId;
                data.Slot = row.Slot;
                data.LoadingImage = row.LoadingImage;
                data.LoadingMessage = row.LoadingMessage;
                data.BannerMessage = row.BannerMessage;
                data.BigLoadingMessage = row.BigLoadingMessage;
            }
        }

        [ContextMenu("Download")]
        public void Download()
        {
            StartDownloading();
        }
    }

    /// <summary>
    /// Row shape for the tutorial sheet, copied field by field into TutorialSessionConfigData.
    /// </summary>
    public class TutorialSessionDataMap
    {
        public string Id;
        public int Index;
        public string LevelId;
        public int Slot;
        public string LoadingMessage;
        public string LoadingImage;
        public string BannerMessage;
        public string BigLoadingMessage;
    }
}
