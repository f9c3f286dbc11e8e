namespace LineWars.Meta.Campaign
{
    public enum LevelState
    {
        Locked,
        Available,
        Completed
    }

    /// <summary>
    /// Free levels use the player's deck; Blockage levels have the player choose a deck from the
    /// level's card collection.
    /// </summary>
    public enum LevelCollectionType
    {
        Free,
        Blockage
    }
}
