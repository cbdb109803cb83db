/*
 * Holds the whole state of one game: its status, turn and seat, value level, turn timer, board
 * bounds, pause state, seated clients and fixed deck of cards. Serialize flattens all of it into a
 * dictionary of short keys, with client and card fields under indexed group prefixes, and
 * Deserialize reads the same layout back. The internal dictionaries and lists are lookup indexes.
 * FinalizeAction rebuilds them from Clients and Cards, so it has to run after those change and
 * before the indexes are read. Deserialize calls it itself.
 */
using System;
using System.Collections.Generic;

[Serializable]
public class GameData : ISerializableToDict
{
    public enum GameState
    {
        WaitingForPlayer = 0, Ongoing, Ended
    }

    public enum GameValueType
    {
        Low, Mid, High, None
    }

    public enum TurnTimeType
    {
        Unlimited, Short, Midium, Long
    }

    public GameState State;
    public bool IsMultiplayer;
    public int CurrentTurnNum;
    public int CurrentSeat;
    public GameValueType GameValue;
    public TurnTimeType TurnTime;
    public double EndOfCurrentTurnServerTime;
    public int BoardSizeX;
    public int BoardSizeWidth;
    public int BoardSizeY;
    public int BoardSizeHeight;

    public List<GameClient> Clients;
    public Card[] Cards;

    internal string MasterID;

    //pause
    public bool IsPaused;
    public long StartOfPause;
    //~pause

    //internal use
    internal Dictionary<string, GameClient> ClientsByIDs;
    internal Dictionary<int, GameClient> ClientsByseats;
    internal Dictionary<int, Card> CardsByCardIDs;
    internal List<Card> BoardCards;
    internal List<Card> StackCards;
    internal Dictionary<string, List<Card>> CardsByPlayerID;

    public GameData()
    {
        // One Card object per slot, Card.TOTAL_CARDS in all; Deserialize fills these objects in
        // place and never resizes the array.
        Cards = new Card[Card.TOTAL_CARDS];
        for (int i = 0; i < Cards.Length; ++i)
        {
            Cards[i] = new Card();
        }
        Clients = new List<GameClient>();

        ClientsByIDs = new Dictionary<string, GameClient>();
        ClientsByseats = new Dictionary<int, GameClient>();
        CardsByCardIDs = new Dictionary<int, Card>();
        BoardCards = new List<Card>();
        StackCards = new List<Card>();
        CardsByPlayerID = new Dictionary<string, List<Card>>();

        State = GameState.WaitingForPlayer;
        // Starts at -1, before any turn number is assigned.
        CurrentTurnNum = -1;
    }

    /// <summary>
    /// Clears every index and rebuilds it from scratch. A repeated client ID or seat keeps the last
    /// such client in the list. Each card located at a player needs an owner ID that appears in
    /// Clients, or the CardsByPlayerID lookup throws.
    /// </summary>
    public void FinalizeAction()
    {
        ClientsByIDs.Clear();
        ClientsByseats.Clear();
        CardsByCardIDs.Clear();
        CardsByPlayerID.Clear();
        BoardCards.Clear();
        StackCards.Clear();

        for (int i = 0; i < Clients.Count; ++i)
        {
            ClientsByIDs[Clients[i].ID] = Clients[i];
            CardsByPlayerID[Clients[i].ID] = new List<Card>();

            ClientsByseats[Clients[i].Seat] = Clients[i];
        }

        for (int i = 0; i < Cards.Length; ++i)
        {
            CardsByCardIDs[Cards[i].CardID] = Cards[i];
            // Cards in any location other than Stack, Board or Player are indexed only by card ID.
            switch (Cards[i].Location)
            {
                case Card.CardLocation.Stack:
                    StackCards.Add(Cards[i]);
                    break;
                case Card.CardLocation.Board:
                    BoardCards.Add(Cards[i]);
                    break;
                case Card.CardLocation.Player:
                    CardsByPlayerID[Cards[i].OwnerPlayerID].Add(Cards[i]);
                    break;
            }
        }
    }

    public bool IsSeatTaken(int seat)
    {
        return ClientsByseats.ContainsKey(seat);
    }

    /// <summary>
    /// Copies one player's rack card positions and rack size from gameData into this instance. It
    /// returns false if either side lacks the player or the card counts differ. An ID mismatch
    /// found partway through also returns false, but positions of the earlier cards have already
    /// been copied by then.
    /// </summary>
    internal bool SetRackPositionsFromLocalData(GameData gameData, string playerID)
    {
        if (!CardsByPlayerID.ContainsKey(playerID)
            || !gameData.CardsByPlayerID.ContainsKey(playerID))
        {
            return false;
        }
        var playerCards = CardsByPlayerID[playerID];
        var referenceCards = gameData.CardsByPlayerID[playerID];
        // Both per-player lists are sorted by card ID in place, so both instances keep the new
        // order; after sorting, equal indexes pair up equal IDs.
        playerCards.Sort((Card a, Card b) => { return a.CardID - b.CardID; });
        referenceCards.Sort((Card a, Card b) => { return a.CardID - b.CardID; });

        if (playerCards.Count != referenceCards.Count)
        {
            return false;
        }

        for (int i = 0; i < playerCards.Count; ++i)
        {
            if (playerCards[i].CardID != referenceCards[i].CardID)
            {
                return false;
            }
            playerCards[i].PositionX = referenceCards[i].PositionX;
            playerCards[i].PositionY = referenceCards[i].PositionY;
        }

        ClientsByIDs[playerID].RackWidth = gameData.ClientsByIDs[playerID].RackWidth;
        ClientsByIDs[playerID].RackHeight = gameData.ClientsByIDs[playerID].RackHeight;
        return true;
    }

#region ISerializableToDict

