/*
 * Pool container specialised for SpellView objects.
 */
using LineWars.Utils;
using UnityEngine;

namespace LineWars.View
{
    public class SpellViewPool : PoolContainer<SpellView>
    {
    }
}
