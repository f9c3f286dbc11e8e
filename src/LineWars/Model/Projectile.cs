/*
 * Mutable state of one projectile: its speed, its start, current and target positions, and the
 * combat pair it serves.
 */
namespace LineWars.Model {

  public class Projectile {
    public int Speed;
    public int Position;
    public CombatPair Pair;

    public int TargetPosition;
    public int Start;
    public bool Destroyed;
  }

}
