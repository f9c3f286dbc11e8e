/*
 * Config listing race containers from its Resources folder; units find their race here by name.
 */
using UnityEngine;

[CreateAssetMenu(menuName = "Configs/Race Config")]
public class RaceConfig : BaseConfig<RaceConfig, RaceContainer>
{
}
