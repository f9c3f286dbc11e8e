/*
 * A clickable toggle filter for the deck builder's card collection. Subclasses decide through Fits
 * which card data matches, and IsCardValid also requires the filter to be active, so an inactive
 * filter rejects every card. Init links the builder and turns the filter on; each click flips the
 * filter, asks the builder to recalculate the collection and updates the highlight.
 */
namespace SwiftDeckBuilder
{
    using UnityEngine;
    using UnityEngine.EventSystems;

    public abstract class CardFilter : MonoBehaviour, IPointerClickHandler
    {
        [SerializeField]
        private GameObject _highlightImage;
        protected DeckBuilder _deckBuilder;

        public bool IsActive { get; set; }

        public bool IsCardValid(object cardData) => IsActive && Fits(cardData);

        protected abstract bool Fits(object cardData);

        public void Init(DeckBuilder builder)
        {
            _deckBuilder = builder;
            IsActive = true;
            _highlightImage.SetActive(true);
        }

        /// <summary>
        /// _deckBuilder is only set by Init, so clicks before Init reach a null builder.
        /// </summary>
        public void OnPointerClick(PointerEventData eventData)
        {
            IsActive = !IsActive;
            _deckBuilder.RecalculateCollection();
            _highlightImage.SetActive(IsActive);
        }
    }
}
