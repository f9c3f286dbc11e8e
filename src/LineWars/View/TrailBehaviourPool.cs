/*
 * Non-generic pool container that holds TrailBehaviour objects.
 */
using LineWars.Utils;

namespace LineWars.View
{
	public class TrailBehaviourPool : PoolContainer<TrailBehaviour> {}
}
