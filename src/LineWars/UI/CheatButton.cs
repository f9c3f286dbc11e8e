/*
 * A hidden toggle: every tenth click on the button flips the saved CheatsEnabled flag, shows a
 * confirmation dialog, swaps the icon and raises a static event. CheatElement objects subscribe in
 * Awake and show or hide themselves to match. An element stays subscribed while it is inactive, so
 * a hidden element appears again when cheats are turned back on.
 */
using System;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace LineWars.UI
{
    public class CheatButton : MonoBehaviour, IPointerClickHandler
    {
        /// <summary>
        /// The event is static, so it outlives any one button; subscribers must remove themselves,
        /// as CheatElement does in OnDestroy.
        /// </summary>
        public static event Action<bool> OnCheatStatusChanged;

        private int _counter;
        [SerializeField]
        private Image _icon;
        [SerializeField]
        private Sprite _drPhill;
        private Sprite _normal;

        void Awake()
        {
            _normal = _icon.sprite;
            _icon.sprite = ScriptableObjectJSON<LocalPlayerPrefsContainer, LocalPlayerPrefs>.Data.CheatsEnabled ? _drPhill : _normal;
        }


        public void OnPointerClick(PointerEventData eventData)
        {
            // The count never decays and only resets after the tenth click: clicks 1 to 9 do
            // nothing, the 10th toggles, the 20th toggles back.
            _counter++;

            if (_counter == 10)
            {
                ScriptableObjectJSON<LocalPlayerPrefsContainer, LocalPlayerPrefs>.Data.CheatsEnabled = !ScriptableObjectJSON<LocalPlayerPrefsContainer, LocalPlayerPrefs>.Data.CheatsEnabled;
                OnCheatStatusChanged?.Invoke(ScriptableObjectJSON<LocalPlayerPrefsContainer, LocalPlayerPrefs>.Data.CheatsEnabled);
                // Both dialog buttons get empty actions, so the dialog only informs.
                Window.Get<DialogWindow>().SetUp(ScriptableObjectJSON<LocalPlayerPrefsContainer, LocalPlayerPrefs>.Data.CheatsEnabled ? "Cheats enabled" : "Cheats disabled", () => { }, () => { });
                Window.Get<DialogWindow>().Show();
                _icon.sprite = ScriptableObjectJSON<LocalPlayerPrefsContainer, LocalPlayerPrefs>.Data.CheatsEnabled ? _drPhill : _normal;
                _counter = 0;
            }
        }
    }

    public class CheatElement : MonoBehaviour
    {
        void Awake()
        {
            // The handler is attached before the current state is applied; SetUp may deactivate
            // this object, but the subscription remains so a later event can turn it back on.
            CheatButton.OnCheatStatusChanged += SetUp;
            SetUp(ScriptableObjectJSON<LocalPlayerPrefsContainer, LocalPlayerPrefs>.Data.CheatsEnabled);
        }

        void OnDestroy()
        {
            CheatButton.OnCheatStatusChanged -= SetUp;
        }

        private void SetUp(bool cheatsEnabled)
        {
            gameObject.SetActive(cheatsEnabled);
        }
    }
}
