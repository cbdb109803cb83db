using UnityEngine;
using UnityEngine.UI;

public class TranslateText : MonoBehaviour {

    public string TranslationKey;
    public TranslateUtil.TextStyleName TextStyle;
    public string BeforeText;
    public string AfterText;

    public string[] Replacers;

    private Text _text;

    /// <summary>
    /// Subscribes before the first update so later language changes refresh the text; OnDestroy
    /// unsubscribes.
    /// </summary>
    void Awake()
    {
        TranslateUtil.ELanguageChanged += UpdateText;

        _text = gameObject.GetComponent<Text>();

        UpdateText();
    }

    void OnDestroy()
    {
        TranslateUtil.ELanguageChanged -= UpdateText;
    }

    private void UpdateText()
    {
        _text.text = TranslateUtil.Translate(TranslationKey, TextStyle, Replacers, BeforeText, AfterText);
    }
}
