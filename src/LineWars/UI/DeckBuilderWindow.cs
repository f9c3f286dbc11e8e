/*
 * Hosts the deck-building screen. SetUp gives a DeckBuilder component a copy of the collection
 * slots, the caller's deck slots, and callbacks for validity, equality and copying, then
 * subscribes to its events. Each collection change or animation start recomputes food use: this
 * dims collection cards, updates the food counter and, in two tutorial sessions, stops the
 * tutorial finger or points it at the close button. Quitting goes through a fade. It gathers the
 * valid deck slots into a new Deck, hands it to the deck-changed callback, saves local prefs and
 * hides the window.
 */
using LineWars.Meta;
using LineWars.Model;
using LineWars.View;
using System;
using SwiftDeckBuilder;
using TMPro;
using UI;
using UnityEngine;
using UnityEngine.UI;

namespace LineWars.UI
{
    public class DeckBuilderWindow : Window
    {
        [SerializeField]
        private DeckBuilder _deckBuilder;
        [SerializeField]
        private Button _fightButton;
        [SerializeField]
        private GameObject _filtersContainer;
        [SerializeField]
        private GameObject _closeButton;
        [SerializeField]
        private TextMeshProUGUI _fightButtonText;
        [SerializeField]
        private TextMeshProUGUI _foodAmountText;


        public DeckBuilder DeckBuilder { get { return _deckBuilder; } }

        /// <summary>
        /// Run by OnFightClick; when null the click does nothing.
        /// </summary>
        private Action _fightCallback;
        private Action<Deck> _onDeckChanged;

        /// <summary>
        /// Total food the deck may spend; CalculateFood starts from this value and subtracts card
        /// costs.
        /// </summary>
        private int _foodCapacity;
        private Deck _allCards;
        private int _maxDeckSize;

        /// <summary>
        /// Food remaining after deck cards, cards still moving into deck slots and a card dragged
        /// out of the collection are counted; never below zero.
        /// </summary>
        public int FoodLeft { get; private set; }

        protected override Type GetWindowType()
        {
            return typeof(DeckBuilderWindow);
        }

        protected override void Init()
        {
            base.Init();

            _deckBuilder.Init();
        }

        public void SetUp(int maxDeckSize, bool showFightButton, Action fightCallback, Action<Deck> onDeckChanged, Deck deck, Deck collection, int foodCapacity)
        {
            _foodCapacity = foodCapacity;
            _allCards = new Deck(BaseConfig<UnitsConfig, UnitContainer>.Instance.GetAllUnitsNames());
            _maxDeckSize = maxDeckSize;
            _onDeckChanged = onDeckChanged;
            // The fight button and the filters container are shown one at a time, never both.
            _fightButton.gameObject.SetActive(showFightButton);
            _filtersContainer.SetActive(!showFightButton);
            _fightCallback = fightCallback;

            // The collection is copied before it reaches the builder, but the deck's own slot list
            // is passed and trimmed in place, dropping trailing slots; a 7-slot deck with
            // maxDeckSize 5 loses its last two slots.
            Deck collectionCopy = new Deck(collection);
            while (deck.Slots.Count > maxDeckSize)
            {
                deck.Slots.RemoveAt(deck.Slots.Count - 1);
            }

            // Removing before adding leaves a single subscription when SetUp runs again on the
            // same window.
            _deckBuilder.OnCollectionChangedEvent -= OnCollectionChanged;
            _deckBuilder.OnCollectionChangedEvent += OnCollectionChanged;

            _deckBuilder.OnAnimationStarted -= CalculateFood;
            _deckBuilder.OnAnimationStarted += CalculateFood;

            _deckBuilder.SetUp(maxDeckSize, collectionCopy.Slots, deck.Slots, IsCardDataValid, AreEqual, Copy);
            // Called directly so the food counter, dimming and fight button match the starting
            // deck before any builder event fires.
            OnCollectionChanged();
            CalculateFood();

            // At tutorial step 3 with an active session, any banner and moving finger are cleared
            // when the builder opens.
            if (TutorialController.Instance.Current != null && ScriptableObjectJSON<LocalPlayerPrefsContainer, LocalPlayerPrefs>.Data.TutorialStep == 3)
            {
                TutorialVisualController.Instance.HideBannerMessage();
                TutorialVisualController.Instance.StopMovingFinger();
            }
        }

