/*
 * Non-generic pool container that holds UnitView objects.
 */
using LineWars.Utils;

namespace LineWars.View
{
	public class UnitViewPool : PoolContainer<UnitView> {}
}
