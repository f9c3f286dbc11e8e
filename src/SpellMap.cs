/// <summary>
/// Sheet row for one spell; StartMana is read as int and stored as float.
/// </summary>
public class SpellMap
{
    public string Name;
    public string AbilityID;
    public int ManaCost;
    public int CastDuration;
    public int StartMana;
}
