using System;
using System.IO;
using LineWars.Controller;
using LineWars.Host;
using UnityEngine;

namespace LineWars.Tests
{
    /// <summary>
    /// The game started as the host starts it, on a fresh data folder holding the given prefs,
    /// and driven by the host's commands.
    /// </summary>
    public static class Scene
    {
        public static string Start(LocalPlayerPrefsContainer prefs = null)
        {
            var data = Path.Combine(Path.GetTempPath(), "linewars-test-" + Guid.NewGuid());
            Engine.Quit();
            Directory.CreateDirectory(data);
            Environment.SetEnvironmentVariable("LINEWARS_DATA", data);
            PlayerPrefs.Reload();
            if (prefs != null) PlayerPrefs.SetString(typeof(LocalPlayerPrefsContainer) + "_data", JsonUtility.ToJson(prefs));
            LocalPlayerPrefs.Instance.LoadFromUnityPlayerPrefs();
            EventManager.RemoveAllListeners();
            Meta.TutorialController.Sessions.Clear();
            Program.Start();
            return data;
        }

        /// <summary>Prefs of a player past the tutorial, with the same deck on both sides.</summary>
        public static LocalPlayerPrefsContainer Veteran(params string[] units)
        {
            var prefs = new LocalPlayerPrefsContainer {TutorialCompleted = true, TutorialStep = 13};
            prefs.PlayerDeck = new Model.Deck(units);
            prefs.EnemyDeck = new Model.Deck(units);
            return prefs;
        }

        /// <summary>
        /// A local game from the castle to its end: the left hand taps a card, then a lane in a
        /// later frame; the right hand drags.
        /// </summary>
        public static void PlayLocalGame()
        {
            Run("frames 30", "click LocalGame", "frames 60");
            for (var i = 0; i < 6; i++)
            {
                Run($"click PlayerHand/Card(Clone)#{i % 3}", "frames 3", $"click Line{i % 3}", "frames 30",
                    $"down EnemyHand/Card(Clone)#{i % 3}", "frames 3", $"up Line{(i + 1) % 3}", "frames 300");
            }
            Run("frames 1500");
        }

        public static void Run(params string[] commands)
        {
            foreach (var command in commands) Program.Run(command);
        }
    }
}
