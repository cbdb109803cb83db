// Stand-in for Photon PUN's PhotonNetwork (the client) and the Photon cloud (the server): a plain
// in-process client/server. Requests are answered a few frames later by a hidden MonoBehaviour, and
// PUN's callbacks are delivered by name to the scene's MonoBehaviours (UnityEngine.Engine.SendMessageToAll).
// Test/host switches: PhotonNetwork.NetworkAvailable (cut / restore the connection) and
// PhotonNetwork.Server (the server's rooms: AddRoom as "another player", FindRoom, Clear).
using System;
using System.Collections.Generic;
using UnityEngine;
using ExitGames.Client.Photon;

public enum ConnectionState
{
    Disconnected,
    Connecting,
    Connected,
    Disconnecting
}

public enum ClientState
{
    Disconnected,
    ConnectingToMasterserver,
    ConnectedToMaster,
    JoinedLobby,
    Joining,
    Joined,
    Leaving,
    Disconnecting
}

// The in-process game server: the list of open rooms.
public class PhotonServer
{
    private readonly List<Room> rooms = new List<Room>();

    public Room FindRoom(string name)
    {
        return rooms.Find(r => r.name == name);
    }

    // Test/host: a room made by another player, with `playerCount` players in it (the first is its
    // master client). Joining it is refused if it is full or closed; a room with no players is
    // not kept (Photon drops empty rooms), so joining that name fails.
    public Room AddRoom(string name, Hashtable customProperties, string[] lobbyKeys, int maxPlayers, int playerCount)
    {
        if (FindRoom(name) != null)
            throw new ArgumentException("a room named " + name + " exists already");
        Room room = new Room(name, new RoomOptions
        {
            MaxPlayers = (byte)maxPlayers,
            CustomRoomPropertiesForLobby = lobbyKeys,
            CustomRoomProperties = customProperties
        }, true);
        for (int i = 0; i < playerCount; i++)
            room.Enter(new PhotonPlayer(false));
        if (playerCount > 0)
            rooms.Add(room);
        ListChanged();
        return room;
    }

    // Test/host: forget every room (the local client is taken out of its room first).
    public void Clear()
    {
        foreach (Room r in rooms.ToArray())
            foreach (PhotonPlayer p in r.Players)
                if (p.isLocal)
                    PhotonNetwork.LoseConnection();
        rooms.Clear();
        ListChanged();
    }

    internal void Add(Room room)
    {
        rooms.Add(room);
        ListChanged();
    }

    internal void Remove(Room room)
    {
        if (rooms.Remove(room))
            ListChanged();
    }

    // Clients in the lobby get OnReceivedRoomListUpdate next frame (at most once a frame).
    internal void ListChanged()
    {
        PhotonNetwork.RoomListChanged();
    }

    internal RoomInfo[] List()
    {
        List<RoomInfo> list = new List<RoomInfo>();
        foreach (Room r in rooms)
            if (r.visible && r.playerCount > 0)
                list.Add(r.Snapshot());
        return list.ToArray();
    }
}

public static class PhotonNetwork
{
    // Hidden frame-loop hook: runs the client's pending work when it falls due.
    private class Driver : UnityEngine.MonoBehaviour
    {
        private void Update()
        {
            PhotonNetwork.Tick();
        }
    }

    private class Pending
    {
        public int frame;
        public int epoch;
        public Action action;
    }

    public static readonly PhotonServer Server = new PhotonServer();

    private const int ConnectFrames = 3;    // connect -> master server -> lobby
    private const int RequestFrames = 2;    // create / join / leave

    private static ClientState state = ClientState.Disconnected;
    private static bool offline;
    private static bool networkAvailable = true;
    private static Room currentRoom;
    private static PhotonPlayer localPlayer = new PhotonPlayer(true);
    private static Driver driver;
    private static int frame;
    private static int epoch;                // bumped on every disconnect; answers to older requests are dropped
    private static bool listUpdateQueued;
    private static readonly List<Pending> pending = new List<Pending>();
    private static float lastTime;
    private static double timeOffset;

    // ---- test / host switch ----

    // Cutting it drops the connection (the local player leaves its room on the server, and the
    // scene gets OnDisconnectedFromPhoton next frame); while cut, ConnectUsingSettings fails after a
    // few frames and the client stays disconnected. Restoring it lets the next connect succeed.
    // Offline mode does not depend on it.
    public static bool NetworkAvailable
    {
        get { return networkAvailable; }
        set
        {
            networkAvailable = value;
            if (!value && !offline && state != ClientState.Disconnected)
                LoseConnection();
        }
    }

    // ---- state ----

