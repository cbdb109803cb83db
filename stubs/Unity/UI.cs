// Stand-in for the Unity engine (UnityEngine.UI, UnityEngine.Events, UnityEngine.EventSystems):
// UI components as state only (nothing is drawn or laid out). Host helpers: Button.OnPointerClick,
// Toggle.OnPointerClick, InputField.text, EventTrigger.OnPointerDown/Up/Enter/Exit/Click.
using System;
using System.Collections.Generic;
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace UnityEngine.Events
{
    public delegate void UnityAction();
    public delegate void UnityAction<T0>(T0 arg0);
    public delegate void UnityAction<T0, T1>(T0 arg0, T1 arg1);
    public delegate void UnityAction<T0, T1, T2>(T0 arg0, T1 arg1, T2 arg2);

    /// <summary>Runtime listeners only (no persistent inspector calls). Invoke calls a snapshot, so listeners
    /// may add/remove listeners while it runs.</summary>
    [Serializable]
    public abstract class UnityEventBase
    {
        public int GetPersistentEventCount() { return 0; }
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
        public void RemoveListener(UnityAction call) { L.Remove(call); }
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
        public void RemoveListener(UnityAction<T0> call) { L.Remove(call); }
        protected override void ClearListeners() { L.Clear(); }
        public override int ListenerCount { get { return L.Count; } }
        public void Invoke(T0 arg0) { foreach (var l in L.ToArray()) l(arg0); }
    }

    [Serializable]
    public abstract class UnityEvent<T0, T1> : UnityEventBase
    {
        [NonSerialized] List<UnityAction<T0, T1>> _listeners = new List<UnityAction<T0, T1>>();
        List<UnityAction<T0, T1>> L { get { return _listeners ?? (_listeners = new List<UnityAction<T0, T1>>()); } }
        public void AddListener(UnityAction<T0, T1> call) { if (call != null) L.Add(call); }
        public void RemoveListener(UnityAction<T0, T1> call) { L.Remove(call); }
        protected override void ClearListeners() { L.Clear(); }
        public override int ListenerCount { get { return L.Count; } }
        public void Invoke(T0 arg0, T1 arg1) { foreach (var l in L.ToArray()) l(arg0, arg1); }
    }
}

namespace UnityEngine.EventSystems
{
    public abstract class UIBehaviour : MonoBehaviour
    {
        public bool IsActive() { return isActiveAndEnabled; }
        public bool IsDestroyed() { return this == null; }
    }

    public class BaseEventData
    {
        public BaseEventData(EventSystem eventSystem) { }
        public bool used { get; private set; }
        public void Use() { used = true; }
        public GameObject selectedObject { get; set; }
    }

    public class PointerEventData : BaseEventData
    {
        public enum InputButton { Left, Right, Middle }
        public PointerEventData(EventSystem eventSystem) : base(eventSystem) { }
        public Vector2 position { get; set; }
        public Vector2 delta { get; set; }
        public InputButton button { get; set; }
        public int clickCount { get; set; } = 1;
        public GameObject pointerPress { get; set; }
        public GameObject pointerEnter { get; set; }
    }

    public sealed class EventSystem : UIBehaviour
    {
        static EventSystem _current;
        /// <summary>The active EventSystem (set when one is enabled, or by the host).</summary>
        public static EventSystem current { get { return _current; } set { _current = value; } }

        public GameObject currentSelectedGameObject { get; private set; }
        public GameObject firstSelectedGameObject { get; set; }
        public bool sendNavigationEvents { get; set; } = true;

        public void SetSelectedGameObject(GameObject selected) { currentSelectedGameObject = selected; }
        public void SetSelectedGameObject(GameObject selected, BaseEventData pointer) { currentSelectedGameObject = selected; }
        public bool IsPointerOverGameObject() { return false; }
        public bool IsPointerOverGameObject(int pointerId) { return false; }

