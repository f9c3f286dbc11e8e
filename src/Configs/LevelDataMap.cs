/*
 * Row shape for the level sheet: array columns list unit ids and next level ids, and string
 * columns hold enum names that LevelConfig parses.
 */
namespace LineWars.Configs
{
    public class LevelDataMap
    {
        public string Id;
        public string Name;
        public string State;
        public string[] EnemyDeck;
        public string BotName;
        public string[] NextLevels;
        public string[] CardCollection;
        public int PlayerDeckSize;
        public string CollectionType;
        public int Order;
        public int FoodCapacity;
        /// <summary>
        /// Not copied into the level by LevelConfig.
        /// </summary>
        public string Comment;
        /// <summary>
        /// Defaults to 1 when the parser leaves the field untouched.
        /// </summary>
        public int LinesAmount = 1;
    }
}
