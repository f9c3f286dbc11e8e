/*
 * Drives card drag-and-drop in battle. Clicking a card or a spell starts a drag that creates a
 * ghost object, and each Update moves the ghost toward the pointer and highlights the line under
 * it. Releasing over a highlighted line spawns a unit or casts the spell, while a cancelled drag
 * lets the ghost slide back home before it is hidden. The drag state is shared by these methods:
 * _isDraggingCard, _draggedObject, DraggedCard and _overlappingLine. CancelDrag resets that state
 * and also runs when a session starts.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using LineWars.Controller;
using LineWars.Model;

namespace LineWars.View
{
	public class InputSystem : MonoBehaviour
	{
		private Camera _cam;

		[SerializeField]
		protected Effect _tapEffect;

		private bool _isDraggingCard;

		public float lerpSpeed = 5;
		private LineView _overlappingLine;
		private IDragable _draggedObject;
		private int _pointerId;
		private bool _isSpell;
		private float _lastInputTime;
		/// <summary>
		/// Reused by RaycastLine so hit tests allocate nothing; only up to 32 overlapping colliders
		/// are looked at.
		/// </summary>
		private readonly Collider2D[] _colliderBuffer = new Collider2D[32];

		public CardView DraggedCard { get; private set; }
		public event Action OnUnitSpawned;
		protected List<CardView> _cards;
		private bool _active = true;

		public bool Active
		{
			get => _active;
			set
			{
				// SetActive runs before the field is stored; it only changes card transparency and
				// never reads _active.
				SetActive(value);
				_active = value;
			}
		}

		protected virtual void Awake()
		{
			_cam = Camera.main;
			// Cancels a drag in progress when a new session starts, so no ghost or highlight
			// carries over.
			EventManager.OnSessionStarted += CancelDrag;
		}

		private void Update()
		{
			Process();
		}

		protected virtual void Process()
		{
			ProcessDragAndDrop();
		}

		public void SetUp(List<CardView> cards)
		{
			// Copied so that later changes to the caller's list do not change which cards
			// SetActive and ResetCardsUnitAmount touch.
			_cards = new List<CardView>(cards);
		}

		public void ResetCardsUnitAmount()
		{
			foreach (var card in _cards)
				card.AvailableUnits = card.Card.UnitsAvailable;
		}

		protected void ProcessDragAndDrop()
		{
			if (_isDraggingCard)
			{
				var mousePosition = GetPointer(_pointerId);
				// The converted pointer's z comes from the camera, so it is overwritten to one
				// unit below the ghost's home z.
				mousePosition.z = _draggedObject.OriginalPosition.z - 1;
				
				// The lerp factor scales with frame time: at 60 fps with lerpSpeed 5, the ghost
				// covers about 8% of the remaining gap each frame and trails the pointer.
				_draggedObject.transform.position = Vector3.Lerp(_draggedObject.transform.position, mousePosition, Time.deltaTime * lerpSpeed);

				var line = RaycastLine(GetPointer(_pointerId));

				// The highlight only changes when the line under the pointer changes, and its on
				// state records whether ReadyToDrop allowed the drop there.
				if (_overlappingLine != line)
				{
					if (_overlappingLine != null)
						_overlappingLine.SetHighlighted(false);

					_overlappingLine = line;

					if (_overlappingLine != null)
						_overlappingLine.SetHighlighted(ReadyToDrop(line, DraggedCard, _isSpell));
				}

				if (IsPointerUp(_pointerId))
				{
					// A release counts as a drop only on a line whose highlight is on.
					if (line && line.HighlightObject.activeSelf)
						Drop(line, DraggedCard, _isSpell);
					else
					{
						CancelDrag();
						// The ghost stays shown to slide back home below.
						if (_draggedObject != null) _draggedObject.gameObject.SetActive(true);
					}
				}
			}
			else if (_draggedObject != null)
			{
				// No drag is in progress, but a ghost is still set, so it is sliding back home
				// after a cancel.
				_draggedObject.transform.position = Vector3.Lerp(_draggedObject.transform.position, _draggedObject.OriginalPosition, Time.deltaTime * lerpSpeed);

				var distance = Vector3.SqrMagnitude(_draggedObject.transform.position - _draggedObject.OriginalPosition);

				// A squared distance below 0.1 means within about 0.32 world units of home; the
				// ghost is then hidden and released.
				if (distance < 0.1f)
				{
					_draggedObject.gameObject.SetActive(false);
					_draggedObject = null;
				}
			}
		}

		public bool ReadyToDrop(LineView line, CardView card, bool isSpell)
		{
			if (line == null)
				return false;

			// Spells need targets. FirstAlly needs live units of the card's side on that line,
			// FirstEnemy needs live units on both sides, and any other pivot needs live units in
			// the player's camp line. Unit cards only need an unoccupied line.
			if (isSpell)
			{
				if (card.Card.Spell.Ability.Data.PivotUnit == PivotUnit.FirstAlly)
					return Game.Current.Simulation.LineController.GetLine((short) line.Index, card.Side).AliveUnits.Count > 0;
				
				if (card.Card.Spell.Ability.Data.PivotUnit == PivotUnit.FirstEnemy)
					return Game.Current.Simulation.LineController.GetLine((short) line.Index, card.Side.Opposite()).AliveUnits.Count > 0
					       && Game.Current.Simulation.LineController.GetLine((short) line.Index, card.Side).AliveUnits.Count > 0;
				
				return line.PlayerCampView.Line.AliveUnits.Count > 0;
			}
			else
			{
				return !line.IsOccupied();
			}
		}

		public void Drop(LineView line, CardView card, bool isSpell)
		{
			if (isSpell)
			{
				if (ReadyToDrop(line, card, isSpell))
				{
					card.CastSpell(line.Index);
					_tapEffect.Play(_draggedObject.transform.position, Vector3.zero);
					CancelDrag();
				}
				else
				{
					CancelDrag();
				}
			}
			else
			{
				if (ReadyToDrop(line, card, isSpell))
				{
					BattleView.Instance.SpawnUnit(card.Card, line, card.Side);
					card.AvailableUnits--;
					OnUnitSpawned?.Invoke();
					_tapEffect.Play(_draggedObject.transform.position, Vector3.zero);
					CancelDrag();
				}
				else
				{
					CancelDrag();
					return;
				}
			}

			// Clearing _draggedObject after a successful drop stops the slide home. A failed drop
			// returns before this point and leaves the ghost set, so ProcessDragAndDrop moves it
			// home and releases it.
			DraggedCard = null;
			_draggedObject = null;
			_isDraggingCard = false;
			line.SetHighlighted(false);
			_overlappingLine = null;
		}

		public void TryToSpawn(LineView line, CardView card)
		{
			// Spawns without a drag or ghost, using the same occupancy check as a dropped unit
			// card.
			if (ReadyToDrop(line, card, false))
			{
				BattleView.Instance.SpawnUnit(card.Card, line, card.Side);
				card.AvailableUnits--;
				OnUnitSpawned?.Invoke();
			}
		}

		private LineView RaycastLine(Vector3 point)
		{
			// Returns the first overlapping collider that carries a LineView; other colliders
			// under the point are skipped.
			var overlaps = Physics2D.OverlapPointNonAlloc(point, _colliderBuffer);

			for (var i = 0; i < overlaps; i++)
			{
				var line = _colliderBuffer[i].GetComponent<LineView>();
				if (line != null)
					return line;
			}

			return null;
		}

		private bool IsPointerUp(int id)
		{
			// On mobile, the touch with this index is used while it exists; otherwise the mouse is
			// read, which is always the case off mobile.
			if (Application.isMobilePlatform && id < Input.touchCount)
			{
				var touch = Input.GetTouch(id);

				if (touch.phase == TouchPhase.Ended || touch.phase == TouchPhase.Canceled)
					return true;
				
				return false;
			}
			
			return Input.GetMouseButtonUp(0);
		}

		public Vector3 GetPointer(int id)
		{
			if (Application.isMobilePlatform && id < Input.touchCount)
			{
				return _cam.ScreenToWorldPoint(Input.GetTouch(id).position);
			}
			
			return _cam.ScreenToWorldPoint(Input.mousePosition);
		}

		public void CancelDrag()
		{
			// Hides the ghost but leaves _draggedObject set, so a caller can reactivate it to
			// slide back, and ProcessDragAndDrop releases it once it is home.
			if (_draggedObject != null)
				_draggedObject.gameObject.SetActive(false);

			_isDraggingCard = false;

			if (_overlappingLine)
				_overlappingLine.SetHighlighted(false);

			_overlappingLine = null;
			DraggedCard = null;
		}


		public virtual void ClickCard(CardView card, int pointerId)
		{
			StartDraggingCard(card, pointerId, false);
		}

		public virtual void ClickLine(LineView line)
		{
		}

		public virtual void ClickSpell(CardView card, int pointerId)
		{
			StartDraggingCard(card, pointerId, true);
		}

		public void StartDraggingCard(CardView card, int pointerID, bool isSpell)
		{
			if (!Active) return;
			
			// Ignores a drag start within 0.25 seconds of the previous one.
			if (Time.time - _lastInputTime < 0.25f) return;

			if (_isDraggingCard) return;

			// A ghost still sliding home from an earlier drag is hidden and replaced by the new
			// one.
			if (_draggedObject != null)
			{
				_draggedObject.gameObject.SetActive(false);
			}

			_pointerId = pointerID;
			DraggedCard = card;
			_isSpell = isSpell;

			_lastInputTime = Time.time;

			if (isSpell)
			{
				// Spell ghosts come from a pool and start at the card's mana point. Unit ghosts
				// are new unit views placed on the card, with the health bar hidden and drawn on
				// the Effect sorting layer.
				var spell = card.Unit.Spell.SpellViewPool.Pick();
				spell.OriginalPosition = card.SpellManaPoint;
				spell.transform.position = spell.OriginalPosition;
				spell.gameObject.SetActive(true);
				spell.DragEffect.gameObject.SetActive(true);
				_draggedObject = spell;
			}
			else
			{
				var unit = card.Unit.CreateUnitView();
				unit.Flippable.Flipped = false;
				unit.Animator.PlayAnimation(unit.IdleHash);
				unit.MainSprite.gameObject.SetActive(true);
				unit.SetAsGhost(false);
				unit.MainSprite.sortingLayerID = SortingLayer.NameToID("Effect");
				unit.OriginalPosition = card.transform.position;
				unit.HealthBarView.gameObject.SetActive(false);
				unit.transform.position = card.transform.position;
				_draggedObject = unit;
			}

			_isDraggingCard = true;
			_overlappingLine = null;
		}

		public void SetActive(bool active)
		{
			if (_cards == null)
				return;
			
			foreach (var card in _cards)
			{
				// When enabling, cards with no units left are skipped and keep their current look.
				if (active && card.Card.Units.Count == 0)
					continue;

				card.SetTransparent(!active, 0.65f);
			}
		}
	}
}
