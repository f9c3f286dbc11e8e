/*
 * Provides asset-based pool setup: a PoolContainer subclass stores a prefab list and a size, and
 * builds its Pool only on the first Init call. Pick and GetObjects work through that pool.
 */
using System.Collections.Generic;
using UnityEngine;

namespace LineWars.Utils
{
    public static class PoolContainerHelper
    {
        public static void CreatePool<T, T2>(T target)
            where T : PooledObject<T>
            where T2 : PoolContainer<T>
        {

        }

        public static SO CreateScriptableObjectAsset<SO>(string name) where SO : ScriptableObject
        {
            return null;
        }
    }

    public abstract class PoolContainer<T> : PoolContainerBase where T : PooledObject<T>
    {
        [SerializeField]
        public int Size = 10;

        public T[] Prefabs;

        /// <summary>
        /// Kept out of serialization, so the flag is not saved with the asset.
        /// </summary>
        [System.NonSerialized]
        bool _initialized;

        System.Action _onCapacityExceeded;

        Pool<T> _pool;

        public override IEnumerable<GameObject> GetObjects()
        {
            foreach (var o in _pool.Objects)
                yield return o.gameObject;
        }

        public override void Init()
        {
            if (_initialized) return;

            _pool = new Pool<T>(Prefabs, Size);
            _initialized = true;
        }

        /// <summary>
        /// Pick and GetObjects read _pool directly, so Init must run first; PoolManager calls Init
        /// when it wakes.
        /// </summary>
        public T Pick() => Pool.Pick();

        public Pool<T> Pool => _pool;
    }
}
