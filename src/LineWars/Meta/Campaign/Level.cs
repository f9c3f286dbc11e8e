/*
 * Serializable campaign level: its progress state, the enemy and collection decks, food capacity,
 * player deck size, lane count, bot name, display order and the ids of the levels that follow it.
 */
namespace LineWars.Meta.Campaign {

  using System;
  using System.Collections.Generic;
  using LineWars.Model;

  [Serializable]
  public class Level {

    public string Id;
    public string Name;
    public LevelState State;
    public LevelCollectionType CollectionType;
    public Deck EnemyDeck;
    public Deck CardCollection;
    public int FoodCapacity;
    public int PlayerDeckSize = 6;
    public int LinesAmount = 1;
    public string BotName;
    public List<string> NextLevels = new List<string>();
    public int Order;

    /// <summary>
    /// Copies every field. Both decks go through Deck's copy constructor, and NextLevels becomes a
    /// new list, so adding ids to the copy leaves the source's list alone.
    /// </summary>
    public Level(Level level) {
      Id = level.Id;
      Name = level.Name;
      PlayerDeckSize = level.PlayerDeckSize;
      LinesAmount = level.LinesAmount;
      State = level.State;
      CollectionType = level.CollectionType;
      EnemyDeck = new Deck(level.EnemyDeck);
      CardCollection = new Deck(level.CardCollection);
      FoodCapacity = level.FoodCapacity;
      BotName = level.BotName;
      NextLevels = new List<string>(level.NextLevels);
      Order = level.Order;
    }

  }

}
