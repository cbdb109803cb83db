using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;

/// <summary>
/// The settings screen: single game turn time and number of players, sounds and language. Each
/// button cycles its setting, which GameSettings stores at once.
/// </summary>
public class SettingsView : BaseView
{
    public GameSettings GameSettingsRef;
    public TranslateUtil TranslateUtilRef;

    public Text SingleTurnTimeText;
    public Text SinglePlayersNumText;
    public Text SoundsText;
    public Text LanguageText;

    /// <summary>
    /// A single game has the player and at least one computer player.
    /// </summary>
    private const int MIN_PLAYERS = 2;

    private List<TranslateUtil.LanguageName> _languages = new List<TranslateUtil.LanguageName>();

    /// <summary>
    /// Runs after TranslateUtil.Init, so the languages it loaded are the ones offered.
    /// </summary>
    public void Init()
    {
        _languages.Clear();
        for (int i = 0; i < TranslateUtilRef.TranslationXMLs.Length; i++)
        {
            if (!_languages.Contains(TranslateUtilRef.TranslationXMLs[i].Language))
            {
                _languages.Add(TranslateUtilRef.TranslationXMLs[i].Language);
            }
        }

        // The labels are translated text, so they are written again in the new language.
        TranslateUtil.ELanguageChanged += UpdateTexts;

        UpdateTexts();
    }

    /// <summary>
    /// The game screen has its own sounds button, so the labels are read again each time this screen
    /// shows; the screen is saved hidden, so this first runs after Init.
    /// </summary>
    void OnEnable()
    {
        UpdateTexts();
    }

    /// <summary>
    /// Cycles Unlimited, Short, Midium, Long and back to Unlimited.
    /// </summary>
    public void SingleTurnTimeClicked()
    {
        switch (GameSettingsRef.SingleTurnTime)
        {
            case GameData.TurnTimeType.Unlimited:
                GameSettingsRef.SingleTurnTime = GameData.TurnTimeType.Short;
                break;
            case GameData.TurnTimeType.Short:
                GameSettingsRef.SingleTurnTime = GameData.TurnTimeType.Midium;
                break;
            case GameData.TurnTimeType.Midium:
                GameSettingsRef.SingleTurnTime = GameData.TurnTimeType.Long;
                break;
            default:
                GameSettingsRef.SingleTurnTime = GameData.TurnTimeType.Unlimited;
                break;
        }

        UpdateTexts();
    }

    /// <summary>
    /// Cycles from 2 players up to a full table and back to 2.
    /// </summary>
    public void SinglePlayersNumClicked()
    {
        int playersNum = GameSettingsRef.SinglePlayersNum + 1;

        if (playersNum > GameDataManipulator.AVALIBLE_SEATS || playersNum < MIN_PLAYERS)
        {
            playersNum = MIN_PLAYERS;
        }

        GameSettingsRef.SinglePlayersNum = playersNum;

        UpdateTexts();
    }

    public void SoundsClicked()
    {
        GameSettingsRef.SoundsOn = !GameSettingsRef.SoundsOn;

        UpdateTexts();
    }

    /// <summary>
    /// Moves to the next loaded language; TranslateUtil stores it and tells every translated text.
    /// </summary>
    public void LanguageClicked()
    {
        if (_languages.Count == 0)
        {
            return;
        }

        // A stored language that is not loaded gives index -1, so the first loaded one is next.
        int index = _languages.IndexOf(GameSettingsRef.Language);
        TranslateUtilRef.SetCurrentLanguage(_languages[(index + 1) % _languages.Count]);
    }

    private void UpdateTexts()
    {
        SingleTurnTimeText.text = GameSettingsRef.TimeLimitToString(GameSettingsRef.SingleTurnTime);
        SinglePlayersNumText.text = GameSettingsRef.SinglePlayersNum.ToString();
        SoundsText.text = TranslateUtil.Translate(GameSettingsRef.SoundsOn ? "on" : "off");
        // Each translation file names its own language.
        LanguageText.text = TranslateUtil.Translate("languagename");
    }
}
