/*
 * Serializable player profile holding the ids of completed levels.
 */
namespace LineWars.Meta {

  using System;
  using System.Collections.Generic;

  [Serializable]
  public class ProfileData {

    public List<string> CompletedLevels = new List<string>();

  }

}
