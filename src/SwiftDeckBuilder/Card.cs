/*
 * Abstract base for a card in the deck builder. It holds the card's data, amount, selection, slot
 * and movement values, and leaves all visuals to subclasses. Setting Selected, or calling SetUp or
 * SetAmount, stores the value and then calls a protected hook, so a subclass redraws right after
 * the state changes. Init has to run before RectTransform is read, for example by
 * CardSlot.PlaceCard.
 */
namespace SwiftDeckBuilder
{
    using UnityEngine;

    public abstract class Card : MonoBehaviour
    {
        private bool _selected;
        public RectTransform RectTransform { get; private set; }
        public CardSlot Slot { get; set; }
        public object CardData { get; private set; }
        public bool IsInDeck { get; set; }
        public bool IsMoving { get; set; }
        public int Amount { get; private set; }
        public Vector3 TargetPosition { get; set; }
        public Vector3 InitialVelocity { get; set; }
        public int Cost { get; protected set; }
        public float AnimationTime { get; set; }

        public bool Selected
        {
            get => _selected;
            // OnSelected is called on every set, including when the value hasn't changed, so
            // subclasses must tolerate repeated calls.
            set
            {
                _selected = value;
                OnSelected(value);
            }
        }

        public virtual void Init()
        {
            // The cached RectTransform stays null until Init runs.
            RectTransform = GetComponent<RectTransform>();
        }

        public void SetUp(object cardData)
        {
            // The data is stored before the hook runs, so OnSetUp can also read it through
            // CardData; its type is whatever the caller passes, and subclasses cast it.
            CardData = cardData;
            OnSetUp(CardData);
        }

        public void SetAmount(int amount)
        {
            Amount = amount;
            OnAmountChanged(amount);
        }

        public abstract void OnCollectionChanged(bool infiniteCollection = false);
        public abstract Vector3 GetFacePosition(int amountOffset = 0);
        public abstract bool ValueEqual(object card);
        public abstract void SetSemiTransparent();

        protected abstract void OnAmountChanged(int amount);
        protected abstract void OnSetUp(object cardData);
        public abstract bool CanBeDragged();
        protected abstract void OnSelected(bool selected);
        public abstract void SetDimmed(bool dimmed, bool semitransparent = false);
        public abstract void SetColorDarkness(float darkness);
        public abstract void StartAnimation();
        public abstract void LerpDarkness(float target);
        public abstract void OnDrag();
    }
}