        /// <summary>
        /// Cards still queued to move into a deck slot count once each, settled slot cards count
        /// Amount times Cost, and a dragged card counts once if it came from outside the deck.
        /// Example: capacity 10, one slot holding 2 cards of cost 3 and a dragged collection card
        /// of cost 2 leave 10 - 6 - 2 = 2.
        /// </summary>
        public void CalculateFood()
        {
            FoodLeft = _foodCapacity;
            foreach(var slot in _deckBuilder.DeckSlots)
            {
                foreach(var card in slot.MovingCardsQueue)
                {
                    FoodLeft -= card.Cost;
                }
                if (slot.Card != null)
                {
                    FoodLeft -= (slot.Card.Amount * slot.Card.Cost);
                }
            }

            if(_deckBuilder.DraggedCard != null && !_deckBuilder.DraggedCard.Slot.IsInDeck)
            {
                FoodLeft -= _deckBuilder.DraggedCard.Cost;
            }

            // Because of the clamp, the counter reads capacity over capacity even when costs
            // exceed capacity.
            if (FoodLeft < 0)
            {
                FoodLeft = 0;
            }

            // Collection cards that cannot be dragged are dimmed; slots with no card update their
            // ghost card instead.
            foreach(var slot in _deckBuilder.CollectionSlots)
            {
                bool canBeDragged = slot.Card && slot.Card.CanBeDragged();
                if (slot.Card != null)
                {
                    slot.Card.SetDimmed(!canBeDragged);
                }
                else if (slot.GhostCard != null)
                {
                    slot.GhostCard.SetDimmed(canBeDragged, true);
                }
            }

            // Shows food used over capacity; capacity 10 with 2 left reads "8/10".
            _foodAmountText.text = string.Format("{0}/{1}", _foodCapacity - FoodLeft, _foodCapacity);

            if (ScriptableObjectJSON<LocalPlayerPrefsContainer, LocalPlayerPrefs>.Data.TutorialCompleted == false &&
                TutorialController.Instance.Current != null)
            {
                // In tutorial sessions "Session2" and "Session3", the finger points at the close
                // button when no collection unit costs at most FoodLeft, and stops as soon as one
                // fits.
                if (TutorialController.Instance.Current.Config.Id == "Session2" ||
                    TutorialController.Instance.Current.Config.Id == "Session3")
                {
                    bool cardFits = false;

                    foreach (DeckSlot card in _deckBuilder.Collection)
                    {
                        if (BaseConfig<UnitsConfig, UnitContainer>.Find(card.UnitId).FoodCost <= FoodLeft)
                        {
                            cardFits = true;
                            break;
                        }
                    }

                    if (cardFits == true)
                    {
                        TutorialVisualController.Instance.StopMovingFinger();
                    }
                    else
                    {
                        TutorialFingerAction tutorialFingerAction = new TutorialFingerAction();
                        tutorialFingerAction.Destinations.Add(_closeButton.transform.position);
                        TutorialVisualController.Instance.ShowMovingFinger(tutorialFingerAction);
                    }
                }
            }
        }

        /// <summary>
        /// The fight button is clickable only when food used is above zero; when it is not, its
        /// text is drawn at half alpha.
        /// </summary>
        private void OnCollectionChanged()
        {
            CalculateFood();

            if (_fightButton.gameObject.activeSelf)
            {
                bool clickable = (_foodCapacity - FoodLeft > 0);
                _fightButton.interactable = clickable;
                _fightButtonText.alpha = (clickable) ? 1 : 0.5f;
            }
        }

        public void OnFightClick()
        {
            if (_fightCallback == null)
            {
                return;
            }

            _fightCallback();
        }

        /// <summary>
        /// Card data counts as valid only when it is a DeckSlot with a positive Amount; Quit uses
        /// the same test to drop empty slots.
        /// </summary>
        private bool IsCardDataValid(object cardData)
        {
            DeckSlot s = cardData as DeckSlot;
            return s != null && s.Amount > 0;
        }

        /// <summary>
        /// Two card data objects match when their unit ids match, whatever their amounts.
        /// </summary>
        public bool AreEqual(object cardDataA, object cardDataB)
        {
            DeckSlot a = cardDataA as DeckSlot;
            DeckSlot b = cardDataB as DeckSlot;
            return a.UnitId == b.UnitId;
        }

        /// <summary>
        /// Replaces the slots of both the stored player deck and the stored enemy deck with the
        /// given deck's slots, adding the same slot objects to both lists; prefs are not saved
        /// here.
        /// </summary>
        public static void SaveDeckToPrefsHandler(Deck deck)
        {
            var playerDeck = ScriptableObjectJSON<LocalPlayerPrefsContainer, LocalPlayerPrefs>.Data.PlayerDeck;
            var enemyDeck = ScriptableObjectJSON<LocalPlayerPrefsContainer, LocalPlayerPrefs>.Data.EnemyDeck;
            playerDeck.Slots.Clear();
            enemyDeck.Slots.Clear();

            foreach (var slot in deck.Slots)
            {
                playerDeck.Slots.Add(slot);
                enemyDeck.Slots.Add(slot);
            }
        }

        /// <summary>
        /// Gives the builder a new DeckSlot with the same unit and amount, so changes to the copy
        /// do not reach the source slot.
        /// </summary>
        private object Copy(object cardData)
        {
            DeckSlot data = cardData as DeckSlot;
            return new DeckSlot(data.UnitId, data.Amount);
        }

        /// <summary>
        /// The builder is exited before its Deck is read. The callback gets the filtered deck
        /// before prefs are saved. At tutorial step 3 the session is prepared only after the window
        /// has hidden.
        /// </summary>
        public void Quit()
        {
            TutorialVisualController.Instance.StopMovingFinger();

            _deckBuilder.Exit();

            Deck deck = new Deck();
            for (int i = 0; i < _deckBuilder.Deck.Count; i++)
            {
                var cardData = _deckBuilder.Deck[i];

                if (IsCardDataValid(cardData))
                {
                    var slot = (DeckSlot)cardData;
                    deck.Slots.Add(slot);
                }
            }

            if (_onDeckChanged != null)
            {
                _onDeckChanged(deck);
            }

            ScriptableObjectJSON<LocalPlayerPrefsContainer, LocalPlayerPrefs>.Instance.SaveToUnityPlayerPrefs();
            Hide();

            if (TutorialController.Instance.Current != null && ScriptableObjectJSON<LocalPlayerPrefsContainer, LocalPlayerPrefs>.Data.TutorialStep == 3)
            {
                TutorialController.Instance.PrepareSession(ScriptableObjectJSON<LocalPlayerPrefsContainer, LocalPlayerPrefs>.Data.TutorialStep);
            }
        }

        /// <summary>
        /// The deck is not saved here; the Quit sequence runs as the action of Game.FadeAction.
        /// </summary>
        public void OnQuitClick()
        {
            int cardsAmount = 0;
            foreach (var card in _deckBuilder.Deck)
            {
                var slot = card as DeckSlot;
                cardsAmount += slot.Amount;
            }

            Game.FadeAction(Quit);
        }
    }
}