        void OnEnable() { if (_current == null) _current = this; }
        void OnDisable() { if (_current == this) _current = null; }
    }

    public enum EventTriggerType
    {
        PointerEnter = 0, PointerExit = 1, PointerDown = 2, PointerUp = 3, PointerClick = 4, Drag = 5, Drop = 6,
        Scroll = 7, UpdateSelected = 8, Select = 9, Deselect = 10, Move = 11, InitializePotentialDrag = 12,
        BeginDrag = 13, EndDrag = 14, Submit = 15, Cancel = 16,
    }

    /// <summary>Holds entries; the host fires them with OnPointerDown/Up/Enter/Exit/Click (or Fire).</summary>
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

        public void Fire(EventTriggerType id, BaseEventData eventData = null)
        {
            if (eventData == null) eventData = new PointerEventData(EventSystem.current) { pointerPress = gameObject };
            foreach (var e in triggers.ToArray())
                if (e.eventID == id && e.callback != null) e.callback.Invoke(eventData);
        }

        public virtual void OnPointerEnter(PointerEventData eventData) { Fire(EventTriggerType.PointerEnter, eventData); }
        public virtual void OnPointerExit(PointerEventData eventData) { Fire(EventTriggerType.PointerExit, eventData); }
        public virtual void OnPointerDown(PointerEventData eventData) { Fire(EventTriggerType.PointerDown, eventData); }
        public virtual void OnPointerUp(PointerEventData eventData) { Fire(EventTriggerType.PointerUp, eventData); }
        public virtual void OnPointerClick(PointerEventData eventData) { Fire(EventTriggerType.PointerClick, eventData); }
    }
}

namespace UnityEngine
{
    public enum RenderMode { ScreenSpaceOverlay = 0, ScreenSpaceCamera = 1, WorldSpace = 2 }

    public enum TextAnchor { UpperLeft, UpperCenter, UpperRight, MiddleLeft, MiddleCenter, MiddleRight, LowerLeft, LowerCenter, LowerRight }
    public enum FontStyle { Normal, Bold, Italic, BoldAndItalic }
    public enum HorizontalWrapMode { Wrap, Overflow }
    public enum VerticalWrapMode { Truncate, Overflow }

    public sealed class Font : Object
    {
        public Font() { }
        public Font(string name) { this.name = name; }
    }

    [Serializable]
    public class RectOffset
    {
        public int left, right, top, bottom;
        public RectOffset() { }
        public RectOffset(int left, int right, int top, int bottom) { this.left = left; this.right = right; this.top = top; this.bottom = bottom; }
        public int horizontal { get { return left + right; } }
        public int vertical { get { return top + bottom; } }
    }

    public sealed class Canvas : Behaviour
    {
        public RenderMode renderMode { get; set; } = RenderMode.ScreenSpaceOverlay;
        public Camera worldCamera { get; set; }
        public float scaleFactor { get; set; } = 1f;
        public float referencePixelsPerUnit { get; set; } = 100f;
        public float planeDistance { get; set; } = 100f;
        public int sortingOrder { get; set; }
        public string sortingLayerName { get; set; } = "Default";
        public bool overrideSorting { get; set; }
        public bool pixelPerfect { get; set; }
        public bool isRootCanvas { get { return transform.parent == null || transform.parent.GetComponentInParent<Canvas>() == null; } }
        public Canvas rootCanvas
        {
            get
            {
                Canvas root = this;
                for (var t = transform.parent; t != null; t = t.parent) { var c = t.GetComponent<Canvas>(); if (c != null) root = c; }
                return root;
            }
        }
        public static void ForceUpdateCanvases() { }
    }

