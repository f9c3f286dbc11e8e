/*
 * Lays out a row of card views for one side's hand and slides the hand into view. SetHand creates
 * the cards and centres them on a point with fixed spacing. Hide drops the hand down, and Show
 * moves it back to the camera anchor's target position with a coroutine.
 */
using System.Collections;
using System.Collections.Generic;
using LineWars.Model;
using UnityEngine;

namespace LineWars.View
{
    public class PlayerHandView : MonoBehaviour
    {
        /// <summary>
        /// Hides Component.transform with a value cached in Awake.
        /// </summary>
        public Transform transform { get; private set; }

        public Transform centerPoint;

        public float distanceBetweenCards = 5;

        public CardViewFactory cardFactory;

        public List<CardView> Cards = new List<CardView>();

        private Coroutine _showingRoutine;

        private CameraAnchor _cameraAnchor;

        private void Awake()
        {
            _cameraAnchor = GetComponent<CameraAnchor>();
            transform = base.transform;
        }

        /// <summary>
        /// Cards are centred on centerPoint. With 4 cards and spacing 5, the first sits at centre
        /// minus 10 plus 2.5, which is -7.5, and the rest follow at -2.5, 2.5 and 7.5.
        /// </summary>
        public void SetHand(List<Card> deck, BattleSide side, bool isLocalPVP)
        {
            gameObject.SetActive(true);
            Cards = cardFactory.GetCards(deck, side);
            var cardPos = centerPoint.localPosition - new Vector3(Cards.Count / 2f * distanceBetweenCards, 0);
            cardPos.x += distanceBetweenCards / 2;
            int row = 0;

            foreach (var cardView in Cards) {
                cardView.transform.SetParent(transform);
                cardView.OriginalPosition = cardPos + Vector3.right * (row * distanceBetweenCards);
                cardView.transform.localPosition = cardView.OriginalPosition;
                // In local PvP the right side's cards are turned 180 degrees about Y. Otherwise
                // every card faces forward.
                if (isLocalPVP) {
                    cardView.transform.localRotation = side == BattleSide.Left
                        ? Quaternion.identity
                        : Quaternion.Euler(0, -180, 0);
                }
                else {
                    cardView.transform.localRotation = Quaternion.identity;
                }

                cardView.Side = side;
                cardView.SetRegularPosition();
                row++;
            }
        }

        /// <summary>
        /// The hand is moved down by 5 units in local space and stays active. Show brings it back.
        /// </summary>
        public void Hide()
        {
            transform.localPosition = new Vector3(0, -5, 0);
        }

        /// <summary>
        /// Any running slide is stopped first, so two coroutines never pull the hand at once.
        /// </summary>
        public void Show()
        {
            if (_showingRoutine != null) StopCoroutine(_showingRoutine);
            gameObject.SetActive(true);
            _showingRoutine = StartCoroutine(ShowingAnim());
        }

        /// <summary>
        /// Uses unscaled time, so the slide still runs when the time scale is zero. It stops within
        /// 0.1 units in Y and then snaps exactly onto the target.
        /// </summary>
        private IEnumerator ShowingAnim()
        {
            while (Mathf.Abs(transform.localPosition.y - _cameraAnchor.TargetPosition.y) > 0.1f) {
                transform.localPosition = Vector3.Lerp(transform.localPosition, _cameraAnchor.TargetPosition, Time.unscaledDeltaTime * 5);
                yield return null;
            }
            _showingRoutine = null;
            transform.localPosition = _cameraAnchor.TargetPosition;
        }
    }
}
