/*
 * Pool container specialised for ManaStar objects.
 */
using LineWars.Model;
using LineWars.Utils;

namespace LineWars.View
{
    public class ManaStarPool : PoolContainer<ManaStar>
    {
    }
}
