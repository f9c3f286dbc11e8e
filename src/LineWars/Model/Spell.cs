/*
 * Spell state for one card on one side: mana cost, cast duration, the ability it casts and a mana
 * pool. Every assignment to the pool raises OnManaPoolChanged.
 */
namespace LineWars.Model {

  using System;
  using UnityEngine;
  using LineWars.Utils;


  public class Spell {
    public BattleSide Side;

    public string Name;
    public readonly int Hash;
    public int ManaCost;
    public int CastDuration;
    public int StartMana;
    public Ability Ability;
    private int _manaPool;

    public event Action<int> OnManaPoolChanged;
    public Spell(string name, int manaCost, int cardIndex, int castDuration, BattleSide side, Ability ability, float startMana)
    {
      Name = name;
      ManaCost = manaCost;
      Ability = ability;
      CastDuration = castDuration;
      // Folding the card index and side into the hash tells apart the same spell on different
      // cards or sides.
      Hash = (Name + cardIndex + side).StableHash();
      // startMana is a fraction of the cost: a cost of 100 with 0.25 starts at 25 mana.
      StartMana = Mathf.RoundToInt(manaCost * startMana);
      CurrentManaPool = StartMana;
    }

    public int CurrentManaPool
    {
      get => _manaPool;
      set
      {
        _manaPool = value;
        OnManaPoolChanged?.Invoke(value);
      }
    }
  }

}
