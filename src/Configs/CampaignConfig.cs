/*
 * Config that links campaign containers to a spreadsheet tab whose rows hold a campaign id and its
 * level ids; the download is started from the context menu.
 */
using System.Collections.Generic;
using LineWars.Meta.Campaign;
using Newtonsoft.Json;
using UnityEngine;

namespace LineWars.Configs
{
    [CreateAssetMenu(menuName = "Configs/Campaign Config")]
    public class CampaignConfig : GoogleDriveConfigGeneric<CampaignConfig, CampaignContainer, CampaignDataMap>
    {
        protected override void OnMapDownloaded(List<CampaignDataMap> map)
        {
        }

        [ContextMenu("Download")]
        public void Download()
        {
            StartDownloading();
        }
    }

    /// <summary>
    /// Row shape for the campaign sheet: an id and the list of level ids.
    /// </summary>
    public class CampaignDataMap
    {
        public string Id;
        public string[] Levels;
    }
}
