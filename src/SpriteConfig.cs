using UnityEngine;

/// <summary>
/// Registry of sprites, looked up by name such as "&lt;archetype&gt;_archetype".
/// </summary>
[CreateAssetMenu(menuName = "Configs/Sprite Config")]
public class SpriteConfig : BaseConfig<SpriteConfig, Sprite>
{
}
