/*
 * Forwards pointer input on a card's spell area to the input system: a press counts as a spell
 * click, and a drag starts dragging the card once the spell is ready.
 */
using DarkTonic.MasterAudio;
using LineWars.Utils;
using UnityEngine;
using UnityEngine.EventSystems;

namespace LineWars.View
{
    public class SpellTrigger : MonoBehaviour, IPointerDownHandler, IDragHandler
    {
        private CardView _card;
        private InputSystem _inputSystem;

        /// <summary>
        /// Must be called before any pointer event, because both handlers use these references.
        /// </summary>
        public void SetUp(CardView card, InputSystem inputSystem)
        {
            _inputSystem = inputSystem;
            _card = card;
        }

        public void OnPointerDown(PointerEventData eventData)
        {
            _inputSystem.ClickSpell(_card, eventData.pointerId);
        }

        public void OnDrag(PointerEventData eventData)
        {
            // OnDrag fires on every movement, so dragging starts only if this card is not already
            // the dragged card.
            if (_inputSystem.DraggedCard != _card && _card.SpellIsReady) {
                _inputSystem.StartDraggingCard(_card, eventData.pointerId, true);
            }
        }
    }
}
