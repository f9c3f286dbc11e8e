/*
 * Runs the window that lists saved simulation records, stored as JSON files in a Records folder.
 * That folder sits under the project data path in the editor and under persistent data elsewhere.
 * Each time the window opens, it rebuilds its rows from disk. When the current game has recorded
 * inputs, it also opens a save window inside its save area, and that window's callback reopens
 * this list. SaveRecord writes the current game's record under a new name, Delete removes a
 * record's file and row, and Play closes the window and starts a replay of the chosen record.
 */
using System.Collections.Generic;
using System.IO;
using LineWars.Model;
using LineWars.View;
using UnityEngine;
using Directory = System.IO.Directory;

namespace LineWars.Utils
{
    public class RecordManager : Window
    {
        const string EXT = ".json";

        public static string RecordsFolder => Application.isEditor ? Application.dataPath + "/Records" : (Application.persistentDataPath + "/Records");

        [SerializeField]
        RecordItem _itemPrefab;

        [SerializeField]
        RectTransform _container;

        [SerializeField]
        RectTransform _saveContainer;

        readonly List<RecordItem> _items = new List<RecordItem>();

        protected override void Init()
        {
            // Hidden so the template never shows as a row; OnShow activates each clone itself.
            _itemPrefab.gameObject.SetActive(false);
        }

        protected override System.Type GetWindowType()
        {
            return typeof(RecordManager);
        }

        protected override void OnShow()
        {
            // Starts empty, so a folder that cannot be created or read logs an error and leaves an
            // empty list instead of stopping OnShow.
            string[] files = new string[0];
            try
            {
                if (!Directory.Exists(RecordsFolder))
                {
                    Directory.CreateDirectory(RecordsFolder);
                }

                files = Directory.GetFiles(RecordsFolder);
            }
            catch (System.Exception error)
            {
                SwiftConsole.LogError(error.Message);
            }

            // Rows from the previous opening are destroyed first, so reopening the window does not
            // duplicate entries; the null check skips rows already destroyed by Delete.
            foreach (var item in _items)
            {
                if (item != null) Destroy(item.gameObject);
            }
            _items.Clear();

            foreach (var file in files)
            {
                // Path.GetExtension keeps the dot and the comparison is case-sensitive, so a file
                // ending in ".JSON" is skipped.
                if (Path.GetExtension(file) != EXT) continue;
                // An unreadable or malformed file is reported and left out; its row is dropped.
                RecordItem instance = null;
                try
                {
                    instance = Instantiate(_itemPrefab);
                    var text = File.ReadAllText(file);
                    instance.SetUp(DeserializeRecord(text), this);
                    instance.transform.SetParent(_container);
                    instance.transform.localScale = Vector3.one;
                    instance.gameObject.SetActive(true);
                    _items.Add(instance);
                }
                catch (System.Exception error)
                {
                    if (instance != null) Destroy(instance.gameObject);
                    SwiftConsole.LogError(error.Message);
                }
            }

            // The list height is the prefab row height times the row count; with 40-unit rows and
            // 3 records, the container becomes 120 high.
            _container.sizeDelta = new Vector2(_container.sizeDelta.x, _itemPrefab.GetComponent<RectTransform>().sizeDelta.y * _items.Count);
            // A save panel appears only while a game is running with at least one recorded input;
            // passing OnShow as the callback refreshes this list after saving.
            if (Game.Current != null && Game.Current.Simulation.Record.Inputs.Count > 0)
            {
                var saveWindow = Show<LineWars.UI.SaveRecordWindow>();
                saveWindow.SetCallback(OnShow);
                saveWindow.MoveToContainer(_saveContainer);
            }
            _saveContainer.gameObject.SetActive(Game.Current != null && Game.Current.Simulation.Record.Inputs.Count > 0);
        }

        public void Delete(RecordItem item)
        {
            // The path is rebuilt from the record's Name, so it matches the file only when the
            // file was saved under that same name.
            var fileName = RecordsFolder + "/" + item.Record.Name + EXT;
            File.Delete(fileName);

            Destroy(item.gameObject);
        }

        protected override void OnHide()
        {
            Hide<LineWars.UI.SaveRecordWindow>();
        }

        static string SerializeRecord(SimulationRecord record)
        {
            return JsonUtility.ToJson(record);
        }

        static SimulationRecord DeserializeRecord(string json)
        {
            return JsonUtility.FromJson<SimulationRecord>(json);
        }

        /// <summary>
        /// Reports failure through the return value and error instead of throwing: no running game,
        /// a folder that cannot be created, an existing file with the same name, or a failed write.
        /// On success, error is empty.
        /// </summary>
        public static bool SaveRecord(string name, out string error)
        {
            if (Game.Current == null)
            {
                error = "No active simulation to record.";
                return false;
            }

            // The name is set on the live record before any check, so it stays changed even when
            // the save fails later.
            Game.Current.Simulation.Record.Name = name;
            var json = SerializeRecord(Game.Current.Simulation.Record);

            if (!Directory.Exists(RecordsFolder))
            {
                try
                {
                    Directory.CreateDirectory(RecordsFolder);
                }
                catch (System.Exception e)
                {
                    error = e.Message;
                    return false;
                }
            }

            var fileName = RecordsFolder + "/" + name + EXT;
            // Existing records are never overwritten; a duplicate name is rejected.
            if (File.Exists(fileName))
            {
                error = "Record with this name already exists.";
                return false;
            }

            try
            {
                File.WriteAllText(fileName, json);
            }
            catch (System.Exception e)
            {
                error = e.Message;
                return false;
            }

            error = string.Empty;
            return true;
        }

        public void Play(RecordItem item)
        {
            // The list window closes before the replay game is started.
            Hide();
            Game.StartNew(new RecordedGame(item.Record), true);
        }
    }
}
