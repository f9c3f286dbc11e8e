/*
 * Fills the campaign map with level slots each time the window is shown. It picks the main
 * campaign or the tutorial by the TutorialCompleted flag, sorts the levels by Order, turns on one
 * slot for each level, sets each slot up and links it to the next one. During the tutorial, only
 * the slot whose index the current session's config names is Available, and the map scrolls to it.
 * Levels beyond the slot count get no slot and an error is logged.
 */
using System;
using LineWars.Configs;
using LineWars.Meta;
using LineWars.View;
using UnityEngine;
using UnityEngine.UI;
using Campaign = LineWars.Meta.Campaign;

namespace LineWars.UI
{
    public class CampaignMapWindow : Window
    {
        [SerializeField] private LevelSlot[] _slots;

        protected override Type GetWindowType() => typeof(CampaignMapWindow);

        protected override void OnShow()
        {
            base.OnShow();

            var campaign = ScriptableObjectJSON<LocalPlayerPrefsContainer, LocalPlayerPrefs>.Data.TutorialCompleted ? BaseConfig<CampaignConfig,CampaignContainer>.Find("MainCampaign").CreateCampaign() : BaseConfig<CampaignConfig,CampaignContainer>.Find("Tutorial").CreateCampaign();
            // After sorting, a slot's index matches the level's rank, which the tutorial's Slot
            // index depends on.
            campaign.AllLevels.Sort((l1,l2) => l1.Order.CompareTo(l2.Order));
            var levelsAmount = campaign.AllLevels.Count;

            for (var i = 0; i < _slots.Length; i++)
            {
                _slots[i].gameObject.SetActive(i < levelsAmount);
            }

            for (var i = 0; i < levelsAmount; i++)
            {
                // Each check that logs also breaks, so the error is logged at most once per show.
                if (i >= _slots.Length)
                {
                    LogNotEnoughSlots(campaign);
                    break;
                }
                var level = campaign.AllLevels[i];
                
                if(!ScriptableObjectJSON<LocalPlayerPrefsContainer, LocalPlayerPrefs>.Data.TutorialCompleted && TutorialController.Instance.Current != null)
                {
                    // This replaces the saved state: with Slot 2, the third level after sorting is
                    // Available and all others are Locked.
                    level.State = TutorialController.Instance.Current.Config.Slot == i ? Campaign.LevelState.Available : Campaign.LevelState.Locked;
                    if (level.State == Campaign.LevelState.Available)
                    {
                        // The slot's MapPosition is used as the horizontal normalized scroll
                        // position, from 0 at the left edge to 1 at the right.
                        GetComponentInChildren<ScrollRect>().horizontalNormalizedPosition = _slots[i].MapPosition;
                    }
                }


                _slots[i].SetUp(level, campaign);
                // The last level has no successor to connect to.
                if (i >= campaign.AllLevels.Count - 1)
                {
                    continue;
                }
                if (i >= _slots.Length - 1)
                {
                    LogNotEnoughSlots(campaign);
                    break;
                }
                _slots[i].ConnectTo(_slots[i + 1]);
            }
        }

        public void GoBack()
        {
            // The window swap runs inside a fade, so hiding the map and showing the castle happen
            // behind it.
            Game.FadeAction(() =>
            {
                Hide();
                Game.ShowCastle();
            });
        }

        private void LogNotEnoughSlots(Campaign.Campaign campaign)
        {
            Debug.LogError($"Not enough Level Slots for campaign! Slots amount: {_slots.Length}, levels amount: {campaign.AllLevels.Count}. Consider adding more slots.");
        }
    }
}
