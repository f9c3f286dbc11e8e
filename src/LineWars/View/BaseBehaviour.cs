/*
 * Declares a generic pooled object whose Flipped property forwards to a required FlippableRoot,
 * plus a container asset for its pool.
 */
using LineWars.Utils;
using UnityEngine;

namespace LineWars.View
{
    [RequireComponent(typeof(FlippableRoot))]
    public class BaseBehaviour : PooledObject<BaseBehaviour>
    {
        FlippableRoot _flippable;

        public override BaseBehaviour Object => this;

        public override void Init()
        {
            // Cached in Init, which the pool calls on creation, so Flipped works only after that.
            _flippable = GetComponent<FlippableRoot>();
        }

        public bool Flipped
        {
            get => _flippable.Flipped;
            set => _flippable.Flipped = value;
        }
    }

    public class BaseBehaviourPool : PoolContainer<BaseBehaviour>
    {
    }
}
