/*
 * Asset holding one tutorial session's settings: its index, the level it plays, a slot number, and
 * the text and image values shown while it loads.
 */
using UnityEngine;

namespace LineWars.Configs
{
    [CreateAssetMenu(menuName = "Containers/Tutorial Session Container")]
    public class TutorialSessionContainer : ScriptableObject
    {
        public TutorialSessionConfigData Config;
    }

    /// <summary>
    /// Marked Serializable so Unity stores it inside the container asset.
    /// </summary>
    [System.Serializable]
    public class TutorialSessionConfigData
    {
        public string Id;
        public int Index;
        public string LevelId;
        public int Slot;

        public string LoadingMessage;
        public string LoadingImage;
        public string BannerMessage;
        public string BigLoadingMessage;
    }
}
