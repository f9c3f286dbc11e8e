/*
 * A position in the deck builder that holds at most one card and turns pointer input into builder
 * calls. PlaceCard parents the card under the slot, resets its offset and scale, copies the slot's
 * size and copies IsInDeck to the card. A drag starts a builder drag unless the card here refuses;
 * a quick click selects the card or the empty slot and records the time. Init must run first to
 * set the builder and RectTransform.
 */
namespace SwiftDeckBuilder
{
    using System.Collections.Generic;
    using UnityEngine;
    using UnityEngine.EventSystems;
    using UnityEngine.UI;

    public class CardSlot : MonoBehaviour, IDragHandler, IPointerClickHandler, IPointerDownHandler
    {
        [SerializeField]
        private Image _highlightImage;
        private DeckBuilder _builder;
        private float _pointerDownTime;
        [SerializeField]
        private float _dragThreshold = 1f;
        public Vector3 Position { get; set; }
        public RectTransform RectTransform { get; private set; }
        public List<Card> MovingCardsQueue = new List<Card>(10);
        public Card GhostCard { get; set; }
        public Card Card { get; set; }
        public bool IsInDeck { get; set; }
        public float ClickTime { get; set; }

        public void Init(DeckBuilder builder)
        {
            _builder = builder;
            RectTransform = GetComponent<RectTransform>();
        }

        public void PlaceCard(Card card)
        {
            // The slot and the card reference each other; this method doesn't clear a card already
            // in the slot.
            Card = card;
            card.Slot = this;

            card.RectTransform.SetParent(transform);
            card.RectTransform.localPosition = Vector3.zero;
            card.RectTransform.anchoredPosition = Vector3.zero;
            card.RectTransform.localScale = Vector3.one;

            // Copying sizeDelta makes the card fill the slot, which relies on the zeroed anchored
            // position set just above.
            card.RectTransform.sizeDelta = RectTransform.sizeDelta;
            card.IsInDeck = IsInDeck;
        }

        public void OnDrag(PointerEventData eventData)
        {
            // An empty slot still starts a drag; only a card that refuses dragging blocks it.
            if (Card != null && !Card.CanBeDragged())
            {
                return;
            }

            _builder.StartDrag(this, eventData);
        }

        public void SetHighlighted(bool highlighted)
        {
            _highlightImage.enabled = highlighted;
        }

        public void OnPointerClick(PointerEventData eventData)
        {
            // A press held for more than 0.5 s of unscaled time counts as a long press and selects
            // nothing: a press at 10.0 released at 10.6 is ignored.
            if (Time.unscaledTime - _pointerDownTime > 0.5f)
            {
                return;
            }

            if (Card != null)
            {
                _builder.SelectCard(Card);
            }

            else
            {
                _builder.SelectEmptySlot(this);
            }

            // ClickTime is only updated for clicks that were handled.
            ClickTime = Time.unscaledTime;
        }

        public void OnPointerDown(PointerEventData eventData)
        {
            _pointerDownTime = Time.unscaledTime;
        }
    }
}
