/*
 * Asset holding one level. Its loading screen is loaded from Resources at
 * Levels/LoadingScreens/<level id>, and when none is found LevelConfig's base screen is used
 * instead.
 */
using LineWars.Meta.Campaign;
using UnityEngine;

namespace LineWars.Configs
{
    [CreateAssetMenu(menuName = "Containers/Level Container")]
    public class LevelContainer : ScriptableObject
    {
        public Level Level;

        public RectTransform LoadingScreen => 
            Resources.Load<RectTransform>("Levels/LoadingScreens/" + Level.Id)
            ?? LevelConfig.Instance.BaseLoadingScreen;
    }
}
