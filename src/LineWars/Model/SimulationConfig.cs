// SimulationConfig.cs
// Specifies parameters of simulation

namespace LineWars.Model {

  public class SimulationConfig {
    public int LinesAmount;
    /// <summary>
    /// Units are centimeters, so the default of 10000 is a 100 m line. The ushort type caps it at
    /// 65535.
    /// </summary>
    public ushort LineLength = 10000; // Centimeters
    public float UnitLerpSpeed = 20f;
    public int RedLineLength = 300;
    /// <summary>
    /// The simulation runs at a low fixed rate of 3 frames per second, so frame counters count
    /// these ticks.
    /// </summary>
    public short FrameRate = 3; // FPS
    public int RecordCapacity = 100;

  }

}
