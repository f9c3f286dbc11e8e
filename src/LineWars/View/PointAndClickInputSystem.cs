/*
 * Input mode where the player selects a card or a spell first and then taps a lane. Process clears
 * the selection when the pointer goes down outside the GUI. ClickCard and ClickSpell hold at most
 * one selected card or spell, with selecting one clearing the other. ClickLine then casts the
 * selected spell or spawns from the selected card and plays a ghost unit flying to the camp.
 */
using System.Collections;
using System.Collections.Generic;
using DarkTonic.MasterAudio;
using LineWars.Controller;
using LineWars.Model;
using LineWars.Utils;
using UnityEngine;

namespace LineWars.View
{
    public class PointAndClickInputSystem : InputSystem
    {
        [SerializeField]
        private CurveContainer _flyCurve;
        [SerializeField]
        private AnimationCurve _yFlyPosCurve;
        [SerializeField]
        private AnimationCurve _xFlyPosCurve;

        protected CardView _selectedCard;
        protected CardView _selectedSpell;

        /// <summary>
        /// Builds a ghost unit view and moves it from the card to a point just before its camp's
        /// spawn point over about half a second of unscaled time. Curve offsets are added on each
        /// axis. When it arrives the camp plays its summon animation and the ghost is hidden.
        /// </summary>
        private IEnumerator FlyUnitToLine(CardView card, LineView lineView)
        {
            var dur = 0.5f;
            var t = 0f;
            var from = card.transform.position;
            var to = lineView.GetCamp(card.Side).SpawnPoint.position - new Vector3(1.827f, 0, 0);
            var unit = card.Unit.CreateUnitView();
            unit.Flippable.Flipped = false;
            unit.Animator.PlayAnimation(unit.IdleHash);
            unit.MainSprite.gameObject.SetActive(true);
            unit.SetAsGhost(false);
            unit.HealthBarView.gameObject.SetActive(false);
            while (t < 1) {
                var pos = Vector3.Lerp(from, to, _flyCurve.Evaluate(t));
                pos.y += _yFlyPosCurve.Evaluate(t);
                pos.x += _xFlyPosCurve.Evaluate(t);
                unit.transform.position = pos;
                // With dur 0.5, t rises by twice the frame time, so at 60 frames per second it
                // reaches 1 after about 30 frames.
                t += Time.unscaledDeltaTime / dur;
                yield return null;
            }
            lineView.GetCamp(card.Side).PlaySummonAnimation();
            unit.gameObject.SetActive(false);
        }

        protected override void Process()
        {
            if (GetPointerDown()) {
                // Mobile checks the first touch, and other platforms check the mouse.
                var pointerOverGui = Application.isMobilePlatform
                    ? Helper.IsPointerOverGUI(Input.GetTouch(0).fingerId)
                    : Helper.isPointerOverGUI;
                if (!pointerOverGui) {
                    Deselect();
                }
            }
        }

        /// <summary>
        /// The spell and the card are cleared separately. Clearing a card also returns every card
        /// to its regular position.
        /// </summary>
        public void Deselect()
        {
            if (_selectedSpell) {
                _selectedSpell.SelectSpell(false);
                _selectedSpell = null;
            }
            if (_selectedCard != null) {
                _selectedCard.Select(false);
                _selectedCard = null;
                foreach (var card in _cards) {
                    card.SetRegularPosition();
                }
            }
        }

        /// <summary>
        /// Returns false while no game is running, so Process never deselects outside a game.
        /// </summary>
        private bool GetPointerDown()
        {
            if (Game.Current == null || !Game.Current.Running) {
                return false;
            }
            if (Application.isMobilePlatform) {
                return Input.touchCount > 0 && Input.GetTouch(0).phase == TouchPhase.Began;
            }
            return Input.GetMouseButtonDown(0);
        }

        /// <summary>
        /// Selecting a card drops any selected spell. A card with no units left cannot be selected
        /// and leaves the previous card selection unchanged.
        /// </summary>
        public override void ClickCard(CardView card, int pointerId)
        {
            if (!Active || Game.Current == null || !Game.Current.Running) {
                return;
            }
            if (_selectedSpell != null) {
                _selectedSpell.SelectSpell(false);
                _selectedSpell = null;
            }

            if (card.AvailableUnits > 0) {
                foreach (var other in _cards) {
                    if (other == card) continue;
                    other.Select(false);
                }
                _selectedCard = card;
                _selectedCard.Select(true);
            }
        }

        /// <summary>
        /// Clicking the spell that is already selected unselects it. A spell that is not ready
        /// changes nothing beyond clearing the card selection.
        /// </summary>
        public override void ClickSpell(CardView card, int pointerId)
        {
            if (!Active) {
                return;
            }
            if (_selectedCard != null) {
                Deselect();
            }
            if (_selectedSpell != null && _selectedSpell == card) {
                _selectedSpell.SelectSpell(false);
                _selectedSpell = null;
                return;
            }
            if (card.SpellIsReady) {
                foreach (var other in _cards) {
                    if (other == card) continue;
                    other.SelectSpell(false);
                }
                _selectedSpell = card;
                _selectedSpell.SelectSpell(true);
            }
        }

        /// <summary>
        /// A selected spell takes precedence over a selected card. The spell is used only when
        /// ReadyToDrop accepts the lane. The card is deselected once its last unit has been spent.
        /// </summary>
        public override void ClickLine(LineView line)
        {
            if (!Active) {
                return;
            }
            base.ClickLine(line);
            _tapEffect.Play(GetPointer(0).SetZ(10));
            if (_selectedSpell != null) {
                if (ReadyToDrop(line, _selectedSpell, true)) {
                    _selectedSpell.SpendMana();
                    _selectedSpell.CastSpell(line.Index);
                    _selectedSpell.SelectSpell(false);
                    _selectedSpell = null;
                }
            }
            else if (_selectedCard != null && _selectedCard.AvailableUnits > 0) {
                TryToSpawn(line, _selectedCard);
                StartCoroutine(FlyUnitToLine(_selectedCard, line));
                if (_selectedCard.AvailableUnits == 0) Deselect();
            }
        }
    }
}
