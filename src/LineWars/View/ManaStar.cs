/*
 * Pooled view object for one mana star, holding its cached transform, source unit and flight
 * endpoints for ManaStarsSystem to animate.
 */
using LineWars.Model;
using LineWars.Utils;
using UnityEngine;

namespace LineWars.View
{
    public class ManaStar : PooledObject<ManaStar>
    {
        /// <summary>
        /// Hides Component.transform with a value cached in Init.
        /// </summary>
        public Transform transform { get; private set; }
        public UnitView SourceUnit { get; set; }
        public Vector3 StartPoint { get; set; }
        public Vector3 TargetPoint { get; set; }

        public override ManaStar Object
        {
            get { return this; }
        }

        public override void Init()
        {
            base.Init();
            transform = base.transform;
        }
    }
}
