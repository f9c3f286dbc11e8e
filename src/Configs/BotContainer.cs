/*
 * Asset wrapping one bot's data, which BotConfig fills from downloaded rows.
 */
using LineWars.Model;
using UnityEngine;

namespace LineWars.Configs
{
    [CreateAssetMenu(menuName = "Containers/Bot Container")]
    public class BotContainer : ScriptableObject
    {
        public BotData Data;
    }
}
