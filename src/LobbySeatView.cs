/*
 * Shows one lobby seat. A null client shows the join button and hides the player data and image.
 * Otherwise the image loads from the client's URL and the name and level are filled in.
 */
using UnityEngine;
using UnityEngine.UI;

public class LobbySeatView : MonoBehaviour
{
    public Button       SeatButton;
    public RectTransform PlayerDataContainer;
    public Image        PlayerImage;
    public Text         PlayerName;
    public Text         PlayerLevel;

    public void Fill(GameClient client)
    {
        PlayerDataContainer.gameObject.SetActive(client != null);
        SeatButton.gameObject.SetActive(client == null);
        PlayerImage.gameObject.SetActive(client != null);
        if (client == null) return;
        ImageURLLoader.LoadImage(client.PlayersImageURL, PlayerImage);
        PlayerName.text = client.PlayersName;
        PlayerLevel.text = client.PlayersLevel.ToString();
    }
}
