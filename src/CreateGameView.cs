/*
 * Settings panel for a new multiplayer game. Two buttons cycle the game value and turn time stored
 * on GameSettingsRef, each refreshing its label, and Play raises ECreateGame with the current
 * values. Init fills both labels and hides the value control when coins are not used.
 */
using UnityEngine;
using UnityEngine.UI;

public class CreateGameView : MonoBehaviour 
{
    public GameSettings GameSettingsRef;
    public Text TimeLimitButtonText;
    public Text GameValueButtonText;
    public RectTransform GameValueContainer;

    public event LobbyView.DLobbyCreateRoom ECreateGame;

    public void Init()
    {
        TimeLimitButtonText.text = GameSettingsRef.TimeLimitToString(GameSettingsRef.MultiTurnTime);
        // The "#,###" format adds thousands separators, so 25000 shows as "25,000", but zero shows
        // as an empty string.
        GameValueButtonText.text = GameSettingsRef.GameValueToCoins(GameSettingsRef.MultiGameValue).ToString("#,###");

        GameValueContainer.gameObject.SetActive(GameSettingsRef.ImplementsCoins);
    }

    public void GameBetAmountClicked()
    {
        // Cycles Low, Mid, High, then back to Low; any other value is left unchanged.
        switch (GameSettingsRef.MultiGameValue)
        {
            case GameData.GameValueType.Low:
                GameSettingsRef.MultiGameValue = GameData.GameValueType.Mid;
                break;
            case GameData.GameValueType.Mid:
                GameSettingsRef.MultiGameValue = GameData.GameValueType.High;
                break;
            case GameData.GameValueType.High:
                GameSettingsRef.MultiGameValue = GameData.GameValueType.Low;
                break;
            default:
                break;
        }

        GameValueButtonText.text = GameSettingsRef.GameValueToCoins(GameSettingsRef.MultiGameValue).ToString("#,###");
    }

    public void TurnTimeClicked()
    {
        // Toggles only between Short and Midium; any other value stays as it is.
        switch (GameSettingsRef.MultiTurnTime)
        {
            case GameData.TurnTimeType.Short:
                GameSettingsRef.MultiTurnTime = GameData.TurnTimeType.Midium;
                break;
            case GameData.TurnTimeType.Midium:
                GameSettingsRef.MultiTurnTime = GameData.TurnTimeType.Short;
                break;
        }

        TimeLimitButtonText.text = GameSettingsRef.TimeLimitToString(GameSettingsRef.MultiTurnTime);
    }

    public void PlayButtonClicked()
    {
        // The third argument is always false from this panel.
        ECreateGame(GameSettingsRef.MultiGameValue, GameSettingsRef.MultiTurnTime, false);
    }
}
