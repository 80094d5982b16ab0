// Stand-in for TextMesh Pro (TMPro): texts, a dropdown and an input field that keep their values and
// fire their events; nothing is drawn.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

namespace TMPro
{
    public class TMP_Text : MaskableGraphic
    {
        [SerializeField] protected string m_text = "";

        public virtual string text { get => m_text; set => m_text = value ?? ""; }
    }

    public class TextMeshProUGUI : TMP_Text { }

    public class TMP_Dropdown : Selectable
    {
        [Serializable]
        public class OptionData
        {
            [SerializeField] private string m_Text;
            public OptionData() { }
            public OptionData(string text) { m_Text = text; }
            public string text { get => m_Text; set => m_Text = value; }
        }

        [Serializable]
        public class OptionDataList
        {
            [SerializeField] internal List<OptionData> m_Options = new List<OptionData>();
        }

        [Serializable]
        public class DropdownEvent : UnityEvent<int> { }

        public class DropdownItem : MonoBehaviour { }

        [SerializeField] private TMP_Text m_CaptionText;
        [SerializeField] private OptionDataList m_Options = new OptionDataList();
        [SerializeField] private int m_Value;
        [SerializeField] private DropdownEvent m_OnValueChanged = new DropdownEvent();

        public TMP_Text captionText { get => m_CaptionText; set { m_CaptionText = value; RefreshShownValue(); } }
        public DropdownEvent onValueChanged { get => m_OnValueChanged; set => m_OnValueChanged = value; }

        public List<OptionData> options
        {
            get => m_Options.m_Options;
            set { m_Options.m_Options = value; RefreshShownValue(); }
        }

        public int value
        {
            get => m_Value;
            set => Set(value, true);
        }

        private void Set(int input, bool notify)
        {
            int clamped = Mathf.Clamp(input, 0, Math.Max(0, options.Count - 1));
            if (m_Value == clamped) return;
            m_Value = clamped;
            RefreshShownValue();
            if (notify) m_OnValueChanged.Invoke(clamped);
        }

        public void AddOptions(List<string> options)
        {
            this.options.AddRange(options.Select(o => new OptionData(o)));
            RefreshShownValue();
        }

        public void ClearOptions()
        {
            options.Clear();
            m_Value = 0;
            RefreshShownValue();
        }

        /// <summary>Shows the selected option's text in the caption.</summary>
        public void RefreshShownValue()
        {
            if (m_CaptionText == null) return;
            m_CaptionText.text = options.Count > 0 && m_Value < options.Count ? options[m_Value].text : "";
        }

        /// <summary>Opening the list with Return or Space steps to the next option here.</summary>
        internal override void Submit()
        {
            if (IsActive() && IsInteractable() && options.Count > 0) value = (m_Value + 1) % options.Count;
        }

        protected virtual void Awake() => RefreshShownValue();
    }

    public class TMP_InputField : Selectable
    {
        [Serializable]
        public class SubmitEvent : UnityEvent<string> { }

        [SerializeField] private string m_Text = "";
        [SerializeField] private SubmitEvent m_OnEndEdit = new SubmitEvent();
        public TMP_Text textComponent;
        public int characterLimit;

        public SubmitEvent onEndEdit { get => m_OnEndEdit; set => m_OnEndEdit = value; }

        public string text
        {
            get => m_Text;
            // Unlike TMPro's input field, which raises onValueChanged when its text changes, this
            // stub has no such event; setting text here only trims it to characterLimit and copies
            // it to textComponent.
            set
            {
                string limited = value ?? "";
                if (characterLimit > 0 && limited.Length > characterLimit) limited = limited.Substring(0, characterLimit);
                if (m_Text == limited) return;
                m_Text = limited;
                if (textComponent != null) textComponent.text = limited;
            }
        }

        /// <summary>What typing and leaving the field does: the text changes, then the edit ends.</summary>
        internal void Type(string input)
        {
            text = input;
            m_OnEndEdit.Invoke(m_Text);
        }
    }
}
