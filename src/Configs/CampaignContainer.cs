/*
 * Campaign asset that builds two things. One is a CampaignData template from its serialized level
 * containers. The other is a runtime Campaign from the player's saved progress for its id.
 * FillLevels stores the template in Data, and CreateCampaign later reads Data.Id to look up saved
 * progress.
 */
using System.Collections.Generic;
using LineWars.Meta.Campaign;
using LineWars.Model;
using UnityEngine;

namespace LineWars.Configs
{
    [CreateAssetMenu(menuName = "Containers/Campaign Container")]
    public class CampaignContainer : ScriptableObject
    {
        /// <summary>
        /// The order of this array is the level order CreateData produces.
        /// </summary>
        [SerializeField] private LevelContainer[] _levels;
        public CampaignData Data;

        [ContextMenu("Fill Levels")]
        public void FillLevels()
        {
            Data = CreateData();
        }

        /// <summary>
        /// Create campaign data only from Level containers 
        /// </summary>
        public CampaignData CreateData()
        {
            var data = new CampaignData();
            // Keeps the existing id, so Data must already hold one before this runs.
            data.Id = Data.Id;
            data.Levels = new List<LevelData>();
            foreach (var levelContainer in _levels)
            {
                // Each level starts with an empty Deck and the state stored on its level asset.
                data.Levels.Add(new LevelData { LevelId = levelContainer.Level.Id, Deck = new Deck(), State = levelContainer.Level.State });
            }

            return data;
        }

        public Campaign CreateCampaign()
        {
            var levels = new List<Level>();
            // Saved campaign from local player prefs, found by id; its Levels order becomes the
            // campaign's level order.
            var campaignData = ScriptableObjectJSON<LocalPlayerPrefsContainer, LocalPlayerPrefs>.Instance.FindCampaign(Data.Id);
            foreach (var levelData in campaignData.Levels)
            {
                // Ids unknown to LevelConfig are skipped after Find logs an error.
                var levelContainer = LevelConfig.Find(levelData.LevelId);
                if (levelContainer != null)
                {
                    // Builds a Level from the asset's level, then replaces its state with the
                    // saved one.
                    var level = new Level(levelContainer.Level);
                    level.State = levelData.State;
                    levels.Add(level);
                }
            }

            // The campaign is named after this asset, not after Data.Id.
            return new Campaign(name, levels);
        }
    }
}
