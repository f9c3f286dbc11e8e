/*
 * Saves the current record under the name typed in the field. On success it runs a callback set
 * through SetCallback, clears it and hides the window. On failure it logs the error to
 * SwiftConsole and stays open. Each show also logs the current stack trace.
 */
using LineWars.Utils;
using System;
using TMPro;
using UnityEngine;
using UnityEngine.Events;

namespace LineWars.UI
{
    public class SaveRecordWindow : Window
    {
        [SerializeField]
        private TMP_InputField _recordNameField;

        private UnityAction _onRecordSaved;

        public void Save()
        {
            string error = string.Empty;
            if (RecordManager.SaveRecord(_recordNameField.text, out error))
            {
                if (_onRecordSaved != null)
                {
                    _onRecordSaved.Invoke();
                    // Cleared after one use, so a later save runs no callback unless SetCallback
                    // is called again.
                    _onRecordSaved = null;
                }

                Hide();
            }
            else
            {
                SwiftConsole.LogError(error);
            }
            
        }

        public override void Show()
        {
            base.Show();
            Debug.Log(Environment.StackTrace);
        }

        public void SetCallback(UnityAction onSave)
        {
            _onRecordSaved = onSave;
        }

        protected override Type GetWindowType()
        {
            return typeof(SaveRecordWindow);
        }
    }
}
