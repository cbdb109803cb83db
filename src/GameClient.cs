/*
 * Holds one seat's player data and sends it as a dictionary under one-letter keys. Serialize
 * writes twelve keys, and SerializeEmpty writes the same keys with null values. Deserialize reads
 * the rest only when "i" is present and returns false otherwise, leaving the object untouched. The
 * EndOfGame fields are never serialized, so they stay local to each copy.
 */
using UnityEngine;
using System.Collections.Generic;

[System.Serializable]
public class GameClient : ISerializableToDict
{
	public string ID;
	public int Seat;
	//ONLY for graphic needs
	public bool FirstMeldPlaced;
	public int RackWidth;
	public int RackHeight;
	public float BoardSizeRatio;

	//player details
	public string PlayersName;
	public string PlayersImageURL;
    public int PlayersLevel;
	public bool IsHuman;
	public bool IsFinalRound; //if its the final round, don't check for made first meld requirement

	/// <summary>
	/// Serialized with everything else, so all copies see the master's current count.
	/// </summary>
	public int InactiveTurns; //only used by the master client to determine which clients have abandoned the game, reset afterwards

	public int CurrentMoveNum; //relevant only for the game master to keep track of players promptness to respond

    /// <summary>
    /// Internal and left out of Serialize, so these values never reach other clients.
    /// </summary>
    internal int EndOfGameScore;
    internal int EndOfGameXP;
    internal int EndOfGameCoins;
    internal int EndOfGameRank;

	public GameClient()
	{
	}

    /// <summary>
    /// Writes a null for every key Serialize uses, so an empty seat has the same shape as a filled
    /// one.
    /// </summary>
    public static void SerializeEmpty(ref Dictionary<string, object> serialDict) {
        SerializerHelper.SerializeProperty(ref serialDict, "i", null);
        SerializerHelper.SerializeProperty(ref serialDict, "s", null);
        SerializerHelper.SerializeProperty(ref serialDict, "m", null);
        SerializerHelper.SerializeProperty(ref serialDict, "k", null);
        SerializerHelper.SerializeProperty(ref serialDict, "r", null);
        SerializerHelper.SerializeProperty(ref serialDict, "n", null);
        SerializerHelper.SerializeProperty(ref serialDict, "u", null);
        SerializerHelper.SerializeProperty(ref serialDict, "l", null);
        SerializerHelper.SerializeProperty(ref serialDict, "h", null);
        SerializerHelper.SerializeProperty(ref serialDict, "f", null);
        SerializerHelper.SerializeProperty(ref serialDict, "a", null);
        SerializerHelper.SerializeProperty(ref serialDict, "c", null);
    }

    public void Serialize(ref Dictionary<string, object> serialDict) {
        //avoid communicating client data because some propertis are actually class/method fields
        SerializerHelper.SerializeProperty(ref serialDict, "i", this.ID);
        SerializerHelper.SerializeProperty(ref serialDict, "s", this.Seat);
        SerializerHelper.SerializeProperty(ref serialDict, "m", this.FirstMeldPlaced);
        // Width and height are packed into one string, e.g. 12 and 2 become "12,2".
        SerializerHelper.SerializeProperty(ref serialDict, "k", RackWidth + "," + RackHeight);
        SerializerHelper.SerializeProperty(ref serialDict, "r", this.BoardSizeRatio);
        SerializerHelper.SerializeProperty(ref serialDict, "n", this.PlayersName);
        SerializerHelper.SerializeProperty(ref serialDict, "u", this.PlayersImageURL);
        SerializerHelper.SerializeProperty(ref serialDict, "l", this.PlayersLevel);
        SerializerHelper.SerializeProperty(ref serialDict, "h", this.IsHuman);
        SerializerHelper.SerializeProperty(ref serialDict, "f", this.IsFinalRound);
        SerializerHelper.SerializeProperty(ref serialDict, "a", this.InactiveTurns);
        SerializerHelper.SerializeProperty(ref serialDict, "c", this.CurrentMoveNum);
	}

	public bool Deserialize(Dictionary<string, object> serializedData) {
        // Presence of "i" alone decides whether a client is read; once it is present, every other
        // key is cast directly with no presence check.
        if (SerializerHelper.CheckProperty(serializedData, "i")) {
            this.ID = (string)SerializerHelper.DeserializeProperty(ref serializedData, "i");
            this.Seat = (int)SerializerHelper.DeserializeProperty(ref serializedData, "s");
            this.FirstMeldPlaced = (bool)SerializerHelper.DeserializeProperty(ref serializedData, "m");
            // Splits the "k" string that Serialize wrote; the first part is the width, the second
            // the height.
            string[] rackSize = ((string)SerializerHelper.DeserializeProperty(ref serializedData, "k")).Split(',');
            this.RackWidth = int.Parse(rackSize[0]);
            this.RackHeight = int.Parse(rackSize[1]);
            this.BoardSizeRatio = (float)SerializerHelper.DeserializeProperty(ref serializedData, "r");
            this.PlayersName = (string)SerializerHelper.DeserializeProperty(ref serializedData, "n");
            this.PlayersImageURL = (string)SerializerHelper.DeserializeProperty(ref serializedData, "u");
            this.PlayersLevel = (int)SerializerHelper.DeserializeProperty(ref serializedData, "l");
            this.IsHuman = (bool)SerializerHelper.DeserializeProperty(ref serializedData, "h");
            this.IsFinalRound = (bool)SerializerHelper.DeserializeProperty(ref serializedData, "f");
            this.InactiveTurns = (int)SerializerHelper.DeserializeProperty(ref serializedData, "a");
            this.CurrentMoveNum = (int)SerializerHelper.DeserializeProperty(ref serializedData, "c");
            return true;
        } else {
            // Returns false without changing any field, so the object keeps its earlier values.
            return false;
        }
	}
}
