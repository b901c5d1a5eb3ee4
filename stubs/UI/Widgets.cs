// Stand-in for UnityEngine.UI (Unity is not here): widgets hold their state and fire their events where Unity does,
// on a programmatic change of value as on a user's; visuals (colour, sprite, layout, effects) only hold values.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    public abstract class Graphic : MonoBehaviour
    {
        public virtual Color color { get; set; } = Color.white;

        public RectTransform rectTransform
        {
            get { return transform as RectTransform; }
        }
    }

    public class Image : Graphic
    {
        public Sprite sprite { get; set; }
    }

    public class Text : Graphic
    {
        public string text { get; set; } = "";
        public FontStyle fontStyle { get; set; }
    }

    public class Selectable : MonoBehaviour
    {
        public bool interactable { get; set; } = true;

        public void Select()
        {
            if (!EventSystem.current.alreadySelecting)
                EventSystem.current.SetSelectedGameObject(gameObject);
        }

        // Sent by EventSystem.SetSelectedGameObject.
        internal virtual void OnSelected()
        {
        }

        internal virtual void OnDeselected()
        {
        }
    }

    public class Button : Selectable
    {
        public class ButtonClickedEvent : UnityEvent
        {
        }

        // A tap is onClick.Invoke().
        public ButtonClickedEvent onClick { get; set; } = new ButtonClickedEvent();
    }

    public class Toggle : Selectable
    {
        public class ToggleEvent : UnityEvent<bool>
        {
        }

        private bool m_IsOn = true; // a new Toggle is on, as Unity makes it
        private ToggleGroup m_Group;

        public ToggleEvent onValueChanged { get; set; } = new ToggleEvent();

        // The scene's link from a toggle to its group is not here: whoever builds the toggles sets it.
        public ToggleGroup group
        {
            get { return m_Group; }
            set
            {
                if (m_Group != null)
                    m_Group.toggles.Remove(this);
                m_Group = value;
                if (m_Group != null)
                    m_Group.toggles.Add(this);
            }
        }

        // A toggle copied by Instantiate joins its group when it wakes.
        private void Awake()
        {
            if (m_Group != null && !m_Group.toggles.Contains(this))
                m_Group.toggles.Add(this);
        }

        public bool isOn
        {
            get { return m_IsOn; }
            set { Set(value, true); }
        }

        // A change fires onValueChanged (if sendCallback). In a group that does not allow switch-off the last toggle on
        // stays on, and a toggle turning on turns the others off first.
        internal void Set(bool value, bool sendCallback)
        {
            if (m_IsOn == value)
                return;
            if (!value && m_Group != null && !m_Group.allowSwitchOff && !m_Group.ActiveToggles().Any(t => t != this))
                return;
            m_IsOn = value;
            if (value && m_Group != null)
                foreach (Toggle other in m_Group.toggles.ToArray())
                    if (other != this)
                        other.Set(false, sendCallback);
            if (sendCallback)
                onValueChanged.Invoke(value);
        }
    }

    public class ToggleGroup : MonoBehaviour
    {
        internal readonly List<Toggle> toggles = new List<Toggle>();

        public bool allowSwitchOff { get; set; }

        public bool AnyTogglesOn()
        {
            return ActiveToggles().Any();
        }

        public IEnumerable<Toggle> ActiveToggles()
        {
            return toggles.Where(t => t != null && t.isOn);
        }

        public void SetAllTogglesOff(bool sendCallback = true)
        {
            bool keep = allowSwitchOff;
            allowSwitchOff = true;
            foreach (Toggle t in toggles.ToArray())
                t.Set(false, sendCallback);
            allowSwitchOff = keep;
        }
    }

    public class Dropdown : Selectable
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
                value = ClampIndex(value, options.Count);
                if (value == m_Value)
                    return;
                m_Value = value;
                onValueChanged.Invoke(value);
            }
        }

        // An index into the options; with none (a scene's option list is not here) any index from 0 is kept.
        internal static int ClampIndex(int value, int count)
        {
            return Math.Max(0, count > 0 ? Math.Min(value, count - 1) : value);
        }
    }

    public class InputField : Selectable
    {
        public enum ContentType
        {
            Standard,
            Password
        }

        private string m_Text = "";

        public string text
        {
            get { return m_Text; }
            set { m_Text = value ?? ""; }
        }

        public ContentType contentType { get; set; }

        public void ForceLabelUpdate()
        {
        }
    }

    public class Slider : Selectable
    {
        public class SliderEvent : UnityEvent<float>
        {
        }

        private float m_MinValue;
        private float m_MaxValue = 1;
        private float m_Value;

        public SliderEvent onValueChanged { get; set; } = new SliderEvent();

        // A new bound clamps the value again (and fires onValueChanged if that moves it).
        public float minValue
        {
            get { return m_MinValue; }
            set { m_MinValue = value; Set(m_Value); }
        }

        public float maxValue
        {
            get { return m_MaxValue; }
            set { m_MaxValue = value; Set(m_Value); }
        }

        public float value
        {
            get { return m_Value; }
            set { Set(value); }
        }

        private void Set(float value)
        {
            value = value < m_MinValue ? m_MinValue : value > m_MaxValue ? m_MaxValue : value;
            if (value == m_Value)
                return;
            m_Value = value;
            onValueChanged.Invoke(value);
        }
    }

    public class ScrollRect : MonoBehaviour
    {
        public class ScrollRectEvent : UnityEvent<Vector2>
        {
        }

        private float m_Vertical;

        public ScrollRectEvent onValueChanged { get; set; } = new ScrollRectEvent();

        // Moving the content fires onValueChanged with the normalized position (x is not scrolled here).
        public float verticalNormalizedPosition
        {
            get { return m_Vertical; }
            set
            {
                if (value == m_Vertical)
                    return;
                m_Vertical = value;
                onValueChanged.Invoke(new Vector2(0, value));
            }
        }
    }

    public class CanvasScaler : MonoBehaviour
    {
        public Vector2 referenceResolution { get; set; } = new Vector2(800, 600);
    }

    public class Shadow : MonoBehaviour
    {
        public Color effectColor { get; set; } = new Color(0, 0, 0, 0.5f);
        public Vector2 effectDistance { get; set; } = new Vector2(1, -1);
    }

    public class Outline : Shadow
    {
    }
}