    public sealed class CanvasGroup : Behaviour
    {
        [SerializeField] float _alpha = 1f;
        public float alpha { get { return _alpha; } set { _alpha = Mathf.Clamp01(value); } }
        public bool interactable { get; set; } = true;
        public bool blocksRaycasts { get; set; } = true;
        public bool ignoreParentGroups { get; set; }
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
                    list.Add(new UICharInfo { cursorPos = new Vector2(x * scale, y * scale), charWidth = (c == '\n' ? 0 : cw) * scale });
                    if (c == '\n') { x = r.xMin; y -= lh; }
                    else x += cw;
                }
                list.Add(new UICharInfo { cursorPos = new Vector2(x * scale, y * scale), charWidth = 0 });
                return list;
            }
        }

        public int characterCount { get { return characters.Count; } }
        public int characterCountVisible { get { return (_owner.text ?? "").Length; } }
    }

    public struct UICharInfo
    {
        public Vector2 cursorPos;
        public float charWidth;
    }
}

namespace UnityEngine.UI
{
    public abstract class Graphic : UIBehaviour
    {
        [SerializeField] protected Color m_Color = Color.white;
        [SerializeField] Material m_Material;
        [SerializeField] bool m_RaycastTarget = true;

        public virtual Color color { get { return m_Color; } set { m_Color = value; } }
        public virtual Material material { get { return m_Material; } set { m_Material = value; } }
        public bool raycastTarget { get { return m_RaycastTarget; } set { m_RaycastTarget = value; } }
        public RectTransform rectTransform { get { return gameObject.EnsureRectTransform(); } }
        public Canvas canvas { get { return GetComponentInParent<Canvas>(); } }
        public virtual Texture mainTexture { get { return null; } }

        public void CrossFadeAlpha(float alpha, float duration, bool ignoreTimeScale) { var c = m_Color; c.a = alpha; m_Color = c; }
        public void CrossFadeColor(Color targetColor, float duration, bool ignoreTimeScale, bool useAlpha) { m_Color = targetColor; }
        public virtual void SetAllDirty() { }
        public virtual void SetVerticesDirty() { }
        public virtual void SetLayoutDirty() { }
        public virtual void SetNativeSize() { }
    }

    public abstract class MaskableGraphic : Graphic
    {
        public bool maskable { get; set; } = true;
    }

    public class Text : MaskableGraphic
    {
        [SerializeField] string m_Text = "";
        [SerializeField] int m_FontSize = 14;
        [SerializeField] float m_LineSpacing = 1f;
        [NonSerialized] TextGenerator _generator;

        public virtual string text { get { return m_Text; } set { m_Text = value ?? ""; } }
        public Font font { get; set; }
        public int fontSize { get { return m_FontSize; } set { m_FontSize = value; } }
        public FontStyle fontStyle { get; set; }
        public TextAnchor alignment { get; set; }
        public float lineSpacing { get { return m_LineSpacing; } set { m_LineSpacing = value; } }
        public bool supportRichText { get; set; } = true;
        public bool resizeTextForBestFit { get; set; }
        public int resizeTextMinSize { get; set; } = 10;
        public int resizeTextMaxSize { get; set; } = 40;
        public bool alignByGeometry { get; set; }
        public HorizontalWrapMode horizontalOverflow { get; set; }
        public VerticalWrapMode verticalOverflow { get; set; }

        public TextGenerator cachedTextGenerator { get { return _generator ?? (_generator = new TextGenerator(this)); } }
        public TextGenerator cachedTextGeneratorForLayout { get { return cachedTextGenerator; } }

        /// <summary>Estimated: the longest line at 0.5 x fontSize a character.</summary>
        public virtual float preferredWidth
        {
            get
            {
                int longest = 0;
                foreach (var line in (m_Text ?? "").Split('\n')) longest = Math.Max(longest, line.Length);
                return longest * m_FontSize * 0.5f;
            }
        }

        public virtual float preferredHeight { get { return (m_Text ?? "").Split('\n').Length * m_FontSize * 1.15f * m_LineSpacing; } }
    }

    public class Image : MaskableGraphic
    {
        public enum Type { Simple, Sliced, Tiled, Filled }
        public enum FillMethod { Horizontal, Vertical, Radial90, Radial180, Radial360 }

