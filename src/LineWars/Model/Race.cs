// Race.cs
// Description of race

namespace LineWars.Model {

  /// <summary>
  /// Only a name; Unit.Copy shares one instance rather than cloning it.
  /// </summary>
  public class Race {
    public string Name;
  }

}
