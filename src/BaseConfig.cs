/*
 * Generic base for lazily loaded config assets. The first read of Instance loads the asset from
 * Resources at Configs/<type name>, loads every T under the serialized folder, sorts them and
 * builds a name lookup. Static Find, Add, Values and GetEnumerator all go through Instance, so
 * whichever is called first triggers that load. The list and the dictionary are kept separately:
 * the list carries the sort order, the dictionary answers lookups by asset name.
 */
using System.Collections.Generic;
using UnityEngine;

public abstract class BaseConfig<TConfig, T> : ScriptableObject where TConfig : BaseConfig<TConfig, T>
                                                                where T : Object
{
    /// <summary>
    /// Resources sub-path that LoadValues scans for assets of type T.
    /// </summary>
    [SerializeField] private string _folder;
    /// <summary>
    /// A static field in a generic class exists once per closed type, so each derived config caches
    /// its own instance.
    /// </summary>
    private static TConfig _instance;
    [SerializeField] protected List<T> _values;

    /// <summary>
    /// Built by FillDict from _values; Find reads only this, so list entries added by other means
    /// are not findable until FillDict runs again.
    /// </summary>
    private Dictionary<string, T> _dict;
    protected BaseConfig() { }

    public static TConfig Instance
    {
        get
        {
            if (_instance == null)
            {
                string path = "Configs/" + typeof(TConfig).Name;
                _instance = Resources.Load<TConfig>(path);

                // _instance stays null here, so the next access to Instance tries the load again.
                if (_instance == null)
                {
                    Debug.LogError("Put config asset of type " + typeof(TConfig).Name + " to this path: " + path);
                }
                else
                {
                    // Order matters: FillDict reads _values, which LoadValues must fill first.
                    _instance.LoadValues();
                    _instance.FillDict();
                }
            }

            return _instance;
        }
    }

    protected void FillDict()
    {
        _dict = new Dictionary<string, T>(_values.Count);

        foreach (var value in _values)
        {
            // Dictionary.Add throws on a repeated key, so two assets with the same name stop the
            // fill.
            _dict.Add(value.name, value);
        }
    }

    public virtual void Sort()
    {
        // Alphabetical by asset name; derived configs can override to order by something else.
        _values.Sort((v1, v2) => v1.name.CompareTo(v2.name));
    }

    protected void LoadValues()
    {
        var values = Resources.LoadAll<T>(_folder);
        _values = new List<T>(values);
        Sort();
    }

    public static void Add(T value)
    {
        Instance._values.Add(value);

        // A duplicate name still goes into the list, but the dictionary keeps the first value
        // registered under it.
        if (!_instance._dict.ContainsKey(value.name))
        {
            _instance._dict.Add(value.name, value);
        }
    }

    /// <summary>
    /// Creates an in-memory instance and names it, so that once added Find can locate it by that
    /// name.
    /// </summary>
    public static S CreateScriptableObject<S>(string name) where S : ScriptableObject
    {
        var instance = CreateInstance<S>();

        instance.name = name;
        return instance;
    }

    /// <summary>
    /// Clones source with all its serialized fields, then renames the clone.
    /// </summary>
    public static S CreateScriptableObject<S>(string name, S source) where S : ScriptableObject
    {
        var instance = Instantiate(source);
        instance.name = name;
        return instance;
    }

    public static T Find(string name)
    {
        // Null or empty names return null without logging.
        if (string.IsNullOrEmpty(name))
        {
            return null;
        }
        
        T config = null;
        // On a miss TryGetValue leaves config null; the error is logged and null is returned.
        if (!Instance._dict.TryGetValue(name, out config))
        {
            Debug.LogError("Value with the name " + name + " not found in the config " + typeof(T).Name);
        }

        return config;
    }
    
    /// <summary>
    /// Yields from the live list, so changing Values while iterating throws from the list
    /// enumerator.
    /// </summary>
    public static IEnumerator<T> GetEnumerator()
    {
        var values = Instance._values;
        foreach (var value in values)
        {
            yield return value;
        }
    }

    /// <summary>
    /// Exposes the live list, not a copy; edits through it change the instance's contents directly.
    /// </summary>
    public static List<T> Values => Instance._values;
}
