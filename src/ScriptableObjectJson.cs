using UnityEngine;
using System.Reflection;


/// <summary>
/// Used for JSON serialization and deserialization of any ScriptableObject. <para/>
/// The instance is loaded from the Resources folder and can be saved into Unity player preferences.
/// </summary>
/// <typeparam name="T">any declared type which is serializable by JsonUtility</typeparam>
///
/// <typeparam name="TContainer">the same type as type of inheriting subclass, for static Instance getter to work properly </typeparam>
public abstract class ScriptableObjectJSON<T, TContainer> : ScriptableObject
    where T : class, new()
    where TContainer : ScriptableObjectJSON<T, TContainer>
{
    public T _data;

    private static TContainer _instance;

    /// <summary>    get the data of the singleton instance   </summary>
    public static T Data => Instance._data;

    /// <summary>    get the singleton instance   </summary>
    public static TContainer Instance
    {
        // Loaded lazily from Resources on first access and cached; a failed load is retried on the
        // next access because the field stays null.
        get
        {
            if (_instance == null)
            {
                var resName = typeof(TContainer).Name;
                // GetField finds only public fields, so FOLDER must be a public const on the
                // subclass.
                var folderField = typeof(TContainer).GetField("FOLDER");

                if (folderField == null)
                {
                    Debug.LogError("Specify 'public const string FOLDER = <resources folder>' to the " + typeof(TContainer).Name + " script.");
                    return null;
                }

                // An empty FOLDER loads the asset from the Resources root, e.g.
                // "Prefs/LocalPlayerPrefs" versus "LocalPlayerPrefs".
                var folder = folderField.GetRawConstantValue() as string;
                if (string.IsNullOrEmpty(folder) == false)
                {
                    resName = folder + "/" + resName;
                }


                _instance = Resources.Load<TContainer>(resName);
                if (_instance == null)
                {
                    Debug.LogError("Can't find instance of " + resName + " in Resources folder.");
                }
                else
                {
                    if (_instance._loadFronUnityPlayerPrefsOnLoad)
                    {
                        _instance.LoadFromUnityPlayerPrefs();
                    }
                }
            }

            return _instance;
        }
    }

    [SerializeField] private bool _loadFronUnityPlayerPrefsOnLoad = true;


    public T FromJSON(string json)
    {
        return JsonUtility.FromJson<T>(json);
    }

    public string ToJSON()
    {
        return JsonUtility.ToJson(_data);
    }

    /// <summary>
    /// The key comes from the data type's full name, so renaming or moving that type orphans saved
    /// data.
    /// </summary>
    protected virtual string PrefsKey => typeof(T) + "_data";

    /// <summary>    called to load from unity preferences    </summary>
    public void LoadFromUnityPlayerPrefs()
    {
        if (PlayerPrefs.HasKey(PrefsKey))
        {
            _data = FromJSON(PlayerPrefs.GetString(PrefsKey));
            ApplyChanges();
        }
        else
        {
            // The first run saves default data at once, so the key exists on every later load.
            _data = new T();
            SaveToUnityPlayerPrefs();
        }
    }

    /// <summary>    called to save into unity preferences    </summary>
    public void SaveToUnityPlayerPrefs()
    {
        PlayerPrefs.SetString(PrefsKey, ToJSON());
        PlayerPrefs.Save();
    }


    /// <summary>
    /// Tries to apply settings from the JSON text asset. If JSON data extracted, applies.
    /// </summary>
    public void LoadFromJSONTextAsset()
    {
        if (JsonText != null && JsonText.text.Length > 0)
        {
            _data = JsonUtility.FromJson<T>(JsonText.text);
            ApplyChanges();
        }
    }

    /// <summary>    applies changes on json loaded from tet asset or player preferences   </summary>
    private void ApplyChanges()
    {
    }

    private string ToAbsolutePath(string relativePath)
    {
        // Cuts the trailing "Assets" (6 characters) from dataPath to get the project root.
        return Application.dataPath.Substring(0, Application.dataPath.Length - 6) + relativePath;
    }

    /// <summary>   returns true if at least one record found in unity player preferences </summary>
    public bool hasUnityPlayerPrefsRecord => PlayerPrefs.HasKey(PrefsKey);

    public TextAsset JsonText;


    public void WriteToJSONTextAsset()
    {
    }
}
