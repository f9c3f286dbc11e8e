/*
 * Renders one battle card for a side and turns pointer input into drag, click, double-press info
 * and spell casts through an InputSystem. Views are pooled: SetUp rebinds a view to a new Card,
 * moving its event subscriptions so unit-count and mana changes update the labels, spell fill and
 * ring. Init must run before SetUp, because it fills the transform property used for positioning.
 * Selection moves, scales and recolors the card through one restartable coroutine, while Update
 * separately eases the spell icon's scale. The static helpers build Card models and their units
 * from the unit, spell and ability configs.
 */
using LineWars.UI;
using LineWars.Utils;
using System;
using System.Collections.Generic;
using LineWars.Model;
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace LineWars.View
{
    public sealed class CardView : PooledObject<CardView>, IDragHandler, IPointerClickHandler, IPointerDownHandler
    {
        public Vector3 OriginalPosition;
        [SerializeField] private SpriteRenderer _unitImage;
        [SerializeField] private TextMeshProUGUI _damageText;
        [SerializeField] private TextMeshProUGUI _unitsAmountText;
        [SerializeField] private TextMeshProUGUI _foodCostText;
        [SerializeField] private TextMeshProUGUI _descText;
        [SerializeField] private Image _spellBG;
        [SerializeField] private Image _spellRing;
        [SerializeField] private Image _spellIcon;
        [SerializeField] private GameObject _spellRoot;
        [SerializeField] private Image _archetypeIcon;
        [SerializeField] private Image _rarityBorder;
        [SerializeField] private Sprite[] _raritySprites;
        [SerializeField] private RectTransform _spellRect;
        /// <summary>
        /// The three Y positions are local heights used by SetUp, Select and SetRegularPosition.
        /// </summary>
        [SerializeField] private float _selectedYPos;
        [SerializeField] private float _regularYPos;
        [SerializeField] private float _selectionTransitionTime = 0.5f;
        [SerializeField] private float _selectedColorValue = 1f;
        [SerializeField] private float _selectedScale = 1f;
        [SerializeField] private float _deselectedColorValue = 0.75f;
        [SerializeField] private float _deselectedYPos = 0.75f;
        [SerializeField] private float _selectedSpellSize = 1.35f;

        public bool Selected { get; private set; }
        public Vector3 SpellManaPoint => _spellIcon.rectTransform.position;
        public override CardView Object => this;
        public UnitContainer Unit { get; private set; }
        /// <summary>
        /// Hides Component.transform; it is null until Init assigns it.
        /// </summary>
        public new Transform transform { get; private set; }

        private Coroutine _transitionRoutine;
        /// <summary>
        /// Current color value, which TransitionRoutine starts from so a restarted transition
        /// continues without a jump.
        /// </summary>
        private float _colorValue;
        /// <summary>
        /// Time and flag of the last pointer press, used by OnPointerDown to detect a quick second
        /// press.
        /// </summary>
        private float _pointerDownTime;
        private bool _clicked;

        public Card Card;
        private bool _isTransparent;
        /// <summary>
        /// Color setters for sprites, texts and images; the spell icon, ring and background are
        /// excluded so dimming leaves the spell display alone.
        /// </summary>
        private readonly List<ElementWithAlpha> _coloredElements = new List<ElementWithAlpha>();
        private InputSystem _input;
        private int _availableUnits;
        private SpriteRenderer[] _sprites;
        private Canvas _canvas;

        public int AvailableUnits
        {
            get => _availableUnits;
            set
            {
                _availableUnits = value;
                SetUnitsAmountText();
            }
        }

        public bool SpellIsReady { get; set; }
        public bool SpellSelected { get; set; }
        public BattleSide Side { get; set; }

        private void Awake()
        {
            _canvas = GetComponentInChildren<Canvas>();
            // Inactive renderers are included, so SetSortingLayer also reaches sprites that are
            // hidden now.
            _sprites = GetComponentsInChildren<SpriteRenderer>(true);
            var texts = GetComponentsInChildren<TextMeshProUGUI>();
            var images = GetComponentsInChildren<Image>();
            // Unlike _sprites, this list skips inactive renderers, so they do not take part in
            // coloring.
            var sprites = GetComponentsInChildren<SpriteRenderer>();
            
            foreach (var spriteRenderer in sprites)
            {
                _coloredElements.Add(new ElementWithAlpha(spriteRenderer.color, (a) => { spriteRenderer.color = a; }));
            }

            foreach (var text in texts)
            {
                _coloredElements.Add(new ElementWithAlpha(text.color, (a) => { text.color = a; }));
            }

            foreach (var image in images)
            {
                if (image == _spellIcon || image == _spellRing || image == _spellBG) continue;
                _coloredElements.Add(new ElementWithAlpha(image.color, (a) => { image.color = a; }));
            }
        }

        public override void Init()
        {
            // Must be assigned before anything reads the transform property.
            transform = base.transform;
            base.Init();
        }

        public bool CanCastSpell()
        {
            return true;
        }

        public void SetSortingLayer(string layer)
        {
            foreach (var spriteRenderer in _sprites)
            {
                spriteRenderer.sortingLayerID = SortingLayer.NameToID(layer);
            }
            _canvas.sortingLayerID = SortingLayer.NameToID(layer);
        }

        public void OnManaPoolAmountChanged(int amount)
        {
            if (Card.Spell != null)
            {
                // Once the spell is scheduled in the simulation, the gauge is emptied instead of
                // showing the pool.
                if (Game.Current.Simulation.IsScheduled(Card.Spell.Hash, Side))
                {
                    SpendMana();

                    return;
                }

                // Fill is the pool over the cost, capped at 1. Example: pool 3 and cost 4 gives
                // 0.75 with the ring at value 0.5; pool 5 gives fill 1, a full ring and
                // SpellIsReady true.
                var progress = (float)Card.Spell.CurrentManaPool / Card.Spell.ManaCost;
                if (progress > 1f) progress = 1f;
                _spellIcon.fillAmount = progress;
                var ready = Card.Spell.CurrentManaPool >= Card.Spell.ManaCost;
                _spellRing.color = _spellRing.color.SetValue(ready ? 1f : 0.5f);
                SpellIsReady = ready;
            }
            else
            {
                SpellIsReady = false;
            }
        }

        public void SetUp(Card card, UnitContainer unit, InputSystem input)
        {
            var trigger = GetComponentInChildren<SpellTrigger>();
            trigger?.SetUp(this, input);
            SpellIsReady = false;
            _input = input;
            Unit = unit;

            AvailableUnits = card.UnitsAvailable;

            // A pooled view may still be subscribed to a previous card; unsubscribing stops that
            // card from driving this view.
            if (Card != null)
            {
                Card.OnUnitsAmountChanged -= OnUnitsAmountChanged;
                if (Card.Spell != null)
                {
                    Card.Spell.OnManaPoolChanged -= OnManaPoolAmountChanged;
                }
            }

            Card = card;
            _unitImage.sprite = unit.MainIcon;

            if (card.Spell != null)
            {
                card.Spell.OnManaPoolChanged += OnManaPoolAmountChanged;
                _spellIcon.sprite = unit.Spell.Icon;
                _spellBG.sprite = _spellIcon.sprite;
            }

            Selected = false;
            _spellIcon.fillAmount = 0f;
            _spellRoot.SetActive(card.Spell != null);

            _damageText.text = unit.RangeDistance > 0 ? unit.RangedDamage.Damage.ToString() : unit.MeleeDamage.Damage.ToString();
            _archetypeIcon.sprite = BaseConfig<SpriteConfig, Sprite>.Find(unit.Archetype + "_archetype");
            card.OnUnitsAmountChanged += OnUnitsAmountChanged;
            // Resets color, transparency, sorting, position and scale left over from the view's
            // previous use.
            _colorValue = 1f;
            _isTransparent = false;
            SetSortingLayer("UI");
            SetColorValue(_colorValue);
            SetUnitsAmountText();
            transform.localPosition = new Vector3(transform.localPosition.x, _regularYPos, transform.localPosition.z);
            transform.localScale = Vector3.one;
            _foodCostText.text = unit.FoodCost.ToString();
            _descText.text = Localizator.Translate(unit.ShortDesc);
            SetRarity();
            _spellRing.color = _spellRing.color.SetValue(0.5f);
        }

        private void SetColorValue(float value)
        {
            foreach (var img in _coloredElements)
            {
                img.SetValue(value);
            }

            _colorValue = value;
        }

        private void OnUnitsAmountChanged(int delta)
        {
            // The delta is ignored; the count is rebuilt from the card and the unit inputs for
            // this card still waiting in the simulation. Example: 5 units available and 2
            // scheduled gives 3.
            var cardsScheduled = 0;
            var scheduledInputs = Game.Current.Simulation.GetScheduledInputs(Side, InputType.Unit);
            foreach (var input in scheduledInputs)
            {
                if (input.Id == Card.Hash) cardsScheduled++;
            }

            _availableUnits = Card.UnitsAvailable - cardsScheduled;
            SetUnitsAmountText();
        }

        public void SetUnitsAmountText()
        {
            _unitsAmountText.text = AvailableUnits.ToString();
            // Transparency is switched only when the card moves into or out of having no units, so
            // it is not reapplied on every count change.
            if (_isTransparent != (AvailableUnits == 0))
            {
                _isTransparent = AvailableUnits == 0;
                SetTransparent(_isTransparent);
            }
        }

        public static Card CreateCard(string unitName, int index, BattleSide side, int amount)
        {
            var unitContainer = BaseConfig<UnitsConfig, UnitContainer>.Find(unitName);
            // The card id is the unit name followed by the index, so cards of one unit differ by
            // index.
            var card = new Card(unitName + index);

            card.SourceUnit = unitContainer.GetUnit();

            if (unitContainer.Spell != null)
            {
                var spellContainer = BaseConfig<SpellConfig, SpellContainer>.Find(unitContainer.Spell.name);
                card.Spell = spellContainer.GetSpell(index, side, card.SourceUnit);
                card.Spell.Side = side;
            }

            card.UnitName = unitContainer.name;
            // Capacity equals the starting amount, and that many units are added below.
            card.Capacity = amount;
            
            for (var i = 0; i < amount; i++)
            {
                AddUnitToCard(card, side);
            }

            return card;
        }

        public static void AddUnitToCard(Card card, BattleSide side)
        {
            var unitContainer = BaseConfig<UnitsConfig, UnitContainer>.Find(card.UnitName);
            // Each unit is a copy of the card's source unit.
            var unit = card.SourceUnit.Copy();

            var abilityContainer = BaseConfig<AbilityConfig, AbilityContainer>.Find(unitContainer.Ability);
            // Units whose ability is not found in the ability config get no ability.
            unit.Ability = abilityContainer != null ? new Ability(unit, side, abilityContainer.Data) : null;

            card.AddUnit(unit);
        }

        public void SetRarity()
        {
        }

        public void OnDrag(PointerEventData data)
        {
            // Dragging starts once per gesture, and only while units remain.
            if (_input.DraggedCard != this)
            {
                if (AvailableUnits > 0)
                    _input.StartDraggingCard(this, data.pointerId, false);
            }
        }

        public void SetTransparent(bool transparent, float alpha = 0.65f)
        {
            foreach (var img in _coloredElements)
            {
                img.SetValue(transparent ? alpha : img.Color.a);
            }
        }

        public void CastSpell(int lineIndex)
        {
            var input = new InputNode();
            input.Id = Card.Spell.Hash;
            // The line index is narrowed to short for the input node.
            input.LineIndex = (short)lineIndex;
            input.Type = InputType.Spell;
            input.Side = Side;
            Game.Current.ProcessPlayerInput(input);
            // The ring goes back to half value right after the cast input is sent.
            _spellRing.color = _spellRing.color.SetValue(0.5f);
        }

        public void SpendMana()
        {
            SpellIsReady = false;
            _spellIcon.fillAmount = 0f;
        }

        public void OnPointerClick(PointerEventData eventData)
        {
            _input.ClickCard(this, eventData.pointerId);
        }

        private void ShowInfo()
        {
            var window = Window.Show<UnitInfoWindow>();
            window.SetUp(Card.SourceUnit, Card.UnitsAvailable);
        }

        public void SelectSpell(bool selected)
        {
            SpellSelected = selected;
        }
        
        private void Update()
        {
            var localScale = _spellRect.localScale;
            // The spell icon grows to _selectedSpellSize while its spell is selected.
            var target = SpellSelected ? Vector3.one * _selectedSpellSize : Vector3.one;
            if (localScale != target)
            {
                // Eases toward the target at a rate of 25 per unscaled second, so it still moves
                // while game time is paused. At 60 fps each frame covers about 42% of the
                // remaining gap.
                localScale = Vector3.Lerp(localScale, target, Time.unscaledDeltaTime * 25f);
                _spellRect.localScale = localScale;
            }
        }

        public void Select(bool selected)
        {
            Selected = selected;
            // Only one transition runs at a time; a new one starts from wherever the old one
            // stopped.
            if (_transitionRoutine != null) StopCoroutine(_transitionRoutine);
            _transitionRoutine = StartCoroutine(TransitionRoutine(selected ? _selectedYPos : _deselectedYPos, selected ? _deselectedYPos : _selectedYPos,
                selected ? _selectedColorValue : _deselectedColorValue, selected ? _selectedScale : 1f));
            
            // Selected cards use the "Effect" sorting layer, others "UI".
            SetSortingLayer(selected ? "Effect" : "UI");
        }
        
        public void SetRegularPosition()
        {
            Selected = false;
            if (_transitionRoutine != null) StopCoroutine(_transitionRoutine);
            _transitionRoutine = StartCoroutine(TransitionRoutine(_regularYPos, Selected ? _deselectedYPos : _selectedYPos, _selectedColorValue, 1f));
        }

        private System.Collections.IEnumerator TransitionRoutine(float targetYPos, float oppositeYPos, float targetColorValue, float targetScaleMult)
        {
            var value = _colorValue;
            var scale = transform.localScale;
            var targetScale = Vector3.one * targetScaleMult;
            var pos = transform.localPosition;
            var targetPos = new Vector3(pos.x, targetYPos, pos.z);

            // Scales speed by the share of the full travel still left, so a partly finished move
            // takes proportionally less time. Example: transition time 0.5 with half the distance
            // left gives multiplier 0.5 and about 0.25 s.
            var speedMultiplier = Helper.Remap(Mathf.Abs(pos.y - targetYPos), 0f, Mathf.Abs(oppositeYPos - targetYPos), 0f, 1f);

            // A card already at the target gets multiplier 0 and skips straight to the final
            // values.
            if (speedMultiplier > 0f)
            {
                for (float i = 0; i < 1f; i += Time.unscaledDeltaTime / _selectionTransitionTime / speedMultiplier)
                {
                    _colorValue = Mathf.Lerp(value, targetColorValue, i);
                    SetColorValue(_colorValue);
                    transform.localPosition = Vector3.Lerp(pos, targetPos, i);
                    transform.localScale = Vector3.Lerp(scale, targetScale, i);
                    yield return null;
                }
            }

            // Applies the exact final values, since the loop ends just short of i = 1.
            SetColorValue(targetColorValue);
            transform.localPosition = targetPos;
            transform.localScale = targetScale;
            _transitionRoutine = null;
        }

        public void OnPointerDown(PointerEventData eventData)
        {
            if (_clicked)
            {
                // A second press within 0.25 s of the previous one opens the unit info window.
                if (Time.unscaledTime - _pointerDownTime < 0.25f)
                {
                    ShowInfo();
                }

                _clicked = false;
            }

            _clicked = true;
            _pointerDownTime = Time.unscaledTime;
        }
    }
}
