// Stand-in for TextMeshPro (namespace TMPro; Unity is not here): texts hold their string; the input field and the dropdown
// hold their state and fire their events where TextMeshPro does. Nothing is laid out, so no link is ever hit.
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

namespace TMPro
{
    public class TMP_FontAsset : UnityEngine.Object
    {
    }

    public struct TMP_LinkInfo
    {
        internal string linkId;

        public string GetLinkID()
        {
            return linkId ?? "";
        }
    }

    public class TMP_TextInfo
    {
        public TMP_LinkInfo[] linkInfo = new TMP_LinkInfo[0];
    }

    public static class TMP_TextUtilities
    {
        // No glyph is placed on a screen here: a position never lies on a link.
        public static int FindIntersectingLink(TMP_Text text, Vector3 position, Camera camera)
        {
            return -1;
        }
    }

    public abstract class TMP_Text : Graphic
    {
        public string text { get; set; } = "";
        public TMP_TextInfo textInfo { get; } = new TMP_TextInfo();
        public bool richText { get; set; } = true;
        public float fontSize { get; set; } = 36;
        public float fontSizeMax { get; set; } = 72;
        public TMP_FontAsset font { get; set; }

        public void SetText(string sourceText, bool syncTextInputBox = true)
        {
            text = sourceText;
        }
    }

    public class TextMeshProUGUI : TMP_Text
    {
    }

    public class TextMeshPro : TMP_Text
    {
    }

    public class TMP_InputField : Selectable
    {
        public class OnChangeEvent : UnityEvent<string>
        {
        }

        public class SubmitEvent : UnityEvent<string>
        {
        }

        public class SelectionEvent : UnityEvent<string>
        {
        }

        private string m_Text = "";
        private int m_CaretPosition;
        private bool m_Focused;

        public OnChangeEvent onValueChanged { get; set; } = new OnChangeEvent();
        public SubmitEvent onEndEdit { get; set; } = new SubmitEvent();
        public SelectionEvent onDeselect { get; set; } = new SelectionEvent();

        // A change fires onValueChanged; a typed edit would come through here too.
        public string text
        {
            get { return m_Text; }
            set
            {
                value = value ?? "";
                if (value == m_Text)
                    return;
                m_Text = value;
                m_CaretPosition = Math.Min(m_CaretPosition, m_Text.Length);
                onValueChanged.Invoke(m_Text);
            }
        }

        public int caretPosition
        {
            get { return m_CaretPosition; }
            set { m_CaretPosition = Math.Clamp(value, 0, m_Text.Length); }
        }

        /// <summary>
        /// This stub's ForceLabelUpdate has an empty body, unlike TextMeshPro's, which updates the
        /// field's shown label at once; here nothing is drawn, so there is nothing to update.
        /// </summary>
        public void ForceLabelUpdate()
        {
        }

        // Editing starts on activation (or selection) and ends on deactivation (or deselection) with onEndEdit.
        public void ActivateInputField()
        {
            m_Focused = true;
        }

        /// <summary>
        /// This stub ignores clearSelection, whereas TextMeshPro uses it to drop the current text
        /// selection; ending the edit and firing onEndEdit still happen here.
        /// </summary>
        public void DeactivateInputField(bool clearSelection = false)
        {
            if (!m_Focused)
                return;
            m_Focused = false;
            onEndEdit.Invoke(m_Text);
        }

        internal override void OnSelected()
        {
            ActivateInputField();
        }

        internal override void OnDeselected()
        {
            DeactivateInputField();
            onDeselect.Invoke(m_Text);
        }
    }

    public class TMP_Dropdown : Selectable
    {
        [Serializable]
        public class OptionData
        {
            public OptionData(string text)
            {
                this.text = text;
            }

            [field: SerializeField]
            public string text { get; set; }
        }

        public class DropdownEvent : UnityEvent<int>
        {
        }

        private int m_Value;

        public List<OptionData> options { get; set; } = new List<OptionData>();
        public DropdownEvent onValueChanged { get; set; } = new DropdownEvent();

        public int value
        {
            get { return m_Value; }
            set
            {
                value = Dropdown.ClampIndex(value, options.Count);
                if (value == m_Value)
                    return;
                m_Value = value;
                onValueChanged.Invoke(value);
            }
        }
    }
}