    public static ConnectionState connectionState
    {
        get
        {
            CheckReset();
            if (offline)
                return ConnectionState.Connected;
            switch (state)
            {
                case ClientState.Disconnected: return ConnectionState.Disconnected;
                case ClientState.ConnectingToMasterserver: return ConnectionState.Connecting;
                case ClientState.Disconnecting: return ConnectionState.Disconnecting;
                default: return ConnectionState.Connected;
            }
        }
    }

    public static bool insideLobby
    {
        get { CheckReset(); return !offline && state == ClientState.JoinedLobby; }
    }

    public static bool inRoom
    {
        get { return room != null; }
    }

    public static Room room
    {
        get { CheckReset(); return currentRoom; }
    }

    public static PhotonPlayer player
    {
        get { CheckReset(); return localPlayer; }
    }

    public static PhotonPlayer[] playerList
    {
        get { return room != null ? currentRoom.Players : new PhotonPlayer[0]; }
    }

    public static bool isMasterClient
    {
        get { return player.isMasterClient; }
    }

    // Server time in seconds: game time (UnityEngine.Time), kept running on across Engine.Reset
    // (an app restart does not turn back the server's clock).
    public static double time
    {
        get
        {
            if (Time.time < lastTime)
                timeOffset += lastTime;
            lastTime = Time.time;
            return timeOffset + Time.time;
        }
    }

    // Offline mode: rooms are made locally, without a server. It can only be switched on while
    // disconnected; switching it off leaves the offline room.
    public static bool offlineMode
    {
        get { return offline; }
        set
        {
            CheckReset();
            if (value == offline)
                return;
            if (value && state != ClientState.Disconnected)
            {
                Debug.LogError("PhotonNetwork: can't start offline mode while connected");
                return;
            }
            offline = value;
            if (!offline)
                LeaveLocally();
        }
    }

    // ---- connection ----

    public static bool ConnectUsingSettings(string gameVersion)
    {
        CheckReset();
        if (offline || state != ClientState.Disconnected)
            return false;
        state = ClientState.ConnectingToMasterserver;
        After(ConnectFrames, () =>
        {
            if (!networkAvailable)
            {
                state = ClientState.Disconnected; // nobody in src handles OnFailedToConnectToPhoton
                return;
            }
            state = ClientState.ConnectedToMaster;
            Send("OnConnectedToMaster");
            EnterLobby();
        });
        return true;
    }

    public static void Disconnect()
    {
        CheckReset();
        if (offline)
        {
            offline = false;
            LeaveLocally();
            epoch++;
            SendToScene(1, "OnDisconnectedFromPhoton");
            return;
        }
        if (state == ClientState.Disconnected || state == ClientState.Disconnecting)
            return;
        LeaveLocally();
        epoch++;
        state = ClientState.Disconnecting;
        After(1, () =>
        {
            state = ClientState.Disconnected;
            Send("OnDisconnectedFromPhoton");
        });
    }

    // The connection drops at once (network cut, Server.Clear).
    internal static void LoseConnection()
    {
        LeaveLocally();
        epoch++;
        state = ClientState.Disconnected;
        SendToScene(1, "OnDisconnectedFromPhoton");
    }

    // ---- rooms ----

    public static RoomInfo[] GetRoomList()
    {
        return insideLobby ? Server.List() : new RoomInfo[0];
    }

    public static bool CreateRoom(string roomName, RoomOptions roomOptions, TypedLobby typedLobby)
    {
        CheckReset();
        if (roomName == null)
            roomName = Guid.NewGuid().ToString();
        if (offline)
        {
            if (currentRoom != null)
                return false;
            EnterOfflineRoom(roomName, roomOptions);
            return true;
        }
        if (state != ClientState.JoinedLobby && state != ClientState.ConnectedToMaster)
        {
            Debug.LogError("PhotonNetwork.CreateRoom: not connected to the master server (" + state + ")");
            return false;
        }
        state = ClientState.Joining;
        After(RequestFrames, () =>
        {
            if (Server.FindRoom(roomName) != null)
            {
                state = ClientState.ConnectedToMaster;
                Send("OnPhotonCreateRoomFailed", new object[] { new object[] { (short)32766, "A game with the specified id already exists" } });
                EnterLobby();
                return;
            }
            Room newRoom = new Room(roomName, roomOptions, true);
            newRoom.Enter(localPlayer);
            Server.Add(newRoom);
            currentRoom = newRoom;
            state = ClientState.Joined;
            Send("OnCreatedRoom");
            Send("OnJoinedRoom");
        });
        return true;
    }

