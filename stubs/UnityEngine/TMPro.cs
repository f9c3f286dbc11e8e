// Stand-in for TextMeshPro's text components: they hold their text and draw nothing.
using System;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

namespace TMPro
{

    public class TMP_Text : MaskableGraphic
    {
        [SerializeField] protected string m_text = "";
        public float fontSize = 36;
        public bool enableAutoSizing;
        public bool richText = true;

        public virtual string text { get => m_text; set => m_text = value ?? ""; }
        public float alpha { get => color.a; set => color = new Color(color.r, color.g, color.b, value); }
        public void SetText(string value) => text = value;
        public void ForceMeshUpdate() { }
    }

    public class TextMeshProUGUI : TMP_Text { }

    public class TextMeshPro : TMP_Text { }

    public class TMP_InputField : Selectable
    {
        [Serializable] public class SubmitEvent : UnityEvent<string> { }
        [Serializable] public class OnChangeEvent : UnityEvent<string> { }

        [SerializeField] private string m_Text = "";
        public TMP_Text textComponent;
        public int characterLimit;
        public SubmitEvent onEndEdit = new SubmitEvent();
        public SubmitEvent onSubmit = new SubmitEvent();
        public OnChangeEvent onValueChanged = new OnChangeEvent();
        /// <summary>
        /// Always false in this stub, unlike TextMeshPro, where it tells whether the field has
        /// keyboard focus.
        /// </summary>
        public bool isFocused => false;

        public string text
        {
            get => m_Text;
            set
            {
                value ??= "";
                if (characterLimit > 0 && value.Length > characterLimit) value = value.Substring(0, characterLimit);
                if (m_Text == value) return;
                m_Text = value;
                if (textComponent != null) textComponent.text = value;
                onValueChanged.Invoke(value);
            }
        }
    }
}
