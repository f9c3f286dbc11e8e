/*
 * Spell asset whose GetSpell builds a runtime spell, creating its ability from the AbilityConfig
 * entry named by AbilityID.
 */
using LineWars.Model;
using LineWars.View;
using UnityEngine;

[CreateAssetMenu(menuName = "Containers/Spell Container")]
public class SpellContainer : ScriptableObject
{
    public string AbilityID;
    public SpellViewPool SpellViewPool;
    public int ManaCost;
    /// <summary>
    /// Default used until a sheet sync overwrites it.
    /// </summary>
    public int CastDuration = 20;
    public Sprite Icon;
    public float StartMana;

    public Spell GetSpell(int cardIndex, BattleSide side, Unit owner)
    {
        // The spell takes the asset's name; the ability gets the same owner and side as the spell.
        var spell = new Spell(name, ManaCost, cardIndex, CastDuration, side, new Ability(owner, side, AbilityConfig.Find(AbilityID).Data), StartMana);

        return spell;
    }
}
