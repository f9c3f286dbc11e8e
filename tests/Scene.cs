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

        public static void Run(params string[] commands)
        {
            foreach (var command in commands) Program.Run(command);
        }
    }
}
