// BotData.cs
// Bot information class

namespace LineWars.Model {

  using System;

  /// <summary>
  /// Serializable tuning values for a bot opponent. SpellCheckFrequency is 10 unless serialized
  /// data overwrites it.
  /// </summary>
  [Serializable]
  public class BotData {

    public string Id;
    public int ReactionDelay;
    public int ReactionDelayRandomness;
    public int CorrectCounterSpawnChance;
    public int Aggresiveness;
    public int DelayBetweenAggresiveSpawns;
    public int SpellCastingAggresiveness;
    public int ShooterSpawnChance;
    public int SpellCheckFrequency = 10;
  }
}
