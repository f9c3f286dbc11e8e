// The start: it does what the engine does for this game. It registers the scenes, loads the boot
// scene, runs the player loop and reads typed commands that stand for the player's taps.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using LineWars.View;
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

namespace LineWars.Host
{
    public static class Program
    {
        public static void Main()
        {
            Start();

            string line;
            while ((line = Console.ReadLine()) != null)
            {
                try
                {
                    if (!Run(line)) break;
                }
                catch (Exception e)
                {
                    Console.WriteLine("Exception: " + e);
                }
            }
        }

        /// <summary>What the engine does at launch: the prefabs, the scenes, then the boot scene.</summary>
        public static void Start()
        {
            Prefabs.Register();
            SceneManager.Register(0, Scenes.Boot);
            SceneManager.Register(1, Scenes.Game);
            SceneManager.LoadScene(0);
        }

        /// <summary>Runs one typed command; false for quit.</summary>
        public static bool Run(string line)
        {
            var parts = line.Trim().Split(' ', 3, StringSplitOptions.RemoveEmptyEntries);
            if (parts.Length == 0) return true;
            var arg = parts.Length > 1 ? parts[1] : "";
            switch (parts[0])
            {
                case "quit":
                    return false;
                case "frames":
                    for (var i = int.Parse(arg); i > 0; i--) Engine.Frame();
                    break;
                case "list":
                    foreach (var go in Active())
                    {
                        if (go.GetComponents<IEventSystemHandler>().Any()) Console.WriteLine("tap: " + NameOf(go));
                    }
                    foreach (var window in UnityEngine.Object.FindObjectsOfType<Window>().Where(w => w.IsShown && w.isActiveAndEnabled && Drawn(w.gameObject)))
                    {
                        Console.WriteLine("window: " + window.name);
                    }
                    break;
                case "print":
                    foreach (var text in Find(arg).GetComponentsInChildren<TMP_Text>())
                    {
                        Console.WriteLine(PathOf(text.gameObject) + ": " + text.text);
                    }
                    break;
                case "type" when Find(arg).GetComponent<Slider>() != null:
                    Drag(Find(arg), float.Parse(parts.Length > 2 ? parts[2] : "0", CultureInfo.InvariantCulture));
                    break;
                case "type":
                    var field = Find(arg).GetComponent<TMP_InputField>();
                    field.text = parts.Length > 2 ? parts[2] : "";
                    field.onEndEdit.Invoke(field.text);
                    break;
                default:
                    Tap(parts[0], Find(arg));
                    break;
            }
            return true;
        }

        /// <summary>What the engine's event system calls on a tapped object.</summary>
        private static void Tap(string action, GameObject target)
        {
            var data = new PointerEventData(EventSystem.current) {position = target.transform.position};
            // Under a canvas whose raycaster is turned off the tap reaches no handler; the press
            // itself still counts.
            var raycaster = target.GetComponentInParent<GraphicRaycaster>();
            T[] On<T>() => raycaster == null || raycaster.enabled ? target.GetComponents<T>() : new T[0];
            if (action == "down" || action == "click")
            {
                Input.PointerDown(data.position, target);
                foreach (var h in On<IPointerDownHandler>()) h.OnPointerDown(data);
            }
            if (action == "down")
            {
                // A press that is held starts a drag, which `up` on another object drops there.
                foreach (var h in On<IDragHandler>()) h.OnDrag(data);
            }
            if (action == "up" || action == "click")
            {
                Input.PointerUp(data.position, target);
                foreach (var h in On<IPointerUpHandler>()) h.OnPointerUp(data);
            }
            if (action == "click")
            {
                foreach (var h in On<IPointerClickHandler>()) h.OnPointerClick(data);
            }
            else if (action != "down" && action != "up")
            {
                Console.WriteLine("Unknown command " + action);
            }
        }

        /// <summary>
        /// A drag of a slider's handle to the value: the drag begins, the value follows the
        /// pointer, the release shows in the next frame, and the drag ends once that frame has run.
        /// </summary>
        private static void Drag(GameObject target, float value)
        {
            var data = new PointerEventData(EventSystem.current) {position = target.transform.position};
            foreach (var h in target.GetComponents<IBeginDragHandler>()) h.OnBeginDrag(data);
            target.GetComponent<Slider>().value = value;
            Input.PointerUp(data.position, target);
            Engine.NextFrame(() =>
            {
                foreach (var h in target.GetComponents<IEndDragHandler>()) h.OnEndDrag(data);
            });
        }

        private static List<GameObject> Active() =>
            Engine.Roots().SelectMany(r => r.GetComponentsInChildren<Transform>()).Select(t => t.gameObject).Where(Drawn).ToList();

        /// <summary>False under a canvas that is turned off: nothing of it is drawn or taps.</summary>
        private static bool Drawn(GameObject go)
        {
            for (var t = go.transform; t != null; t = t.parent)
            {
                var canvas = t.GetComponent<Canvas>();
                if (canvas != null && !canvas.enabled) return false;
            }
            return true;
        }

        /// <summary>
        /// An active object by its path, or by the end of a path (a name) that no other active
        /// object shares; "#n" picks the n-th of several, as list prints them.
        /// </summary>
        private static GameObject Find(string name)
        {
            var hash = name.LastIndexOf('#');
            var index = hash > 0 ? int.Parse(name.Substring(hash + 1)) : -1;
            if (hash > 0) name = name.Substring(0, hash);
            var found = Active().Where(g => PathOf(g) == name).ToList();
            if (found.Count == 0) found = Active().Where(g => PathOf(g).EndsWith("/" + name) || g.name == name).ToList();
            if (index >= 0 && index < found.Count || index < 0 && found.Count == 1) return found[Math.Max(index, 0)];
            throw new ArgumentException(found.Count == 0 ? "No active object " + name : "Several objects named " + name + ": " + string.Join(", ", found.Select(NameOf)));
        }

        private static string NameOf(GameObject go)
        {
            var path = PathOf(go);
            var same = Active().Where(g => PathOf(g) == path).ToList();
            return same.Count > 1 ? path + "#" + same.IndexOf(go) : path;
        }

        private static string PathOf(GameObject go)
        {
            var names = new List<string>();
            for (var t = go.transform; t != null; t = t.parent) names.Insert(0, t.name);
            return string.Join("/", names);
        }
    }
}
