/*
 * Models one tile, whose number, color and joker flag are all worked out from its CardID. With the
 * default counts there are 53 kinds (52 numbered, 1 joker), each repeated twice, making 106 IDs.
 * Serialize sends only the owner, the ID and a packed location string, and Deserialize rebuilds
 * the same fields, calling SetID to recompute the derived ones.
 */
using UnityEngine;
using System.Collections.Generic;

[System.Serializable]
public class Card : ISerializableToDict {
	/// <summary>
	/// These counts are mutable public statics; changing one changes how every CardID is decoded.
	/// </summary>
	public static int NUM_OF_COLORS = 4;
	public static int NUM_OF_TILE_NUMBERS = 13;
	public static int NUM_OF_JOKERS = 1;
	public static int NUM_OF_REPETITIONS = 2;
	
	public static int TOTAL_CARDS { 
		get {
			// With the defaults: (4 * 13 + 1) * 2 = 106.
			return (Card.NUM_OF_COLORS * NUM_OF_TILE_NUMBERS + NUM_OF_JOKERS) * NUM_OF_REPETITIONS;
		}
	}
	
	public static int NUM_OF_NUMERIC_CARDS_TYPES { 
		get {
			return Card.NUM_OF_COLORS * NUM_OF_TILE_NUMBERS;
		}
	}
	
	public static int NUM_OF_CARDS_TYPES { 
		get {
			return Card.NUM_OF_COLORS * NUM_OF_TILE_NUMBERS + NUM_OF_JOKERS;
		}
	}
	
	/// <summary>
	/// Deserialize also sets it to null when the "o" key is absent.
	/// </summary>
	public string OwnerPlayerID; //Can be null - means noone owns this card but its inside the stack
	
	public int CardID;
	
	public enum CardLocation {Stack, Player, Board};
	public CardLocation Location;
	public int PositionX;
	public int PositionY;
	
	public CardLocation LocationAtStart;
	public int PositionXAtStart;
	public int PositionYAtStart;
	
	public enum MovmentType {Hardset, Deal, Auto, Player, Drag};
	public MovmentType MoveType;
	
	/*OTHER CALCULATABLE ELEMENTS*/
	public int Color;
	public int Value;
	public bool IsJoker;
	
	public Card() {
	}
	
	/// <summary>
	/// Use this rather than assigning CardID directly, or Color, Value and IsJoker stay stale.
	/// </summary>
	public void SetID(int id) {
		CardID = id;
		FillDataFromID();
	}
	
	private void FillDataFromID() {		
		// IDs wrap every 53, so 17 and 70 are the same kind of tile.
		int diff = CardID % Card.NUM_OF_CARDS_TYPES;
		if(diff >= Card.NUM_OF_COLORS * NUM_OF_TILE_NUMBERS) {
			// For jokers, Value and Color are left unchanged from before.
			IsJoker = true;
		}
		else {
			IsJoker = false;
			// Value is zero-based: ID 70 gives diff 17, Value 4, Color 1.
			Value = diff % NUM_OF_TILE_NUMBERS;	
			Color = Mathf.FloorToInt(diff / NUM_OF_TILE_NUMBERS); 
		}
	}

	public void Serialize(ref Dictionary<string, object> serialDict) {
		//avoid communicating client data because some propertis are actually class/method fields
		SerializerHelper.SerializeProperty(ref serialDict, "o", this.OwnerPlayerID);
		SerializerHelper.SerializeProperty(ref serialDict, "c", this.CardID);
		// Packs seven comma-separated fields in a fixed order: location, X, Y, start location,
		// start X, start Y, move type, with enums by name.
		SerializerHelper.SerializeProperty(ref serialDict, "l", System.Enum.GetName(this.Location.GetType(), this.Location) + "," + 
		                                   this.PositionX + "," + this.PositionY + "," +
		                                   System.Enum.GetName(this.Location.GetType(), this.LocationAtStart) + "," + 
		                                   this.PositionXAtStart + "," + this.PositionYAtStart + "," +
		                                   System.Enum.GetName(this.MoveType.GetType(), this.MoveType));
	}

	public bool Deserialize(Dictionary<string, object> serializedData) {
		// A stack card's null owner is not sent (the room drops null properties), so "o" may be missing.
		this.OwnerPlayerID = SerializerHelper.CheckProperty(serializedData, "o") ? (string)SerializerHelper.DeserializeProperty(ref serializedData, "o") : null;
		this.SetID((int)SerializerHelper.DeserializeProperty(ref serializedData, "c"));
		// Reads the fields by position, so this order must match the one Serialize writes.
		string[] locData = ((string)SerializerHelper.DeserializeProperty(ref serializedData, "l")).Split(',');
		this.Location = (CardLocation)System.Enum.Parse(this.Location.GetType(), locData[0]);
		this.PositionX = int.Parse(locData[1]);
		this.PositionY = int.Parse(locData[2]);
		this.LocationAtStart = (CardLocation)System.Enum.Parse(this.Location.GetType(), locData[3]);
		this.PositionXAtStart = int.Parse(locData[4]);
		this.PositionYAtStart = int.Parse(locData[5]);
		this.MoveType = (MovmentType)System.Enum.Parse(this.MoveType.GetType(), locData[6]);;
        return true;
	}
}
