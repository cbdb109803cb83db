// Stand-in for the Unity engine (UnityEngine.UI, UnityEngine.Events, UnityEngine.EventSystems):
// UI components as state only (nothing is drawn or laid out). The host presses a Button through its
// onClick, flips Toggle.isOn and types into InputField.text.
using System;
using System.Collections.Generic;
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace UnityEngine.Events
{
    public delegate void UnityAction();
    public delegate void UnityAction<T0>(T0 arg0);
    public delegate void UnityAction<T0, T1>(T0 arg0, T1 arg1);

    /// <summary>Runtime listeners only (no persistent inspector calls). Invoke calls a snapshot, so listeners
    /// may add/remove listeners while it runs.</summary>
    [Serializable]
    public abstract class UnityEventBase
    {
        public void RemoveAllListeners() { ClearListeners(); }
        protected abstract void ClearListeners();
        public abstract int ListenerCount { get; }
    }

    [Serializable]
    public class UnityEvent : UnityEventBase
    {
        [NonSerialized] List<UnityAction> _listeners = new List<UnityAction>();
        List<UnityAction> L { get { return _listeners ?? (_listeners = new List<UnityAction>()); } }
        public void AddListener(UnityAction call) { if (call != null) L.Add(call); }
        protected override void ClearListeners() { L.Clear(); }
        public override int ListenerCount { get { return L.Count; } }
        public void Invoke() { foreach (var l in L.ToArray()) l(); }
    }

    [Serializable]
    public abstract class UnityEvent<T0> : UnityEventBase
    {
        [NonSerialized] List<UnityAction<T0>> _listeners = new List<UnityAction<T0>>();
        List<UnityAction<T0>> L { get { return _listeners ?? (_listeners = new List<UnityAction<T0>>()); } }
        public void AddListener(UnityAction<T0> call) { if (call != null) L.Add(call); }
        protected override void ClearListeners() { L.Clear(); }
        public override int ListenerCount { get { return L.Count; } }
        public void Invoke(T0 arg0) { foreach (var l in L.ToArray()) l(arg0); }
    }

    [Serializable]
    public abstract class UnityEvent<T0, T1> : UnityEventBase
    {
        /// <summary>
        /// Unlike Unity's two-argument event, this stub has no AddListener or Invoke, so its
        /// listeners can only be cleared or counted.
        /// </summary>
        [NonSerialized] List<UnityAction<T0, T1>> _listeners = new List<UnityAction<T0, T1>>();
        List<UnityAction<T0, T1>> L { get { return _listeners ?? (_listeners = new List<UnityAction<T0, T1>>()); } }
        protected override void ClearListeners() { L.Clear(); }
        public override int ListenerCount { get { return L.Count; } }
    }
}

namespace UnityEngine.EventSystems
{
    public abstract class UIBehaviour : MonoBehaviour
    {
        public bool IsActive() { return isActiveAndEnabled; }
    }

    public class BaseEventData
    {
    }

    public sealed class EventSystem : UIBehaviour
    {
        static EventSystem _current;
        /// <summary>The active EventSystem (set when one is enabled, or by the host).</summary>
        public static EventSystem current { get { return _current; } set { _current = value; } }

        public GameObject currentSelectedGameObject { get; private set; }

        public void SetSelectedGameObject(GameObject selected) { currentSelectedGameObject = selected; }

        void OnEnable() { if (_current == null) _current = this; }
        void OnDisable() { if (_current == this) _current = null; }
    }

    public enum EventTriggerType
    {
        PointerEnter = 0, PointerExit = 1, PointerDown = 2, PointerUp = 3, PointerClick = 4,
    }

    /// <summary>Holds entries; nothing fires them here (there are no pointer events).</summary>
    public class EventTrigger : MonoBehaviour
    {
        [Serializable]
        public class TriggerEvent : UnityEvent<BaseEventData> { }

        [Serializable]
        public class Entry
        {
            public EventTriggerType eventID = EventTriggerType.PointerClick;
            public TriggerEvent callback = new TriggerEvent();
        }

        [SerializeField] List<Entry> m_Delegates;

        public List<Entry> triggers
        {
            get { return m_Delegates ?? (m_Delegates = new List<Entry>()); }
            set { m_Delegates = value; }
        }
    }
}

namespace UnityEngine
{
    /// <summary>
    /// Only Wrap is defined, while Unity also has Overflow, so every Text here wraps.
    /// </summary>
    public enum HorizontalWrapMode { Wrap }

