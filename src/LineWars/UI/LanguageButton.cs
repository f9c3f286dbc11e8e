/*
 * Marks the active language button and switches language on click. A click stores the language in
 * local prefs, saves them, applies it through Localizator and refreshes the icon. Every button
 * refreshes its active icon when enabled and on each language change event.
 */
using LineWars.Model;
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;

namespace LineWars.UI
{
    public class LanguageButton : MonoBehaviour, IPointerClickHandler
    {
        [SerializeField]
        private string _language;
        [SerializeField]
        private GameObject _activeIcon;


        /// <summary>
        /// Subscribed in Awake and removed only on destroy, so inactive buttons also refresh their
        /// icon.
        /// </summary>
        private void Awake()
        {
            Localizator.OnLanguageChanged += OnLanguageChanged;
        }

        private void OnDestroy()
        {
            Localizator.OnLanguageChanged -= OnLanguageChanged;
        }

        /// <summary>
        /// Reuses the enable logic, so all buttons update when any one of them changes the
        /// language.
        /// </summary>
        private void OnLanguageChanged()
        {
            OnEnable();
        }

        private void OnEnable()
        {
            // The icon shows only on the button whose language string equals the current language
            // exactly.
            _activeIcon.SetActive(_language == Localizator.CurrentLanguage);
        }

        public void OnPointerClick(PointerEventData eventData)
        {
            ScriptableObjectJSON<LocalPlayerPrefsContainer, LocalPlayerPrefs>.Data.Language = _language;
            ScriptableObjectJSON<LocalPlayerPrefsContainer, LocalPlayerPrefs>.Instance.SaveToUnityPlayerPrefs();
            Localizator.SetLanguage(_language);
            OnEnable();
        }
    }
}
