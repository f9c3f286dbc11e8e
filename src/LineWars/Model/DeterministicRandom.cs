namespace LineWars.Model {
  using System;


  /// <summary>
  /// Randomization utility to provide deterministic random functionality.
  /// All methods should be executed in deterministic order.
  /// </summary>
  public class DeterministicRandom {
    private readonly Random _random;
    public readonly int Seed;

    public DeterministicRandom(int seed) {
      _random = new Random(seed);
      Seed = seed;
    }

    /// <summary>
    /// max is exclusive, as in System.Random.Next. The same seed and the same call order give the
    /// same sequence, which replay depends on.
    /// </summary>
    public int GetRandomValue(int min, int max) {
      return _random.Next(min, max);
    }

  }

}
