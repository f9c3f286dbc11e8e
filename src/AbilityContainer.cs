/*
 * Asset pairing one ability's data with the aura view pool used to show it.
 */
using LineWars.Model;
using LineWars.View;
using UnityEngine;

[CreateAssetMenu(menuName = "Containers/Ability Container")]
public class AbilityContainer : ScriptableObject
{
    public AbilityData Data;
    public AuraViewPool AuraView;
}