    public static bool JoinRoom(string roomName)
    {
        CheckReset();
        if (offline)
        {
            if (currentRoom != null)
                return false;
            EnterOfflineRoom(roomName, null);
            return true;
        }
        if (state != ClientState.JoinedLobby && state != ClientState.ConnectedToMaster)
        {
            Debug.LogError("PhotonNetwork.JoinRoom: not connected to the master server (" + state + ")");
            return false;
        }
        state = ClientState.Joining;
        After(RequestFrames, () =>
        {
            Room r = Server.FindRoom(roomName);
            object[] refusal = null;
            if (r == null)
                refusal = new object[] { (short)32758, "Game does not exist" };
            else if (!r.open)
                refusal = new object[] { (short)32764, "Game closed" };
            else if (r.full)
                refusal = new object[] { (short)32765, "Game full" };
            if (refusal != null)
            {
                state = ClientState.ConnectedToMaster;
                Send("OnPhotonJoinRoomFailed", new object[] { refusal });
                EnterLobby();
                return;
            }
            r.Enter(localPlayer);
            currentRoom = r;
            state = ClientState.Joined;
            Send("OnJoinedRoom");
        });
        return true;
    }

    public static bool LeaveRoom()
    {
        CheckReset();
        if (currentRoom == null)
            return false;
        LeaveLocally();
        SendToScene(1, "OnLeftRoom");
        if (!offline)
        {
            state = ClientState.Leaving;
            After(RequestFrames, () =>
            {
                state = ClientState.ConnectedToMaster;
                Send("OnConnectedToMaster");
                EnterLobby();
            });
        }
        return true;
    }

    // Only the master client may remove another player from the room.
    public static bool CloseConnection(PhotonPlayer kickPlayer)
    {
        if (!isMasterClient || kickPlayer == null || kickPlayer.isLocal || kickPlayer.room != currentRoom)
            return false;
        currentRoom.RemovePlayer(kickPlayer);
        return true;
    }

    // RPCs for the master client (or all) run here when the local player is the master client (always
    // so offline); RPCs for other players (on the in-process server nobody runs them) are dropped.
    public static void RPC(PhotonView view, string methodName, PhotonTargets target, bool encrypt, params object[] parameters)
    {
        if (room == null)
        {
            Debug.LogError("PhotonNetwork.RPC " + methodName + ": not in a room");
            return;
        }
        bool local = target == PhotonTargets.All || (target == PhotonTargets.MasterClient && isMasterClient);
        if (!local)
            return;
        Room sentIn = currentRoom;
        After(1, () =>
        {
            if (currentRoom == sentIn && view != null)
                view.Execute(methodName, parameters ?? new object[0]);
        });
    }

    // ---- internals ----

    private static void EnterOfflineRoom(string roomName, RoomOptions roomOptions)
    {
        Room offlineRoom = new Room(roomName, roomOptions, false);
        offlineRoom.Enter(localPlayer);
        currentRoom = offlineRoom;
        SendToScene(1, "OnCreatedRoom");
        SendToScene(1, "OnJoinedRoom");
    }

    private static void EnterLobby()
    {
        After(1, () =>
        {
            state = ClientState.JoinedLobby;
            Send("OnJoinedLobby");
            Send("OnReceivedRoomListUpdate");
        });
    }

    // Takes the local player out of its room, at once.
    private static void LeaveLocally()
    {
        Room r = currentRoom;
        currentRoom = null;
        if (r != null)
            r.Leave(localPlayer);
        localPlayer.ID = -1;
    }

    internal static void RoomListChanged()
    {
        if (listUpdateQueued || state != ClientState.JoinedLobby || offline)
            return;
        listUpdateQueued = true;
        After(1, () =>
        {
            listUpdateQueued = false;
            if (state == ClientState.JoinedLobby)
                Send("OnReceivedRoomListUpdate");
        });
    }

    // Delivers a PUN callback to the scene after `frames` frames (dropped if the connection went meanwhile).
    internal static void SendToScene(int frames, string method, params object[] args)
    {
        After(frames, () => Send(method, args));
    }

    private static void Send(string method, params object[] args)
    {
        Engine.SendMessageToAll(method, args);
    }

    private static void After(int frames, Action action)
    {
        CheckReset();
        if (driver == null)
        {
            GameObject go = new GameObject("~PhotonNetwork");
            UnityEngine.Object.DontDestroyOnLoad(go);
            driver = go.AddComponent<Driver>();
        }
        pending.Add(new Pending { frame = frame + frames, epoch = epoch, action = action });
    }

    private static void Tick()
    {
        frame++;
        foreach (Pending p in pending.ToArray())
        {
            if (p.frame > frame)
                continue;
            pending.Remove(p);
            if (p.epoch == epoch)
                p.action();
        }
    }

    // Engine.Reset (tests) forgets every object, the driver too: the app is gone, so the client
    // starts over disconnected and its player leaves its room. The server (rooms of other players,
    // NetworkAvailable) lives on.
    private static void CheckReset()
    {
        if (driver is null || driver != null)
            return; // never started, or still alive
        driver = null;
        pending.Clear();
        listUpdateQueued = false;
        LeaveLocally();
        epoch++;
        state = ClientState.Disconnected;
        offline = false;
        localPlayer = new PhotonPlayer(true);
    }
}
