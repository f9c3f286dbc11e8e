/*
 * Drives the settings window through the scene. The first test checks that the typed name and the
 * chosen language are applied and saved. The second test checks the units sync, unlocked by the
 * cheat taps. It reads an xlsx workbook from a Drive folder under the data directory and marks
 * both failure and success.
 */
using System.IO;
using LineWars.UI;
using OfficeOpenXml;
using TMPro;
using UnityEngine;
using Xunit;

namespace LineWars.Tests
{
    public class SettingsTests
    {
        [Fact]
        public void ANameTypedInSettingsShowsAtTheCastleAndALanguageButtonSwitchesTheLanguage()
        {
            Scene.Start(Scene.Veteran());
            // The name is typed, the "de" language button is tapped, and the window is closed
            // before checking the castle.
            Scene.Run("frames 30", "click Settings", "frames 5", "type PlayerNameField Zoe", "click de", "click SettingsWindow/Close", "frames 5");

            Assert.Equal("Zoe", Window.Get<StartSessionWindow>().GetComponentInChildren<TMP_Text>().text);
            Assert.Equal("de", Localizator.CurrentLanguage);
            // The German translation of Bowman shows that the language switch took effect.
            Assert.Equal("Bogenschütze", Localizator.Translate("Bowman"));
            // Reloading the prefs checks that the name and the language were saved and that the
            // language is still in use after loading.
            PlayerPrefs.Reload();
            LocalPlayerPrefs.Instance.LoadFromUnityPlayerPrefs();
            Assert.Equal("Zoe", LocalPlayerPrefs.Data.PlayerName);
            Assert.Equal("de", LocalPlayerPrefs.Data.Language);
            Assert.Equal("de", Localizator.CurrentLanguage);
        }

        [Fact]
        public void TheUnitsSyncReadsItsWorkbookFromTheDriveAndReportsAMissingOne()
        {
            var data = Scene.Start(Scene.Veteran());
            Scene.Run("frames 30", "click Settings", "frames 5");
            // Ten taps on CheatButton and a confirmation in the dialog come before the sync button
            // is used.
            for (var i = 0; i < 10; i++) Scene.Run("click CheatButton");
            Scene.Run("click DialogWindow/PressYes", "frames 5");

            // No workbook yet: the sync fails and says so.
            var errors = new System.Collections.Generic.List<string>();
            // Logged errors are collected so the failed sync message can be found.
            Application.logMessageReceived += (text, trace, type) => { if (type == LogType.Error) errors.Add(text); };
            Scene.Run("click UnitsSync", "frames 2");
            Assert.Contains(errors, e => e.Contains("Sync error"));
            Assert.True(GameObject.Find("UnitsSync/errorImage").activeSelf);

            var drive = Path.Combine(data, "Drive");
            Directory.CreateDirectory(drive);
            // EPPlus cells are 1-based; row 1 holds the column names and row 2 one Militia row.
            using (var package = new ExcelPackage(new FileInfo(Path.Combine(drive, "Units.xlsx"))))
            {
                var sheet = package.Workbook.Worksheets.Add("Units");
                var row = new (string, object)[]
                {
                    ("Name", "Militia"), ("MeleeDmg", 21), ("MeleeReloadTime", 9), ("RangeReloadTime", 9), ("MaxHP", 222), ("Speed", 30),
                    ("UnitSize", 500), ("UnitsPerCard", 5), ("Archetype", "Soldier"), ("Race", "Human"), ("FoodCost", 3), ("ManaEmitAmount", 1)
                };
                for (var c = 0; c < row.Length; c++)
                {
                    sheet.Cells[1, c + 1].Value = row[c].Item1;
                    sheet.Cells[2, c + 1].Value = row[c].Item2;
                }
                package.Save();
            }
            // After 30 frames the sync is run again, now with the workbook present.
            Scene.Run("frames 30", "click UnitsSync", "frames 2");

            Assert.True(GameObject.Find("UnitsSync/successImage").activeSelf);
            var militia = UnitsConfig.Find("Militia");
            Assert.Equal(222, militia.MaxHp);
            // The MaxHP and MeleeDmg columns feed MaxHp and melee damage: 222 and 21.
            Assert.Equal(21, militia.MeleeDamage.Damage.Value);
        }
    }
}
