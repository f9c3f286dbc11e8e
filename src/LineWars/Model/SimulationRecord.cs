/*
 * Serializable battle recording: both decks, the random seed, player side, lane count, ordered
 * input nodes and the final frame. Play consumes inputs from the front into NextInput, and Matches
 * compares two recordings.
 */
namespace LineWars.Model {

  using System;
  using System.Collections.Generic;
  using Controller;

  [Serializable]
  public class SimulationRecord {
    public string Name;
    public List<InputNode> Inputs;
    public Deck LeftDeck;
    public Deck RightDeck;
    public int RandomSeed;
    public BattleSide PlayerSide;
    public int FinalFrame;
    public int LinesAmount;
    public InputNode NextInput { get; set; }

    public SimulationRecord(string name, int capacity, int linesAmount, Deck leftDeck, Deck rightDeck,
      BattleSide playerSide, int randomSeed) {
     
      LinesAmount = linesAmount;
      PlayerSide = playerSide;
      Name = name;
      Inputs = new List<InputNode>(capacity);
      LeftDeck = new Deck(leftDeck);
      RightDeck = new Deck(rightDeck);
      RandomSeed = randomSeed;
    }

    public void Play() {
      // With no inputs left, NextInput keeps its last value. Each call shifts the remaining list
      // by one.
      if (Inputs.Count > 0) {
        NextInput = Inputs[0];
        Inputs.RemoveAt(0);
      }
    }

    /// <summary>
    /// Final frames may differ by up to 50. Inputs are compared in order with InputNode's ==
    /// operator, which also compares IsVisualOnly.
    /// </summary>
    public bool Matches(SimulationRecord other) {
      if (other.Inputs.Count != Inputs.Count) {
        return false;
      }

      if (other.LinesAmount != LinesAmount) {
        return false;
      }
      
      if (Math.Abs(FinalFrame - other.FinalFrame) > 50) {
        return false;
      }

      for (var i = 0; i < Inputs.Count; i++) {
        if (Inputs[i] != other.Inputs[i]) {
          return false;
        }
      }

      return true;
    }
    
    public SimulationRecord Copy() {
      // Inputs is a new list, so calling Play on the copy does not consume this record's inputs.
      return new SimulationRecord(Name, 1, LinesAmount, LeftDeck, RightDeck, PlayerSide, RandomSeed){Inputs = new List<InputNode>(Inputs), FinalFrame = FinalFrame};
    }
  }

}
