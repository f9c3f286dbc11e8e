/*
 * Initialises every listed pool container and sprite effect when the singleton wakes, either all
 * at once or one per frame, and then sets the static Initialized flag that other code can check.
 * CleanUp deactivates every pooled GameObject in the listed containers and then raises OnCleanUp.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using LineWars.View;
using UnityEngine;

namespace LineWars.Utils
{
    public class PoolManager : Singleton<PoolManager>
    {
        public event Action OnCleanUp;
        public bool Async;
        public List<PoolContainerBase> PoolsToInitialize;
        public List<SpriteEffect> SpriteEffects;
        public static bool Initialized { get; private set; }

        void Awake()
        {
            // The coroutine runs one Init per frame, so Initialized stays false for several frames
            // on this path.
            if (Async)
            {
                StartCoroutine(InitializingRoutine());
                return;
            }

            // Null entries are removed from the list before the synchronous path calls Init on
            // each container.
            PoolsToInitialize.RemoveAll(p => p == null);
            foreach (var c in PoolsToInitialize)
            {
                c.Init();
            }

            foreach (var e in SpriteEffects)
            {
                e.Init();
            }

            Initialized = true;
        }

        public void CleanUp()
        {
            foreach (var c in PoolsToInitialize)
            {
                foreach (var o in c.GetObjects())
                {
                    o.gameObject.SetActive(false);
                }
            }

            OnCleanUp?.Invoke();
        }

        IEnumerator InitializingRoutine()
        {
            foreach (var p in PoolsToInitialize)
            {
                p.Init();
                yield return null;
            }

            foreach (var p in SpriteEffects)
            {
                p.Init();
                yield return null;
            }

            Initialized = true;
        }
    }
}
