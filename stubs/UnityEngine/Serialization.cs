// Stand-in for the engine's serialization: which fields it keeps (public or [SerializeField], not
// [NonSerialized], static or readonly), JsonUtility on Newtonsoft.Json, Resources over the JSON
// assets in the repository's Resources folder, and Instantiate's deep copy of a hierarchy.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Newtonsoft.Json.Serialization;

namespace UnityEngine
{
    internal static class SerializedFields
    {
        private static readonly Dictionary<Type, FieldInfo[]> Cache = new Dictionary<Type, FieldInfo[]>();

        public static FieldInfo[] Of(Type type)
        {
            if (Cache.TryGetValue(type, out var fields)) return fields;
            var list = new List<FieldInfo>();
            for (var t = type; t != null && t != typeof(object); t = t.BaseType)
            {
                foreach (var f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    if (f.IsNotSerialized || f.IsInitOnly) continue;
                    if (!f.IsPublic && f.GetCustomAttribute<SerializeField>() == null) continue;
                    if (IsSerializable(f.FieldType)) list.Add(f);
                }
            }
            return Cache[type] = list.ToArray();
        }

        /// <summary>A new instance, through the parameterless constructor where the type has one.</summary>
        public static object New(Type t) =>
            t.IsValueType || t.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null) != null
                ? Activator.CreateInstance(t, true)
                : System.Runtime.CompilerServices.RuntimeHelpers.GetUninitializedObject(t);

        /// <summary>
        /// As the engine's serializer does, gives every empty serialized field that is not an
        /// object reference a value: "" for strings, empty arrays and lists, new instances.
        /// </summary>
        public static void InitNulls(object obj, int depth = 0)
        {
            foreach (var f in Of(obj.GetType()))
            {
                var t = f.FieldType;
                if (f.GetValue(obj) != null || typeof(Object).IsAssignableFrom(t) || depth > 7) continue;
                object value = t == typeof(string) ? "" : t.IsArray ? Array.CreateInstance(t.GetElementType(), 0) : New(t);
                if (!t.IsArray && !(value is IList) && !(value is string)) InitNulls(value, depth + 1);
                f.SetValue(obj, value);
            }
        }

