/*
 * Abstract pooled base for spell visuals that can be dragged. Init prepares the cast effect and
 * hides the drag effect, and subclasses play the cast through StartSpellAnimation.
 */
using UnityEngine;
using LineWars.Utils;
using LineWars.Model;
using SwiftSpriteAnimator;

namespace LineWars.View
{
    public abstract class SpellView : PooledObject<SpellView>, IDragable
    {
        public SpriteEffect CastEffect;
        public Transform DragEffect;

        public Vector3 OriginalPosition { get; set; }

        public override SpellView Object => this;

        public override void Init()
        {
            base.Init();
            if (CastEffect) CastEffect.Init();
            if (DragEffect) DragEffect.gameObject.SetActive(false);
        }

        /// <summary>
        /// Explicit IDragable members that hand out this component's own transform and game object.
        /// </summary>
        Transform IDragable.transform => transform;
        GameObject IDragable.gameObject => gameObject;

        public abstract void StartSpellAnimation(Vector3 target, Spell spell, InputNode visualInput);
    }
}