    public sealed class Canvas : Behaviour
    {
        public float scaleFactor { get; set; } = 1f;
    }

    public sealed class CanvasGroup : Behaviour
    {
        [SerializeField] float _alpha = 1f;
        public float alpha { get { return _alpha; } set { _alpha = Mathf.Clamp01(value); } }
        public bool interactable { get; set; } = true;
    }

    /// <summary>Character positions for a Text: a plain monospace layout (char width 0.5 x fontSize, line height
    /// 1.15 x fontSize x lineSpacing) from the rect's top-left, in pixels (canvas units x scaleFactor).</summary>
    public sealed class TextGenerator
    {
        readonly UI.Text _owner;
        internal TextGenerator(UI.Text owner) { _owner = owner; }

        public IList<UICharInfo> characters
        {
            get
            {
                var list = new List<UICharInfo>();
                string s = _owner.text ?? "";
                var canvas = _owner.canvas;
                float scale = canvas != null ? canvas.scaleFactor : 1f;
                var r = _owner.rectTransform.rect;
                float cw = _owner.fontSize * 0.5f, lh = _owner.fontSize * 1.15f * _owner.lineSpacing;
                float x = r.xMin, y = r.yMax;
                foreach (char c in s)
                {
                    if (c != '\n' && _owner.horizontalOverflow == HorizontalWrapMode.Wrap && x + cw > r.xMax + 0.01f && x > r.xMin) { x = r.xMin; y -= lh; }
                    list.Add(new UICharInfo { cursorPos = new Vector2(x * scale, y * scale) });
                    if (c == '\n') { x = r.xMin; y -= lh; }
                    else x += cw;
                }
                list.Add(new UICharInfo { cursorPos = new Vector2(x * scale, y * scale) });
                return list;
            }
        }
    }

    public struct UICharInfo
    {
        public Vector2 cursorPos;
    }
}

namespace UnityEngine.UI
{
    public abstract class Graphic : UIBehaviour
    {
        [SerializeField] protected Color m_Color = Color.white;

        public virtual Color color { get { return m_Color; } set { m_Color = value; } }
        public RectTransform rectTransform { get { return gameObject.EnsureRectTransform(); } }
        public Canvas canvas { get { return GetComponentInParent<Canvas>(); } }
    }

    public abstract class MaskableGraphic : Graphic
    {
    }

    public class Text : MaskableGraphic
    {
        [SerializeField] string m_Text = "";
        [SerializeField] int m_FontSize = 14;
        [SerializeField] float m_LineSpacing = 1f;
        [NonSerialized] TextGenerator _generator;

        public virtual string text { get { return m_Text; } set { m_Text = value ?? ""; } }
        public int fontSize { get { return m_FontSize; } set { m_FontSize = value; } }
        public float lineSpacing { get { return m_LineSpacing; } set { m_LineSpacing = value; } }
        public int resizeTextMaxSize { get; set; } = 40;
        public HorizontalWrapMode horizontalOverflow { get; set; }

        public TextGenerator cachedTextGenerator { get { return _generator ?? (_generator = new TextGenerator(this)); } }
    }

    public class Image : MaskableGraphic
    {
        [SerializeField] Sprite m_Sprite;

        public Sprite sprite { get { return m_Sprite; } set { m_Sprite = value; } }
    }

    public class Selectable : UIBehaviour
    {
        [SerializeField] bool m_Interactable = true;
        [SerializeField] Graphic m_TargetGraphic;

        public bool interactable { get { return m_Interactable; } set { m_Interactable = value; } }
        public Graphic targetGraphic { get { return m_TargetGraphic; } set { m_TargetGraphic = value; } }
    }

    public class Button : Selectable
    {
        [Serializable]
        public class ButtonClickedEvent : UnityEvent { }

        [SerializeField] ButtonClickedEvent m_OnClick = new ButtonClickedEvent();

        public ButtonClickedEvent onClick { get { return m_OnClick; } set { m_OnClick = value; } }
    }

    public class ToggleGroup : UIBehaviour
    {
        [NonSerialized] readonly List<Toggle> _toggles = new List<Toggle>();
        public bool allowSwitchOff { get; set; }

        public void RegisterToggle(Toggle t) { if (!_toggles.Contains(t)) _toggles.Add(t); }
        public void UnregisterToggle(Toggle t) { _toggles.Remove(t); }
        public IEnumerable<Toggle> ActiveToggles() { foreach (var t in _toggles.ToArray()) if (t.isOn) yield return t; }

