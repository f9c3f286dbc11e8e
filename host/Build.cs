// The start's helpers: objects made with their components, and blank placeholders for every
// reference the scene or a prefab would hold (art, child objects, prefabs, effect assets).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Text.RegularExpressions;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using Object = UnityEngine.Object;

namespace LineWars.Host
{
    public static class Build
    {
        /// <summary>
        /// The first object is at depth 0, and Placeholder gives null once depth reaches 3, so
        /// chains of child objects, assets and their own references stop three levels down.
        /// </summary>
        private const int MaxDepth = 3;
        /// <summary>
        /// Handler names that get a button in Fill: for example OnFightClick, OnStartPressed,
        /// PressAny, or one of the whole names such as GoBack. The anchors reject near-matches such
        /// as Saved.
        /// </summary>
        private static readonly Regex ButtonMethod = new Regex("^(On\\w*(Click|Pressed)|Press\\w+|GoBack|Save|Play|Delete|Upload|Stop|SpeedUp|SpeedDown|ScrollLeft|ScrollRight|Clear)$");
        private static Transform _prefabs;
        /// <summary>
        /// Holds the last prefab made by Prefab&lt;T&gt; for each component type; Placeholder hands
        /// it out for prefab fields of that type instead of building a new one.
        /// </summary>
        private static readonly Dictionary<Type, Component> Registered = new Dictionary<Type, Component>();

        /// <summary>Prefabs live under an inactive root that survives scene loads.</summary>
        public static Transform Prefabs
        {
            get
            {
                if (_prefabs == null)
                {
                    var root = new GameObject("Prefabs");
                    root.SetActive(false);
                    Object.DontDestroyOnLoad(root);
                    _prefabs = root.transform;
                }
                return _prefabs;
            }
        }

        public static GameObject Go(string name, Transform parent, bool active = true)
        {
            // Every object gets a RectTransform so it can sit under UI parents. Passing false to
            // SetParent keeps the local position, rotation and scale rather than the world ones.
            var go = new GameObject(name, typeof(RectTransform));
            go.transform.SetParent(parent, false);
            go.SetActive(active);
            return go;
        }

        public static T Add<T>(string name, Transform parent, bool active = true) where T : Component =>
            (T)Add(typeof(T), name, parent, 0, active);

        /// <summary>A prefab registered under Resources path "Prefabs/name".</summary>
        public static T Prefab<T>(string name) where T : Component
        {
            var prefab = Add<T>(name, Prefabs);
            Resources.Add("Prefabs/" + name, prefab.gameObject);
            // A second prefab of the same type replaces the first one in this table.
            Registered[typeof(T)] = prefab;
            return prefab;
        }

        /// <summary>Sets a serialized field, as the scene does.</summary>
        public static void Set(object target, string field, object value) =>
            target.GetType().GetField(field, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic).SetValue(target, value);

        /// <summary>
        /// The path is a slash-separated chain of child names under root. It must exist and hold a
        /// T, or the call fails on null.
        /// </summary>
        public static T Get<T>(Transform root, string path) where T : Component => root.Find(path).GetComponent<T>();

        public static Component Add(Type type, string name, Transform parent, bool active) => Add(type, name, parent, 0, active);

        private static Component Add(Type type, string name, Transform parent, int depth, bool active = true)
        {
            var go = Go(name, parent, active);
            // Transform types aren't added as components; the RectTransform that Go already made
            // is returned instead.
            var component = typeof(Transform).IsAssignableFrom(type) ? go.transform : go.AddComponent(type);
            // Each nested Add passes depth + 1, and this is what lets Placeholder end the
            // recursion.
            Fill(component, depth);
            return component;
        }

