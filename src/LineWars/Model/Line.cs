/*
 * One battle lane for one side: its alive units, a queue of units waiting to spawn, and a link to
 * the facing lane of the other side.
 */
namespace LineWars.Model {

  using System.Collections.Generic;

  [System.Serializable]
  public class Line {
    public int Index;
    public bool Occupied;
    public readonly List<Unit> AliveUnits = new List<Unit>();
    public readonly BattleSide Side;
    public readonly Queue<Unit> SpawnQueue = new Queue<Unit>();
    public Line OppositeLine;

    public Line(BattleSide side) {
      Side = side;
    }

  }

}
