/*
 * Serializable per-level save entry holding a level id, its state and a deck.
 */
using LineWars.Model;

namespace LineWars.Meta.Campaign
{
    [System.Serializable]
    public class LevelData
    {
        public string LevelId;
        public LevelState State;
        public Deck Deck = new Deck();
    }
}