        [SerializeField] Sprite m_Sprite;
        [SerializeField] float m_FillAmount = 1f;

        public Sprite sprite { get { return m_Sprite; } set { m_Sprite = value; } }
        public Sprite overrideSprite { get; set; }
        public Type type { get; set; }
        public FillMethod fillMethod { get; set; } = FillMethod.Radial360;
        public float fillAmount { get { return m_FillAmount; } set { m_FillAmount = Mathf.Clamp01(value); } }
        public bool fillClockwise { get; set; } = true;
        public int fillOrigin { get; set; }
        public bool fillCenter { get; set; } = true;
        public bool preserveAspect { get; set; }
        public override Texture mainTexture { get { return m_Sprite != null ? m_Sprite.texture : null; } }
    }

    public class RawImage : MaskableGraphic
    {
        [SerializeField] Texture m_Texture;
        public Texture texture { get { return m_Texture; } set { m_Texture = value; } }
        public Rect uvRect { get; set; } = new Rect(0, 0, 1, 1);
        public override Texture mainTexture { get { return m_Texture; } }
    }

    public enum Transition { None, ColorTint, SpriteSwap, Animation }

    [Serializable]
    public struct ColorBlock
    {
        public Color normalColor, highlightedColor, pressedColor, disabledColor;
        public float colorMultiplier, fadeDuration;
        public static ColorBlock defaultColorBlock
        {
            get
            {
                return new ColorBlock
                {
                    normalColor = Color.white, highlightedColor = new Color(0.96f, 0.96f, 0.96f), pressedColor = new Color(0.78f, 0.78f, 0.78f),
                    disabledColor = new Color(0.78f, 0.78f, 0.78f, 0.5f), colorMultiplier = 1f, fadeDuration = 0.1f,
                };
            }
        }
    }

    public class Selectable : UIBehaviour
    {
        [SerializeField] bool m_Interactable = true;
        [SerializeField] Graphic m_TargetGraphic;

        public bool interactable { get { return m_Interactable; } set { m_Interactable = value; } }
        public Graphic targetGraphic { get { return m_TargetGraphic; } set { m_TargetGraphic = value; } }
        public Image image { get { return m_TargetGraphic as Image; } set { m_TargetGraphic = value; } }
        public Transition transition { get; set; } = Transition.ColorTint;
        public ColorBlock colors { get; set; } = ColorBlock.defaultColorBlock;

        /// <summary>As Unity: interactable, and every CanvasGroup above allows interaction (up to one with ignoreParentGroups).</summary>
        public virtual bool IsInteractable()
        {
            if (!m_Interactable) return false;
            for (var t = transform; t != null; t = t.parent)
            {
                foreach (var g in t.GetComponents<CanvasGroup>())
                {
                    if (!g.enabled) continue;
                    if (!g.interactable) return false;
                    if (g.ignoreParentGroups) return true;
                }
            }
            return true;
        }

        public virtual void Select()
        {
            if (EventSystem.current != null) EventSystem.current.SetSelectedGameObject(gameObject);
        }
    }

    public class Button : Selectable
    {
        [Serializable]
        public class ButtonClickedEvent : UnityEvent { }

        [SerializeField] ButtonClickedEvent m_OnClick = new ButtonClickedEvent();

        public ButtonClickedEvent onClick { get { return m_OnClick; } set { m_OnClick = value; } }

        /// <summary>A click, as Unity delivers it: onClick runs if the button is active and interactable.</summary>
        public virtual void OnPointerClick(PointerEventData eventData)
        {
            if (!IsActive() || !IsInteractable()) return;
            if (EventSystem.current != null) EventSystem.current.SetSelectedGameObject(gameObject);
            m_OnClick.Invoke();
        }
    }

    public class ToggleGroup : UIBehaviour
    {
        [NonSerialized] readonly List<Toggle> _toggles = new List<Toggle>();
        public bool allowSwitchOff { get; set; }

