/*
 * A card holds a stack of units to hand out, an optional spell and a lazily cached stable hash of
 * its id. Adding or popping a unit resyncs the available count with the stack, then raises
 * OnUnitsAmountChanged with +1 or -1.
 */
namespace LineWars.Model {

  using System.Collections;
  using System.Collections.Generic;
  using LineWars.Utils;

  public class Card {
    public readonly Stack<Unit> Units = new Stack<Unit>();
    public readonly string ID;
    public Spell Spell;
    public string UnitName;
    private int _hash;
    public int Capacity;
    private int _unitsAvailable;
    public Unit SourceUnit;
    
    public Card(string id) {
      ID = id;
    }

    public event AmountChangeHandler OnUnitsAmountChanged;
    public delegate void AmountChangeHandler(int delta);

    public void AddUnit(Unit unit) {
      // Sets the back-reference so a unit popped later still knows its card.
      unit.ParentCard = this;
      Units.Push(unit);
      _unitsAvailable = Units.Count;
      OnUnitsAmountChanged?.Invoke(1);
    }

    public Unit PopUnit() {
      // Throws on an empty stack, as Stack.Pop does, before any count or event change.
      var p = Units.Pop();
      _unitsAvailable = Units.Count;

      OnUnitsAmountChanged?.Invoke(-1);
      return p;
    }

    public int Hash {
      get {
        // A hash that comes out as 0 is never cached, so it is recomputed on each read.
        if(_hash == 0) {
          _hash = ID.StableHash();
        }
        return _hash;
      }
    }

    public int UnitsAvailable {
      get => _unitsAvailable;
    }
  }

}
