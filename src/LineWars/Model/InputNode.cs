namespace LineWars.Model
{
  using System;

  /// <summary>
  /// A single recorded player or bot action; Frame is the simulation frame it applies on.
  /// </summary>
  [Serializable]
  public struct InputNode
  {
    public bool IsVisualOnly;
    public short Frame;
    public short LineIndex;
    public int Id;
    public InputType Type;
    public BattleSide Side;

    public InputNode(bool isVisual, short frame, InputType type, int id, short lineIndex, BattleSide side) {
      IsVisualOnly = isVisual;
      Frame = frame;
      Id = id;
      LineIndex = lineIndex;
      Side = side;
      Type = type;
    }

    public InputNode(InputNode other) {
      IsVisualOnly = other.IsVisualOnly;
      Frame = other.Frame;
      Id = other.Id;
      LineIndex = other.LineIndex;
      Side = other.Side;
      Type = other.Type;
    }

    /// <summary>
    /// Frame is left at 0 and IsVisualOnly at false by this constructor.
    /// </summary>
    public InputNode(InputType type, int id, short lineIndex, BattleSide side) {
      IsVisualOnly = false;
      Frame = 0;
      Id = id;
      LineIndex = lineIndex;
      Side = side;
      Type = type;
    }

    /// <summary>
    /// Leaves IsVisualOnly out, unlike the == operator, so the two comparisons can disagree on
    /// nodes that differ only in that flag.
    /// </summary>
    public bool Equals(InputNode x)
    {
      return (x.Frame == Frame) && (x.LineIndex == LineIndex) && (x.Id == Id) && (x.Type == Type) && (x.Side == Side);
    }

    /// <summary>
    /// Compares every field including IsVisualOnly. SimulationRecord.Matches relies on != built the
    /// same way.
    /// </summary>
    public static bool operator ==(InputNode a, InputNode b)
    {
      return ((a.Type == b.Type) && (a.Frame == b.Frame) && (a.LineIndex == b.LineIndex) && (a.Id == b.Id) && (a.IsVisualOnly == b.IsVisualOnly) && (a.Side == b.Side));
    }
    
    public static bool operator !=(InputNode a, InputNode b)
    {
      return ((a.Type != b.Type) || (a.Frame != b.Frame) || (a.LineIndex != b.LineIndex) || (a.Id != b.Id) || (a.IsVisualOnly != b.IsVisualOnly) || (a.Side != b.Side));
    }
    
    /// <summary>
    /// Returning a constant keeps equal nodes hashing equally, but every node then lands in the
    /// same hash bucket.
    /// </summary>
    public override int GetHashCode()
    {
      // this works fine since it can be safely assumed
      // that this struct will never exist as a key in any hash table
      return 0;
    }

    /// <summary>
    /// Casting obj of any other type throws instead of returning false. IsVisualOnly is not
    /// compared here either.
    /// </summary>
    public override bool Equals(object obj)
    {
      // If this and obj do not refer to the same type, then they are not equal.
      if (obj == null) return false;

      // Return true if  x and y fields match.
      var node = (InputNode)obj;
      return (node.Frame == Frame) && (node.LineIndex == LineIndex) && (node.Id == Id) && (node.Type == Type) && (node.Side == Side);
    }

  }

}