        public void RegisterToggle(Toggle t) { if (!_toggles.Contains(t)) _toggles.Add(t); }
        public void UnregisterToggle(Toggle t) { _toggles.Remove(t); }
        public bool AnyTogglesOn() { foreach (var t in _toggles) if (t.isOn) return true; return false; }
        public IEnumerable<Toggle> ActiveToggles() { foreach (var t in _toggles.ToArray()) if (t.isOn) yield return t; }
        public void SetAllTogglesOff() { foreach (var t in _toggles.ToArray()) t.isOn = false; }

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
        public Graphic graphic { get; set; }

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

        public void SetIsOnWithoutNotify(bool value) { Set(value, false); }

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

        /// <summary>A click: flips isOn if active and interactable.</summary>
        public virtual void OnPointerClick(PointerEventData eventData)
        {
            if (!IsActive() || !IsInteractable()) return;
            isOn = !isOn;
        }

        void Awake() { if (m_Group != null) m_Group.RegisterToggle(this); }
        void OnDestroy() { if (m_Group != null) m_Group.UnregisterToggle(this); }
    }

    public class InputField : Selectable
    {
        public enum ContentType { Standard, Autocorrected, IntegerNumber, DecimalNumber, Alphanumeric, Name, EmailAddress, Password, Pin, Custom }
        public enum LineType { SingleLine, MultiLineSubmit, MultiLineNewline }

        [Serializable] public class SubmitEvent : UnityEvent<string> { }
        [Serializable] public class OnChangeEvent : UnityEvent<string> { }

        [SerializeField] string m_Text = "";
        [SerializeField] int m_CharacterLimit;
        [SerializeField] SubmitEvent m_OnEndEdit = new SubmitEvent();
        [SerializeField] OnChangeEvent m_OnValueChanged = new OnChangeEvent();
        [SerializeField] Text m_TextComponent;
        [SerializeField] Graphic m_Placeholder;

        public SubmitEvent onEndEdit { get { return m_OnEndEdit; } set { m_OnEndEdit = value; } }
        public OnChangeEvent onValueChanged { get { return m_OnValueChanged; } set { m_OnValueChanged = value; } }
        public Text textComponent { get { return m_TextComponent; } set { m_TextComponent = value; } }
        public Graphic placeholder { get { return m_Placeholder; } set { m_Placeholder = value; } }
        public ContentType contentType { get; set; }
        public LineType lineType { get; set; }
        public bool readOnly { get; set; }
        public bool isFocused { get; private set; }
        public int characterLimit { get { return m_CharacterLimit; } set { m_CharacterLimit = Math.Max(0, value); } }

        /// <summary>Setting the text (cut to characterLimit) fires onValueChanged when it changes, and updates textComponent.</summary>
        public string text
        {
            get { return m_Text; }
            set
            {
                value = value ?? "";
                if (m_CharacterLimit > 0 && value.Length > m_CharacterLimit) value = value.Substring(0, m_CharacterLimit);
                if (value == m_Text) return;
                m_Text = value;
                if (m_TextComponent != null) m_TextComponent.text = contentType == ContentType.Password ? new string('*', value.Length) : value;
                m_OnValueChanged.Invoke(m_Text);
            }
        }

        public void ActivateInputField() { isFocused = true; }

        /// <summary>Ends editing: fires onEndEdit with the text, as Unity does when focus leaves the field.</summary>
        public void DeactivateInputField()
        {
            if (!isFocused) return;
            isFocused = false;
            m_OnEndEdit.Invoke(m_Text);
        }
    }

    public class ScrollRect : UIBehaviour
    {
        public enum MovementType { Unrestricted, Elastic, Clamped }
        [Serializable] public class ScrollRectEvent : UnityEvent<Vector2> { }

        [SerializeField] RectTransform m_Content;
        [SerializeField] RectTransform m_Viewport;
        [SerializeField] Vector2 m_Normalized = new Vector2(0f, 1f);
        [SerializeField] ScrollRectEvent m_OnValueChanged = new ScrollRectEvent();

