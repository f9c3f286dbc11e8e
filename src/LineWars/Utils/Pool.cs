/*
 * Keeps a reusable set of pooled components built from one or more prefabs and parented under a
 * container object created in the constructor. The constructor fills the pool by cycling through
 * the prefabs and leaves each instance initialised and inactive. Pick hands out the first inactive
 * instance, or grows the pool with a randomly chosen prefab when none is free. Pick also marks the
 * pool dirty, so Reset deactivates everything only when something was handed out since the last
 * reset.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace LineWars.Utils
{
    public sealed class Pool<T> : Pool, IEnumerable<T> where T : PooledObject<T>
    {
        public List<PooledObject<T>> Objects => _objects;
        bool _isDirty;
        readonly List<PooledObject<T>> _objects;
        readonly PooledObject<T>[] _originals;
        readonly Transform _container;

        public Pool(T source, int size) : this(new[] { source }, size)
        { }

        public Pool(T[] source, int size)
        {
            _originals = source;
            // The container is named after the first prefab, so source must hold at least one
            // element.
            _container = new GameObject(source[0].name + "_pool").transform;
            _objects = new List<PooledObject<T>>(size);
            Size = size;

            int index = 0;
            for (int i = 0; i < size; i++)
            {
                // Wraps round the prefab array: with two prefabs and size 5, the instances come
                // from prefabs 0, 1, 0, 1, 0.
                if (index >= source.Length) index = 0;
                GameObject go = Object.Instantiate(source[index++].gameObject);
                go.transform.SetParent(_container);

                var po = go.GetComponent<PooledObject<T>>();
                _objects.Add(po);
                po.Init();
                po.SetActive(false);
            }
        }


        public IEnumerable<T> GetObjects()
        {
            foreach (var o in Objects)
                yield return o.Object;
        }

        public T this[int i] => Objects[i].Object;

        /// <summary>
        /// With readyOnly true this yields objects that report IsReadyToPick; with false it yields
        /// the opposite set, the objects currently in use.
        /// </summary>
        public IEnumerable<T> GetObjects(bool readyOnly)
        {
            foreach (var o in Objects)
            {
                if (readyOnly)
                {
                    if (o.IsReadyToPick())
                        yield return o.Object;
                    continue;
                }
                if (!o.IsReadyToPick())
                    yield return o.Object;

            }
        }

        public void Reverse() => Objects.Reverse();

        public void Reset()
        {
            if (!_isDirty) return;
            for (int i = 0; i < Objects.Count; i++)
                Objects[i].ResetObject();
            _isDirty = false;
        }

        public void Prepare()
        {
            for (int i = 0; i < Objects.Count; i++)
                Objects[i].Prepare();
        }


        public T Pick()
        {
            _isDirty = true;

            foreach (var pooledObject in _objects)
            {
                // A free slot is found by the GameObject's own active flag, not by the pooled
                // object's isActive field.
                if (!pooledObject.gameObject.activeSelf)
                {
                    pooledObject.gameObject.SetActive(true);
                    pooledObject.Pick();
                    return pooledObject.Object;
                }
            }

            // No inactive instance exists, so the pool grows by one, and the new object stays in
            // _objects for later picks.
            var go = Object.Instantiate(_originals[Random.Range(0, _originals.Length)].gameObject);
            go.transform.SetParent(_container);

            var po = go.GetComponent<PooledObject<T>>();
            _objects.Add(po);
            po.Init();
            po.SetActive(true);
            po.Pick();
            return po.Object;
        }

        #region IEnumerable

        public IEnumerator<T> GetEnumerator()
        {
            for (int i = 0; i < Objects.Count; i++)
                yield return Objects[i].Object;
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            for (int i = 0; i < Objects.Count; i++)
                yield return Objects[i].Object;
        }

        #endregion
    }
}