        /// <summary>
        /// Gives each empty serialized reference a blank placeholder: a child object with the
        /// component, a prefab, a fresh asset or a blank sprite; and a button for each of the
        /// component's button handlers.
        /// </summary>
        public static void Fill(object target, int depth = 0)
        {
            // Child placeholders go under the component's transform. A ScriptableObject has no
            // transform, so it uses the prefab root.
            var owner = (target as Component)?.transform ?? Prefabs;
            foreach (var f in Fields(target.GetType()))
            {
                var value = f.GetValue(target);
                // A reference that is already set (a Unity object that converts to true) or a
                // non-empty collection is kept. Null fields and empty arrays or lists go on to be
                // filled.
                if (value is Object o ? o : value != null && !(value is ICollection c && c.Count == 0)) continue;
                // The leading underscore is dropped, so _fightButton gives a child named
                // fightButton.
                var name = f.Name.TrimStart('_');
                // Fields whose name contains "prefab" in any case, such as _unitPrefab, and every
                // field of an asset get their placeholders under the shared inactive root.
                var parent = target is ScriptableObject || name.IndexOf("prefab", StringComparison.OrdinalIgnoreCase) >= 0 ? Prefabs : owner;
                // This is the element type of an array or a List<T>; Fields lets through no other
                // generic type.
                var element = f.FieldType.IsArray ? f.FieldType.GetElementType() : f.FieldType.IsGenericType ? f.FieldType.GetGenericArguments()[0] : null;
                // A collection is replaced when it is null, or when it belongs under the prefab
                // root even if it is empty. An empty list of a scene component is left as it is.
                if (element != null && value == null || element != null && parent == Prefabs)
                {
                    var items = new ArrayList();
                    // Only collections under the prefab root, or of ScriptableObject or Sprite
                    // elements, get one item; others, such as an Image[] on a window, are set
                    // empty. Example: a null Sprite[] _icons becomes an array holding one blank
                    // sprite named icons.
                    if (parent == Prefabs || typeof(ScriptableObject).IsAssignableFrom(element) || element == typeof(Sprite))
                    {
                        var item = Placeholder(element, name, parent, depth, target.GetType());
                        if (item != null) items.Add(item);
                    }
                    // Arrays are built from the typed items. Lists are built through the List<T>
                    // constructor that takes the typed array.
                    f.SetValue(target, f.FieldType.IsArray ? items.ToArray(element) : Activator.CreateInstance(f.FieldType, items.ToArray(element)));
                }
                else if (element == null)
                {
                    var placeholder = Placeholder(f.FieldType, name, parent, depth, target.GetType());
                    // A null placeholder leaves the field empty. This happens at the depth limit,
                    // for the owner's own type, and for abstract or unsupported types.
                    if (placeholder != null) f.SetValue(target, placeholder);
                }
            }

            // Only these component types get buttons for their handlers.
            if (target is MonoBehaviour behaviour && (target is Window || target is Utils.RecordItem || target is UI.LevelSlot ||
                                                      target is SwiftDeckBuilder.DeckBuilder || target is Utils.SwiftConsole))
            {
                foreach (var m in target.GetType().GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.DeclaredOnly))
                {
                    // Only public, parameterless void methods declared on the type itself count as
                    // handlers; inherited methods do not.
                    if (m.ReturnType != typeof(void) || m.GetParameters().Length > 0 || !ButtonMethod.IsMatch(m.Name)) continue;
                    // Example: OnFightClick gives Fight, while PressAny stays PressAny. OnClick
                    // strips down to nothing, so it falls back to its full name below.
                    var name = Regex.Replace(m.Name, "^On|Click$|Pressed$", "");
                    if (name.Length == 0) name = m.Name;
                    // A button the component already holds, such as _fightButton for OnFightClick.
                    var held = Fields(target.GetType()).FirstOrDefault(f => f.FieldType == typeof(Button) &&
                        string.Equals(f.Name.TrimStart('_'), name + "Button", StringComparison.OrdinalIgnoreCase));
                    // Fill has already run over the fields, so a matching Button field holds the
                    // button to attach the handler to. When there is no such field, a new child
                    // button named after the handler is made.
                    if (held != null) ((Button)held.GetValue(target)).onClick.AddPersistentCall(behaviour, m.Name);
                    else Button(behaviour.transform, name, behaviour, m.Name);
                }
                // Every window also gets a Close button that calls Hide.
                if (target is Window) Button(behaviour.transform, "Close", behaviour, nameof(Window.Hide));
            }
        }

