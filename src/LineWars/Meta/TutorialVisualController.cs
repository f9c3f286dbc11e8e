/*
 * Drives the tutorial's on-screen aids as a scene singleton. These are a queue of click-to-dismiss
 * messages that block UI input while shown, a top banner that slides in and out, a looping pointer
 * finger, a fading focus circle, sample cards and a set of show or hide toggles. Every animation
 * runs on unscaled time, so it keeps moving when the game's time scale changes. Banner, finger and
 * focus-circle requests each stop the previous routine of their kind before starting, while
 * messages queue behind the one on screen. TutorialSession calls these methods while preparing and
 * running a tutorial.
 */
using System.Collections;
using System.Collections.Generic;
using LineWars.UI;
using LineWars.Utils;
using LineWars.View;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace LineWars.Meta
{
    public class TutorialVisualController : Singleton<TutorialVisualController>
    {
        /// <summary>
        /// Reflects the last requested banner state at once, whereas _bannerShown changes only when
        /// the slide coroutine starts.
        /// </summary>
        public bool BannerIsShown { get; private set; }
        public TutorialFingerAction CurrentFingerAction { get; set; }


        private void Awake()
        {
            Init();
        }

        private void Init()
        {
            _anim = GetComponent<Animator>();
            // Collects the raycasters present when Init runs, since Unity's FindObjectsOfType
            // skips inactive objects; message display toggles exactly these.
            _raycasters = FindObjectsOfType<GraphicRaycaster>();
            _finger.gameObject.SetActive(false);
            _uiFinger.gameObject.SetActive(false);
            _topBanner.gameObject.SetActive(false);
            // Parks the banner at its hidden height so the first slide starts from there.
            _topBanner.anchoredPosition = new Vector2(0, _bannerTopPos);
            foreach (var card in _cards)
            {
                card.Init();
            }
            _focusCircle.gameObject.SetActive(false);
            ShowBattleStartMessage(false);
        }

        public void ShowElementsDuringTutorial(bool show)
        {
            foreach (var element in _hiddenDuringTutorialElements)
            {
                element.SetActive(show);
            }
        }

        public void PrepareCastle()
        {
            ShowBattleStartMessage(false);
            foreach (var uiElement in _castleVisibleObjects)
            {
                uiElement.SetActive(true);
            }

            foreach (var uiElement in _castleHiddneObjects)
            {
                uiElement.SetActive(false);
            }
        }

        public void ShowFightButton(bool show)
        {
            FightButton.SetActive(show);
        }

        public void SetFightButtonInteractable(bool interactable)
        {
            FightButton.GetComponent<Button>().interactable = interactable;
        }

        public void ShowLoadingScreenTipImage(int index)
        {
            for (int i = 0; i < _loadingScreenTipImages.Length; i++)
            {
                // Only the image at index is active; an out-of-range index such as -1 hides them
                // all.
                _loadingScreenTipImages[i].gameObject.SetActive(index == i);
            }
        }

        public void SetDeckBuilderInteractable(bool interactable)
        {
            DeckBuilderButton.GetComponent<Button>().interactable = interactable;
            // Child 1 of the button is shown or hidden together with its interactability.
            DeckBuilderButton.transform.GetChild(1).gameObject.SetActive(interactable);
        }


        /// <summary>
        /// The size is the full width and height. An earlier hide is cancelled so its delayed
        /// deactivate cannot switch off this new circle.
        /// </summary>
        public void ShowFocusCircle(Vector3 point, float size = 350f)
        {
            SwiftRoutine.Stop(_hidingCircleRoutine);
            // Alpha drops to zero instantly, so the fade below always runs from transparent to
            // full over one second, ignoring time scale.
            _focusCircleBG.CrossFadeAlpha(0, 0, true);
            _focusCircle.gameObject.SetActive(true);
            _focusCircle.anchoredPosition = point;
            _focusCircle.sizeDelta = new Vector2(size, size);
            _focusCircleBG.CrossFadeAlpha(1, 1, true);
        }

        public void ShowBattleStartMessage(bool show)
        {
            _battleStartMessage.SetActive(show);
        }

        public void HideFocusCircle()
        {
            SwiftRoutine.Stop(_hidingCircleRoutine);
            _focusCircleBG.CrossFadeAlpha(0, 0.5f, true);
            // The deactivation uses the same 0.5 as the fade, and is stored so a following show
            // can cancel it.
            _hidingCircleRoutine = SwiftRoutine.Schedule(() => _focusCircle.gameObject.SetActive(false), 0.5f);
        }

        public void ShowDeckBuilderButton(bool show)
        {
            DeckBuilderButton.SetActive(show);
        }

        public void ShowReminderImage()
        {
            _reminder.SetActive(true);
        }

        public void ShowCampaignBackButton(bool show)
        {
            _campaignBackButton.SetActive(show);
        }

        public void ShowUnitBubble(UnitView unit, string msg)
        {
            _unitBubble.Show(msg, unit);
        }

        public void ShowCards(params string[] ids)
        {
            for (int i = 0; i < _cards.Length; i++)
            {
                // With 3 card slots and 2 ids, slots 0 and 1 are set up and shown and slot 2 is
                // hidden; ids beyond the slot count are ignored.
                _cards[i].gameObject.SetActive(i < ids.Length);
                if (i < ids.Length)
                {
                    _cards[i].SetUp(new Model.DeckSlot(ids[i], 1));
                }
            }
        }

        public void HideUnitBubble()
        {
            _unitBubble.gameObject.SetActive(false);
        }

        public void ShowMessage(TutorialMessage message)
        {
            _pendingMessages.Enqueue(message);

            // While a message is on screen, the running coroutine picks up the queued one, so only
            // one chain runs at a time.
            if (IsInAction)
            {
                return;
            }

            StartCoroutine(ShowingNextMessage());

            // Cards and the reminder are hidden only when a new message chain starts.
            for (int i = 0; i < _cards.Length; i++)
            {
                _cards[i].gameObject.SetActive(false);
            }
            _reminder.SetActive(false);
        }

        private void SetRaycastersActive(bool active)
        {
            foreach (var raycaster in _raycasters)
            {
                raycaster.enabled = active;
            }
        }

        public void ShowBannerMessage()
        {
            BannerIsShown = true;
            // If the banner is already shown or sliding in, the slide is not restarted, though the
            // overload has still updated the text.
            if (_bannerShown)
            {
                return;
            }

            // Stopping the running slide first keeps two coroutines from moving the banner at
            // once.
            if (_showingBannerAction != null)
            {
                StopCoroutine(_showingBannerAction);
            }

            _showingBannerAction = StartCoroutine(ShowingBanner(true));
        }

        public void ShowBannerMessage(string message)
        {
            _bannerMessage.text = Localizator.Translate(message);
            ShowBannerMessage();
        }

        public void HideBannerMessage()
        {
            BannerIsShown = false;
            if (!_bannerShown)
            {
                return;
            }

            if (_showingBannerAction != null)
            {
                StopCoroutine(_showingBannerAction);
            }

            _showingBannerAction = StartCoroutine(ShowingBanner(false));
        }


        private IEnumerator ShowingBanner(bool show)
        {
            if (show)
            {
                _topBanner.gameObject.SetActive(true);
            }
            // Set at the start rather than the end, so a call made during the slide sees the state
            // it is heading to.
            _bannerShown = show;

            Vector3 target = show ? new Vector3(0, 0) : new Vector3(0, _bannerTopPos, 0);
            // Starting from the current position lets an interrupted slide reverse from wherever
            // it stopped.
            Vector3 current = _topBanner.anchoredPosition;
            float t = 0;
            while (t < 1)
            {
                _topBanner.anchoredPosition = Vector2.Lerp(current, target, _fingerCurve.Evaluate(t));
                // Dividing by 0.5 makes the slide take about half a second of unscaled time.
                t += Time.unscaledDeltaTime / 0.5f;
                yield return null;
            }

            if (!show)
            {
                _topBanner.gameObject.SetActive(false);
            }

            // The loop ends with t just below 1, so the position is snapped to target here, after
            // a hide has already deactivated the banner.
            _topBanner.anchoredPosition = target;
        }

        public void ShowMovingFinger(TutorialFingerAction action, bool ui = false)
        {
            if (_movingFingerAction != null)
            {
                StopCoroutine(_movingFingerAction);
            }
            _movingFingerAction = StartCoroutine(MovingFinger(action, ui));
            CurrentFingerAction = action;
        }

        public void StopMovingFinger(bool ui = false)
        {
            if (_movingFingerAction != null)
            {
                StopCoroutine(_movingFingerAction);
                _movingFingerAction = null;
            }
            _finger.gameObject.SetActive(false);
            _uiFinger.gameObject.SetActive(false);
            CurrentFingerAction = null;
        }

        private IEnumerator MovingFinger(TutorialFingerAction action, bool ui)
        {
            int index = 0;
            // The list indexer throws when Destinations is empty, so an action needs at least one
            // point.
            Vector3 position = action.Destinations[0];
            Finger finger = ui ? _uiFinger : _finger;
            finger.gameObject.SetActive(true);
            finger.transform.position = position;
            while (true)
            {
                finger.Click();
                yield return new WaitForSecondsRealtime(0.5f);
                index++;
                // Wraps to the first destination: with points A and B the finger goes A, B, A and
                // so on, and with one point it keeps clicking in place.
                if (index >= action.Destinations.Count)
                {
                    index = 0;
                }
                Vector3 current = position;
                Vector3 target = action.Destinations[index];
                float t = 0;
                while (t < 1)
                {
                    finger.transform.position = Vector3.Lerp(current, target, _fingerCurve.Evaluate(t));
                    // Without a divisor, each move takes about one second of unscaled time.
                    t += Time.unscaledDeltaTime;
                    yield return null;
                }

                // Read back from the finger, since the last lerp step stops just short of target.
                position = finger.transform.position;
                yield return new WaitForSecondsRealtime(0.5f);
            }
        }

        [SerializeField] private TextMeshProUGUI _messageBox;
        [SerializeField] private TextMeshProUGUI _bannerMessage;
        public GameObject DeckBuilderButton;
        public GameObject FightButton;
        [SerializeField] private RectTransform _topBanner;
        [SerializeField] private Finger _finger;
        [SerializeField] private AnimationCurve _fingerCurve;
        [SerializeField] private Finger _uiFinger;
        [SerializeField] private UnitBubbleText _unitBubble;
        [SerializeField] private CardCollectionView[] _cards;
        [SerializeField] private GameObject[] _castleVisibleObjects;
        [SerializeField] private GameObject[] _castleHiddneObjects;
        [SerializeField] private GameObject _campaignBackButton;
        [SerializeField] private GameObject _reminder;
        [SerializeField] private GameObject[] _hiddenDuringTutorialElements;

        [SerializeField] private RectTransform _focusCircle;
        [SerializeField] private Image _focusCircleBG;
        [SerializeField] private GameObject[] _loadingScreenTipImages;

        /// <summary>
        /// Vertical anchored offset of the hidden banner; when shown it sits at 0.
        /// </summary>
        [SerializeField] private float _bannerTopPos = 500f;

        /// <summary>
        /// True while a message chain is on screen, and while it is set ShowMessage only queues.
        /// </summary>
        public bool IsInAction;
        [SerializeField] private GameObject _battleStartMessage;

        [SerializeField] private GameObject _battleTip;

        private Animator _anim;
        private readonly Queue<TutorialMessage> _pendingMessages = new Queue<TutorialMessage>();
        private GraphicRaycaster[] _raycasters;
        private Coroutine _hidingCircleRoutine;

        private Coroutine _showingBannerAction;

        private Coroutine _movingFingerAction;
        private bool _bannerShown;

        private IEnumerator ShowingNextMessage()
        {
            if (_pendingMessages.Count == 0)
            {
                yield break;
            }

            TutorialMessage message = _pendingMessages.Dequeue();
            // Blocks clicks on the UI underneath while the message is up.
            SetRaycastersActive(false);
            _messageBox.text = Localizator.Translate(message.Message);
            _anim.SetBool("show", true);
            IsInAction = true;
            // The one-second countdown keeps each message on screen for about a second before a
            // click can dismiss it.
            float t = 1f;
            while (true)
            {
                t -= Time.unscaledDeltaTime;
                yield return null;
                // The button is read after the yield, so the check never runs in the same frame
                // the message appeared.
                if (Input.GetMouseButtonDown(0) && t < 0f)
                {
                    break;
                }
            }
            _anim.SetBool("show", false);
            // Waits a second for the hide animation before OnFinish runs.
            yield return new WaitForSecondsRealtime(1f);
            message.OnFinish();
            if (_pendingMessages.Count > 0)
            {
                // IsInAction and the disabled raycasters carry over to the next message in the
                // chain.
                StartCoroutine(ShowingNextMessage());
            }
            else
            {
                SetRaycastersActive(true);
                IsInAction = false;
            }
        }

        public void ShowBattleTip(bool showBattleTip)
        {
            _battleTip.SetActive(showBattleTip);
        }
    }

    public class TutorialFingerAction
    {
        /// <summary>
        /// Points in constructor order, which the moving finger visits in a loop.
        /// </summary>
        public readonly List<Vector3> Destinations = new List<Vector3>();

        public TutorialFingerAction(params Vector3[] destinations)
        {
            foreach (var destination in destinations)
            {
                Destinations.Add(destination);
            }
        }
    }

    public class TutorialMessage
    {
        public string Message;
        public System.Action OnFinish;
        public float Delay;

        public TutorialMessage(string message, float delay, System.Action onFinish)
        {
            Message = message;
            OnFinish = onFinish;
            Delay = delay;
        }
    }
}
