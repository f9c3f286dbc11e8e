/*
 * Asset-based effect that plays sprite animations from a pool of SpriteAnimator instances. Init
 * fills the pool with inactive copies of the prefab; each copy gets the asset's animations and a
 * finish listener that hides it and pushes it back. Play pops an instance, places it and starts a
 * random animation. When the pool is empty, Play rebuilds it with a fresh batch of _poolSize
 * instances.
 */
using System;
using System.Collections.Generic;
using SwiftSpriteAnimator;
using UnityEngine;

namespace LineWars.View
{
    [CreateAssetMenu(menuName = "Effects/Sprite Effect")]
    public class SpriteEffect : Effect
    {
        [SerializeField] private SpriteAnimator _prefab;
        [SerializeField] private SpriteAnimation[] _animations;
        [NonSerialized] private bool _initialized;

        /// <summary>
        /// Holds only idle instances; a playing instance is off the stack until its finish callback
        /// returns it.
        /// </summary>
        private Stack<SpriteAnimator> _pool;

        [SerializeField] private int _poolSize = 10;

        public override void Init()
        {
            // Init runs once per asset load, and again to grow a pool that has run empty; the flag
            // is NonSerialized so it resets each session instead of being saved as true.
            if (_initialized) return;

            _initialized = true;
            _pool = new Stack<SpriteAnimator>(_poolSize);

            for (int i = 0; i < _poolSize; i++)
            {
                var effect = Instantiate(_prefab);
                effect.gameObject.SetActive(false);
                // The Contains check stops an animation that the prefab already has from being
                // added twice.
                foreach (var animation in _animations)
                    if (!effect.Animations.Contains(animation))
                        effect.Animations.Add(animation);
                effect.Init();
                effect.AddListener(OnEffectFinished);
                _pool.Push(effect);
            }
        }

        /// <summary>
        /// Pushes onto whatever stack _pool holds right now, so instances from an earlier batch
        /// join a rebuilt stack when they finish.
        /// </summary>
        private void OnEffectFinished(SpriteAnimator effect)
        {
            effect.gameObject.SetActive(false);
            _pool.Push(effect);
        }

        /// <summary>
        /// Affects only instances created afterwards; a pool that is already initialized keeps its
        /// old animators and animations.
        /// </summary>
        public void SetUp(SpriteAnimator animator, SpriteAnimation animation)
        {
            _prefab = animator;
            _animations = new[] {animation};
        }

        public override void Play(Vector3 position, Vector3 euler, bool flip)
        {
            // An empty pool is filled again with instances set up as in Init.
            if (!_initialized || _pool.Count == 0) { _initialized = false; Init(); }
            var instance = _pool.Count > 0 ? _pool.Pop() : Instantiate(_prefab);
            instance.gameObject.SetActive(true);
            instance.transform.position = position;
            // Random.Range with ints excludes the upper bound, so any index from 0 to Length-1 can
            // be chosen.
            instance.PlayAnimation(_animations[UnityEngine.Random.Range(0, _animations.Length)]);
            instance.Flipped = flip;
        }

        public override void Play(Vector3 position, bool flip)
        {
            if (!_initialized || _pool.Count == 0) { _initialized = false; Init(); }
            var instance = _pool.Count > 0 ? _pool.Pop() : Instantiate(_prefab);
            instance.gameObject.SetActive(true);
            instance.transform.position = position;
            instance.PlayAnimation(_animations[UnityEngine.Random.Range(0, _animations.Length)]);
            instance.Flipped = flip;
        }
    }
}
