/*
 * Lets code without its own MonoBehaviour run coroutines. On first use it creates a host
 * GameObject named SwiftRoutine, marked DontDestroyOnLoad, and every helper starts its coroutine
 * on that host. The helpers wrap common waits: a condition, a per-frame loop, a delay, the end of
 * a frame, a web request, a WWW download and an asset bundle download. Each helper calls back once
 * its wait finishes.
 */
using System;
using System.Collections;
using UnityEngine;
using UnityEngine.Networking;

namespace LineWars.Utils
{
    /// <summary>
    /// Empty component that only exists to host coroutines.
    /// </summary>
    public class SwiftRoutineBehaviour : MonoBehaviour
    {
    }
    public static class SwiftRoutine
    {
        static SwiftRoutineBehaviour _instance;

        static SwiftRoutineBehaviour Instance
        {
            get
            {
                // Unity's overloaded null check is also true for a host destroyed elsewhere, in
                // which case a new host is created.
                if (_instance == null)
                {
                    _instance = new GameObject("SwiftRoutine").AddComponent<SwiftRoutineBehaviour>();
                    UnityEngine.Object.DontDestroyOnLoad(_instance.gameObject);
                }
                return _instance;
            }
        }

        public static Coroutine Start(IEnumerator enumerator)
        {
            return Instance.StartCoroutine(enumerator);
        }

        public static void Stop(Coroutine coroutine)
        {
            // A null handle is ignored, so callers may pass a routine that was never started.
            if (coroutine == null) return;
            Instance.StopCoroutine(coroutine);
        }

        public static Coroutine WaitFor(Func<bool> condition, Action callback) => Start(WaitingFor(condition, callback));

        public static Coroutine DoEveryFrameWhile(Func<bool> condition, Action callback) => Start(DoingEveryFrameWhile(condition, callback));

        public static Coroutine Schedule(Action callback, float delay) => Start(ScheduleRoutine(callback, delay));

        public static Coroutine SendRequest(UnityWebRequest request, Action<UnityWebRequest> callback)
       => Instance.StartCoroutine(SendingRequest(request, callback));

        public static Coroutine Download(string url, Action<WWW> callback) => Instance.StartCoroutine(Downloading(url, callback));

        public static Coroutine DownloadAssetBundle(string uri, Action<AssetBundle> callback) => Instance.StartCoroutine(LoadingBundle(uri, callback));

        /// <summary>
        /// The action runs after the current frame has finished rendering.
        /// </summary>
        public static Coroutine WaitForMainThread(Action action) => Instance.StartCoroutine(WaitForMainThreadRoutine(action));

        static IEnumerator SendingRequest(UnityWebRequest request, Action<UnityWebRequest> callback)
        {
            var op = request.SendWebRequest();
            yield return op;
            callback(op.webRequest);
        }

        static IEnumerator WaitForMainThreadRoutine(Action callback)
        {
            yield return new WaitForEndOfFrame();
            callback();
        }

        static IEnumerator Downloading(string url, Action<WWW> callback)
        {
            var www = new WWW(url);
            yield return www;
            callback(www);
        }

        static IEnumerator ScheduleRoutine(Action callback, float delay)
        {
            // WaitForSeconds counts scaled time, so with a timeScale of 0 the callback waits until
            // time resumes.
            yield return new WaitForSeconds(delay);
            callback();
        }

        static IEnumerator WaitingFor(Func<bool> condition, Action callback)
        {
            while (!condition()) yield return null;
            callback();
        }

        static IEnumerator LoadingBundle(string uri, Action<AssetBundle> onLoad)
        {
            UnityWebRequest request = UnityWebRequestAssetBundle.GetAssetBundle(uri);

            yield return request.SendWebRequest();

            if (request.isDone)
            {
                var bundle = DownloadHandlerAssetBundle.GetContent(request);
                onLoad(bundle);
            }
            else
            {
                onLoad(null);
            }

            // The request is disposed only after onLoad has received the result.
            request.Dispose();
        }

        static IEnumerator DoingEveryFrameWhile(Func<bool> condition, Action callback)
        {
            // The callback runs in the same frame as the check, before the yield; if the condition
            // is false at the start, the callback never runs.
            while (condition())
            {
                callback();
                yield return null;
            }
        }
    }
}