        internal void NotifyToggleOn(Toggle on)
        {
            foreach (var t in _toggles.ToArray()) if (t != on) t.isOn = false;
        }
    }

    public class Toggle : Selectable
    {
        [Serializable]
        public class ToggleEvent : UnityEvent<bool> { }

        [SerializeField] bool m_IsOn;
        [SerializeField] ToggleGroup m_Group;
        [SerializeField] ToggleEvent m_OnValueChanged = new ToggleEvent();

        public ToggleEvent onValueChanged { get { return m_OnValueChanged; } set { m_OnValueChanged = value; } }

        public ToggleGroup group
        {
            get { return m_Group; }
            set
            {
                if (m_Group != null) m_Group.UnregisterToggle(this);
                m_Group = value;
                if (m_Group != null)
                {
                    m_Group.RegisterToggle(this);
                    if (m_IsOn) m_Group.NotifyToggleOn(this);
                }
            }
        }

        /// <summary>Setting a new value fires onValueChanged (and turns the group's other toggles off), as Unity.</summary>
        public bool isOn
        {
            get { return m_IsOn; }
            set { Set(value, true); }
        }

        void Set(bool value, bool notify)
        {
            if (m_IsOn == value) return;
            if (!value && m_Group != null && m_Group.isActiveAndEnabled && !m_Group.allowSwitchOff && IsActive())
            {
                bool otherOn = false;
                foreach (var t in m_Group.ActiveToggles()) if (t != this) otherOn = true;
                if (!otherOn) return;
            }
            m_IsOn = value;
            if (value && m_Group != null) m_Group.NotifyToggleOn(this);
            if (notify) m_OnValueChanged.Invoke(m_IsOn);
        }

        /// <summary>
        /// Registration is done here and undone only in OnDestroy, so a disabled Toggle stays in
        /// its group. Unity instead registers in OnEnable and unregisters in OnDisable.
        /// </summary>
        void Awake() { if (m_Group != null) m_Group.RegisterToggle(this); }
        void OnDestroy() { if (m_Group != null) m_Group.UnregisterToggle(this); }
    }

    public class InputField : Selectable
    {
        [Serializable] public class OnChangeEvent : UnityEvent<string> { }

        [SerializeField] string m_Text = "";
        [SerializeField] OnChangeEvent m_OnValueChanged = new OnChangeEvent();

        /// <summary>Setting the text fires onValueChanged when it changes.</summary>
        public string text
        {
            get { return m_Text; }
            set
            {
                // Unlike Unity's InputField, no content type, character limit or line type is
                // applied before the value is stored and onValueChanged fires.
                value = value ?? "";
                if (value == m_Text) return;
                m_Text = value;
                m_OnValueChanged.Invoke(m_Text);
            }
        }
    }

    public class ScrollRect : UIBehaviour
    {
        [Serializable] public class ScrollRectEvent : UnityEvent<Vector2> { }
        [SerializeField] Vector2 m_Normalized = new Vector2(0f, 1f);
        [SerializeField] ScrollRectEvent m_OnValueChanged = new ScrollRectEvent();

        /// <summary>Scroll position kept as state (0..1 each axis; vertical 1 = top).</summary>
        public Vector2 normalizedPosition
        {
            get { return m_Normalized; }
            set
            {
                // Unity moves the content and raises onValueChanged during its own update. This
                // stub only stores the value and raises the event at once, inside the setter.
                if (value == m_Normalized) return;
                m_Normalized = value;
                m_OnValueChanged.Invoke(m_Normalized);
            }
        }

        public float horizontalNormalizedPosition
        {
            get { return m_Normalized.x; }
            set { normalizedPosition = new Vector2(value, m_Normalized.y); }
        }

        public float verticalNormalizedPosition
        {
            get { return m_Normalized.y; }
            set { normalizedPosition = new Vector2(m_Normalized.x, value); }
        }
    }

    public interface ILayoutElement { }

    public class LayoutElement : UIBehaviour, ILayoutElement
    {
        public float preferredWidth { get; set; } = -1f;
    }

    public abstract class LayoutGroup : UIBehaviour, ILayoutElement
    {
    }

    public abstract class HorizontalOrVerticalLayoutGroup : LayoutGroup
    {
    }

    public class HorizontalLayoutGroup : HorizontalOrVerticalLayoutGroup { }

    public class GridLayoutGroup : LayoutGroup
    {
    }
}
