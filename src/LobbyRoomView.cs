/*
 * Shows one lobby room as a row: bet amount, turn time and a seat view per seat. LobbyView fills
 * it from a RoomState and reads IsFilled to tell current rows from stale ones. A seat click is
 * passed up through ESeatJoined.
 */
using UnityEngine;
using UnityEngine.UI;

public class LobbyRoomView : MonoBehaviour
{
    public delegate void DSeatJoined(int seatNumber, LobbyRoomView room);
    public Text BetAmount;
    public Text TimeLimit;
    public RectTransform BetAmountContainer;

    internal RoomState RoomState;
    internal bool       IsFilled;

    public LobbySeatView[] Players = new LobbySeatView[GameDataManipulator.AVALIBLE_SEATS];

    public event DSeatJoined ESeatJoined;

    /// <summary>
    /// Every seat is cleared before clients are placed at their own Seat index. Fake rooms keep all
    /// seats empty. IsFilled tells LobbyView's refresh that this row is still in use.
    /// </summary>
    public void Fill(RoomState roomState)
    {
        RoomState = roomState;
        for (int i = 0; i < Players.Length; i++)
        {
            PopulateSeat(i, null);
        }
        BetAmount.text = GameSettings.Instance.GameValueToCoins(roomState.GameValue).ToString("#,###");
        TimeLimit.text = GameSettings.Instance.TimeLimitToString(roomState.TurnTime);
        if (!RoomState.IsFake)
        {
            for (int i = 0; i < roomState.Clients.Count; i++)
            {
                PopulateSeat(roomState.Clients[i].Seat, roomState.Clients[i]);
            }
        }
        IsFilled = true;
    }

    private void PopulateSeat(int index, GameClient client)
    {
        Players[index].Fill(client);
    }

    /// <summary>
    /// Raises ESeatJoined with the seat index and this room, so the listener can read RoomState.
    /// </summary>
    public void OnSeatClicked(int index)
    {
        ESeatJoined(index, this);
    }
}
