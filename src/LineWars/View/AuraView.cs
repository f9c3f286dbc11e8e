/*
 * Declares an aura view that a pool can manage, plus the container asset type that configures its
 * pool.
 */
using LineWars.Utils;
using UnityEngine;

namespace LineWars.View
{
    public class AuraView : PooledObject<AuraView>
    {
        public override AuraView Object => this;

        public override void Init()
        {
        }
    }

    public class AuraViewPool : PoolContainer<AuraView>
    {
    }
}
