using System.Collections.Generic;

/// <summary>
/// Types sent over the network as flat dictionaries (GameData, GameClient, Card).
/// </summary>
public interface ISerializableToDict
{
    /// <summary>
    /// Adds this object's values to the given dictionary.
    /// </summary>
    void Serialize(ref Dictionary<string, object> serialDict);

    /// <summary>
    /// Reads this object's values back from the dictionary; false when they could not be read.
    /// </summary>
    bool Deserialize(Dictionary<string, object> serializedData);
}
