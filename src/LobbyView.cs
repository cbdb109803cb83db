/*
 * Lists rooms that are waiting for players at the chosen bet level, using a pool of row views that
 * is reused across refreshes. Rows refresh when MultiplayerMaster reports a lobby change, and then
 * about once a second while the view is active. If there are fewer than MinVisibleRooms real
 * rooms, fake rooms fill the gap. A seat click on a real room raises EJoinRoom; on a fake room it
 * raises ECreateGameFromFakeTable. Init must run before use, since it subscribes to lobby changes
 * and creates the pool.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using System.Collections;

public class LobbyView : BaseView, IBackButtonResponder
{
    public delegate void DJoinRoom(string roomName, int seatNum, GameData.GameValueType gameValue);
    public delegate void DLobbyCreateRoom(GameData.GameValueType gameValue, GameData.TurnTimeType turnTime, bool fromFakeTable);

    public int MaxVisibleRooms;
    public int MinVisibleRooms;
    public LobbyRoomView    RoomPrefab;
    public Transform        RoomContainer;

    public MultiplayerMaster MultiplayerMasterRef;
    public Toggle[] BettingLevelButtons;

    public ScrollRect CentralAreaScrollRect;
    public RectTransform GameValueButtons;

    public event DJoinRoom          EJoinRoom;
    public event MenuView.DMenuEvent EBackClicked;
    public event MenuView.DMenuEvent EGotoCreate;
    public event DLobbyCreateRoom   ECreateGameFromFakeTable; 

    /// <summary>
    /// The first roomsViewCount items are the active rows; the rest are inactive and kept for
    /// reuse.
    /// </summary>
    private List<LobbyRoomView>     _roomsPool;
    private int                     roomsViewCount;
    /// <summary>
    /// True while a WaitForRefreshTime coroutine is running, so at most one runs at a time.
    /// </summary>
    private bool                    _pendingRefresh;
    private float                   _pendingRefreshTime;
    private GameData.GameValueType  _roomsValue;

    public void Init()
    {
        GameValueButtons.gameObject.SetActive(GameSettings.Instance.ImplementsCoins);
        MultiplayerMasterRef.ELobbyChanged += UpdateRooms;
        // Relies on three toggles ordered Low, Mid, High. The coin amount goes into the second
        // Text under each toggle.
        BettingLevelButtons[0].GetComponentsInChildren<Text>()[1].text = GameSettings.Instance.GameValueToCoins(GameData.GameValueType.Low).ToString("#,###");
        BettingLevelButtons[1].GetComponentsInChildren<Text>()[1].text = GameSettings.Instance.GameValueToCoins(GameData.GameValueType.Mid).ToString("#,###");
        BettingLevelButtons[2].GetComponentsInChildren<Text>()[1].text = GameSettings.Instance.GameValueToCoins(GameData.GameValueType.High).ToString("#,###");
        _roomsPool = new List<LobbyRoomView>();
    }

    public override bool Activate()
    {
        bool activatedState = base.Activate();
        // The page view is sent only when the base activation succeeds.
        if (activatedState)
        {
            AnalyticsMaster.SendPageView(AnalyticsMaster.PageViewType.Lobby);
        }
        return activatedState;
    }

    private LobbyRoomView AddRoom()
    {
        // Allows up to MaxVisibleRooms rows; past that it returns null.
        if (roomsViewCount < MaxVisibleRooms)
        {
            roomsViewCount++;
            // Reuses the pooled row at the new count if there is one. New rows subscribe to
            // ESeatJoined once, when they are created.
            if (_roomsPool.Count < roomsViewCount)
            {
                LobbyRoomView newRoom = Instantiate(RoomPrefab);
                newRoom.BetAmountContainer.gameObject.SetActive(GameSettings.Instance.ImplementsCoins);
                newRoom.transform.SetParent(RoomContainer);
                newRoom.transform.localScale = Vector3.one;
                newRoom.ESeatJoined += SeatJoinedClicked;
                _roomsPool.Add(newRoom);
            }
            else
            {
                _roomsPool[roomsViewCount - 1].gameObject.SetActive(true);
            }
            return _roomsPool[roomsViewCount - 1];
        }
        Debug.Log("Can't add another room! (a maximum of " + MaxVisibleRooms + " rooms already exist)");
        return null;
    }

    /// <summary>
    /// Moves the row to the end of the pool and deactivates it, so the active rows stay a prefix.
    /// With pool [A,B,C,D] and count 3, RemoveRoom(1) gives [A,C,D,B] with count 2.
    /// </summary>
    private void RemoveRoom(int index)
    {
        _roomsPool.Add(_roomsPool[index]);
        _roomsPool.RemoveAt(index);
        _roomsPool[_roomsPool.Count - 1].gameObject.SetActive(false);
        roomsViewCount--;
    }

    internal void SetRoomLevel(GameData.GameValueType roomsValue, bool updateButtons = true)
    {
        _roomsValue = roomsValue;
        // SelectBettingLevel passes false, because the toggles have already changed there.
        if (updateButtons)
        {
            BettingLevelButtons[0].isOn = roomsValue == GameData.GameValueType.Low;
            BettingLevelButtons[1].isOn = roomsValue == GameData.GameValueType.Mid;
            BettingLevelButtons[2].isOn = roomsValue == GameData.GameValueType.High;
        }
        UpdateRooms();
    }

    private void UpdateRooms()
    {
        // Returning here also skips ScheduleRefresh, so the one-second refresh chain stops while
        // the view is inactive.
        if (!IsViewActive) return;
        // Clearing IsFilled marks every active row as stale until a room fills it again.
        for (int i = 0; i < roomsViewCount; i++)
        {
            _roomsPool[i].IsFilled = false;
        }
        List<RoomState> knownRooms = MultiplayerMasterRef.GetLobbyStatus(GameData.GameState.WaitingForPlayer, _roomsValue);

        var fakeRoomIndex = 0;
        while (knownRooms.Count < MinVisibleRooms)
        {
            // Names come from the list count, so each refresh makes the same fake names and they
            // match the same rows. Turn times alternate Short, Midium. With 1 real room and
            // MinVisibleRooms 3, FakeRoom1 (Short) and FakeRoom2 (Midium) are added.
            knownRooms.Add(new RoomState() { IsFake = true, Name = "FakeRoom" + knownRooms.Count, GameValue = _roomsValue, TurnTime = (fakeRoomIndex % 2 == 0) ? GameData.TurnTimeType.Short : GameData.TurnTimeType.Midium});
            fakeRoomIndex++;
        }

        for (int i = 0; i < knownRooms.Count; i++)
        {
            LobbyRoomView targetRoom = null;
            for (int j = 0; j < roomsViewCount; j++)
            {
                // Rooms are matched to rows by name, so a room keeps its row across refreshes.
                if (knownRooms[i].Name == _roomsPool[j].RoomState.Name)
                {
                    targetRoom = _roomsPool[j];
                    break;
                }
            }
            if (targetRoom == null)
            {
                targetRoom = AddRoom(); 
            }
            // Once the row limit is reached AddRoom returns null, and the room is not listed.
            if (targetRoom == null) continue;
            targetRoom.Fill(knownRooms[i]);
            // Rows are ordered the same way as the room list.
            targetRoom.transform.SetSiblingIndex(i);
        }
        ScheduleRefresh();
        // Goes backwards because RemoveRoom shifts later rows down, and a forward loop would skip
        // some.
        for (int i = roomsViewCount - 1; i >= 0; i--)
        {
            if (!_roomsPool[i].IsFilled)
            {
                RemoveRoom(i);
            }
        }
    }

    /// <summary>
    /// If a refresh is already pending, the deadline can only move earlier; no second coroutine
    /// starts.
    /// </summary>
    private void ScheduleRefresh()
    {
        float refreshInterval = 1.0f;
        if (!_pendingRefresh)
        {
            _pendingRefreshTime = Time.time + refreshInterval;
            StartCoroutine(WaitForRefreshTime());
        }
        else
        {
            _pendingRefreshTime = Mathf.Min(_pendingRefreshTime, Time.time + refreshInterval);
        }
    }

    /// <summary>
    /// Checks the deadline once per frame. The flag is cleared before UpdateRooms so that call can
    /// schedule the next refresh.
    /// </summary>
    private IEnumerator WaitForRefreshTime()
    {
        _pendingRefresh = true;
        while (Time.time < _pendingRefreshTime)
        {
            yield return null;
        }
        _pendingRefresh = false;
        UpdateRooms();
    }

    public void BackButtonClicked()
    {
        EBackClicked();
    }

    /// <summary>
    /// Fake rooms start a new game with their bet level and turn time. Real rooms are joined by
    /// name and seat at the current bet level.
    /// </summary>
    private void SeatJoinedClicked(int seatNumber, LobbyRoomView room)
    {
        if (room.RoomState.IsFake)
        {
            ECreateGameFromFakeTable(room.RoomState.GameValue, room.RoomState.TurnTime, true);
        }
        else
        {
            EJoinRoom(room.RoomState.Name, seatNumber, _roomsValue);
        }
    }

    public void CreateRoomClicked()
    {
        EGotoCreate();
        AnalyticsMaster.SendUINavigationEvent(AnalyticsMaster.UINavigationEventType.CreateFromLobby);
    }

    public void SelectBettingLevel(Toggle pressTarget)
    {
        // When the toggle passed in is off, the horizontal scroll animates back to 0 over 0.25
        // seconds.
        if (!pressTarget.isOn)
        {
            LeanTween.value(gameObject, x => CentralAreaScrollRect.horizontalNormalizedPosition = x, CentralAreaScrollRect.horizontalNormalizedPosition, 0f, 0.25f);
        }

        if (pressTarget == BettingLevelButtons[0])
        {
            SetRoomLevel(GameData.GameValueType.Low, false);
        }
        else if (pressTarget == BettingLevelButtons[1])
        {
            SetRoomLevel(GameData.GameValueType.Mid, false);
        }
        else if (pressTarget == BettingLevelButtons[2])
        {
            SetRoomLevel(GameData.GameValueType.High, false);
        }
    }
}
