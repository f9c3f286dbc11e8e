/*
 * Displays one deck-builder collection card as a stack: a face plus pooled card backs offset
 * behind it, sized by the amount held in a DeckSlot. Init must run first, because it records every
 * child image and text for dimming and builds the back pool that SetCardAmountVisuals later
 * positions and layers. OnSetUp reads the unit config to fill texts and icons, and amount changes
 * are written back into the slot. The deck builder window supplies the food budget that decides
 * whether a card can be dragged, and darkness animation interpolates from a stored start value
 * using the base AnimationTime.
 */
using System.Collections.Generic;
using LineWars.Model;

using LineWars.View;
using SwiftDeckBuilder;

using TMPro;
using UnityEngine;
using UnityEngine.UI;

using Image = UnityEngine.UI.Image;

namespace LineWars.UI
{
    public class CardCollectionView : SwiftDeckBuilder.Card
    {
        [SerializeField] private TextMeshProUGUI _amountText;
        [SerializeField] private TextMeshProUGUI _damageText;
        [SerializeField] private TextMeshProUGUI _foodCostText;
        [SerializeField] private TextMeshProUGUI _descText;
        [SerializeField] private Image _archetypeIcon;
        [SerializeField] private Image _spellImage;
        [SerializeField] private Image _unitIcon;
        [SerializeField] private RectTransform _cardBackPrefab;
        [SerializeField] private RectTransform _cardFace;
        /// <summary>
        /// Number of back cards created in Init; the visible stack is clamped to this many backs
        /// plus the face.
        /// </summary>
        [SerializeField] private int _maxBackCardsAmount = 6;
        /// <summary>
        /// Local offset between consecutive cards in the stack; card i sits at _stackOffset * i.
        /// </summary>
        [SerializeField] private Vector2 _stackOffset;

        [SerializeField] private GameObject _selectionFrame;

        private readonly List<RectTransform> _backCardsPool = new List<RectTransform>();
        private RectTransform _container;

        /// <summary>
        /// Color setters for every child image (except the selection frame) and text, so dimming
        /// and alpha changes reach the whole card.
        /// </summary>
        private List<ElementWithAlpha> _objectsToDim;
        private DeckBuilderWindow _win;

        /// <summary>
        /// Last darkness applied; StartAnimation snapshots it into _startDarkness as the
        /// interpolation origin.
        /// </summary>
        private float _currentColorDarkness;
        private float _startDarkness;

        public override void Init()
        {
            base.Init();
            _win = Window.Get<DeckBuilderWindow>();
            _container = GetComponent<RectTransform>();
            _objectsToDim = new List<ElementWithAlpha>();
            // The true argument includes inactive children, so elements hidden at Init time are
            // still dimmed once they are shown.
            var images = GetComponentsInChildren<Image>(true);
            var texts = GetComponentsInChildren<TextMeshProUGUI>(true);
            foreach (var img in images)
            {
                // The selection frame is left out so it keeps its own color while the card is
                // dimmed.
                if (img.gameObject == _selectionFrame.gameObject) continue;
                _objectsToDim.Add(new ElementWithAlpha(img.color, (c) => { img.color = c; }));
            }

            foreach (var t in texts)
            {
                _objectsToDim.Add(new ElementWithAlpha(t.color, (c) => { t.color = c; }));
            }

            // The template itself stays hidden; only its instances are shown as backs.
            _cardBackPrefab.gameObject.SetActive(false);

            for (var i = 0; i < _maxBackCardsAmount; i++)
            {
                var card = Instantiate(_cardBackPrefab);
                card.gameObject.SetActive(false);
                // Clones share the template's parent so they stack in the same layout space as the
                // face.
                card.SetParent(_cardBackPrefab.parent);
                card.localScale = Vector3.one;
                card.localRotation = Quaternion.identity;
                _backCardsPool.Add(card);
            }
        }

        public override Vector3 GetFacePosition(int amountOffset = 0) { return GetFacePosition(Amount, amountOffset); }
        /// <summary>
        /// The face sits at the index of the top card, capped at _maxBackCardsAmount. Example:
        /// offset (0,5), max 6, amount 3 and no extra gives index 2 and local (0,10); amount 10
        /// gives min(6,9)=6 and (0,30), converted to world space through the container.
        /// </summary>
        public Vector3 GetFacePosition(int amount, int amountOffset) { return _container.TransformPoint(_stackOffset * Mathf.Min(_maxBackCardsAmount, amount + amountOffset - 1)); }
        protected override void OnAmountChanged(int amount)
        {
            if (amount == 0)
            {
                // An empty slot puts the face back at the stack origin.
                _cardFace.localPosition = Vector3.zero;
            }

            SetCardAmountVisuals(amount);
            // CardData must be a DeckSlot here; the cast result is used without a null check.
            var slot = CardData as DeckSlot;
            slot.Amount = Amount;

            _amountText.text = amount.ToString();
        }