        /// <summary>A button whose click calls the method, as the scene sets it up.</summary>
        public static Button Button(Transform parent, string name, Object target, string method)
        {
            var button = Add<Button>(name, parent);
            button.onClick.AddPersistentCall(target, method);
            return button;
        }

        private static object Placeholder(Type type, string name, Transform parent, int depth, Type owner)
        {
            // A field of the owner's own type would nest the object inside itself. The depth check
            // comes first, so at the limit not even GameObjects or sprites are made.
            if (type == owner || depth >= MaxDepth) return null;
            if (type == typeof(GameObject)) return Go(name, parent);
            if (type == typeof(Sprite)) return new Sprite {name = name};
            if (type == typeof(AnimationCurve)) return AnimationCurve.Linear(0, 0, 1, 1);
            if (type == typeof(View.Effect)) type = typeof(View.SpriteEffect);
            if (type == typeof(SwiftDeckBuilder.Card)) type = typeof(UI.CardCollectionView);
            if (type.IsAbstract) return null;
            // For a singleton type, the instance already in the scene is reused; for a field under
            // the prefab root, the registered prefab is reused. Only when neither exists is a new
            // child built, one level deeper.
            if (typeof(Component).IsAssignableFrom(type))
                return (IsSingleton(type) ? Object.FindObjectOfType(type) : null) ??
                       (parent == Prefabs && Registered.TryGetValue(type, out var prefab) ? prefab : null) ?? Add(type, name, parent, depth + 1);
            // Other Unity objects, such as Material or Texture fields, get no placeholder.
            if (!typeof(ScriptableObject).IsAssignableFrom(type)) return null;
            var asset = ScriptableObject.CreateInstance(type);
            asset.name = name;
            // The asset's own references are filled one level deeper, and they go under the prefab
            // root.
            Fill(asset, depth + 1);
            return asset;
        }

        private static bool IsSingleton(Type type)
        {
            // The check starts at the base class, so this is true only when some ancestor is a
            // constructed Singleton<> or View.GameViewSignleton<>.
            for (var t = type.BaseType; t != null; t = t.BaseType)
            {
                if (t.IsGenericType && (t.GetGenericTypeDefinition() == typeof(Singleton<>) || t.GetGenericTypeDefinition() == typeof(View.GameViewSignleton<>))) return true;
            }
            return false;
        }

        private static IEnumerable<FieldInfo> Fields(Type type)
        {
            // Walks up the inheritance chain and stops at the engine's own classes, such as
            // MonoBehaviour, so only fields declared in the game's code are seen.
            for (var t = type; t != null && t.Assembly != typeof(Object).Assembly; t = t.BaseType)
            {
                foreach (var f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    // Keeps the fields Unity would serialize (public or [SerializeField], not
                    // [NonSerialized] and not readonly) that hold a Unity object, an
                    // AnimationCurve, or an array or List<> of Unity objects.
                    if (!f.IsNotSerialized && !f.IsInitOnly && (f.IsPublic || f.GetCustomAttribute<SerializeField>() != null) &&
                        (typeof(Object).IsAssignableFrom(f.FieldType) || f.FieldType == typeof(AnimationCurve) ||
                         (f.FieldType.IsArray || f.FieldType.IsGenericType && f.FieldType.GetGenericTypeDefinition() == typeof(List<>)) &&
                         typeof(Object).IsAssignableFrom(f.FieldType.IsArray ? f.FieldType.GetElementType() : f.FieldType.GetGenericArguments()[0])))
                        yield return f;
                }
            }
        }
    }
}
