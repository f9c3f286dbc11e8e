/*
 * Covers screen changes with a full-screen fade on unscaled time, so it runs even while the game
 * is paused. On start it fades out from the current alpha and deactivates. FadeOut fades to
 * opaque, runs the action, holds, and fades back, and it ignores new requests until it is done.
 */
using System;
using System.Collections;
using UnityEngine;

namespace LineWars.View
{
    public class FadeTransition : Singleton<FadeTransition>
    {
        [SerializeField] private CanvasGroup _group;

        private Action _pendingAction;
        private bool _isFadingOut;

        /// <summary>
        /// One fade direction lasts 0.15 s of real time when alpha moves through the full 0..1
        /// range.
        /// </summary>
        private float _fadingTime = 0.15f;

        private IEnumerator Start()
        {
            _isFadingOut = true;

            while (_group.alpha > 0)
            {
                _group.alpha -= Time.unscaledDeltaTime / _fadingTime;
                yield return null;
            }

            _group.alpha = 0;
            gameObject.SetActive(false);

            // The singleton instance is assigned only after the opening fade.
            _instance = this;
            _isFadingOut = false;
        }

        public void FadeOut(Action action, float time = 0.1f)
        {
            // A call made while a fade runs, including the opening one, is dropped along with its
            // action.
            if (_isFadingOut)
                return;

            _isFadingOut = true;
            gameObject.SetActive(true);
            _group.alpha = 0;
            _pendingAction = action;

            StartCoroutine(TransitionRoutine(time));
        }

        private IEnumerator TransitionRoutine(float time)
        {
            while (_group.alpha < 1)
            {
                _group.alpha += Time.unscaledDeltaTime / _fadingTime;
                yield return null;
            }

            _group.alpha = 1;

            // The action runs hidden behind full opacity.
            _pendingAction?.Invoke();

            // The time argument is the hold at full opacity, not the length of the fade.
            yield return new WaitForSecondsRealtime(time);

            while (_group.alpha > 0)
            {
                _group.alpha -= Time.unscaledDeltaTime / _fadingTime;
                yield return null;
            }

            _group.alpha = 0;
            gameObject.SetActive(false);
            _isFadingOut = false;
        }
    }
}
