/*
 * A plain record of a room's name, game status, value level, turn timer and clients; the turn
 * timer defaults to Short.
 */
using System.Collections.Generic;

public class RoomState
{
    public string Name;
    public GameData.GameState State;
    public GameData.GameValueType GameValue;
    public bool IsFake;
    public GameData.TurnTimeType TurnTime = GameData.TurnTimeType.Short;
    public List<GameClient> Clients = new List<GameClient>();
}
