/*
 * An in-game debug console that collects messages through the static AddMessage, merges repeats,
 * filters them by type with generated toggles, and renders them as coloured rich text in a scroll
 * view. It also maps Left Ctrl with A, S, D or F to the four test buttons, and logs each new worst
 * frame time. AddMessage only flags a rebuild, and Update then refilters, aggregates and redraws
 * once, so many messages in one frame cost a single redraw. The message history and filter flags
 * are static and shared by all instances. Instance is set in Awake, and calls made before then are
 * dropped.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Text;
using UnityEngine.UI;



public class DebugAndTest : MonoBehaviour
{
    public GameView2D GameView2DRef;
    public RectTransform SeatContainer;
    public ShineView ShineViewRef;
    public MenuView MenuViewRef;
    public Button button;
    public Sprite BNWSprite;
    public ScrollRect DebugBackground;
    public Text DebugText;
    public Toggle ButtonPrefab;
    public GameObject TestButtons;
    public ButtColorCombination[] ButtColorCombinations;
    /// <summary>
    /// Maps each message type to its text and toggle colour; it is filled in Init from
    /// ButtColorCombinations, and its being non-null marks this instance as set up.
    /// </summary>
    Dictionary<MessageType, Color> buttColors;

    private DisplayState _displayState;
    /// <summary>
    /// Static, so the history survives when a new instance replaces the old one; it is created only
    /// on the first Init of the process.
    /// </summary>
    private static List<DebugMessage> _messages;
    /// <summary>
    /// Filtered and aggregated view rebuilt from _messages; it stays null until the first
    /// UpdateFilteredMessages.
    /// </summary>
    private static List<DebugMessage> _messagesToDisplay;
    /// <summary>
    /// One flag per MessageType, indexed by the enum's integer value; true means that type is
    /// shown.
    /// </summary>
    private static bool[] activeFilters = null;
    private string timeFormat;

    public class DebugMessage
    {
        public MessageType MsgType;
        public string Message;
        public DateTime Time;
        /// <summary>
        /// How many identical consecutive messages this entry stands for; the prefix is only
        /// printed when it is above 1.
        /// </summary>
        public int count;
    }

    [Serializable]
    public class ButtColorCombination
    {
        public MessageType MessageTypeRef;
        public Color ColorRef;
    }

    public enum DisplayState
    {
        Closed,
        Minimal,
        Full
    }
    public enum MessageType
    {
        Red,
        Green,
        Blue,
        Yellow
    }
    public static bool Initialized = false;

    public static DebugAndTest Instance; // singelton 
    public MultiplayerMaster MultiplayerMasterRef;

    public MasterClient MasterClientRef;

    public LocalStorage LocalStorageRef;

    public void TestButtonRed()
    {
        MenuViewRef.OfflineMode = false;
    }
    public void TestButtonGreen()
    {
        MenuViewRef.OfflineMode = true;
    }
    public void TestButtonBlue()
    {
        MenuViewRef.PlayMenuAnimation();
    }
    public void TestButtonYellow()
    {
        PopupView.Instance.HidePopup(PopupView.PopupName.NetworkErrorInMenu);
    }

    /// <summary>
    /// Switches between whole-second and millisecond timestamps, redrawing at once only if a
    /// filtered list already exists.
    /// </summary>
    public void ShowDecimal(bool isDecimal)
    {
        if (isDecimal)
        {
            timeFormat = "HH:mm:ss.fff";
        }
        else
        {
            timeFormat = "HH:mm:ss";
        }
        if (_messagesToDisplay != null)
        {
            DrawMessages();
        }
    }

    /// <summary>
    /// Empties the stored history; the next Update rebuilds the view from the now empty list.
    /// </summary>
    public void ClearAll()
    {
        _messages.Clear();
        _filterUpdateNeeded = true;
    }

    /// <summary>
    /// Cycles Closed, Minimal, Full and back: Minimal shows the lower 40% of the anchor range at
    /// alpha 0.4, Full fills the anchors at alpha 1, and Closed pins the bottom anchor to the top
    /// and hides the test buttons.
    /// </summary>
    public void SwitchSize()
    {
        Color c = DebugBackground.GetComponent<Image>().color;
        switch (_displayState)
        {
            case DisplayState.Closed:
                DebugBackground.GetComponent<RectTransform>().anchorMin = new Vector2(0, 0.6f);
                DebugBackground.GetComponent<Image>().color = new Color(c.r, c.g, c.b, 0.4f);
                TestButtons.SetActive(true);
                _displayState = DisplayState.Minimal;
                break;
            case DisplayState.Minimal:
                DebugBackground.GetComponent<RectTransform>().anchorMin = new Vector2(0, 0);
                TestButtons.SetActive(true);
                DebugBackground.GetComponent<Image>().color = new Color(c.r, c.g, c.b, 1f);
                _displayState = DisplayState.Full;
                break;
            case DisplayState.Full:
                DebugBackground.GetComponent<RectTransform>().anchorMin = new Vector2(0, 1);
                TestButtons.SetActive(false);
                _displayState = DisplayState.Closed;
                break;
        }
    }

    void DebugGoogle(string message)
    {
        AddMessage(message, MessageType.Blue);
    }

    void Awake()
    {
        Instance = this;
        Init();
    }

    void Init()
    {
        // The message list is built only once; each instance (e.g. after a scene reload) sets up its
        // own colours, time format, filters and filter toggles once.
        if (buttColors != null) return;
        timeFormat = "HH:mm:ss";
        if (!Initialized)
            _messages = new List<DebugMessage>();

        activeFilters = new bool[Enum.GetValues(typeof(MessageType)).Length];
        for (int i = 0; i < activeFilters.Length; i++)
            activeFilters[i] = true;

        buttColors = new Dictionary<MessageType, Color>();

        // Creates one filter toggle per colour entry; each toggle drives the filter flag of its
        // own message type.
        for (int i = 0; i < ButtColorCombinations.Length; ++i)
        {
            // Dictionary.Add throws if two entries share a MessageType, and DrawMessages throws
            // for a shown type that has no entry.
            buttColors.Add(ButtColorCombinations[i].MessageTypeRef, ButtColorCombinations[i].ColorRef);

            Toggle newButton = Instantiate(ButtonPrefab);
            newButton.transform.SetParent(DebugBackground.transform);
            // SetParent keeps the world scale by default, so the local scale is reset to 1 under
            // the new parent.
            newButton.transform.localScale = new Vector3(1, 1, 1);
            newButton.targetGraphic.color = ButtColorCombinations[i].ColorRef;
            AddButtonAction(newButton, ButtColorCombinations[i].MessageTypeRef);
        }
        Initialized = true;
    }

    /// <summary>
    /// Static, so the static AddMessage can request a rebuild that the next Update carries out.
    /// </summary>
    private static bool _filterUpdateNeeded = false;
    private float _maxDelta = 0f;
    private bool _controlPressed = false;

    void Update()
    {
        if (_filterUpdateNeeded)
        {
            _filterUpdateNeeded = false;
            UpdateFilteredMessages();
        }

        // The shortcuts need Left Ctrl to have been pressed in an earlier frame, because
        // _controlPressed is updated only after these checks.
        if (Input.GetKeyDown(KeyCode.A) && _controlPressed)
            TestButtonRed();
        if (Input.GetKeyDown(KeyCode.S) && _controlPressed)
            TestButtonGreen();
        if (Input.GetKeyDown(KeyCode.D) && _controlPressed)
            TestButtonBlue();
        if (Input.GetKeyDown(KeyCode.F) && _controlPressed)
            TestButtonYellow();

        // Each frame slower than every frame before it logs its duration, so the log shows the
        // worst frame time so far as it rises.
        if (Time.deltaTime > _maxDelta)
        {
            _maxDelta = Time.deltaTime;
            AddMessage(_maxDelta.ToString(), MessageType.Blue);
        }

        if (Input.GetKeyDown(KeyCode.LeftControl))
            _controlPressed = true;
        if (Input.GetKeyUp(KeyCode.LeftControl))
            _controlPressed = false;
    }

    void AddButtonAction(Toggle button, MessageType filter)
    {
        button.onValueChanged.AddListener(
            (bool toggleValue) => { SetFilters(toggleValue, filter); }
        );
    }

    /// <summary>
    /// Only enabling all filters requests a rebuild; disabling them leaves the current view as it
    /// is until another change flags one.
    /// </summary>
    void SetAllFilters(bool value)
    {
        for (int i = 0; i < activeFilters.Length; i++)
            activeFilters[i] = value;
        if (value)
            _filterUpdateNeeded = true;
    }

    void SetFilters(bool value, MessageType filter)
    {
        activeFilters[(int)filter] = value;
        _filterUpdateNeeded = true;
    }
    /// <summary>
    /// Records a message of the given type with the current time. If the text and type equal the
    /// last stored message, that entry's count grows instead and keeps its first timestamp.
    /// </summary>
    public static void AddMessage(string message, MessageType messageType)
    {
        if (Instance == null)
            return;
        Instance.Init();

        if (_messages.Count > 0 &&
            message == _messages[_messages.Count - 1].Message &&
            messageType == _messages[_messages.Count - 1].MsgType)
        {
            _messages[_messages.Count - 1].count++;
        }
        else
        {
            _messages.Add(new DebugMessage()
            {
                MsgType = messageType,
                Message = message,
                Time = DateTime.Now,
                count = 1
            });
        }
        _filterUpdateNeeded = true;
    }

    /// <summary>
    /// Rebuilds the view from the full history, keeping only the types whose filter flag is set,
    /// then merges neighbours and redraws.
    /// </summary>
    void UpdateFilteredMessages()
    {
        _messagesToDisplay = new List<DebugMessage>();
        for (int i = 0; i < _messages.Count; i++)
        {
            if (activeFilters[(int)_messages[i].MsgType])
                _messagesToDisplay.Add(_messages[i]);
        }

        // Checks whether the view is scrolled to the bottom (normalized position 0) before the
        // text changes, so it can be kept there afterwards.
        bool downPosition = false;
        if (DebugBackground.verticalNormalizedPosition == 0)
        {
            downPosition = true;
        }

        Aggregate();
        DrawMessages();

        if (downPosition)
        {
            StartCoroutine(UpdateScrollRectPosition());
        }
    }

    IEnumerator UpdateScrollRectPosition()
    {
        // Waits until the end of the frame so the position is set after the new text has changed
        // the content size.
        yield return new WaitForEndOfFrame();
        DebugBackground.verticalNormalizedPosition = 0;
    }

    /// <summary>
    /// Filtering can make equal messages adjacent. For example, red A x1, green B x1, red A x2 with
    /// green hidden becomes one red A with count 3, keeping the earlier time. The method restarts
    /// through recursion after each merge.
    /// </summary>
    void Aggregate()
    {
        for (int i = 1; i < _messagesToDisplay.Count; i++)
        {
            if (_messagesToDisplay[i].Message == _messagesToDisplay[i - 1].Message &&
                _messagesToDisplay[i].MsgType == _messagesToDisplay[i - 1].MsgType)
            {
                // A new object is built because the list entries are shared with _messages;
                // raising the stored count would inflate it again on every rebuild.
                _messagesToDisplay[i - 1] = new DebugMessage()
                {
                    MsgType = _messagesToDisplay[i - 1].MsgType,
                    Message = _messagesToDisplay[i - 1].Message,
                    Time = _messagesToDisplay[i - 1].Time,
                    count = _messagesToDisplay[i - 1].count + _messagesToDisplay[i].count
                };
                _messagesToDisplay.RemoveAt(i);
                Aggregate();
            }
        }
    }

    /// <summary>
    /// Writes one line per entry as time, tab, a colour tag with the type's RGBA hex, an optional
    /// count, then the text, e.g. "12:00:01\t&lt;color=#FF0000FF&gt;3 lost&lt;/color&gt;".
    /// </summary>
    void DrawMessages()
    {
        StringBuilder sb = new StringBuilder();
        for (int i = 0; i < _messagesToDisplay.Count; i++)
        {
            sb.Append(_messagesToDisplay[i].Time.ToString(timeFormat));
            sb.Append("\t");
            sb.Append("<color=#");
            sb.Append(ColorUtility.ToHtmlStringRGBA(buttColors[_messagesToDisplay[i].MsgType]));
            sb.Append(">");
            if (_messagesToDisplay[i].count > 1)
            {
                sb.Append(_messagesToDisplay[i].count);
                sb.Append(" ");
            }
            sb.Append(_messagesToDisplay[i].Message);
            sb.Append("</color>\n");
        }
        DebugText.text = sb.ToString();
    }

}
