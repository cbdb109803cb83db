/*
 * Drives a Photon client through the server connection, the lobby room search, and room creation
 * and joining, and relays game state and moves between room members. Two state machines run side
 * by side: OnlineState tracks the server link and raises EConnected or EDisconnected, while
 * _connectionState tracks a pending or completed room operation. The room coroutines start only
 * from the None room state, and apart from the single-player paths they wait for the lobby through
 * WaitForPhotonInLobby before calling Photon; Photon callbacks then advance or reset that state.
 * Init must run first, since it builds the shared RoomOptions. Game data travels as room custom
 * properties written by the master client, and moves travel as JSON over an RPC to the master.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using ExitGames.Client.Photon;
using PhotonHashtable = ExitGames.Client.Photon.Hashtable;

public class MultiplayerMaster : Photon.MonoBehaviour
{

    /// <summary>
    /// Server-link states: Connecting and the two Intentional states are stored without raising
    /// events, while Online and Offline drive the setter's notifications.
    /// </summary>
    public enum PhotonServerConnectionState
    {
        None, Offline, Connecting, Online, IntentionalDisconnecting, IntentionalOffline
    }

    /// <summary>
    /// Room-operation states held in _connectionState; RetryJoin and JoinPendingConfirmation are
    /// set only from Photon callbacks, and SeatAtFirstAvailablePlace polls for the outcome.
    /// </summary>
    public enum PhotonRoomConnectionState
    {
        None, Join, JoinPendingConfirmation, RetryJoin, Create, InRoom
    }

    public delegate void DClientEvent(string id, int seatNum, float playersBoardSizeRat, string playerName, string playersImageURL, int playersLevel);

    public event Action<bool, float> EBecameMaster;
    public event Action<bool> EDisconnected;
    public event Action EConnected;
    public event Action EGameDataChanged;
    public event Action EUnableToConnectToRoom;
    public event Action<bool> EReconnected;
    public event DClientEvent EPlayerConnected;
    public event Action<string> EPlayerDisconnected;
    public event Action ELobbyChanged;
    public event DMoveEvent EMoveMade;

    public delegate void DMoveEvent(MovesData moves);

    public LocalStorage     LocalStorageRef;
    public GameSettings     GameSettingsRef;

    private PhotonRoomConnectionState   _connectionState;
    /// <summary>
    /// True only for joins started by SeatAtFirstAvailablePlace; it makes RefuseConnection switch
    /// to RetryJoin instead of reporting failure.
    /// </summary>
    private bool                        _isFirstAvailableSearch;
    private RoomOptions                 _roomOptionsForNewRooms;
    private RoomOptions                 _roomOptionsForSingle;
    private float                       _clientsBoardSizeRat;
    /// <summary>
    /// Holds the last Online or Offline value that was set, starting at None; the setter compares
    /// against it so that repeated Online sets fire EConnected only once.
    /// </summary>
    private PhotonServerConnectionState _lastSolidOnlineState;
    private PhotonServerConnectionState _onlineState = PhotonServerConnectionState.Offline;

    public PhotonServerConnectionState OnlineState
    {
        get
        {
            return _onlineState;
        }
        // Only Online and Offline have side effects. Example: setting Offline, then Connecting,
        // then Online fires EDisconnected(true) first (the last solid state was None) and then
        // EConnected; a second Online in a row fires nothing, and an Offline set right after
        // another Offline passes false.
        set  
        {
            _onlineState = value;
            if (value == PhotonServerConnectionState.Online)
            {
                if (_lastSolidOnlineState != value)
                {
                    EConnected();
                }
                _lastSolidOnlineState = PhotonServerConnectionState.Online;
            }
            else if (value == PhotonServerConnectionState.Offline)
            {
                EDisconnected(_lastSolidOnlineState != value);
                _lastSolidOnlineState = PhotonServerConnectionState.Offline;
            }
        }
    }

    /// <summary>
    /// Must run before the room coroutines: it resets the room state and builds the two RoomOptions
    /// that they reuse.
    /// </summary>
    public void Init(float clientsBoardSizeRat)
    {
        _clientsBoardSizeRat = clientsBoardSizeRat;
        _connectionState = PhotonRoomConnectionState.None;
        _isFirstAvailableSearch = false;

        // The lobby-visible keys are state, value and time, followed by four keys per seat; with 2
        // seats the array has 3 + 2*4 = 11 slots.
        _roomOptionsForNewRooms = new RoomOptions()
        {
            IsVisible = true,
            MaxPlayers = (byte)GameDataManipulator.AVALIBLE_SEATS,
            CustomRoomPropertiesForLobby = new string[3 + GameDataManipulator.AVALIBLE_SEATS * 4]
        };

        _roomOptionsForNewRooms.CustomRoomPropertiesForLobby[0] = GAMEDATA_STATE_KEY;
        _roomOptionsForNewRooms.CustomRoomPropertiesForLobby[1] = GAMEDATA_VALUE_KEY;
        _roomOptionsForNewRooms.CustomRoomPropertiesForLobby[2] = GAMEDATA_TIME_KEY;

        // Seat i fills slots 3+4i to 3+4i+3. For example, seat 1 gets slots 7 to 10 with keys
        // "c.[1]n", "c.[1]u", "c.[1]s" and "c.[1]l", the same names that GetLobbyStatus reads
        // back.
        for (int i = 0; i < GameDataManipulator.AVALIBLE_SEATS; i++)
        {
            _roomOptionsForNewRooms.CustomRoomPropertiesForLobby[3 + (i * 4)] = GAMEDATA_CLIENT_PREFIX_KEY + i + GAMEDATA_CLIENT_NAME_KEY;
            _roomOptionsForNewRooms.CustomRoomPropertiesForLobby[3 + (i * 4) + 1] = GAMEDATA_CLIENT_PREFIX_KEY + i + GAMEDATA_CLIENT_IMAGE_KEY;
            _roomOptionsForNewRooms.CustomRoomPropertiesForLobby[3 + (i * 4) + 2] = GAMEDATA_CLIENT_PREFIX_KEY + i + GAMEDATA_CLIENT_SEAT_KEY;
            _roomOptionsForNewRooms.CustomRoomPropertiesForLobby[3 + (i * 4) + 3] = GAMEDATA_CLIENT_PREFIX_KEY + i + GAMEDATA_CLIENT_LEVEL_KEY;
        }
        // Single-player rooms are hidden from the lobby and hold one player.
        _roomOptionsForSingle = new RoomOptions()
        {
            IsVisible = false,
            MaxPlayers = 1
        };
    }
    /// <summary>
    /// Does nothing unless the client is offline, whether intended or not. It waits for any old
    /// connection to end and then re-checks the state, because the state may change during the
    /// wait. On reaching the lobby it publishes this client's ID, seat 0 and board ratio as player
    /// properties, which OnPhotonPlayerConnected reads on the master.
    /// </summary>
    public IEnumerator GoOnline()
    {
        if (OnlineState != PhotonServerConnectionState.Offline &&
            OnlineState != PhotonServerConnectionState.IntentionalOffline)
        {
            yield break;
        }
        PhotonNetwork.offlineMode = false;
        yield return StartCoroutine(WaitForPhotonDisconnected());
        if (OnlineState != PhotonServerConnectionState.Offline &&
            OnlineState != PhotonServerConnectionState.IntentionalOffline)
        {
            yield break;
        }
        PhotonNetwork.ConnectUsingSettings(GameSettingsRef.PhotonVersion);
        // Setting Connecting before the wait keeps WaitForPhotonInLobby from reading the
        // still-Offline state as an unexpected drop and returning at once.
        OnlineState = PhotonServerConnectionState.Connecting;
        // Passing true selects PhotonConnectionTimeout rather than PhotonEnterLobbyTimeout.
        yield return StartCoroutine(WaitForPhotonInLobby(true));
        if (OnlineState == PhotonServerConnectionState.Online)
        {
            PhotonHashtable ht = new PhotonHashtable();
            ht[PLAYER_ID_KEY] = GetPlayerID();
            ht[PLAYER_SEAT_KEY] = 0;
            ht[PLAYER_BOARD_RATIO_KEY] = _clientsBoardSizeRat;
            PhotonNetwork.player.SetCustomProperties(ht);
        }
    }
    /// <summary>
    /// Marks the disconnect as intended before calling Disconnect, so OnDisconnectedFromPhoton
    /// leaves both states alone; afterwards it switches Photon to offline mode.
    /// </summary>
    private IEnumerator GoIntentionalOffline()
    {
        OnlineState = PhotonServerConnectionState.IntentionalDisconnecting;
        PhotonNetwork.Disconnect();
        yield return WaitForPhotonDisconnected();
        OnlineState = PhotonServerConnectionState.IntentionalOffline;
        PhotonNetwork.offlineMode = true;
    }
    /// <summary>
    /// Disconnects without changing OnlineState, so OnDisconnectedFromPhoton treats it as an
    /// unexpected drop and marks the client Offline, unless an intentional offline is already under
    /// way.
    /// </summary>
    internal void FocusDisconnect()
    {
        PhotonNetwork.Disconnect();
    }

    private IEnumerator WaitForPhotonInLobby(bool fromCompleteDisconnection = false)
    {
        /* Important!!
         * When you make a 'Join' Or 'create' room request, you must make certain the client is 
         * 'InLobby'. It is not enought to check if the client is in the photon server, or if he
         * is in a lobby.
         * Exemple: 
         * you JoinRoom calls OnJoinRoomFailed, but OnPhotonPlayerDisconnected is called afterward!!
         * So you might look Online when you are not.
         */
        float startTime = Time.time;
        // Polls once per frame. It returns early, leaving OnlineState as it is, when the link is
        // intentionally going or gone or has dropped to Offline, so callers must check for Online
        // afterwards.
        while (!PhotonNetwork.insideLobby)
        {
            if (OnlineState == PhotonServerConnectionState.IntentionalOffline ||
                OnlineState == PhotonServerConnectionState.IntentionalDisconnecting)
            {
                yield break;
            }
            if (OnlineState == PhotonServerConnectionState.Offline) // Unexpected Offline (not caused by the code)
            {
                yield break;
            }
            // Reaching this point indicates an unplaned TimeOut.
            if (Time.time - startTime > (fromCompleteDisconnection ? GameSettingsRef.PhotonConnectionTimeout : GameSettingsRef.PhotonEnterLobbyTimeout))
            {
                // On timeout the client is forced Offline, which raises EDisconnected, and the
                // coroutine waits until Photon reports Disconnected before it returns.
                if (OnlineState != PhotonServerConnectionState.IntentionalOffline &&
                    OnlineState != PhotonServerConnectionState.IntentionalDisconnecting)
                {
                    OnlineState = PhotonServerConnectionState.Offline;
                    PhotonNetwork.Disconnect();
                }
                yield return StartCoroutine(WaitForPhotonDisconnected());
                yield break;
            }
            yield return null;
        }
        // Reached only when insideLobby has become true.
        OnlineState = PhotonServerConnectionState.Online;
    }

    /// <summary>
    /// Polls each frame until Photon's connection state is Disconnected; it has no timeout.
    /// </summary>
    private IEnumerator WaitForPhotonDisconnected()
    {
        while (PhotonNetwork.connectionState != ConnectionState.Disconnected)
        {
            yield return null;
        }
    }

    /// <summary>
    /// The prefix plus this device's stored unique identifier. GoOnline publishes it as the ID
    /// player property, and OnPhotonCustomRoomPropertiesChanged looks for it among the GameData
    /// client IDs.
    /// </summary>
    internal string GetPlayerID()
    {
        return PLAYER_NAME_PREFIX + LocalStorage.UniqueIdentifier;
    }

    internal float GetBoardSizeRat()
    {
        return _clientsBoardSizeRat;
    }

    /// <summary>
    /// Photon's synchronized server time, in seconds.
    /// </summary>
    internal double GetServerTime()
    {
        return PhotonNetwork.time;
    }

    /// <summary>
    /// Starts only from the None room state. Each pass waits for the lobby and searches for a
    /// waiting room by value. When no room is found it creates one; otherwise it joins the first
    /// match and waits for the outcome, and a RetryJoin outcome uses up one of RetryFindRoomCount
    /// attempts. If RetryFindRoomCount is 0 or less, nothing is attempted.
    /// </summary>
    public IEnumerator SeatAtFirstAvailablePlace(GameData.GameValueType preferredValue, PlayerData player)
    {
        if (_connectionState != PhotonRoomConnectionState.None)
        {
            yield break;
        }

        int retryCount = GameSettingsRef.RetryFindRoomCount;
        while (retryCount > 0)
        {
            yield return StartCoroutine(WaitForPhotonInLobby(false));
            if (OnlineState != PhotonServerConnectionState.Online)
            {
                yield break;
            }

            _connectionState = PhotonRoomConnectionState.Join;
            _isFirstAvailableSearch = true;
            List<RoomState> rooms;
            // The value order is the preferred value first, then down from High through Mid and
            // Low, ending with a query for None. Example: preferred Mid searches Mid, Low, None;
            // preferred Low searches Low, None.
            GameData.GameValueType currentValue = GameData.GameValueType.None;
            do
            {
                if (currentValue == GameData.GameValueType.None)
                {
                    currentValue = preferredValue;
                }
                else if (currentValue == GameData.GameValueType.High)
                {
                    currentValue = GameData.GameValueType.Mid;
                }
                else if (currentValue == GameData.GameValueType.Mid)
                {
                    currentValue = GameData.GameValueType.Low;
                }
                else
                {
                    currentValue = GameData.GameValueType.None;
                }
                rooms = GetLobbyStatus(GameData.GameState.WaitingForPlayer, currentValue);
            } while (rooms.Count == 0 && currentValue != GameData.GameValueType.None);
            // Loop EXCLUSIVE, could return 0
            if (rooms.Count == 0) // No Empty rooms found! Proceed to creation process...
            {
                retryCount = 0; // End 'while'
                _connectionState = PhotonRoomConnectionState.None;
                // _connectionState was reset to None above because CreateEmptyGame refuses to
                // start from any other state.
                yield return StartCoroutine(CreateEmptyGame(preferredValue, GameData.TurnTimeType.Short));
            }
            else
            {
                PhotonHashtable ht = CreateUpdatedPlayerProperties(player); // Parse them will happen when compleating join operation
                // An automatic join sends seat 0; JoinGame sends the chosen seat instead.
                ht[PLAYER_SEAT_KEY] = 0;
                PhotonNetwork.player.SetCustomProperties(ht);

                PhotonNetwork.JoinRoom(rooms[0].Name);

                // JoinPendingConfirmation keeps this loop waiting until
                // OnPhotonCustomRoomPropertiesChanged confirms the seat (InRoom) or refuses it
                // (RetryJoin); a disconnect or a LeaveRoom call returns None.
                while (_connectionState != PhotonRoomConnectionState.InRoom &&
                       _connectionState != PhotonRoomConnectionState.RetryJoin &&
                       _connectionState != PhotonRoomConnectionState.None)
                {
                    yield return null;
                }
                if (_connectionState != PhotonRoomConnectionState.RetryJoin) // In the room, or the join dropped (disconnect, left)
                {
                    retryCount = 0;
                }
                else
                {
                    retryCount--;
                }
            }
        }
        if (_connectionState == PhotonRoomConnectionState.RetryJoin) // Failed to join and could not find any room
        {
            yield return StartCoroutine(WaitForPhotonInLobby(false));
            if (OnlineState != PhotonServerConnectionState.Online)
            {
                yield break;
            }

            // Cleared to None so that CreateEmptyGame accepts the request.
            _connectionState = PhotonRoomConnectionState.None;
            yield return StartCoroutine(CreateEmptyGame(preferredValue, GameData.TurnTimeType.Short));
        }
    }

    /// <summary>
    /// Waits for the lobby, then, only from the None state, marks Create and sets the room's
    /// initial properties as enum names, which GetLobbyStatus later parses back with Enum.Parse.
    /// The WaitingForPlayer state makes the room show up in SeatAtFirstAvailablePlace searches.
    /// </summary>
    internal IEnumerator CreateEmptyGame(GameData.GameValueType gameValue, GameData.TurnTimeType gameTime)
    {
        yield return StartCoroutine(WaitForPhotonInLobby(false));
        if (OnlineState != PhotonServerConnectionState.Online)
        {
            yield break;
        }
        if (_connectionState != PhotonRoomConnectionState.None)
        {
            yield break; 
        }
        _connectionState = PhotonRoomConnectionState.Create;
        // The options object is shared, so each creation replaces the properties left by the one
        // before.
        _roomOptionsForNewRooms.CustomRoomProperties = new PhotonHashtable();
        _roomOptionsForNewRooms.CustomRoomProperties[GAMEDATA_VALUE_KEY] = Enum.GetName(gameValue.GetType(), gameValue);
        _roomOptionsForNewRooms.CustomRoomProperties[GAMEDATA_TIME_KEY] = Enum.GetName(gameTime.GetType(), gameTime);
        _roomOptionsForNewRooms.CustomRoomProperties[GAMEDATA_STATE_KEY] = Enum.GetName(typeof(GameData.GameState), GameData.GameState.WaitingForPlayer);

        // The room name is the prefix, this device's identifier and a random non-negative int,
        // which makes clashes between rooms made by this device unlikely.
        PhotonNetwork.CreateRoom(ROOM_NAME_PREFIX + LocalStorage.UniqueIdentifier + UnityEngine.Random.Range(0, int.MaxValue), _roomOptionsForNewRooms, null);
    }

    /// <summary>
    /// Sets Create before going offline so that OnJoinedRoom accepts the join that follows the
    /// local CreateRoom; GoIntentionalOffline turns on Photon's offline mode first.
    /// </summary>
    internal IEnumerator StartSinglePlayerGame()
    {
        if (_connectionState != PhotonRoomConnectionState.None)
        {
            yield break;
        }
        _connectionState = PhotonRoomConnectionState.Create;
        yield return StartCoroutine(GoIntentionalOffline());
        print("create room");
        PhotonNetwork.CreateRoom(ROOM_NAME_PREFIX + LocalStorage.UniqueIdentifier + UnityEngine.Random.Range(0, int.MaxValue), _roomOptionsForSingle, null);
    }

    /// <summary>
    /// Returns to the room named in LocalStorageRef.SavedRoomName. A saved multiplayer game is
    /// rejoined if an Ongoing room with that name is listed. Otherwise it is recreated under the
    /// same name when allowDeadGameReconnection is true. A single-player game is recreated offline.
    /// EReconnected reports whether a join or a create was issued.
    /// </summary>
    internal IEnumerator ReenterRoom(bool allowDeadGameReconnection)
    {
        string roomName = LocalStorageRef.SavedRoomName;
        if (_connectionState != PhotonRoomConnectionState.None)
        {
            yield break;
        }

        _connectionState = PhotonRoomConnectionState.Join;
        _isFirstAvailableSearch = false;
        if (LocalStorageRef.SavedGameData != null && LocalStorageRef.SavedGameData.IsMultiplayer)
        {
            yield return StartCoroutine(WaitForPhotonInLobby(false));
            if (OnlineState != PhotonServerConnectionState.Online)
            {
                yield break;
            }

            // With no value filter, GetLobbyStatus returns Ongoing rooms of every value.
            List<RoomState> rooms = GetLobbyStatus(GameData.GameState.Ongoing);
            if (rooms.Count != 0) // Find out if the room is still online...
            {
                for (int i = 0; i < rooms.Count; i++)
                {
                    if (rooms[i].Name == roomName && rooms[i].State == GameData.GameState.Ongoing)
                    {
                        EReconnected(true);
                        PhotonNetwork.JoinRoom(roomName);
                        yield break;
                    }
                }
            }
            if (allowDeadGameReconnection)
            {
                // The recreated room starts with only the state key, set to Ongoing, so it is
                // listed as a running game and not as a waiting room for
                // SeatAtFirstAvailablePlace.
                _roomOptionsForNewRooms.CustomRoomProperties = new PhotonHashtable();
                _roomOptionsForNewRooms.CustomRoomProperties[GAMEDATA_STATE_KEY] = Enum.GetName(typeof(GameData.GameState), GameData.GameState.Ongoing);
                
                EReconnected(true);
                PhotonNetwork.CreateRoom(roomName, _roomOptionsForNewRooms, null);
            }
            else
            {
                // Cleared so that other room operations can start again.
                _connectionState = PhotonRoomConnectionState.None;
                EReconnected(false);
            }
        }
        else // Single player
        {
            yield return StartCoroutine(GoIntentionalOffline());
            EReconnected(true);
            PhotonNetwork.CreateRoom(roomName, _roomOptionsForSingle, null);
        }
    }

    /// <summary>
    /// Waits for the lobby, then, only from None, publishes this player's name, image, level and
    /// requested seat before joining; the master receives them through OnPhotonPlayerConnected.
    /// Because _isFirstAvailableSearch is false, a refusal is reported through
    /// EUnableToConnectToRoom.
    /// </summary>
    internal IEnumerator JoinGame(string roomName, int seatNum, PlayerData player)
    {
        yield return StartCoroutine(WaitForPhotonInLobby(false));
        if (OnlineState != PhotonServerConnectionState.Online)
        {
            yield break;
        }
        if (_connectionState != PhotonRoomConnectionState.None)
        {
            yield break;
        }
        _connectionState = PhotonRoomConnectionState.Join;
        _isFirstAvailableSearch = false;

        PhotonHashtable ht = CreateUpdatedPlayerProperties(player); // Parse them will happen when compleating join operation
        ht[PLAYER_SEAT_KEY] = seatNum;
        PhotonNetwork.player.SetCustomProperties(ht);

        PhotonNetwork.JoinRoom(roomName);
    }

    /// <summary>
    /// The level is the XP-derived level rounded down to an int, matching the int cast in
    /// OnPhotonPlayerConnected.
    /// </summary>
    private PhotonHashtable CreateUpdatedPlayerProperties(PlayerData player)
    {
        return new PhotonHashtable()
        {
            { PLAYER_CLIENT_NAME_KEY, player.FullName },
            { PLAYER_CLIENT_IMAGE_KEY, player.ImageUrl },
            { PLAYER_CLIENT_LEVEL_KEY, Mathf.FloorToInt(XPToLevelConverter.GetLevelFromXP(player.XP)) }
        };
    }

    internal int MaxPlayers
    {
        get
        {
            return PhotonNetwork.room.maxPlayers;
        }
        set
        {
            PhotonNetwork.room.maxPlayers = value;
        }
    }

    /// <summary>
    /// Builds RoomState entries from the cached lobby list. A room is kept only if its state
    /// matches, it is still listed, it allows at most AVALIBLE_SEATS players and someone is in it.
    /// Any missing or unparsable property throws, and the room is skipped after its message is
    /// printed.
    /// </summary>
    internal List<RoomState> GetLobbyStatus(GameData.GameState filteredState, GameData.GameValueType filterGameValue = GameData.GameValueType.None)
    {
        List<RoomState> rooms = new List<RoomState>();
        RoomInfo[] photonRooms = PhotonNetwork.GetRoomList();
        if (photonRooms.Length > 0)
        {
            for (int i = 0; i < photonRooms.Length; i++)
            {
                RoomState room = new RoomState();
                try
                {
                    room.Name = photonRooms[i].name;
                    room.State = (GameData.GameState)Enum.Parse(typeof(GameData.GameState), (string)photonRooms[i].customProperties[GAMEDATA_STATE_KEY]);
                    room.GameValue = (GameData.GameValueType)Enum.Parse(typeof(GameData.GameValueType), (string)photonRooms[i].customProperties[GAMEDATA_VALUE_KEY]);
                    room.TurnTime = (GameData.TurnTimeType)Enum.Parse(typeof(GameData.TurnTimeType), (string)photonRooms[i].customProperties[GAMEDATA_TIME_KEY]);

                    bool illegal = photonRooms[i].removedFromList ||
                        photonRooms[i].maxPlayers > GameDataManipulator.AVALIBLE_SEATS || 
                        photonRooms[i].playerCount == 0;
                    if (room.State == filteredState && !illegal)
                    {
                        // Example: WaitingForPlayer with filterGameValue Mid keeps only Mid rooms,
                        // while Ongoing keeps rooms of every value.
                        if (filteredState == GameData.GameState.Ongoing || filterGameValue == room.GameValue)
                        {
                            for (int j = 0; j < GameDataManipulator.AVALIBLE_SEATS; j++)
                            {
                                // Seats without a name key are skipped, so Clients holds only the
                                // published seats in seat-index order; a seat or level of another
                                // type throws and drops the whole room.
                                if (photonRooms[i].customProperties.ContainsKey(GAMEDATA_CLIENT_PREFIX_KEY + j + GAMEDATA_CLIENT_NAME_KEY)) // Then it's a new room type
                                {
                                    room.Clients.Add(new GameClient());
                                    room.Clients[room.Clients.Count - 1].PlayersName = (string)photonRooms[i].customProperties[GAMEDATA_CLIENT_PREFIX_KEY + j + GAMEDATA_CLIENT_NAME_KEY];
                                    room.Clients[room.Clients.Count - 1].PlayersImageURL = (string)photonRooms[i].customProperties[GAMEDATA_CLIENT_PREFIX_KEY + j + GAMEDATA_CLIENT_IMAGE_KEY];
                                    room.Clients[room.Clients.Count - 1].Seat = (int)photonRooms[i].customProperties[GAMEDATA_CLIENT_PREFIX_KEY + j + GAMEDATA_CLIENT_SEAT_KEY];
                                    room.Clients[room.Clients.Count - 1].PlayersLevel = (int)photonRooms[i].customProperties[GAMEDATA_CLIENT_PREFIX_KEY + j + GAMEDATA_CLIENT_LEVEL_KEY];
                                }
                            }
                            rooms.Add(room);
                        }
                    }
                }
                catch (Exception e)
                {
                    print(e.Message);
                    // Skip corrupted room
                }
            }
        }
        return rooms;
    }

    /// <summary>
    /// Clears the room state before leaving, so a later OnJoinedRoom without a new request is
    /// rejected; a direct call also ends SeatAtFirstAvailablePlace's wait without a retry.
    /// </summary>
    internal void LeaveRoom()
    {
        _connectionState = PhotonRoomConnectionState.None;
        PhotonNetwork.LeaveRoom();
    }

    /// <summary>
    /// Closes the connection of every listed player whose ID property equals id.
    /// </summary>
    internal void KickClient(string id)
    {
        for (int i = 0; i < PhotonNetwork.playerList.Length; i++)
        {
            if ((string)PhotonNetwork.playerList[i].customProperties[PLAYER_ID_KEY] == id)
            {
                PhotonNetwork.CloseConnection(PhotonNetwork.playerList[i]);
            }
        }
    }

    // Move flow functions:
    internal void TransmitMoveToMaster(MovesData movesData)
    {
        // Sent only to the master client, as a JSON string; MakeMove runs there.
        PhotonNetwork.RPC(photonView, "MakeMove", PhotonTargets.MasterClient, false, JsonUtility.ToJson(movesData));
    }

    /// <summary>
    /// Runs on the master client when TransmitMoveToMaster is called; the JSON is turned back into
    /// MovesData for EMoveMade listeners.
    /// </summary>
    [PunRPC]
    internal void MakeMove(string movesDataStr)
    {
        EMoveMade(JsonUtility.FromJson<MovesData>(movesDataStr));
    }


    /// <summary>
    /// Photon callback after joining or creating a room. A join with no pending request is left at
    /// once. The room name is saved for ReenterRoom. The master is in the room immediately and
    /// receives the saved timer data, while other clients wait until the master's room properties
    /// list them.
    /// </summary>
    private void OnJoinedRoom()
    {
        if (_connectionState == PhotonRoomConnectionState.None)
        {
            LeaveRoom(); // Unexpected Join (shouldn't happen)
        }
        else
        {
            LocalStorageRef.SavedRoomName = PhotonNetwork.room.name;

            if (PhotonNetwork.isMasterClient)
            { 
                _connectionState = PhotonRoomConnectionState.InRoom; // Additional customProperties will be obtained by OnCreatedRoom
                EBecameMaster(false, LocalStorageRef.TimersDataOnQuit);
            }
            else
            {
                _connectionState = PhotonRoomConnectionState.JoinPendingConfirmation;
            }
        }
    }

    /// <summary>
    /// Fires only on the client that became master; true and -1 set a takeover apart from the first
    /// join handled in OnJoinedRoom.
    /// </summary>
    private void OnMasterClientSwitched(PhotonPlayer newMasterClient)
    {
        if (PhotonNetwork.isMasterClient)
        {
            EBecameMaster(true, -1f);
        }
    }

    /// <summary>
    /// Clears the saved room name that ReenterRoom reads, then refuses the connection.
    /// </summary>
    private void OnPhotonJoinRoomFailed(object[] codeAndMsg)
    {
        LocalStorageRef.SavedRoomName = null;
        RefuseConnection();
    }

    /// <summary>
    /// LeaveRoom resets the state to None first. During an automatic search the state is then set
    /// to RetryJoin, which SeatAtFirstAvailablePlace is polling for; otherwise
    /// EUnableToConnectToRoom fires and the state stays None.
    /// </summary>
    private void RefuseConnection()
    {
        LeaveRoom();
        if (_isFirstAvailableSearch)
        {
            _connectionState = PhotonRoomConnectionState.RetryJoin;
        }
        else
        {
            EUnableToConnectToRoom();
            _connectionState = PhotonRoomConnectionState.None;
        }
    }

    /// <summary>
    /// Ignores disconnects started by GoIntentionalOffline. For any other drop the room state is
    /// reset, which ends SeatAtFirstAvailablePlace's wait, and setting Offline raises
    /// EDisconnected.
    /// </summary>
    private void OnDisconnectedFromPhoton()
    {
        if (OnlineState != PhotonServerConnectionState.IntentionalOffline &&
            OnlineState != PhotonServerConnectionState.IntentionalDisconnecting)
        {
            _connectionState = PhotonRoomConnectionState.None;
            OnlineState = PhotonServerConnectionState.Offline;
        }
    }

    /// <summary>
    /// Only the master reports joins. ID, seat and board ratio are required casts, set by GoOnline
    /// and the join paths; name, image and level fall back to an empty string or 0 when the player
    /// never published them.
    /// </summary>
    private void OnPhotonPlayerConnected(PhotonPlayer newPlayer)
    {
        if (PhotonNetwork.isMasterClient)
        {   
            EPlayerConnected((string)newPlayer.customProperties[PLAYER_ID_KEY],
                             (int)   newPlayer.customProperties[PLAYER_SEAT_KEY],
                             (float) newPlayer.customProperties[PLAYER_BOARD_RATIO_KEY],
                             newPlayer.customProperties.ContainsKey(PLAYER_CLIENT_NAME_KEY) ? (string)newPlayer.customProperties[PLAYER_CLIENT_NAME_KEY] : string.Empty,
                             newPlayer.customProperties.ContainsKey(PLAYER_CLIENT_IMAGE_KEY) ? (string)newPlayer.customProperties[PLAYER_CLIENT_IMAGE_KEY] : string.Empty,
                             newPlayer.customProperties.ContainsKey(PLAYER_CLIENT_LEVEL_KEY) ? (int)newPlayer.customProperties[PLAYER_CLIENT_LEVEL_KEY] : 0);
        }
    }

    /// <summary>
    /// Master only; it relies on the leaving player's ID property.
    /// </summary>
    private void OnPhotonPlayerDisconnected(PhotonPlayer disconnectedPlayer)
    {
        if (PhotonNetwork.isMasterClient)
        {
            EPlayerDisconnected((string)disconnectedPlayer.customProperties[PLAYER_ID_KEY]);
        }
    }

    /// <summary>
    /// While a join awaits confirmation, the room's GameData is rebuilt and searched for this
    /// client's ID: if it is found the client is InRoom, and if not the join is refused.
    /// EGameDataChanged is raised only while InRoom, so changes seen before confirmation or during
    /// a refusal are not passed on.
    /// </summary>
    private void OnPhotonCustomRoomPropertiesChanged(PhotonHashtable propertiesThatChanged)
    {
        bool isInLegalState = true;
        if (_connectionState == PhotonRoomConnectionState.JoinPendingConfirmation)
        {
            GameData gameData = GetRoomGameData();
            bool connectivityConfirmed = false;

            for (int i = 0; i < gameData.Clients.Count; i++)
            {
                if (gameData.Clients[i].ID == GetPlayerID())
                {
                    connectivityConfirmed = true;
                }
            }
            if (connectivityConfirmed)
            {
                _connectionState = PhotonRoomConnectionState.InRoom;
            }
            else
            {
                isInLegalState = false;
                RefuseConnection(); // Play hard to get.
            }
        }
        if (isInLegalState)
        {
            if (_connectionState != PhotonRoomConnectionState.InRoom)
            {
                return;
            }
            EGameDataChanged();
        }
    }

    private void OnReceivedRoomListUpdate()
    {
        ELobbyChanged();
    }

    /// <summary>
    /// Only the master writes game data. SerializerHelper is reset before serializing, as
    /// GetRoomGameData does before deserializing. Each serialized key becomes a room property,
    /// which other clients see through OnPhotonCustomRoomPropertiesChanged.
    /// </summary>
    internal void UpdateGameDataInRoom(GameData gameData)
    {
        if (!PhotonNetwork.isMasterClient)
        {
            return;
        }

        PhotonHashtable ht = new PhotonHashtable();

        Dictionary<string, object> dic = new Dictionary<string, object>();
        SerializerHelper.Reset();
        gameData.Serialize(ref dic);

        foreach (KeyValuePair<string, object> pair in dic)
        {
            ht.Add(pair.Key, pair.Value);
        }
        PhotonNetwork.room.SetCustomProperties(ht);
    }

    /// <summary>
    /// Parses the enum name written by CreateEmptyGame; it throws if the key is missing or holds an
    /// unknown name.
    /// </summary>
    public GameData.GameValueType GetRoomValue()
    {
        return (GameData.GameValueType)Enum.Parse(typeof(GameData.GameValueType), (string)PhotonNetwork.room.customProperties[GAMEDATA_VALUE_KEY]);
    }

    public GameData.TurnTimeType GetRoomTurnTime()
    {
        return (GameData.TurnTimeType)Enum.Parse(typeof(GameData.TurnTimeType), (string)PhotonNetwork.room.customProperties[GAMEDATA_TIME_KEY]);
    }

    /// <summary>
    /// Returns null when the room has fewer than 4 custom properties. Otherwise it copies them into
    /// a string-keyed dictionary and deserializes a fresh GameData after resetting
    /// SerializerHelper.
    /// </summary>
    public GameData GetRoomGameData()
    {
        if (PhotonNetwork.room.customProperties.Count < 4)
        {
            return null;
        }
        Dictionary<string, object> dictionary = new Dictionary<string, object>();
        foreach (DictionaryEntry entry in PhotonNetwork.room.customProperties)
        {
            dictionary[(string)entry.Key] = entry.Value;
        }

        GameData gameData = new GameData();
        SerializerHelper.Reset();
        gameData.Deserialize(dictionary);

        return gameData;
    }

    /// <summary>
    /// Prefixes for player IDs and room names.
    /// </summary>
    private const string PLAYER_NAME_PREFIX = "PL_";
    private const string ROOM_NAME_PREFIX   = "RO_";

    // Keys are in server
    // Player properties
    private const string PLAYER_ID_KEY              = "ID";
    /// <summary>
    /// The seat key "s" has the same text as GAMEDATA_STATE_KEY, but one lives in player properties
    /// and the other in room properties.
    /// </summary>
    private const string PLAYER_SEAT_KEY            = "s";
    private const string PLAYER_BOARD_RATIO_KEY     = "r";
    private const string PLAYER_CLIENT_NAME_KEY     = "n";
    private const string PLAYER_CLIENT_IMAGE_KEY    = "u";
    private const string PLAYER_CLIENT_LEVEL_KEY    = "l";

    // GameData properties
    private const string GAMEDATA_STATE_KEY         = "s";
    private const string GAMEDATA_VALUE_KEY         = "v";
    private const string GAMEDATA_TIME_KEY          = "t";
    /// <summary>
    /// Per-seat lobby keys are built as prefix + seat index + suffix, for example "c.[0]n" for seat
    /// 0's name.
    /// </summary>
    private const string GAMEDATA_CLIENT_PREFIX_KEY = "c.[";
    private const string GAMEDATA_CLIENT_NAME_KEY   = "]n";
    private const string GAMEDATA_CLIENT_IMAGE_KEY  = "]u";
    private const string GAMEDATA_CLIENT_SEAT_KEY   = "]s";
    private const string GAMEDATA_CLIENT_LEVEL_KEY  = "]l";

}
