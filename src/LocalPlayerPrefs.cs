/*
 * Holds the player's saved data, which the base class loads from and writes back to Unity
 * PlayerPrefs as JSON, including per-campaign progress. FindCampaign and SaveCampaign create a
 * campaign record from its config on first use. SaveCampaign then rewrites every level record,
 * while GetLevel reads one back. FixTutorialDeck trims the saved deck to fit the current tutorial
 * step.
 */
using System.Collections.Generic;
using LineWars.Configs;
using LineWars.Meta;
using LineWars.Meta.Campaign;
using LineWars.Model;
using UnityEngine;

/// <summary>
/// Stores settings both in PlayerPreferences
/// </summary>

[CreateAssetMenu(menuName = "Player Prefs/Global Prefs")]
public class LocalPlayerPrefs : ScriptableObjectJSON<LocalPlayerPrefsContainer, LocalPlayerPrefs>
{
    /// <summary>
    /// The base class reads this constant by reflection, so the asset loads from the Resources path
    /// "Prefs/LocalPlayerPrefs".
    /// </summary>
    public const string FOLDER = "Prefs";


    public CampaignData FindCampaign(string id)
    {
        var campaignData = Data.Campaigns.Find(c => c.Id == id);
        if (campaignData == null)
        {
            var campaignContainer = BaseConfig<CampaignConfig, CampaignContainer>.Find(id);

            campaignData = campaignContainer.CreateData();
            Data.Campaigns.Add(campaignData);
            // The new record is saved at once, so it persists even if nothing else saves later.
            SaveToUnityPlayerPrefs();
        }

        return campaignData;
    }

    public LevelData GetLevel(LineWars.Meta.Campaign.Campaign campaign, Level level)
    {
        var campaignData = Data.Campaigns.Find(c => c.Id == campaign.Name);

        foreach (var data in campaignData.Levels)
        {
            if (data.LevelId == level.Id)
            {
                return data;
            }
        }

        // An unknown level yields a fresh empty record instead of null.
        return new LevelData();
    }

    public void FixTutorialDeck()
    {
        var step = Singleton<TutorialController>.Instance.Current;

        // Drops every deck card whose unit is absent from the step level's card collection.
        Data.PlayerDeck.Slots.RemoveAll(s =>
                                        {
                                            return step.Level.CardCollection.Slots.Find(s1 => s1.UnitId ==s.UnitId) == null;
                                        });
        
        // Then removes cards from the front until the total food cost fits the level's capacity;
        // for example, a cost of 35 against 30 keeps removing until the cost is at most 30.
        while (Data.PlayerDeck.GetFoodCost() > step.Level.FoodCapacity)
        {
            Data.PlayerDeck.RemoveFirstCard();
        }
    }
    
    public void SaveCampaign(LineWars.Meta.Campaign.Campaign campaign, Deck deck)
    {
        var campaignData = Data.Campaigns.Find(c => c.Id == campaign.Name);

        if (campaignData == null)
        {
            var campaignContainer = BaseConfig<CampaignConfig, CampaignContainer>.Find(campaign.Name);

            campaignData = campaignContainer.CreateData();
            Data.Campaigns.Add(campaignData);
        }


        // Levels are rebuilt rather than merged, and every level stores the same deck.
        campaignData.Levels.Clear();
        
        for (var i = 0; i < campaign.AllLevels.Count; i++)
        {
            var levelData = new LevelData
                            {
                                State    = campaign.AllLevels[i].State,
                                Deck     = deck,
                                LevelId  = campaign.AllLevels[i].Id,
                            };
            
            campaignData.Levels.Add(levelData);
        }

        SaveToUnityPlayerPrefs();
    }
}


[System.Serializable]
public class LocalPlayerPrefsContainer
{
    public int  TutorialStep;

    public bool TutorialCompleted;

    public bool CheatsEnabled;
    
    public string PlayerName = "Player";
    public Deck PlayerDeck = new Deck();
    public Deck EnemyDeck = new Deck();

    public int MaxDeckSize = 6;
    public int FoodCapacity = 30;

    public List<CampaignData> Campaigns = new List<CampaignData>();


    public  int[]    TutorialStepAttempts      = new int[20];
    
    [SerializeField] public string Language = "en";
}
