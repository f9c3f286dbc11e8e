/*
 * Provides an in-game log panel that mirrors Unity's log output. Awake registers the panel as the
 * shared instance, fills its child references, subscribes to Application.logMessageReceived and
 * hides the panel. Each received message is appended as a text line, and errors go through
 * LogError, which also opens the panel. The static Log and LogError reach the panel through
 * Instance, which searches the scene when no console has registered yet.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace LineWars.Utils
{
    public class SwiftConsole : MonoBehaviour
    {
        public bool LogErrors { get; set; }

        [SerializeField]
        string _normalColor;

        [SerializeField]
        string _errorColor;

        [SerializeField]
        TextMeshProUGUI _consoleText;

        [SerializeField]
        ScrollRect _scroll;

        [SerializeField]
        Button _clearButton;

        [SerializeField]
        RectTransform _textContainer;

        static SwiftConsole _instance;

        public bool LogEverything { get; set; }


        /// <summary>
        /// Wiring, in the editor and again on Awake: fills missing references from named children
        /// and rebinds Clear once.
        /// </summary>
        void OnValidate()
        {
            if (_consoleText == null)
                _consoleText = transform.Find("consoleText")?.GetComponent<TextMeshProUGUI>();
            if (_scroll == null)
                _scroll = transform.Find("scroll")?.GetComponent<ScrollRect>();
            if (_clearButton == null)
                _clearButton = transform.Find("clearButton")?.GetComponent<Button>();
            if (_clearButton != null)
            {
                _clearButton.onClick.RemoveAllListeners();
                _clearButton.onClick.AddListener(Clear);
            }

        }

        void Awake()
        {
            _instance = this;
            OnValidate();
            Application.logMessageReceived += OnLog;
            Hide();
        }

        void OnLog(string msg, string stackTrace, LogType type)
        {
            // && binds tighter than ||, so this reads (error and LogErrors) or LogEverything; with
            // LogEverything on, any message opens the panel.
            if (type == LogType.Error && LogErrors || LogEverything)
                Show();

            // Errors go to LogError, which opens the panel even when LogErrors is off; warnings,
            // asserts and exceptions are written as normal lines.
            if (type == LogType.Error)
                LogError(msg);
            else
                Log(msg);
        }

        public void Clear()
        {
            // Goes through Instance, so the button clears whichever console is registered.
            Instance._consoleText.text = string.Empty;
        }

        public static void Log(string message)
        {
            Instance.WriteLine(message, Instance._normalColor);
        }

        public void Hide() => gameObject.SetActive(false);

        public void Show() => gameObject.SetActive(true);

        void WriteLine(string msg, string color)
        {
            // Each message is appended to the whole text with a trailing newline, so the text
            // keeps growing until Clear empties it.
            _consoleText.text += msg;
            _consoleText.text += '\n';
        }

        public static void LogError(string message)
        {
            Instance.WriteLine(message, Instance._errorColor);
            Instance.Show();
        }

        static SwiftConsole Instance
        {
            get
            {
                // The result of the scene search is cached; if no console exists, Instance returns
                // null.
                if (_instance == null)
                    _instance = FindObjectOfType<SwiftConsole>();
                return _instance;
            }
        }
    }
}
