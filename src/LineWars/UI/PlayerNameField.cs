/*
 * Binds a TMP input field to the stored player name: on Start it fills the field from local prefs,
 * then saves every edit back to prefs immediately.
 */
using LineWars.Network;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace LineWars.UI
{
    [RequireComponent(typeof(TMP_InputField))]
    public class PlayerNameField : MonoBehaviour
    {
        private void Start()
        {
            var field = GetComponent<TMP_InputField>();
            field.text = ScriptableObjectJSON<LocalPlayerPrefsContainer, LocalPlayerPrefs>.Data.PlayerName;
            // Added after the text is set, so filling the field from prefs does not trigger a
            // save.
            field.onValueChanged.AddListener(OnNameChanged);
        }

        public void OnNameChanged(string playerName)
        {
            ScriptableObjectJSON<LocalPlayerPrefsContainer, LocalPlayerPrefs>.Data.PlayerName = playerName;
            ScriptableObjectJSON<LocalPlayerPrefsContainer, LocalPlayerPrefs>.Instance.SaveToUnityPlayerPrefs();
        }
    }
}
