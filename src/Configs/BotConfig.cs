using System.Collections.Generic;
using LineWars.Model;
using UnityEngine;

namespace LineWars.Configs
{
    /// <summary>
    /// Rebuilds the bot list to match the sheet exactly, so bots missing from the sheet are
    /// dropped.
    /// </summary>
    [CreateAssetMenu(menuName = "Configs/Bot Config")]
    public class BotConfig : GoogleDriveConfigGeneric<BotConfig, BotContainer, BotData>
    {
        protected override void OnMapDownloaded(List<BotData> bots)
        {
            // Clears only the list; the name dictionary still holds old entries, so Find below
            // reuses existing containers. The dictionary is rebuilt from the new list after.
            Values.Clear();
            foreach (var bot in bots)
            {
                var container = Find(bot.Id);
                if (container == null)
                {
                    container = CreateScriptableObject<BotContainer>(bot.Id);
                }

                container.Data = bot;
                Values.Add(container);
            }

            FillDict();
        }

        [ContextMenu("Download")]
        public void Download()
        {
            StartDownloading();
        }
    }
}
