/*
 * Config listing GameObject prefabs from its Resources folder, found by asset name through the
 * base class.
 */
using UnityEngine;

[CreateAssetMenu(menuName = "Configs/Prefabs Config")]
public class PrefabConfig : BaseConfig<PrefabConfig, GameObject>
{
    
}
