/*
 * Shows a loading bar for a fixed time. Both StartLoading calls get the window, show it, stop any
 * load already running and start a coroutine. The coroutine runs the action, fills the bar over
 * loadTime of unscaled time while reporting progress, then calls onFinish and hides the window.
 * The shorter overload passes empty action and progress callbacks.
 */
using System;
using System.Collections;
using UI;
using UnityEngine;
using UnityEngine.UI;

namespace LineWars.UI
{
    public class LoadingWindow : Window
    {
        [SerializeField]
        private Image _loadingBar;

        /// <summary>
        /// Non-null while a load runs; StartLoading stops it first, so only one load drives the bar
        /// at a time.
        /// </summary>
        private Coroutine _routine;

        private const float DEFAULT_LOAD_TIME = 0.5f;

        protected override Type GetWindowType()
        {
            return typeof(LoadingWindow);
        }

        public static void StartLoading(Action action, Action onFinish, Action<float> onProgress, float loadTime = DEFAULT_LOAD_TIME)
        {
            var window = Get<LoadingWindow>();
            window.Show();

            if (window._routine != null)
            {
                window.StopCoroutine(window._routine);
            }

            window._routine = window.StartCoroutine(window.LoadingRoutine(action, onFinish, onProgress, loadTime));
        }

        public static void StartLoading(Action onFinish, float loadTime = DEFAULT_LOAD_TIME)
        {
            var window = Get<LoadingWindow>();
            window.Show();

            if (window._routine != null)
            {
                window.StopCoroutine(window._routine);
            }

            window._routine = window.StartCoroutine(window.LoadingRoutine(() => { }, onFinish, (f) => { }, loadTime));
        }

        private IEnumerator LoadingRoutine(Action action, Action onFinish, Action<float> onProgress, float loadTime)
        {
            _loadingBar.fillAmount = 0;
            action();

            float t = 0;

            // Unscaled time keeps loading going when the game's time scale is changed. With
            // loadTime 0.5 and 0.1 s frames, progress reports roughly 0, 0.2, 0.4, 0.6, 0.8 and
            // then 1 after the loop; a loadTime of 0 or less skips the loop.
            while (t < loadTime)
            {
                onProgress(t / loadTime);
                t += Time.unscaledDeltaTime;
                _loadingBar.fillAmount = t / loadTime;
                yield return null;
            }

            yield return null;

            onProgress(1);
            _routine = null;
            onFinish();
            // A load started inside the callback keeps the window shown.
            if (_routine == null) Hide();
        }
    }
}