        public RectTransform content { get { return m_Content; } set { m_Content = value; } }
        public RectTransform viewport { get { return m_Viewport; } set { m_Viewport = value; } }
        public bool horizontal { get; set; } = true;
        public bool vertical { get; set; } = true;
        public MovementType movementType { get; set; } = MovementType.Elastic;
        public bool inertia { get; set; } = true;
        public float decelerationRate { get; set; } = 0.135f;
        public float scrollSensitivity { get; set; } = 1f;
        public Vector2 velocity { get; set; }
        public ScrollRectEvent onValueChanged { get { return m_OnValueChanged; } set { m_OnValueChanged = value; } }

        /// <summary>Scroll position kept as state (0..1 each axis; vertical 1 = top).</summary>
        public Vector2 normalizedPosition
        {
            get { return m_Normalized; }
            set
            {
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

        public void StopMovement() { velocity = Vector2.zero; }
    }

    public interface ILayoutElement { }

    public class LayoutElement : UIBehaviour, ILayoutElement
    {
        public bool ignoreLayout { get; set; }
        public float minWidth { get; set; } = -1f;
        public float minHeight { get; set; } = -1f;
        public float preferredWidth { get; set; } = -1f;
        public float preferredHeight { get; set; } = -1f;
        public float flexibleWidth { get; set; } = -1f;
        public float flexibleHeight { get; set; } = -1f;
        public int layoutPriority { get; set; } = 1;
    }

    public abstract class LayoutGroup : UIBehaviour, ILayoutElement
    {
        [SerializeField] RectOffset m_Padding = new RectOffset();
        public RectOffset padding { get { return m_Padding; } set { m_Padding = value; } }
        public TextAnchor childAlignment { get; set; }
    }

    public abstract class HorizontalOrVerticalLayoutGroup : LayoutGroup
    {
        public float spacing { get; set; }
        public bool childForceExpandWidth { get; set; } = true;
        public bool childForceExpandHeight { get; set; } = true;
        public bool childControlWidth { get; set; } = true;
        public bool childControlHeight { get; set; } = true;
    }

    public class HorizontalLayoutGroup : HorizontalOrVerticalLayoutGroup { }
    public class VerticalLayoutGroup : HorizontalOrVerticalLayoutGroup { }

    public class GridLayoutGroup : LayoutGroup
    {
        public enum Corner { UpperLeft, UpperRight, LowerLeft, LowerRight }
        public enum Axis { Horizontal, Vertical }
        public enum Constraint { Flexible, FixedColumnCount, FixedRowCount }

        public Vector2 cellSize { get; set; } = new Vector2(100, 100);
        public Vector2 spacing { get; set; }
        public Corner startCorner { get; set; }
        public Axis startAxis { get; set; }
        public Constraint constraint { get; set; }
        public int constraintCount { get; set; } = 2;
    }

    public class ContentSizeFitter : UIBehaviour
    {
        public enum FitMode { Unconstrained, MinSize, PreferredSize }
        public FitMode horizontalFit { get; set; }
        public FitMode verticalFit { get; set; }
    }

    public class CanvasScaler : UIBehaviour
    {
        public enum ScaleMode { ConstantPixelSize, ScaleWithScreenSize, ConstantPhysicalSize }
        public ScaleMode uiScaleMode { get; set; }
        public Vector2 referenceResolution { get; set; } = new Vector2(800, 600);
        public float matchWidthOrHeight { get; set; }
        public float scaleFactor { get; set; } = 1f;
    }

    public class GraphicRaycaster : UIBehaviour { }
    public class Mask : UIBehaviour { public bool showMaskGraphic { get; set; } = true; }

    public static class LayoutRebuilder
    {
        public static void ForceRebuildLayoutImmediate(RectTransform layoutRoot) { }
        public static void MarkLayoutForRebuild(RectTransform rect) { }
    }
}
