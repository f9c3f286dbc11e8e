/*
 * Fills the window's texts and images from a Unit and its entry in the units config. The
 * two-argument SetUp runs the one-argument one first, which hides the amount text, and then shows
 * the text again with the count.
 */
using System;
using LineWars.Model;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace LineWars.UI
{
    /// <summary>
    /// Shows a unit's description, stats and archetype, and how many of it a card has left.
    /// </summary>
    public class UnitInfoWindow : Window
    {
        [SerializeField] private TextMeshProUGUI _nameText;
        [SerializeField] private TextMeshProUGUI _descText;
        [SerializeField] private TextMeshProUGUI _statsText;
        [SerializeField] private TextMeshProUGUI _amountText;
        [SerializeField] private Image _icon;
        [SerializeField] private Image _archetypeIcon;

        /// <summary>
        /// Window.Get caches this window under the type returned here.
        /// </summary>
        protected override Type GetWindowType()
        {
            return typeof(UnitInfoWindow);
        }

        public void SetUp(Unit unit, int unitsAvailable)
        {
            SetUp(unit);
            _amountText.gameObject.SetActive(true);
            _amountText.text = unitsAvailable.ToString();
        }

        public void SetUp(Unit unit)
        {
            // The container is null when the config has no entry for the unit's name; the
            // description is then empty and the icon is cleared.
            var container = BaseConfig<UnitsConfig, UnitContainer>.Find(unit.Name);
            _nameText.text = Localizator.Translate(unit.Name);
            _descText.text = container != null ? Localizator.Translate(container.FullDesc) : string.Empty;
            _icon.sprite = container != null ? container.InfoSprite : null;
            _archetypeIcon.sprite = UnitsConfig.GetArchetypeIcon(unit.Archetype);
            // Example: MaxHp 120 and melee damage 15 give the lines "HP 120" and "Melee 15",
            // followed by the ranged, armor and food lines.
            _statsText.text = $"HP {unit.MaxHp}\nMelee {unit.MeleeDamage.Damage.Value}\nRanged {unit.RangedDamage.Damage.Value}\nArmor {unit.Armor.Value}\nFood {unit.FoodCost}";
            _amountText.gameObject.SetActive(false);
        }
    }
}
