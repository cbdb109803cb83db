// Stand-in for Photon PUN's room and player types (RoomOptions, TypedLobby, RoomInfo, Room, PhotonPlayer).
// The "server" is in-process, so a Room object is the server's room itself, shared by every player in it.
using System;
using System.Collections.Generic;
using ExitGames.Client.Photon;

public class TypedLobby
{
}

public class RoomOptions
{
    public bool IsVisible = true;
    public byte MaxPlayers;                       // 0: no limit
    public string[] CustomRoomPropertiesForLobby; // keys of CustomRoomProperties shown in the lobby's room list
    public Hashtable CustomRoomProperties;
}

// A room as listed in the lobby: a snapshot holding only the lobby-visible properties.
public class RoomInfo
{
    public string name;
    public Hashtable customProperties = new Hashtable();
    public bool removedFromList;
    public int maxPlayers;
    public int playerCount;
    public bool open;
    public bool visible;

    public override string ToString()
    {
        return "Room '" + name + "' " + playerCount + "/" + maxPlayers + (open ? "" : " closed") + (visible ? "" : " hidden");
    }
}

// A live room on the in-process server. The test/host methods AddPlayer, RemovePlayer and
// SetCustomProperties act as "other players" would; the local client gets the callbacks next frame.
public class Room : RoomInfo
{
    internal readonly List<PhotonPlayer> players = new List<PhotonPlayer>();
    internal string[] lobbyKeys = new string[0];
    internal int masterClientId;
    internal bool onServer;       // false for an offline-mode room
    private int lastPlayerId;

    internal Room(string name, RoomOptions options, bool onServer)
    {
        this.name = name;
        this.onServer = onServer;
        base.visible = options == null || options.IsVisible;
        base.open = true;
        if (options != null)
        {
            base.maxPlayers = options.MaxPlayers;
            if (options.CustomRoomPropertiesForLobby != null)
                lobbyKeys = (string[])options.CustomRoomPropertiesForLobby.Clone();
            if (options.CustomRoomProperties != null)
                customProperties = new Hashtable(options.CustomRoomProperties);
        }
    }

    public new int maxPlayers
    {
        get { return base.maxPlayers; }
        set { base.maxPlayers = value; ListChanged(); }
    }

    public new bool open
    {
        get { return base.open; }
        set { base.open = value; ListChanged(); }
    }

    public new bool visible
    {
        get { return base.visible; }
        set { base.visible = value; ListChanged(); }
    }

    public new int playerCount
    {
        get { return players.Count; }
    }

    // Every place taken (a maxPlayers of 0 sets no limit).
    internal bool full
    {
        get { return maxPlayers > 0 && playerCount >= maxPlayers; }
    }

    public PhotonPlayer[] Players
    {
        get { return players.ToArray(); }
    }

    public PhotonPlayer MasterClient
    {
        get { return players.Find(p => p.ID == masterClientId); }
    }

    // Merges the properties (a null value removes the key) and tells the local client, if it is in
    // this room, with OnPhotonCustomRoomPropertiesChanged next frame.
    public void SetCustomProperties(Hashtable propertiesToSet)
    {
        Hashtable changed = new Hashtable(propertiesToSet);
        bool lobbyVisible = false;
        foreach (KeyValuePair<object, object> pair in (Dictionary<object, object>)changed)
        {
            if (pair.Value == null)
                customProperties.Remove(pair.Key);
            else
                customProperties[pair.Key] = pair.Value;
            if (pair.Key is string && Array.IndexOf(lobbyKeys, (string)pair.Key) >= 0)
                lobbyVisible = true;
        }
        if (PhotonNetwork.room == this)
            PhotonNetwork.SendToScene(1, "OnPhotonCustomRoomPropertiesChanged", changed);
        if (lobbyVisible)
            ListChanged();
    }

    // Test/host: another player leaves (or drops out of) this room. If it was the master client, the
    // player with the lowest ID becomes master; the local client gets OnPhotonPlayerDisconnected and,
    // then, OnMasterClientSwitched.
    public void RemovePlayer(PhotonPlayer player)
    {
        bool wasMaster = Leave(player);
        if (PhotonNetwork.room == this && !player.isLocal)
        {
            PhotonNetwork.SendToScene(1, "OnPhotonPlayerDisconnected", player);
            if (wasMaster && players.Count > 0)
                PhotonNetwork.SendToScene(1, "OnMasterClientSwitched", MasterClient);
        }
    }

    // Test/host: another player enters this room carrying the given player properties, as a joining
    // copy of the game would; a closed or full room refuses it (null). The local client, if in this
    // room, gets OnPhotonPlayerConnected next frame.
    public PhotonPlayer AddPlayer(Hashtable playerProperties)
    {
        if (!open || full)
            return null;
        PhotonPlayer player = new PhotonPlayer(false);
        player.SetCustomProperties(playerProperties);
        Enter(player);
        if (PhotonNetwork.room == this)
            PhotonNetwork.SendToScene(1, "OnPhotonPlayerConnected", player);
        return player;
    }

    internal void Enter(PhotonPlayer p)
    {
        p.ID = ++lastPlayerId;
        p.room = this;
        players.Add(p);
        if (players.Count == 1)
            masterClientId = p.ID;
        ListChanged();
    }

    // Returns true if the player was the master client. An empty room is closed on the server.
    internal bool Leave(PhotonPlayer p)
    {
        if (!players.Remove(p))
            return false;
        p.room = null;
        bool wasMaster = p.ID == masterClientId;
        if (wasMaster && players.Count > 0)
        {
            int lowest = players[0].ID;
            foreach (PhotonPlayer other in players)
                lowest = Math.Min(lowest, other.ID);
            masterClientId = lowest;
        }
        if (players.Count == 0 && onServer)
            PhotonNetwork.Server.Remove(this);
        ListChanged();
        return wasMaster;
    }

    internal RoomInfo Snapshot()
    {
        RoomInfo info = new RoomInfo
        {
            name = name,
            maxPlayers = maxPlayers,
            playerCount = players.Count,
            open = open,
            visible = visible
        };
        foreach (string key in lobbyKeys)
            if (key != null && customProperties.ContainsKey(key))
                info.customProperties[key] = customProperties[key];
        return info;
    }

    private void ListChanged()
    {
        if (onServer)
            PhotonNetwork.Server.ListChanged();
    }

    public override string ToString()
    {
        return "Room '" + name + "' " + playerCount + "/" + maxPlayers + (open ? "" : " closed") + (visible ? "" : " hidden");
    }
}

public class PhotonPlayer
{
    public int ID = -1;               // actor number, given on entering a room
    public readonly bool isLocal;
    public Hashtable customProperties = new Hashtable();
    internal Room room;

    internal PhotonPlayer(bool isLocal)
    {
        this.isLocal = isLocal;
    }

    public bool isMasterClient
    {
        get
        {
            if (isLocal && PhotonNetwork.offlineMode)
                return true;
            return room != null && room.masterClientId == ID;
        }
    }

    // Merges the properties; a null value removes the key.
    public void SetCustomProperties(Hashtable propertiesToSet)
    {
        foreach (KeyValuePair<object, object> pair in (Dictionary<object, object>)propertiesToSet)
        {
            if (pair.Value == null)
                customProperties.Remove(pair.Key);
            else
                customProperties[pair.Key] = pair.Value;
        }
    }

    public override string ToString()
    {
        return "Player #" + ID + (isLocal ? " (local)" : "");
    }
}
