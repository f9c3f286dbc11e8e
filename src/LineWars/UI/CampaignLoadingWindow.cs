/*
 * A window that plays a loading sequence before a campaign level or tutorial session starts, then
 * waits for the player to press start. StartLoading shows the window and runs Loading on it as a
 * coroutine. Loading darkens the screen, fades in the loading screen while the bar animates,
 * starts the game once the bar is full and pauses it, then fades in the start button. OnOkayClick
 * runs StartAnim, which fades the messages out, hides the window and resumes the simulation. Every
 * wait and fade uses unscaled time, so the sequence keeps running when Time.timeScale is zero.
 */
using System.Collections;
using LineWars.Configs;
using LineWars.Meta;
using LineWars.View;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using Campaign = LineWars.Meta.Campaign;

namespace LineWars.UI
{
    public class CampaignLoadingWindow : Window
    {
        [SerializeField] private Image _loadingBar;
        [SerializeField] private CanvasGroup _startButton;
        [SerializeField] private Image _blackScreen;
        [SerializeField] private RectTransform _panel;
        [SerializeField] private Image _icon;
        [SerializeField] private TextMeshProUGUI _message;
        [SerializeField] private TextMeshProUGUI _bigMessage;
        [SerializeField] private CanvasGroup _loadingScreenGroup;
        [SerializeField] private CanvasGroup _messageGroup;

        private Campaign.Level _loadedLevel;
        private Campaign.Campaign _campaign;
        private Sprite _defaultSprite;
        private Coroutine _loadingBarAnim;
        private bool _starting;

        protected override System.Type GetWindowType() => typeof(CampaignLoadingWindow);

        protected override void Init()
        {
            base.Init();

            // The sprite set in the scene is kept as the fallback for a tutorial config that names
            // no loading image.
            _defaultSprite = _icon.sprite;
        }

        private IEnumerator Loading(Campaign.Level level, Campaign.Campaign campaign)
        {
            _loadingBar.fillAmount = 0;
            _loadingScreenGroup.alpha = 0;
            _messageGroup.alpha = 0;

            // The tutorial image and texts are only set while the tutorial is incomplete;
            // otherwise the icon and texts keep whatever they already show.
            if (!ScriptableObjectJSON<LocalPlayerPrefsContainer, LocalPlayerPrefs>.Data.TutorialCompleted)
            {
                var config = TutorialController.Instance.Current.Config;

                var sprite = BaseConfig<SpriteConfig, Sprite>.Find(config.LoadingImage);

                // A missing sprite converts to false through Unity's object bool operator, so the
                // default sprite is used instead.
                _icon.sprite = sprite ? sprite : _defaultSprite;

                // An empty big message picks the bubble layout with the short message; otherwise
                // the bubble is hidden and only the big text is shown.
                if (string.IsNullOrEmpty(config.BigLoadingMessage))
                {
                    _panel.Find("bubble").gameObject.SetActive(true);
                    _message.text = Localizator.Translate(config.LoadingMessage);
                    _bigMessage.text = string.Empty;
                }

                else
                {
                    _panel.Find("bubble").gameObject.SetActive(false);
                    _message.text = string.Empty;
                    _bigMessage.text = Localizator.Translate(config.BigLoadingMessage);
                }
            }
            
            _startButton.alpha = 0;
            _startButton.gameObject.SetActive(false);
            _loadingBar.rectTransform.parent.gameObject.SetActive(true);
            // Resetting the flag here lets OnOkayClick work again when the window is reused for
            // another load.
            _starting = false;

            _campaign = campaign;
            _loadedLevel = level;
            
            BattleView.Instance.PlayerHand.Hide();
            _loadingBar.fillAmount = 0;

            _blackScreen.CrossFadeAlpha(1, 0.25f, true);
            // The wait matches the 0.25 s crossfade, so the screen is fully black before the bar
            // and the loading screen appear.
            yield return new WaitForSecondsRealtime(0.25f);

            // The returned duration isn't awaited here; the bar runs toward 0.5 while the loading
            // screen fades in, and t is only reused later for the button fade.
            var t = SetLoadingBar(0.5f);

            while (_loadingScreenGroup.alpha < 1)
            {
                // Alpha rises by 2 per unscaled second, so the fade takes about 0.5 s; the message
                // group follows it step by step.
                _loadingScreenGroup.alpha += Time.unscaledDeltaTime * 2f;
                _messageGroup.alpha = _loadingScreenGroup.alpha;
                yield return null;
            }

            _loadingScreenGroup.alpha = 1;
            _messageGroup.alpha = _loadingScreenGroup.alpha;

            // The wait lasts for the rest of the bar's run: at fill 0.5 and speed 0.5 it is (1 -
            // 0.5) / 0.5 = 1 s. Starting this animation stops the one toward 0.5.
            yield return new WaitForSecondsRealtime(SetLoadingBar(1, 0.5f));

            // The game only starts after the bar has filled, and it is paused right away so it
            // stays frozen behind the start button.
            if (ScriptableObjectJSON<LocalPlayerPrefsContainer, LocalPlayerPrefs>.Data.TutorialCompleted)
            {
                CampaignGame.BeginWithPendingParameters();
            }
            else
            {
                TutorialController.Instance.StartCurrentSession();
            }

            if (Game.Current != null)
            {
                Game.Current.PauseSimulation();
            }

            _loadingBar.rectTransform.parent.gameObject.SetActive(false);
            _blackScreen.CrossFadeAlpha(0.75f, 0.5f, true);

            t = 0;
            _startButton.gameObject.SetActive(true);

            // The button fades in over about 0.5 s and only becomes interactable after the fade
            // ends.
            while (t < 1)
            {
                _startButton.alpha = Mathf.Lerp(0, 1, t);
                t += Time.unscaledDeltaTime * 2f;
                yield return null;
            }

            _startButton.interactable = true;
        }

