/*
 * Pool container specialised for ProjectileView objects.
 */
using LineWars.Utils;
using UnityEngine;

namespace LineWars.View
{
    public class ProjectileViewPool : PoolContainer<ProjectileView>
    {
    }
}
