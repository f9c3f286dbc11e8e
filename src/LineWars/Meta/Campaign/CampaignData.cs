/*
 * Serializable record of a campaign id and its saved per-level data.
 */
using System.Collections.Generic;

namespace LineWars.Meta.Campaign
{
    [System.Serializable]
    public class CampaignData
    {
        public string Id;
        public List<LevelData> Levels = new List<LevelData>();
    }
}
