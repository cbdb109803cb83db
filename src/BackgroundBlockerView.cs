/*
 * Shared dimming overlay behind popups, driven through static Show and Hide on the instance that
 * Init registers. A counter makes the overlay hide only when the last open popup closes.
 */
using UnityEngine;
using UnityEngine.UI;

public class BackgroundBlockerView : MonoBehaviour
{
    public Image BGImageComponent;
    public Color RegularShade;
    public Color DarkerShade;

    private int _activePopupsCounter;

    private static BackgroundBlockerView _instance;

    public void Init()
    {
        _activePopupsCounter = 0;
        _instance = this;
        this.gameObject.SetActive(false);
    }

    public static void Show(bool darker = false)
    {
		if (darker)
		{
			_instance.BGImageComponent.color = _instance.DarkerShade;
		}

        _instance.gameObject.SetActive(true);
        _instance._activePopupsCounter++;
    }

    public static void Hide()
    {
        _instance._activePopupsCounter--;

		_instance.BGImageComponent.color = _instance.RegularShade;

        // Clamps the counter at zero: Show once and Hide twice gives -1, which is reset to 0.
        if (_instance.gameObject != null && _instance._activePopupsCounter <= 0)
        {
            _instance._activePopupsCounter = 0;
            _instance.gameObject.SetActive(false);
        }
    }
}