    public void Serialize(ref Dictionary<string, object> serialDict)
    {
        // Enums are stored by member name, so renaming a member breaks reading stored data, while
        // reordering members does not.
        SerializerHelper.SerializeProperty(ref serialDict, "s", Enum.GetName(this.State.GetType(), this.State));
        SerializerHelper.SerializeProperty(ref serialDict, "m", this.IsMultiplayer);
        SerializerHelper.SerializeProperty(ref serialDict, "o", this.CurrentTurnNum);
        SerializerHelper.SerializeProperty(ref serialDict, "e", this.CurrentSeat);
        SerializerHelper.SerializeProperty(ref serialDict, "a", this.MasterID);
        SerializerHelper.SerializeProperty(ref serialDict, "v", Enum.GetName(this.GameValue.GetType(), this.GameValue));
        SerializerHelper.SerializeProperty(ref serialDict, "t", Enum.GetName(this.TurnTime.GetType(), this.TurnTime));
        SerializerHelper.SerializeProperty(ref serialDict, "et", this.EndOfCurrentTurnServerTime);
        // The board bounds are packed into one comma-joined string in the order X, width, Y,
        // height. For example, 0, 15, 0, 8 becomes "0,15,0,8", which Deserialize splits back in
        // the same order.
        SerializerHelper.SerializeProperty(ref serialDict, "b", this.BoardSizeX + "," + this.BoardSizeWidth + "," + this.BoardSizeY + "," + this.BoardSizeHeight);
        SerializerHelper.SerializeProperty(ref serialDict, "p", IsPaused);
        SerializerHelper.SerializeProperty(ref serialDict, "sp", StartOfPause);
        // Exactly AVALIBLE_SEATS client slots are written, each under the "c" prefix plus its
        // index. Slots past Clients.Count get the empty form, and clients beyond the seat count
        // are not written.
        for (int i = 0; i < GameDataManipulator.AVALIBLE_SEATS; ++i)
        {
            SerializerHelper.AddGroupPrefix("c", i);
            if (i < Clients.Count)
            {
                Clients[i].Serialize(ref serialDict);
            }
            else
            {
                GameClient.SerializeEmpty(ref serialDict);
            }
            SerializerHelper.RemoveGroupPrefix();
        }
        for (int i = 0; i < Cards.Length; ++i)
        {
            SerializerHelper.AddGroupPrefix("r", i);
            Cards[i].Serialize(ref serialDict);
            SerializerHelper.RemoveGroupPrefix();
        }
    }

    public bool Deserialize(Dictionary<string, object> serializedData)
    {
        SerializerHelper.Reset();
        // Every path that completes returns true; a stored value of an unexpected type makes a
        // cast or parse throw instead.
        this.State = (GameState)Enum.Parse(this.State.GetType(), (string)SerializerHelper.DeserializeProperty(ref serializedData, "s"));
        this.IsMultiplayer = (bool)SerializerHelper.DeserializeProperty(ref serializedData, "m");
        this.CurrentTurnNum = (int)SerializerHelper.DeserializeProperty(ref serializedData, "o");
        this.CurrentSeat = (int)SerializerHelper.DeserializeProperty(ref serializedData, "e");
        this.MasterID = (string)SerializerHelper.DeserializeProperty(ref serializedData, "a");
        this.GameValue = (GameValueType)Enum.Parse(this.GameValue.GetType(), (string)SerializerHelper.DeserializeProperty(ref serializedData, "v"));
        this.TurnTime = (TurnTimeType)Enum.Parse(this.TurnTime.GetType(), (string)SerializerHelper.DeserializeProperty(ref serializedData, "t"));
        this.EndOfCurrentTurnServerTime = (double)SerializerHelper.DeserializeProperty(ref serializedData, "et");

        string boardSize = (string)SerializerHelper.DeserializeProperty(ref serializedData, "b");
        string[] boardSizeCoords = boardSize.Split(new char[] { ',' });
        this.BoardSizeX = int.Parse(boardSizeCoords[0]);
        this.BoardSizeWidth = int.Parse(boardSizeCoords[1]);
        this.BoardSizeY = int.Parse(boardSizeCoords[2]);
        this.BoardSizeHeight = int.Parse(boardSizeCoords[3]);

        // "sp" is read only together with "p"; data without "p" loads as unpaused with
        // StartOfPause 0.
        if (SerializerHelper.CheckProperty(serializedData, "p"))
        {
            IsPaused = (bool)SerializerHelper.DeserializeProperty(ref serializedData, "p");
            StartOfPause = (long)SerializerHelper.DeserializeProperty(ref serializedData, "sp");
        }
        else
        {
            IsPaused = false;
            StartOfPause = 0;
        }

        Clients = new List<GameClient>();
        bool deserializeClients = true;
        // Reads slots c0, c1 and so on until GameClient.Deserialize returns false, so only clients
        // in consecutive slots from 0 are loaded.
        do
        {
            GameClient client = new GameClient();
            SerializerHelper.AddGroupPrefix("c", Clients.Count);
            if (client.Deserialize(serializedData))
            {
                Clients.Add(client);
            }
            else
            {
                deserializeClients = false;
            }
            SerializerHelper.RemoveGroupPrefix();
        }
        while (deserializeClients);

        for (int i = 0; i < Cards.Length; ++i)
        {
            SerializerHelper.AddGroupPrefix("r", i);
            Cards[i].Deserialize(serializedData);
            SerializerHelper.RemoveGroupPrefix();
        }

        // Rebuilds the lookup indexes from the freshly read clients and cards.
        FinalizeAction();
        return true;
    }

#endregion  //~ISerializableToDict
}
