/*
 * Race asset whose runtime Race carries only the asset's name.
 */
using LineWars.Model;
using UnityEngine;

[CreateAssetMenu(menuName = "Containers/Race Container")]
public class RaceContainer : ScriptableObject
{
    public Race GetRace()
    {
        return new Race {Name = name};
    }
}