        public static bool IsSerializable(Type t)
        {
            if (t.IsArray) return IsSerializable(t.GetElementType());
            if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>)) return IsSerializable(t.GetGenericArguments()[0]);
            if (t.IsPrimitive || t.IsEnum || t == typeof(string) || t == typeof(decimal)) return true;
            if (typeof(Object).IsAssignableFrom(t)) return true;
            if (typeof(Delegate).IsAssignableFrom(t) || t.IsInterface || t.IsAbstract || t.IsGenericTypeDefinition) return false;
            if (t.IsGenericType && !typeof(UnityEngine.Events.UnityEventBase).IsAssignableFrom(t)) return false;
            return t.IsSerializable;
        }
    }

    /// <summary>JSON contract that reads and writes the fields the engine serializes.</summary>
    internal class EngineContractResolver : DefaultContractResolver
    {
        public static readonly JsonSerializerSettings Settings = new JsonSerializerSettings
        {
            ContractResolver = new EngineContractResolver(),
            Converters = {new ObjectReferenceConverter()},
            ObjectCreationHandling = ObjectCreationHandling.Replace,
            NullValueHandling = NullValueHandling.Include,
            ReferenceLoopHandling = ReferenceLoopHandling.Ignore
        };

        protected override List<MemberInfo> GetSerializableMembers(Type objectType) =>
            SerializedFields.Of(objectType).Cast<MemberInfo>().ToList();

        protected override JsonProperty CreateProperty(MemberInfo member, MemberSerialization memberSerialization)
        {
            var p = base.CreateProperty(member, memberSerialization);
            p.Readable = p.Writable = true;
            return p;
        }

        protected override JsonObjectContract CreateObjectContract(Type objectType)
        {
            var c = base.CreateObjectContract(objectType);
            if (!objectType.IsValueType && objectType.GetConstructor(Type.EmptyTypes) == null)
                c.DefaultCreator = () => SerializedFields.New(objectType);
            if (objectType.IsValueType || objectType.GetConstructor(Type.EmptyTypes) == null)
                c.CreatorParameters.Clear();
            c.OverrideCreator = null;
            return c;
        }
    }

    /// <summary>References to other assets are written as their Resources paths.</summary>
    internal class ObjectReferenceConverter : JsonConverter
    {
        public override bool CanConvert(Type objectType) => typeof(Object).IsAssignableFrom(objectType);

        public override object ReadJson(JsonReader reader, Type objectType, object existingValue, JsonSerializer serializer)
        {
            if (reader.TokenType != JsonToken.String) return null;
            var path = (string)reader.Value;
            return string.IsNullOrEmpty(path) ? null : Resources.Load(path, objectType);
        }

        /// <summary>
        /// Writes a reference as the asset's Resources path, or as its name when it was not loaded
        /// or added through Resources. Unity's JsonUtility writes an object reference as an
        /// instance ID instead.
        /// </summary>
        public override void WriteJson(JsonWriter writer, object value, JsonSerializer serializer)
        {
            var o = value as Object;
            if (o) writer.WriteValue(Resources.PathOf(o) ?? o.name);
            else writer.WriteNull();
        }
    }

    public static class JsonUtility
    {
        public static string ToJson(object obj, bool prettyPrint = false) =>
            obj == null ? "" : JsonConvert.SerializeObject(obj, prettyPrint ? Formatting.Indented : Formatting.None, EngineContractResolver.Settings);

        public static T FromJson<T>(string json) => (T)FromJson(json, typeof(T));

        /// <summary>
        /// For a MonoBehaviour or ScriptableObject type, this stub builds a detached instance and
        /// fills it. Unity's JsonUtility.FromJson refuses such types and points callers to
        /// FromJsonOverwrite.
        /// </summary>
        public static object FromJson(string json, Type type)
        {
            if (string.IsNullOrEmpty(json)) return type.IsValueType ? Activator.CreateInstance(type) : null;
            var obj = SerializedFields.New(type);
            if (type.IsValueType) return JsonConvert.DeserializeObject(json, type, EngineContractResolver.Settings);
            FromJsonOverwrite(json, obj);
            return obj;
        }

        public static void FromJsonOverwrite(string json, object objectToOverwrite) =>
            JsonConvert.PopulateObject(json, objectToOverwrite, EngineContractResolver.Settings);
    }

    /// <summary>
    /// Assets under the repository's Resources folder (or the LINEWARS_RESOURCES setting), one
    /// JSON file per asset; a "$type" entry names the asset's class where the caller's type is a
    /// base class. Objects the host makes (prefabs) are added by path with Add.
    /// </summary>
    public static class Resources
    {
        private static readonly Dictionary<string, Object> Loaded = new Dictionary<string, Object>();
        private static string _root;

        public static string Root
        {
            get
            {
                if (_root != null) return _root;
                _root = Environment.GetEnvironmentVariable("LINEWARS_RESOURCES");
                for (var dir = new DirectoryInfo(AppContext.BaseDirectory); string.IsNullOrEmpty(_root) && dir != null; dir = dir.Parent)
                {
                    var candidate = Path.Combine(dir.FullName, "Resources");
                    if (Directory.Exists(candidate) && File.Exists(Path.Combine(dir.FullName, "LineWars.csproj"))) _root = candidate;
                }
                return _root ??= "Resources";
            }
        }

        public static void Add(string path, Object asset)
        {
            Loaded[path] = asset;
            if (string.IsNullOrEmpty(asset.name)) asset.name = Path.GetFileName(path);
        }

        internal static void UnloadAll()
        {
            foreach (var asset in Loaded.Values) asset.Destroyed = true;
            Loaded.Clear();
        }

        internal static string PathOf(Object o) => Loaded.FirstOrDefault(p => ReferenceEquals(p.Value, o)).Key;

        public static T Load<T>(string path) where T : Object => Load(path, typeof(T)) as T;
        public static Object Load(string path) => Load(path, typeof(Object));

        public static Object Load(string path, Type type)
        {
            if (!Loaded.TryGetValue(path, out var asset))
            {
                var file = Path.Combine(Root, path + ".json");
                if (!File.Exists(file)) return null;
                asset = Read(path, file, type);
            }
            if (type.IsInstanceOfType(asset)) return asset;
            return asset is GameObject go && typeof(Component).IsAssignableFrom(type) ? go.GetComponent(type) : null;
        }

        public static T[] LoadAll<T>(string folder) where T : Object
        {
            var dir = Path.Combine(Root, folder);
            var paths = Directory.Exists(dir)
                ? Directory.GetFiles(dir, "*.json", SearchOption.AllDirectories)
                    .Select(f => Path.GetRelativePath(Root, f).Replace('\\', '/')).Select(f => f.Substring(0, f.Length - 5))
                : Enumerable.Empty<string>();
            paths = paths.Union(Loaded.Keys.Where(k => k.StartsWith(folder + "/"))).OrderBy(p => p, StringComparer.Ordinal);
            return paths.Select(Load<T>).Where(a => a != null).ToArray();
        }

        private static Object Read(string path, string file, Type type)
        {
            var json = JObject.Parse(File.ReadAllText(file));
            var typeName = (string)json["$type"];
            json.Remove("$type");
            if (typeName != null)
                type = AppDomain.CurrentDomain.GetAssemblies().Select(a => a.GetType(typeName)).FirstOrDefault(t => t != null) ?? type;
            if (type == typeof(Object) || type.IsAbstract) return null;
            var asset = (Object)Activator.CreateInstance(type, true);
            SerializedFields.InitNulls(asset);
            asset.name = Path.GetFileName(path);
            Loaded[path] = asset;
            JsonConvert.PopulateObject(json.ToString(), asset, EngineContractResolver.Settings);
            if (asset is ScriptableObject so) Engine.Awake(so);
            return asset;
        }

        /// <summary>
        /// The empty body does nothing and returns nothing. Unity's version unloads assets that are
        /// no longer referenced and returns an AsyncOperation.
        /// </summary>
        public static void UnloadUnusedAssets() { }
    }

    /// <summary>
    /// Instantiate: copies a hierarchy, or a single asset, with its serialized fields; references
    /// into the copied hierarchy point at the copies.
    /// </summary>
    internal static class Cloner
    {
        public static Object Instantiate(Object original, Transform parent, bool worldPositionStays)
        {
            var sourceGo = original as GameObject ?? (original as Component)?.gameObject;
            if (sourceGo == null)
            {
                var copy = (Object)Activator.CreateInstance(original.GetType(), true);
                CopyFields(original, copy, new Dictionary<object, Object>());
                copy.name = original.name + "(Clone)";
                if (copy is ScriptableObject so) Engine.Awake(so);
                return copy;
            }

            var map = new Dictionary<object, Object>(ReferenceEqualityComparer.Instance);
            var wasLoading = Engine.Loading;
            Engine.Loading = true;
            var root = CloneHierarchy(sourceGo.transform, map);
            foreach (var pair in map.ToArray())
            {
                if (pair.Key is Component src && !(src is Transform)) CopyFields(src, pair.Value, map);
            }
            root.gameObject.name = sourceGo.name + "(Clone)";
            if (parent != null) root.SetParent(parent, worldPositionStays);
            Engine.Loading = wasLoading;
            Engine.Refresh(root.gameObject);
            return map[original];
        }

        private static Transform CloneHierarchy(Transform src, Dictionary<object, Object> map)
        {
            var go = src is RectTransform ? new GameObject(src.name, typeof(RectTransform)) : new GameObject(src.name);
            go.tag = src.gameObject.tag;
            go.layer = src.gameObject.layer;
            var t = go.transform;
            t.localPosition = src.localPosition;
            t.localRotation = src.localRotation;
            t.localScale = src.localScale;
            if (src is RectTransform rs && t is RectTransform rt)
            {
                rt.sizeDelta = rs.sizeDelta;
                rt.anchorMin = rs.anchorMin;
                rt.anchorMax = rs.anchorMax;
                rt.pivot = rs.pivot;
            }
            map[src.gameObject] = go;
            map[src] = t;
            foreach (var c in src.gameObject.Components)
            {
                if (c is Transform) continue;
                var copy = (Component)Activator.CreateInstance(c.GetType(), true);
                copy.gameObject = go;
                go.Components.Add(copy);
                map[c] = copy;
            }
            foreach (var child in src.Children)
            {
                CloneHierarchy(child, map).SetParent(t, false);
            }
            if (!src.gameObject.activeSelf) go.SetActive(false);
            return t;
        }

        private static void CopyFields(object src, object dst, Dictionary<object, Object> map)
        {
            foreach (var f in SerializedFields.Of(src.GetType()))
            {
                f.SetValue(dst, Copy(f.GetValue(src), map));
            }
        }

        private static object Copy(object value, Dictionary<object, Object> map)
        {
            switch (value)
            {
                case null:
                case string _:
                    return value;
                case Object o:
                    return map.TryGetValue(o, out var mapped) ? mapped : o;
                case Array a:
                    var array = Array.CreateInstance(a.GetType().GetElementType(), a.Length);
                    for (var i = 0; i < a.Length; i++) array.SetValue(Copy(a.GetValue(i), map), i);
                    return array;
                case IList l when value.GetType().IsGenericType:
                    var list = (IList)Activator.CreateInstance(value.GetType());
                    foreach (var item in l) list.Add(Copy(item, map));
                    return list;
            }
            var type = value.GetType();
            if (type.IsPrimitive || type.IsEnum || !SerializedFields.IsSerializable(type)) return value;
            var copy = type.IsValueType ? value : SerializedFields.New(type);
            CopyFields(value, copy, map);
            return copy;
        }
    }
}
