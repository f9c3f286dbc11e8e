/*
 * Drives a card deck-building screen: a paged collection grid and a row of deck slots, with cards
 * moved between them by dragging, flicking, or selecting a card and then tapping a slot. Init
 * builds the card pools and slots once. SetUp loads the data, and one frame later LateSetUp draws
 * both sides. A move lowers the source card's amount and sends a pooled single-copy card that
 * Update either flies into a target slot or shrinks away. When it lands, the target's amount or
 * the collection data goes up and Deck is rebuilt from the slots, while each slot's
 * MovingCardsQueue marks copies still in flight so later moves and drags steer around it.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Helper = LineWars.Utils.Helper;
using LineWars.Model;
using LineWars.UI;

namespace SwiftDeckBuilder
{
	public class DeckBuilder : MonoBehaviour
	{
		/// <summary>
		/// Number of collection slots created in Init, and the number of filtered entries shown per
		/// page.
		/// </summary>
		[SerializeField] private int _collectionPageSize = 12;
		/// <summary>
		/// Number of deck slots created. SetUp can hide the trailing ones through its maxDeckSize
		/// argument.
		/// </summary>
		[SerializeField] private int _deckSize = 6;
		[SerializeField] private Card _cardPrefab;
		[SerializeField] private CardSlot _cardSlotPrefab;
		[SerializeField] private RectTransform _collectionContainer;
		[SerializeField] private RectTransform _deckContainer;
		[SerializeField] private Button _scrollLeftButton;
		[SerializeField] private Button _scrollRightButton;
		/// <summary>
		/// Rate factor for the Vector3.Lerp steps used by the dragged card and flying cards, scaled
		/// by unscaled delta time so animations keep running when time scale is zero.
		/// </summary>
		[SerializeField] private float _lerpSpeed = 25f;

		public List<object> Collection { get; private set; }
		public List<object> OriginalCollection { get; private set; }
		public List<object> Deck { get; private set; }
		public List<CardSlot> DeckSlots => _deckSlots;
		public List<CardSlot> CollectionSlots => _collectionSlots;
		public bool IsSetUp { get; private set; }
		public int FoodLeft => Window.Get<DeckBuilderWindow>().FoodLeft;
		public Card DraggedCard => _draggedCard;

		public event Action OnAnimationStarted;
		public event Action OnCollectionChangedEvent;
        
        public delegate bool CardValidationHandler(object cardData);
		public delegate bool CardDataEqualityHandler(object cardDataA, object cardDataB);

		/// <summary>
		/// Animated copies currently flying toward a slot. Update lerps them and EndAnimation lands
		/// them.
		/// </summary>
		private readonly List<Card> _movingCards = new List<Card>(3);
		/// <summary>
		/// Animated copies returning to the collection without a visible target slot. Update scales
		/// them down to nothing.
		/// </summary>
		private readonly List<Card> _shrinkingCards = new List<Card>(3);
		private readonly List<RaycastResult> _raycastResults = new List<RaycastResult>(25);
		private readonly List<CardSlot> _collectionSlots = new List<CardSlot>();
		private readonly List<CardSlot> _deckSlots = new List<CardSlot>();
		private readonly List<Card> _collectionCards = new List<Card>(50);
		private readonly List<object> _filteredCollection = new List<object>();
		private readonly List<object> _pageFilteredCollection = new List<object>();

		private CardPool _deckPool;
		private CardPool _collectionPool;
		private CardPool _animatedCardPool;
		private Card _draggedCard;
		private Card _stackedCard;
		private Vector3 _dragVelocity;
		private Vector3 _prevDragPosition;
		private float _dragStartTime;
		private PointerEventData _dragData;
		private bool _dragging;
		private PointerEventData _pointerData;
		private CardSlot _currentSlot;
		private GraphicRaycaster _raycaster;
		private CardDataEqualityHandler _cardDataEqualityHandler;
		private CardValidationHandler _cardDataValidator;
		private Func<object, object> _cardCopyHandler;
		private int _maxDeckSize;
		private CardFilter[] _filters;
		private Action _fightButtonCallback;
		private Card _selectedCard;
		private bool _wipingDeck;
		private int _currentPage;

		/// <summary>
		/// Must run before SetUp, because SetUp and the display methods index into the slot lists
		/// filled here. Prefabs are deactivated first so that each instantiated card and slot
		/// starts inactive.
		/// </summary>
		public  void Init()
		{
			_raycaster = GetComponentInParent<GraphicRaycaster>();
			_pointerData = new PointerEventData(EventSystem.current);
			_filters = GetComponentsInChildren<CardFilter>();

			Deck = new List<object>();
			Collection = new List<object>();

			_cardPrefab.gameObject.SetActive(false);
			_cardSlotPrefab.gameObject.SetActive(false);

			// Each pool is pre-filled to its expected size but grows on demand in Pick.
			_deckPool = new CardPool(_deckSize, CreateCard);
			_collectionPool = new CardPool(_collectionPageSize, CreateCard);
			_animatedCardPool = new CardPool(5, CreateCard);

            foreach (CardFilter filter in _filters)
			{
				filter.Init(this);
			}

			for (int i = 0; i < _collectionPageSize; i++)
			{
				var slot = CreateSlot(_collectionContainer);
				slot.gameObject.SetActive(true);
				_collectionSlots.Add(slot);
			}

			for (int i = 0; i < _deckSize; i++)
			{
				var deckSlot = CreateSlot(_deckContainer);
				deckSlot.IsInDeck = true;
				deckSlot.gameObject.SetActive(true);
				_deckSlots.Add(deckSlot);
			}

			_stackedCard = CreateCard();
			_stackedCard.RectTransform.SetParent(transform);
			_stackedCard.RectTransform.localScale = Vector3.one;
			_stackedCard.gameObject.SetActive(false);
		}
        
		/// <summary>
		/// The collection is copied twice, so OriginalCollection keeps the loaded state while
		/// Collection is edited as cards return. Drawing is deferred to LateSetUp, so IsSetUp is
		/// already true before any card appears.
		/// </summary>
		public void SetUp(int maxDeckSize, IEnumerable<object> collection, IEnumerable<object> deck, CardValidationHandler cardDataValidator, 
		                  CardDataEqualityHandler cardDataEqualityHandler, Func<object, object> cardCopyHandler)
		{
			_maxDeckSize = maxDeckSize;
			_cardDataValidator = cardDataValidator;
			_cardCopyHandler = cardCopyHandler;
			_cardDataEqualityHandler = cardDataEqualityHandler;

			OriginalCollection = new List<object>(collection);
			Collection = new List<object>(OriginalCollection);
			Deck = new List<object>(deck);

			for (int i = 0; i < _deckSize; i++)
			{
				_deckSlots[i].Card = null;
				_deckSlots[i].MovingCardsQueue.Clear();
                // Deck slots beyond maxDeckSize are hidden. Because inactive slots are skipped by
                // GetClosestSlot and MoveCardToDeck, they can never receive cards.
                _deckSlots[i].gameObject.SetActive(i < maxDeckSize);
			}
			
			// Deactivating every animated copy discards any in-flight cards left over from a
			// previous setup.
			_animatedCardPool.Reset();
			StartCoroutine(LateSetUp());
			IsSetUp = true;
		}
        
		/// <summary>
		/// Counts pages of the filtered list by filling pages one entry at a time. With 12 per
		/// page, 25 entries give 3 pages and 24 give 2. An empty list still yields 1, so page 0
		/// always exists.
		/// </summary>
		private int GetPagesAmount()
		{
			var count = _filteredCollection.Count;
            
			int size = 0;
			int pages = 1;
			for (int i = 0; i < count; i++)
			{
				size++;
				if (size > _collectionPageSize)
				{
					size = 1;
					pages++;
				}
			}

			return pages;
		}

		/// <summary>
		/// Clears the selection highlight on both the card and any ghost card in its slot.
		/// </summary>
		private void DeselectCard()
		{
			if (_selectedCard != null)
			{
				if (_selectedCard.Slot.GhostCard)
				{
					_selectedCard.Slot.GhostCard.Selected = false;
				}
				_selectedCard.Selected = false;
				_selectedCard = null;
			}
		}
        
		public void WipeDeck()
		{
			StartCoroutine(WipingDeck());
		}

		/// <summary>
		/// The flag makes a second call a no-op while a wipe is running. Each copy of every deck
		/// card is sent back to the collection one at a time, 0.1 seconds apart.
		/// </summary>
		private IEnumerator WipingDeck()
		{
			if (_wipingDeck)
			{
				yield break;
			}

			_wipingDeck = true;
            
			// Slot positions are cached before any card leaves, since empty target slots are
			// animated toward these cached positions.
			UpdateSlotPositions();
			DeselectCard();
            
			foreach (var slot in _deckSlots)
			{
				if (slot.Card != null && slot.Card.IsInDeck)
				{
					int amount = slot.Card.Amount;
					for (int i = 0; i < amount; i++)
					{
						// The animated copy is launched before the slot's count drops. When the
						// last copy is taken, here or by the player during the wait, the deck slot
						// is cleared and slot.Card becomes null.
						if (slot.Card == null) break;
						MoveCardToCollection(slot.Card);
						PickCardFromSlot(slot);
						yield return new WaitForSeconds(.1f);
					}
				}
			}

			_wipingDeck = false;
		}
        
		/// <summary>
		/// Runs the per-frame work in a fixed order: follow the dragged card and detect its drop,
		/// track the pointer position used for raycasts, advance flying and shrinking copies, then,
		/// if any copy finished, rebuild Deck and refresh the cards.
		/// </summary>
		private void Update()
		{
			if (_draggedCard != null)
			{
				var currentPos = _draggedCard.RectTransform.position;
				// The velocity is the card's movement over one frame in screen units. OnCardDrop
				// reads its y component to detect a flick.
				_dragVelocity = currentPos - _prevDragPosition;
				_prevDragPosition = currentPos;
            
				var dragPointer = GetDragPointer();
				_draggedCard.RectTransform.position = Vector3.Lerp(currentPos, dragPointer, Time.unscaledDeltaTime * _lerpSpeed);
                
				if (IsDragPointerUp())
				{
					OnCardDrop();
				}
			}

			if (Application.isMobilePlatform)
			{
				if (Input.touchCount > 0)
				{
					_pointerData.position = Input.GetTouch(0).position;
				}
			}
			else
			{
				_pointerData.position = Input.mousePosition;
			}

			bool isCardFinished = false;
			// Iterates backwards over the flying cards. EndAnimation only clears IsMoving, and
			// finished cards are removed all at once further down.
			for (int i = _movingCards.Count - 1; i >= 0; i--)
			{
				var card = _movingCards[i];
				var pos = card.RectTransform.position;
				var target = card.TargetPosition;
				card.RectTransform.position = Vector3.Lerp(pos, target, Time.unscaledDeltaTime * _lerpSpeed);

				// A copy counts as arrived once it is within 1 unit of its target, since the
				// squared distance is compared against 1.
				if (Vector3.SqrMagnitude(pos - target) < 1f)
				{
					EndAnimation(card);
					isCardFinished = true;
				}
			}
            
			for (int i = 0; i < _shrinkingCards.Count; i++)
			{
				var card = _shrinkingCards[i];
				// The scale shrinks by a fixed rate of 20, independent of _lerpSpeed.
				card.RectTransform.localScale = Vector3.Lerp(card.RectTransform.localScale, Vector3.zero, Time.unscaledDeltaTime * 20f);

				if (card.RectTransform.localScale.x < 0.01f)
				{
                    card.Slot = null;
                    // A shrinking copy has no slot to land in, so its return is recorded by
                    // raising Amount on the matching entry in Collection, found through the
                    // equality handler. If no entry matches, the copy simply disappears.
                    var cardInCollection = Collection.Find(s => _cardDataEqualityHandler(s, card.CardData)) as DeckSlot;
                    if (cardInCollection != null)
                    {
                        cardInCollection.Amount++;
                    }  
					_shrinkingCards.Remove(card);
					isCardFinished = true;
                    card.gameObject.SetActive(false);
				}
			}

			if (isCardFinished)
			{
				// Removes every copy whose IsMoving was cleared by EndAnimation this frame.
				_movingCards.RemoveAll(c => !c.IsMoving);

				CalculateDecks();
				OnCollectionChanged();
			}

			if (IsPointerDownOnEmptyArea())
			{
				DeselectCard();
			}
		}

		/// <summary>
		/// Lands a flying copy. One entry is popped from the target slot's queue, since only the
		/// count matters. An empty slot gets a fresh deck-pool card built from the copy's
		/// single-amount data, and an occupied slot drops its ghost and has its amount raised by
		/// one.
		/// </summary>
		private void EndAnimation(Card card)
		{
			if (card == null)
			{
				return;
			}
			card.Slot.MovingCardsQueue.RemoveAt(card.Slot.MovingCardsQueue.Count - 1);

			if (card.Slot.Card == null)
			{
				var newCard = _deckPool.Pick();
				newCard.SetUp(card.CardData);
				newCard.gameObject.SetActive(true);
                card.Slot.PlaceCard(newCard);
			}
			else
			{
				if (card.Slot.GhostCard != null)
				{
					card.Slot.GhostCard.gameObject.SetActive(false);
					card.Slot.GhostCard = null;
				}
				card.Slot.Card.SetAmount(card.Slot.Card.Amount + 1);
			}

			card.Slot = null;
			card.gameObject.SetActive(false);
			card.IsMoving = false;
		}
        
		/// <summary>
		/// Counts flying copies whose data equals the card's data. MoveCard uses the count to stack
		/// target positions, and SelectEmptySlot uses it to reserve food.
		/// </summary>
		public int GetMovingCardsAmount(Card card)
		{
			int count = 0;
			foreach (var movingCard in _movingCards)
			{
				if (_cardDataEqualityHandler(movingCard.CardData, card.CardData))
				{
					count++;
				}
			}
            
			return count;
		}

		public List<Card> GetMovingCards()
		{
			return _movingCards;
		}
        
		/// <summary>
		/// Ignored while a drag is active. Selecting the already selected card again within 0.25
		/// seconds of its slot's ClickTime opens the info window. Choosing a different card with
		/// equal data treats that card's slot as the destination, and any other card replaces the
		/// selection.
		/// </summary>
		public void SelectCard(Card card)
		{
			if (_draggedCard != null)
			{
				return;
			}
			
			if (_selectedCard != null)
			{
				if (_selectedCard == card)
				{
					if (Time.unscaledTime - card.Slot.ClickTime < 0.25f)
					{
						ShowInfo(card);
					}
				}
				else
				{
					if (_cardDataEqualityHandler(_selectedCard.CardData, card.CardData))
					{
						SelectEmptySlot(card.Slot);
						return;
					}

					DeselectCard();

				}
			
			}
			
			if (card.Slot.GhostCard)
			{
				card.Slot.GhostCard.Selected = true;
			}
			card.Selected = true;
			_selectedCard = card;
			// Moving the card to the last sibling index draws it above its neighbours.
			_selectedCard.RectTransform.SetSiblingIndex(_selectedCard.RectTransform.parent.childCount - 1);
		}

		/// <summary>
		/// Acts as the second tap of a select-then-tap move. A target on the same side as the
		/// selected card only clears the selection, while a target on the other side moves one copy
		/// there if the card has copies left, may be dragged and fits the food budget.
		/// </summary>
		public void SelectEmptySlot(CardSlot slot)
		{
			if (slot.GhostCard != null)
			{
				slot.GhostCard.Selected = true;
			}

			if (_selectedCard != null)
			{
				if ((!_selectedCard.IsInDeck && !slot.IsInDeck) || (_selectedCard.IsInDeck && slot.IsInDeck))
				{
					DeselectCard();
					return;
				}
				UpdateSlotPositions();

				int movingCardsAmount = GetMovingCardsAmount(_selectedCard);
                // Deck cards are always allowed to leave. A collection card must also cover the
                // copies of it already in flight: with cost 3, two in flight and FoodLeft 8, 3 + 2
                // × 3 = 9 exceeds 8, so the move is refused.
                var isValidByFood = _selectedCard.IsInDeck || _selectedCard.Cost + movingCardsAmount * _selectedCard.Cost <= FoodLeft;
                if (_selectedCard.Amount > 0 && _selectedCard.CanBeDragged() && isValidByFood)
				{
					if (slot.IsInDeck)
					{
						MoveCardToDeck(_selectedCard, slot);
					}
					else
					{
						MoveCardToCollection(_selectedCard);
					}

					// The source count is lowered only after the copy is launched, because
					// PickCardForAnimation copies data from the source card.
					PickCardFromSlot(_selectedCard.Slot);
				}
				else
				{
					DeselectCard();
				}
			}
		}

		/// <summary>
		/// Expects the card data to be a DeckSlot and looks up its unit by UnitId.
		/// </summary>
		public void ShowInfo(Card card)
		{
			var slot = (card.CardData as DeckSlot);
			Window.Show<UnitInfoWindow>().SetUp(BaseConfig<UnitsConfig, UnitContainer>.Find(slot.UnitId).GetUnit(), 0);
		}
        
		private CardSlot CreateSlot(Transform container)
		{
			CardSlot slot = Instantiate(_cardSlotPrefab);
			slot.Init(this);
			slot.gameObject.SetActive(false);
			slot.SetHighlighted(false);
            
			slot.transform.SetParent(container);
			slot.transform.localScale = Vector3.one;
			slot.transform.SetAsLastSibling();
            
			return slot;
		}
		
		/// <summary>
		/// Lands every flying copy at once, empties all slot queues and redraws the current page
		/// from scratch, then rebuilds Deck and updates the scroll buttons.
		/// </summary>
		public void RecalculateCollection()
		{
			if (_movingCards.Count > 0)
			{
				foreach (var card in _movingCards)
				{
					EndAnimation(card);
				}

				// This call does nothing at this point, because _movingCards is only cleared on
				// the next line and OnCollectionChanged returns early while it has entries.
				OnCollectionChanged();
				_movingCards.Clear();
			}

			foreach (var slot in _collectionSlots)
			{
				slot.MovingCardsQueue.Clear();
			}

			foreach (var slot in _deckSlots)
			{
				slot.MovingCardsQueue.Clear();
			}

			_collectionPool.Reset();

			DisplayCollection(GetFilteredCollection());
			CalculateDecks();

			OnCollectionChanged();
			SetUpScrollButtons();

			// If filtering or returns shrank the list so the current page no longer exists, steps
			// back one page and redraws. For example, page 2 with only 2 pages becomes page 1.
			while (_currentPage > 0 && _currentPage >= GetPagesAmount())
			{
				_currentPage--;
				RecalculateCollection();
			}
		}
        
		private void RecalculateDeck()
		{			
			_deckPool.Reset();
			
			DisplayDeck(Deck);
		}

		/// <summary>
		/// Fills deck slots in data order. Because i is incremented before the check, i &lt;=
		/// _maxDeckSize compares the 1-based position, so with a maximum of 4 the fifth entry is
		/// skipped. Entries rejected by the validator leave their slot empty.
		/// </summary>
		private void DisplayDeck(IEnumerable<object> deck)
		{
			int i = 0;
			foreach (var cardData in deck)
			{
				var slot = _deckSlots[i++];

				if (_cardDataValidator(cardData) && i <= _maxDeckSize)
				{
					var card = _deckPool.Pick();
                    card.IsInDeck = true;
					slot.PlaceCard(card);
					card.SetUp(cardData);
				}
			}
		}

		private void SetUpScrollButtons()
		{
			_scrollLeftButton.interactable = _currentPage > 0;
			_scrollRightButton.interactable = _currentPage < GetPagesAmount() - 1;
		}
        
		/// <summary>
		/// Skipped while any copy is flying, so cards refresh only after the last one lands in
		/// Update.
		/// </summary>
		private void OnCollectionChanged()
		{
			if (_movingCards.Count > 0)
			{
				return;
			}
            
			foreach (var slot in _collectionSlots)
			{
				if (slot.Card != null && slot.Card.CardData != null && !slot.Card.IsMoving)
				{
					slot.Card.OnCollectionChanged();
				}
			}
            
			foreach (var slot in _deckSlots)
			{
				if (slot.Card != null && slot.Card.CardData != null && !slot.Card.IsMoving)
				{
					slot.Card.OnCollectionChanged();
				}
			}

			OnCollectionChangedEvent?.Invoke();
		}
        
		/// <summary>
		/// An entry is kept if at least one CardFilter accepts it, so with no filters nothing is
		/// shown. The page slice covers indices from _currentPage × page size, so page 1 with 12
		/// per page takes indices 12 to 23.
		/// </summary>
		public List<object> GetFilteredCollection()
		{
			_filteredCollection.Clear();
			for (int i = 0; i < Collection.Count; i++)
			{
				var card = Collection[i];
				bool isSuitable = false;
				foreach (var filter in _filters)
				{
					if (filter.IsCardValid(card))
					{
						isSuitable = true;
						break;
					}
				}

				if (isSuitable)
				{
					_filteredCollection.Add(card);
				}
			}
            
			_pageFilteredCollection.Clear();
			int start = _currentPage * _collectionPageSize;
			for (int i = start; i < start + _collectionPageSize; i++)
			{
				if (i < _filteredCollection.Count)
				{
					_pageFilteredCollection.Add(_filteredCollection[i]);
				}
			}

			// Returns a reused list, so it is overwritten on the next call.
			return _pageFilteredCollection;
		}

		/// <summary>
		/// Expects at most one entry per collection slot, which the page slice from
		/// GetFilteredCollection ensures. Every slot is emptied first, then filled in order, and
		/// any entry at zero gets a ghost card.
		/// </summary>
		private void DisplayCollection(IEnumerable<object> collection)
		{
			int i = 0;

			foreach (var card in _collectionCards)
			{
				card.gameObject.SetActive(false);
			}
            
			foreach (var slot in _collectionSlots)
			{
				slot.Card = null;
				slot.GhostCard = null;
			}

			_collectionCards.Clear();
			
			foreach (var cardData in collection)
			{
				var slot = _collectionSlots[i++];
				var card = _collectionPool.Pick();
				card.gameObject.SetActive(true);
				slot.PlaceCard(card);
				card.SetUp(cardData);
				_collectionCards.Add(card);

				CheckSlotForEmptiness(slot);
			}
		}

		/// <summary>
		/// Waits one frame so the layout has sized the slots, then copies each slot's size onto the
		/// pooled card it holds before drawing the deck and the collection.
		/// </summary>
		private IEnumerator LateSetUp()
		{
			yield return null;
			foreach (var card in _collectionPool.Pool)
			{
				if (card.Slot)
				{
					card.RectTransform.sizeDelta = card.Slot.RectTransform.sizeDelta;
				}
			}
            
			foreach (var card in _deckPool.Pool)
			{
				if (card.Slot)
				{
					card.RectTransform.sizeDelta = card.Slot.RectTransform.sizeDelta;
				}
			}

			RecalculateDeck();
			RecalculateCollection();
		}
        
		/// <summary>
		/// Starts a copy that returns to the collection with no visible destination. Update only
		/// scales it down, so the target position set here is not used by that animation.
		/// </summary>
		private void ShrinkCard(Card card, CardSlot slot)
		{
			Card copiedCard = PickCardForAnimation(card, slot);
			copiedCard.TargetPosition = slot.Card ? slot.Card.GetFacePosition(GetMovingCardsAmount(card) + 1) : slot.Position;
			_shrinkingCards.Add(copiedCard);
		}

		/// <summary>
		/// The copy joins the slot's queue at once, so the slot counts as busy for drags and
		/// GetClosestSlot even before the copy arrives. The count of equal copies is taken before
		/// this copy is added, so it excludes the copy itself.
		/// </summary>
		private void MoveCard(Card card, CardSlot slot)
		{
			Card copiedCard = PickCardForAnimation(card, slot);
			slot.MovingCardsQueue.Add(copiedCard);

			copiedCard.IsMoving = true;

			int number = GetMovingCardsAmount(card);
			
			var other = number > 0 ? _movingCards[0] : null;

			Vector3 pos = other != null ? slot.RectTransform.TransformPoint(other.RectTransform.InverseTransformPoint(other.GetFacePosition(number))) : slot.Position;
			// For an occupied slot, the target is that card's face position offset by the number
			// of equal copies already in flight plus one. For example, with two in flight the new
			// copy aims at face position 3.
			copiedCard.TargetPosition = slot.Card ? slot.Card.GetFacePosition(number + 1) : pos;

            copiedCard.RectTransform.SetSiblingIndex(copiedCard.RectTransform.parent.childCount - 1);
			_movingCards.Add(copiedCard);
            OnAnimationStarted?.Invoke();
		}

		/// <summary>
		/// Builds a single-copy card from the source, through the copy handler, at the source's
		/// position and size. The card data must be a DeckSlot for Amount to be set.
		/// </summary>
		private Card PickCardForAnimation(Card source, CardSlot slot)
		{
			var copiedCard = _animatedCardPool.Pick();
			copiedCard.RectTransform.localScale = Vector3.one;
			copiedCard.RectTransform.sizeDelta = source.RectTransform.sizeDelta;
			DeckSlot newData = _cardCopyHandler(source.CardData) as DeckSlot;
			newData.Amount = 1;
			copiedCard.SetUp(newData);
			copiedCard.OnDrag();
			copiedCard.RectTransform.position = source.RectTransform.position;
            copiedCard.Slot = slot;
            // The copy takes its slot and IsInDeck from the destination, not from the source.
            copiedCard.IsInDeck = slot.IsInDeck;
			return copiedCard;
		}
		
		/// <summary>
		/// Redraws the collection only when a further page exists.
		/// </summary>
		public void ScrollRight()
		{
			int pagesAmount = GetPagesAmount();
            
			if (_currentPage < pagesAmount - 1)
			{
				_currentPage++;
				RecalculateCollection();
				SetUpScrollButtons();
			}
		}
        
		public void ScrollLeft()
		{
			if (_currentPage > 0)
			{
				_currentPage--;
				RecalculateCollection();
				SetUpScrollButtons();
			}
		}
        
		public void Exit()
		{
			RecalculateCollection();
		}

		/// <summary>
		/// The drag card is only hidden here. The move has already launched its own animated copy.
		/// </summary>
		private void EndDrag()
		{
			_draggedCard.gameObject.SetActive(false);
			_draggedCard = null;
			OnAnimationStarted?.Invoke();
		}
		
		/// <summary>
		/// A quick flick decides the move without a hit test: within 0.5 seconds of the drag start,
		/// a downward frame velocity below -5 sends a collection card to the deck, and an upward
		/// one above 5 sends a deck card back.
		/// </summary>
		private void OnCardDrop()
		{
			if (Time.unscaledTime - _dragStartTime < .5f)
            {
                if (!_draggedCard.IsInDeck && _dragVelocity.y < -5f)
                {
                    MoveCardToDeck(_draggedCard, null);
                    EndDrag();
                    return;
                }
                
                if (_draggedCard.IsInDeck && _dragVelocity.y > 5f)
                {
                    MoveCardToCollection(_draggedCard);
                    EndDrag();
                    return;
                }
            }
            
			// Without a flick, the slot under the pointer wins, then the nearest eligible slot. If
			// neither exists, the card returns to its own side.
			var raycastSlot = GetRaycastingSlot();
			
			if (raycastSlot == null)
			{
				raycastSlot = GetClosestSlot(_draggedCard.RectTransform.position);
			}
			
			if (raycastSlot)
			{
				if (raycastSlot.IsInDeck)
				{
					MoveCardToDeck(_draggedCard, raycastSlot);
				}
				else
				{
					MoveCardToCollection(_draggedCard);
				}
			}
			else
			{
				if (_draggedCard.IsInDeck)
				{
					MoveCardToDeck(_draggedCard, raycastSlot);
				}
				else
				{
					MoveCardToCollection(_draggedCard);
				}
			}

			EndDrag();
		}

		/// <summary>
		/// Compares squared distances across active collection and deck slots, skipping empty slots
		/// that still have copies flying in. Returns null only when every slot is skipped.
		/// </summary>
		private CardSlot GetClosestSlot(Vector3 pos)
		{
			float minDist = float.MaxValue;
			CardSlot closestSlot = null;

			foreach (var slot in _collectionSlots)
			{
				if (!slot.gameObject.activeSelf)
				{
					continue;
				}
				if (slot.Card == null && slot.MovingCardsQueue.Count > 0)
				{
					continue;
				}
				
				float dist = Vector3.SqrMagnitude(slot.RectTransform.position - pos);
				if (dist < minDist)
				{
					minDist = dist;
					closestSlot = slot;
				}
			}

			foreach (var slot in _deckSlots)
			{
				if (!slot.gameObject.activeSelf)
				{
					continue;
				}
				if (slot.Card == null && slot.MovingCardsQueue.Count > 0)
				{
					continue;
				}
				
				float dist = Vector3.SqrMagnitude(slot.RectTransform.position - pos);
				if (dist < minDist)
				{
					minDist = dist;
					closestSlot = slot;
				}
			}

			return closestSlot;
		}
        
		/// <summary>
		/// The search finds an active deck slot already holding an equal card whose in-flight
		/// copies all match, so equal cards stack in one slot.
		/// </summary>
		private void MoveCardToDeck(Card card, CardSlot slot)
		{
			var targetSlot = _deckSlots.Find(c =>
			                                 {
				                                 if (!c.gameObject.activeSelf)
				                                 {
					                                 return false;
				                                 }
				                                 foreach (var movingCard in c.MovingCardsQueue)
				                                 {
					                                 if (!movingCard.ValueEqual(card))
					                                 {
						                                 return false;
					                                 }
				                                 }
				                                 if (c.Card != null)
				                                 {
					                                 return c.Card.ValueEqual(card);
				                                 }
				                                 return false;
			                                 });

            //first case - move to the empty slot
            if (slot != null && slot.Card == null && targetSlot == null)
            {
                MoveCard(card, slot);
            }
            else if (targetSlot)
            {
                MoveCard(card, targetSlot);
            }
            else
            {
                // Falls back to the first active empty slot whose in-flight copies all match this
                // card. If no such slot exists, the copy flies back to the card's own slot.
                var emptySlot = _deckSlots.Find(deckSlot =>
                {
                    if (!deckSlot.gameObject.activeSelf)
                    {
                        return false;
                    }
                    foreach (var slotCard in deckSlot.MovingCardsQueue)
                    {
                        if (!slotCard.ValueEqual(card))
                        {
                            return false;
                        }
                    }
                    return deckSlot.Card == null;
                });
                if (emptySlot != null)
                {
                    MoveCard(card, emptySlot);
                }
                else
                {
                    MoveCard(card, card.Slot);
                }
            }
		}
        
		/// <summary>
		/// Flies the copy onto an equal card shown on the current page. If none is shown, the copy
		/// shrinks at its source slot instead, and its return is counted in Collection when the
		/// shrink finishes.
		/// </summary>
		private void MoveCardToCollection(Card card)
		{
			var targetSlot = _collectionSlots.Find(c => c.Card != null && _cardDataEqualityHandler(c.Card.CardData, card.CardData));
			if (targetSlot != null)
			{
				MoveCard(card, targetSlot);
			}
			else
			{
				ShrinkCard(card, card.Slot);
			}
		}

		/// <summary>
		/// Uses the last pointer position stored in Update and returns the first raycast hit that
		/// carries a CardSlot.
		/// </summary>
		private CardSlot GetRaycastingSlot()
		{
			_raycastResults.Clear();
			_raycaster.Raycast(_pointerData, _raycastResults);
			if (_raycastResults.Count > 0)
			{
				for (int i = 0; i < _raycastResults.Count; i++)
				{
					CardSlot slot = _raycastResults[i].gameObject.GetComponent<CardSlot>();
					if (slot)
					{
						return slot;
					}
				}
			}

			return null;
		}

		/// <summary>
		/// Rebuilds Deck in slot order from visible cards with a positive amount. Data references
		/// are added as they are, not copied.
		/// </summary>
		public  void CalculateDecks()
		{
			Deck ??= new List<object>();
			Deck.Clear();

			for (int i = 0; i < _deckSlots.Count; i++)
			{
				var slot = _deckSlots[i];
				if (slot.Card != null && slot.Card.CardData != null && slot.Card.Amount > 0)
				{
					Deck.Add(slot.Card.CardData);
				}
			}
		}
		
		/// <summary>
		/// On mobile, the drag's pointerId is used as an index into the current touches, and the
		/// drag counts as released once fewer touches exist than that index needs.
		/// </summary>
		private bool IsDragPointerUp()
		{
			if (Application.isMobilePlatform)
			{
				return Input.touchCount <= _dragData.pointerId || Input.GetTouch(_dragData.pointerId).phase == TouchPhase.Ended;
			}
			else
			{
				return Input.GetMouseButtonUp(0);
			}
		}

		private bool IsPointerDownOnEmptyArea()
		{
			if (Application.isMobilePlatform)
			{
                return Input.touchCount > 0 && Input.GetTouch(0).phase == TouchPhase.Began && !Helper.IsPointerOverGUI();
			}

			return Input.GetMouseButtonDown(0) && !Helper.isPointerOverGUI;
		}

		/// <summary>
		/// If the drag's touch no longer exists, the card's current position is returned, so the
		/// lerp holds it still.
		/// </summary>
		private Vector3 GetDragPointer()
		{
			Vector3 position;
			if (Application.isMobilePlatform)
			{
				position = _dragData.pointerId < Input.touchCount ? Input.GetTouch(_dragData.pointerId).position : _draggedCard.RectTransform.position;
			}
			else
			{
				position = Input.mousePosition;
			}

			return position;
		}

		/// <summary>
		/// Caches each slot's current world position in slot.Position. MoveCard aims at this cached
		/// value for empty slots.
		/// </summary>
		private void UpdateSlotPositions()
		{
			foreach (var slot in _collectionSlots)
			{
				slot.Position = slot.transform.position;
			}

			foreach (var slot in _deckSlots)
			{
				slot.Position = slot.transform.position;
			}
		}

		private Card CreateCard()
		{
			Card card = Instantiate(_cardPrefab);
			card.Init();
			card.gameObject.SetActive(false);
			card.RectTransform.SetParent(transform);
			return card;
		}

		/// <summary>
		/// A collection slot at zero keeps its card and gains a translucent ghost copy with amount
		/// 0. A deck slot at zero is simply emptied. In either case the selection is cleared.
		/// </summary>
		private void CheckSlotForEmptiness(CardSlot slot)
		{
			if (slot.Card == null || slot.Card.Amount > 0)
			{
				return;
			}

			if (!slot.IsInDeck)
			{
				var ghostCard = _collectionPool.Pick();
				ghostCard.RectTransform.SetParent(slot.RectTransform);
				ghostCard.RectTransform.localScale = Vector3.one;
				ghostCard.RectTransform.localPosition = Vector3.zero;
				ghostCard.SetUp(_cardCopyHandler(slot.Card.CardData));
				ghostCard.SetAmount(0);
				ghostCard.SetSemiTransparent();
				slot.GhostCard = ghostCard;
			}
			else
			{
				slot.Card = null;
			}
			
			DeselectCard();
		}

		/// <summary>
		/// Lowers the slot card's amount by one, with no effect when the amount is already zero or
		/// the slot is empty.
		/// </summary>
		private void PickCardFromSlot(CardSlot slot)
		{
			var card = slot.Card;
			if (card && card.Amount > 0)
			{
				card.SetAmount(card.Amount - 1);
				CheckSlotForEmptiness(slot);
			}
		}

		/// <summary>
		/// The pointer data is stored even when the drag is refused. A drag needs a card with
		/// copies left, no drag already in progress and no copies flying into the slot.
		/// </summary>
		public  void StartDrag(CardSlot slot, PointerEventData data)
		{
			_dragData = data;
			var card = slot.Card;
			if (card && _draggedCard == null && card.Amount > 0 && slot.MovingCardsQueue.Count == 0)
			{
				UpdateSlotPositions();
                // One copy leaves the slot as the drag starts, so the drop paths launch their
                // animation without decrementing the source again.
                card.SetAmount(card.Amount - 1);
                CheckSlotForEmptiness(slot);
                UpdateSlotPositions();
                
				_draggedCard = _collectionPool.Pick();
                _draggedCard.IsInDeck = card.IsInDeck;
                var newData = _cardCopyHandler(card.CardData) as DeckSlot;
				newData.Amount = 1;
				_draggedCard.SetUp(newData);
				_draggedCard.Slot = card.Slot;
				_draggedCard.RectTransform.sizeDelta = card.RectTransform.sizeDelta;
				// The drag card starts on the source card's front face and is raised above
				// everything under this component.
				_draggedCard.RectTransform.position = card.GetFacePosition(0);
				_draggedCard.RectTransform.SetParent(transform);
				_draggedCard.RectTransform.localScale = Vector3.one;
				_draggedCard.RectTransform.SetSiblingIndex(_draggedCard.RectTransform.parent.childCount - 1);
				_draggedCard.OnDrag();
				_dragStartTime = Time.unscaledTime;
				OnAnimationStarted?.Invoke();
			}
		}

		/// <summary>
		/// Pools cards by active state: an inactive card is free, Pick activates the one it
		/// returns, and Reset frees every card.
		/// </summary>
		public class CardPool
		{
			public readonly List<Card> Pool;
			private readonly Func<Card> _source;

			public CardPool(int size, Func<Card> source)
			{
				_source = source;
				Pool = new List<Card>(size);
				for (int i = 0; i < size; i++)
				{
					var card = source();
					card.gameObject.SetActive(false);
					Pool.Add(card);
				}
			}

			public Card Pick()
			{
				Card card = null;
				foreach (var c in Pool)
				{
					if (!c.gameObject.activeSelf)
					{
						card = c;
						break;
					}
				}

				// When all cards are in use, the pool grows by one new card rather than failing.
				if (card == null)
				{
					card = _source();
					Pool.Add(card);
				}

                card.gameObject.SetActive(true);
				return card;
			}
            
			public void Reset()
			{
				foreach (var card in Pool)
				{
					card.gameObject.SetActive(false);
				}
			}
		}
	}
}
