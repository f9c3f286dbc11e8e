/*
 * One level entry on the campaign map. SetUp shows the level's translated name, the icon for its
 * state and up to one icon per enemy unit. OnClick ignores locked levels. After the tutorial it
 * starts the level through CampaignGame; during the tutorial it hides the map, tells the current
 * session that loading has begun and opens the loading window.
 */
using LineWars.Configs;
using LineWars.Meta;
using LineWars.View;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using Campaign = LineWars.Meta.Campaign;

namespace LineWars.UI
{
    public class LevelSlot : MonoBehaviour
    {
        /// <summary>
        /// CampaignMapWindow uses this as the map's horizontal scroll position when this slot is
        /// the tutorial's available level.
        /// </summary>
        public float MapPosition;

        [SerializeField]
        private GameObject _completedIcon;
        [SerializeField]
        private GameObject _availableIcon;
        [SerializeField]
        private GameObject _lockedIcon;
        [SerializeField]
        private Image[] _unitsIcons;
        [SerializeField]
        private TextMeshProUGUI _levelNameText;

        private Campaign.Level _level;
        private Campaign.Campaign _campaign;

        public void SetUp(Campaign.Level level, Campaign.Campaign campaign)
        {
            _campaign = campaign;
            _level = level;
            _levelNameText.text = Localizator.Translate(level.Name);
            SetState(level.State);

            // filled counts icons separately from i, because units not found in the config are
            // skipped without leaving gaps.
            var filled = 0;
            foreach (var icon in _unitsIcons)
            {
                // Every icon holder is hidden first, so icons left by an earlier SetUp with more
                // units don't stay visible.
                icon.rectTransform.parent.gameObject.SetActive(false);
            }
            for (var i = 0; i < level.EnemyDeck.Slots.Count; i++)
            {
                var unit = BaseConfig<UnitsConfig, UnitContainer>.Find(level.EnemyDeck.Slots[i].UnitId);
                // Units beyond the number of icons are dropped: with five units found and three
                // icons, only the first three are shown.
                if (unit == null || filled >= _unitsIcons.Length)
                {
                    continue;
                }
                _unitsIcons[filled].sprite = unit.MainIcon;
                _unitsIcons[filled].rectTransform.parent.gameObject.SetActive(true);
                filled++;
            }
        }

        /// <summary>
        /// One icon is shown for each of the three listed states; any other state value shows none
        /// of them.
        /// </summary>
        private void SetState(Campaign.LevelState state)
        {
            _completedIcon.SetActive(state == Campaign.LevelState.Completed);
            _availableIcon.SetActive(state == Campaign.LevelState.Available);
            _lockedIcon.SetActive(state == Campaign.LevelState.Locked);
        }

        public void OnClick()
        {
            // _level comes from SetUp, so this method relies on SetUp having run.
            if (_level.State == Campaign.LevelState.Locked)
            {
                return;
            }

            // The tutorial path runs the loading window directly and leaves the level choice to
            // the current tutorial session.
            if (ScriptableObjectJSON<LocalPlayerPrefsContainer, LocalPlayerPrefs>.Data.TutorialCompleted)
            {
                CampaignGame.StartLevel(_level, _campaign);
            }

            else
            {
                Window.Hide<CampaignMapWindow>();
                TutorialController.Instance.Current.OnLoadingStarted();
                CampaignLoadingWindow.StartLoading(_level, _campaign);
            }
        }

        public void ConnectTo(LevelSlot slot)
        {
        }
    }
}