        /// <summary>
        /// Any running bar animation is stopped before the new one starts, so at most one drives
        /// the fill. The return value is the remaining distance divided by speed, for example 0.8 s
        /// for a bar at 0.2 heading to 1 at speed 1; it is negative when the bar is already past p.
        /// </summary>
        private float SetLoadingBar(float p, float speed = 1f)
        {
            if (_loadingBarAnim != null)
            {
                StopCoroutine(_loadingBarAnim);
            }

            _loadingBarAnim = StartCoroutine(LoadingBarAnim(p, speed));

            return (p - _loadingBar.fillAmount) / speed;
        }

        private IEnumerator LoadingBarAnim(float target, float speed)
        {
            // The bar only moves upward: if the fill is already at or above the target, the loop
            // ends at once and the fill stays as it is.
            while (_loadingBar.fillAmount < target)
            {
                _loadingBar.fillAmount = Mathf.MoveTowards(_loadingBar.fillAmount, target, Time.unscaledDeltaTime * speed);
                yield return null;
            }
        }

        public void OnOkayClick()
        {
            // The flag blocks repeat clicks while StartAnim is running; only Loading clears it.
            if (_starting)
            {
                return;
            }

            _starting = true;
            StartCoroutine(StartAnim());
        }

        private IEnumerator StartAnim()
        {
            _startButton.interactable = false;
            _blackScreen.CrossFadeAlpha(0, 0.5f, true);

            _startButton.alpha = 0;

            var t = 0f;
            while (t < 1)
            {
                // The messages fade out at 3 per second, about a third of a second, before the
                // window hides.
                _messageGroup.alpha = Mathf.Lerp(1, 0, t);
                t += Time.unscaledDeltaTime * 3f;
                yield return null;
            }

            _messageGroup.alpha = 0;
            Hide();

            // Both branches resume the simulation that Loading paused; during the tutorial the
            // session's steps begin only after that.
            if (ScriptableObjectJSON<LocalPlayerPrefsContainer, LocalPlayerPrefs>.Data.TutorialCompleted)
            {
                Game.Current.ResumeSimulation();
            }            
            else
            {
                Game.Current.ResumeSimulation();

                TutorialController.Instance.Current.BeginSteps();
            }
        }

        public static void StartLoading(Campaign.Level level, Campaign.Campaign campaign)
        {
            var window = Window.Show<CampaignLoadingWindow>();
            // The coroutine runs on the window itself, so it stops if the window's object is
            // deactivated.
            window.StartCoroutine(window.Loading(level, campaign));
        }
    }
}