        private void SetCardAmountVisuals(int amount)
        {
            // Every back is hidden first, so only the count needed below ends up active.
            foreach (var card in _backCardsPool)
            {
                card.gameObject.SetActive(false);
            }

            if (amount <= 0)
            {
                _cardFace.gameObject.SetActive(false);
                return;
            }

            _cardFace.gameObject.SetActive(true);

            // Clamps to backs plus face. Example: max 6 and amount 9 gives 7, which shows 6 backs
            // and puts the face at index 6, matching GetFacePosition.
            if (amount > _maxBackCardsAmount + 1) amount = _maxBackCardsAmount + 1;
            
            var slot = CardData as DeckSlot;
            var hasSpell = BaseConfig<UnitsConfig, UnitContainer>.Find(slot.UnitId).Spell != null;
            
            for (var i = 0; i < amount - 1; i++)
            {
                // Guards against the pool holding fewer backs than the clamped count.
                if (i >= _backCardsPool.Count) continue;
                var card = _backCardsPool[i];
                card.gameObject.SetActive(true);
                card.localPosition = _stackOffset * i;
                // Sibling order follows stack order, so later cards draw over earlier ones.
                card.SetSiblingIndex(i);
                
                // Each back prefab must have at least two children; the second one marks a unit
                // that has a spell.
                var spellImage = card.GetChild(1);
                spellImage.gameObject.SetActive(hasSpell);
            }

            // The face goes after all visible backs so it draws on top, at the last stack
            // position.
            _cardFace.SetSiblingIndex(amount - 1);
            _cardFace.localPosition = _stackOffset * (amount - 1);
        }

        public override void OnCollectionChanged(bool infiniteCollection)
        {
            // Cards that cannot be dragged under the current food budget are shown dimmed.
            SetDimmed(!CanBeDragged(), false);
        }

        protected override void OnSetUp(object cardData)
        {
            var deckSlot = cardData as DeckSlot;
            var unit = BaseConfig<UnitsConfig, UnitContainer>.Find(deckSlot.UnitId);
            // An unknown unit id leaves the card's previous visuals unchanged.
            if (unit == null) return;

            _unitIcon.sprite = unit.MainIcon;
            Cost = unit.FoodCost;

            _amountText.text = deckSlot.Amount.ToString();
            // Ranged units show ranged damage, all others melee damage.
            _damageText.text = unit.RangeDistance > 0 ? unit.RangedDamage.Damage.ToString() : unit.MeleeDamage.Damage.ToString();
            // Archetype icons are looked up in the sprite config by the archetype name with an
            // "_archetype" suffix.
            _archetypeIcon.sprite = BaseConfig<SpriteConfig, Sprite>.Find(unit.Archetype + "_archetype");
            
            _spellImage.sprite = unit.Spell ? unit.Spell.Icon : null;
            // unit.Spell is tested as a Unity object, so a missing spell hides the spell image.
            _spellImage.gameObject.SetActive(unit.Spell);

            _cardFace.gameObject.SetActive(true);

            SetAmount(deckSlot.Amount);

            _foodCostText.text = unit.FoodCost.ToString();
            _selectionFrame.SetActive(false);
            _descText.text = Localizator.Translate(unit.ShortDesc);
            _unitIcon.SetNativeSize();
            
            // Clears any leftover transparency from earlier use of this card.
            foreach (var img in _objectsToDim)
            {
                img.SetAlpha(1f);
            }
        }

        public override bool CanBeDragged()
        {
            // Cards already in the deck can always be dragged; others need enough food left.
            // Example: FoodLeft 3 and Cost 4 gives false.
            if (!IsInDeck && _win.FoodLeft < Cost) return false;
            return true;
        }

        protected override void OnSelected(bool selected)
        {
            _selectionFrame.SetActive(selected);
        }

        public override void SetColorDarkness(float darkness)
        {
            _currentColorDarkness = darkness;
            foreach (var img in _objectsToDim)
            {
                img.SetValue(darkness);
            }
        }

        public override void StartAnimation()
        {
            _startDarkness = _currentColorDarkness;
            // Call before each series of LerpDarkness calls, since they interpolate from the value
            // captured here as AnimationTime goes from 0 to 1.
            AnimationTime = 0f;
        }

        public override void LerpDarkness(float target)
        {
            // AnimationTime is not advanced here; Mathf.Lerp clamps it to 0..1.
            _currentColorDarkness = Mathf.Lerp(_startDarkness, target, AnimationTime);
            SetColorDarkness(_currentColorDarkness);
        }

        public override bool ValueEqual(object card)
        {
            // Equality of the two slots is decided by the window, not by this view.
            var cardView = card as CardCollectionView;
            return _win.AreEqual(cardView.CardData, CardData);
        }

        public override void SetSemiTransparent()
        {
            foreach (var img in _objectsToDim)
            {
                img.SetAlpha(0.65f);
            }

            // Re-shows the face, which SetCardAmountVisuals hides when the amount is zero.
            _cardFace.gameObject.SetActive(true);
        }

        public override void OnDrag()
        {
            SetDimmed(false, false);
            // While dragged, only the face is shown, at the stack origin.
            SetCardAmountVisuals(1);
        }

        public override void SetDimmed(bool dimmed, bool semitransparent)
        {
            foreach (var img in _objectsToDim)
            {
                // Dimmed cards get color value 0.5, others 1.
                img.SetValue(dimmed ? 0.5f : 1f);
                img.SetAlpha(semitransparent ? 0.5f : 1f);
            }
        }
    }
}
