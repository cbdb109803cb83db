/*
 * Gives a button or toggle a pressed look by shifting its first child down while the pointer is
 * held, and plays a click sound. Awake caches the child's rest and pressed positions, finds the
 * Button or Toggle and an optional CanvasGroup, and wires pointer events to the handlers through
 * an EventTrigger. SetInteractable keeps the Selectable and CanvasGroup in step and leaves a
 * disabled control in the pressed position.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

public class ButtonUtil : MonoBehaviour
{
    public float MoveDownDistance = 10f;
    public bool MuteClickSound = false;

    bool _isPointerDown;

    RectTransform _firstChild;
    Vector2 _firstChildOriginalPosition;
    Vector2 _firstChildDownPosition;
    Selectable _selectable;
    CanvasGroup _canvasGroup;
    /// <summary>
    /// Exposes the CanvasGroup found in Awake to other classes.
    /// </summary>
    internal CanvasGroup CanvasGroup;


    internal Button Button
    {
        get
        {
            // A direct cast, so it throws if the component is a Toggle.
            return (Button)_selectable;
        }
    }

    internal Toggle Toggle
    {
        get
        {
            return (Toggle)_selectable;
        }
    }

    void Awake()
    {
        // The object needs at least one child; that child's RectTransform is what moves.
        _firstChild = transform.GetChild(0).gameObject.GetComponent<RectTransform>();
        _firstChildOriginalPosition = _firstChild.anchoredPosition;
        // For a child at y=20 and a MoveDownDistance of 10, the pressed y is 10. MoveDownDistance
        // is read only here, so changing it later has no effect.
        _firstChildDownPosition = new Vector2(_firstChild.anchoredPosition.x, _firstChild.anchoredPosition.y - MoveDownDistance);
        _selectable = gameObject.GetComponent<Button>();

        if (_selectable == null)
        {
            _selectable = gameObject.GetComponent<Toggle>();
        }

        _canvasGroup = gameObject.GetComponent<CanvasGroup>();
        CanvasGroup = _canvasGroup;

        EventTrigger trigger = gameObject.GetComponent<EventTrigger>();
        // An existing EventTrigger is reused, so these entries are added after any set in the
        // inspector.
        if (trigger == null)
        {
            trigger = gameObject.AddComponent<EventTrigger>();
        }

        AddEventTriggerListener(trigger, EventTriggerType.PointerDown, delegate { OnPointerDown(); });
        AddEventTriggerListener(trigger, EventTriggerType.PointerUp, delegate { OnPointerUp(); });
        AddEventTriggerListener(trigger, EventTriggerType.PointerEnter, delegate { OnPointerEnter(); } );
        AddEventTriggerListener(trigger, EventTriggerType.PointerExit, delegate { OnPointerExit(); } );
    }

    public void OnPointerDown()
    {
        if (_selectable.interactable)
        {
            // Without a CanvasGroup only the Selectable gates the press; with one, both must be
            // interactable.
            if (_canvasGroup == null)
            {
                _isPointerDown = true;
                _firstChild.anchoredPosition = _firstChildDownPosition;
                if (!MuteClickSound) SoundMaster.PlayClick();
            }
            else if (_canvasGroup.interactable)
            {
                _isPointerDown = true;
                _firstChild.anchoredPosition = _firstChildDownPosition;
                if (!MuteClickSound) SoundMaster.PlayClick();
            }
        }
    }

    public void OnPointerUp()
    {
        if (_selectable.interactable)
        {
            _isPointerDown = false;
            _firstChild.anchoredPosition = _firstChildOriginalPosition;
        }
    }

    /// <summary>
    /// Dragging back onto the control while still held presses it again and plays the click again.
    /// </summary>
    public void OnPointerEnter()
    {
        if (_isPointerDown)
        {
            OnPointerDown();
        }
    }

    public void OnPointerExit()
    {
        if (_isPointerDown)
        {
            // Leaving while held pops the child up but keeps _isPointerDown, so re-entering can
            // press it again.
            _firstChild.anchoredPosition = _firstChildOriginalPosition;
        }
    }

    void AddEventTriggerListener(EventTrigger trigger, EventTriggerType eventType, System.Action callback)
    {
        EventTrigger.Entry entry = new EventTrigger.Entry();
        entry.eventID = eventType;
        entry.callback = new EventTrigger.TriggerEvent();
        // The pointer event data is discarded; the callbacks take no arguments.
        entry.callback.AddListener((eventData) => { callback(); });
        trigger.triggers.Add(entry);
    }

    public void SetInteractable(bool value)
    {
        _selectable.interactable = value;

        if (_canvasGroup != null)
        {
            _canvasGroup.interactable = value;
        }

        if (value)
        {
            _firstChild.anchoredPosition = _firstChildOriginalPosition;
        }
        else
        {
            // A disabled control stays visually pressed.
            _firstChild.anchoredPosition = _firstChildDownPosition;
        }
    }
}
