/*
 * Shows one opponent card in the enemy turns panel with its unit icon, archetype, spell marker and
 * a count; a count of 0 dims every part to half alpha. Clicking it opens the unit info window
 * while a game is running. Init must run before transform is read, because that property hides the
 * component's own transform and is filled only in Init.
 */
using UnityEngine;
using LineWars.Model;
using LineWars.Configs;
using TMPro;
using UnityEngine.EventSystems;
using LineWars.UI;

namespace LineWars.View
{
    public class EnemyTurnCard : MonoBehaviour, IPointerClickHandler
    {
        [SerializeField] private SpriteRenderer _unitImg;
        [SerializeField] private SpriteRenderer _cardBackImg;
        [SerializeField] private SpriteRenderer _unitArchetypeImg;
        [SerializeField] private SpriteRenderer _spellImg;
        [SerializeField] private TextMeshProUGUI _amountText;
        [SerializeField] private SpriteRenderer _amountIcon;

        public Transform transform { get; private set; }

        public Card Card { get; set; }

        public void SetUp(Card card, int amount)
        {
            Card = card;
            var unit = BaseConfig<UnitsConfig, UnitContainer>.Find(card.UnitName);
            _unitImg.sprite = unit.MainIcon;
            _unitArchetypeImg.sprite = UnitsConfig.GetArchetypeIcon(unit.Archetype);
            // The spell icon shows only for units that have a spell.
            _spellImg.enabled = unit.Spell != null;

            _amountText.text = amount.ToString();

            var disabledPartAlpha = 0.5f;
            _unitImg.color = new Color(1, 1, 1, amount > 0 ? 1f : disabledPartAlpha);
            _unitArchetypeImg.color = new Color(1, 1, 1, amount > 0 ? 1f : disabledPartAlpha);
            _spellImg.color = new Color(1, 1, 1, amount > 0 ? 1f : disabledPartAlpha);
            _amountText.color = new Color(1, 1, 1, amount > 0 ? 1f : disabledPartAlpha);
            _amountIcon.color = new Color(1, 1, 1, amount > 0 ? 1f : disabledPartAlpha);
            _cardBackImg.color = new Color(1, 1, 1, amount > 0 ? 1f : disabledPartAlpha);
        }

        public void Init()
        {
            transform = base.transform;
        }

        public void OnPointerClick(PointerEventData eventData)
        {
            // Clicks do nothing before a game exists or while it is paused.
            if (Game.Current != null && Game.Current.Running)
            {
                Window.Show<UnitInfoWindow>().SetUp(Card.SourceUnit);
            }
        }
    }
}
