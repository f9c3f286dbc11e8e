/*
 * A pool of CardViews; its behaviour comes from the generic container.
 */
using LineWars.Utils;
using LineWars.Model;

namespace LineWars.View
{
    public class CardViewPool : PoolContainer<CardView>
    {
    }   
}
