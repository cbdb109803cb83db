/*
 * Shows the translated full rules text and places images over the text where their markers appear.
 * On enable it scrolls to the top and, until positioning has finished, starts a coroutine. The
 * coroutine toggles extras by language, sets the text, waits a frame, and moves each image to its
 * marker's character position. A language change clears the finished flag, so the next enable
 * repositions.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;

public class GameRulesView : ScrollableContent
{
	public Canvas ParentCanvas;
    public Text TextComponent;
    public Image[] Images;
    public GridLayoutGroup PlayerScoreExampleGrid;
    public Text ExtraText;

    private bool _finishedPositioning = false;

    void OnEnable()
    {
        ScrollRectRef.verticalNormalizedPosition = 1;

        if (_finishedPositioning) return;

        StartCoroutine(PositionElements());
    }

    public void Init()
    {
        TranslateUtil.ELanguageChanged += LanguageChanged;
    }

    void LanguageChanged()
    {
        _finishedPositioning = false;
    }

    IEnumerator PositionElements()
    {
        switch (GameSettings.Instance.Language)
        {
            case TranslateUtil.LanguageName.Korean:
            case TranslateUtil.LanguageName.Spanish:
            case TranslateUtil.LanguageName.Chinese:
            case TranslateUtil.LanguageName.English:
                PlayerScoreExampleGrid.gameObject.SetActive(false);
                ExtraText.gameObject.SetActive(false);
                break;
            default:
                PlayerScoreExampleGrid.gameObject.SetActive(true);
                ExtraText.gameObject.SetActive(true);
                break;
        }

        TextComponent.text = TranslateUtil.Translate("fullrules");

        // Waits a frame so the text generator lays out the new text; character positions read
        // earlier would be stale.
        yield return null;

        for(int i = 0 ; i < Images.Length ; i++)
        {
            // Each image's GameObject name is the marker searched for in the text.
            SetImagePosition(Images[i].name, Images[i]);
        }

        ScrollRectRef.verticalNormalizedPosition = 1;
        _finishedPositioning = true;
    }

    void SetImagePosition(string marker, Image image)
    {
        // An image whose marker is absent from the current translation is hidden.
        if (!TextComponent.text.Contains(marker))
        {
            image.gameObject.SetActive(false);
            return;
        }

        image.gameObject.SetActive(true);

        int startIndex = TextComponent.text.IndexOf(marker);
        // cursorPos is in screen pixels, so dividing by the canvas scale factor gives canvas
        // units: 300 px at scale 1.5 becomes 200. Only the first occurrence of the marker is used.
        image.rectTransform.anchoredPosition = TextComponent.cachedTextGenerator.characters[startIndex].cursorPos / ParentCanvas.scaleFactor;
    }
}
