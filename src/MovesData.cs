/*
 * Describes one move: its kind, the seat making it, the target location and position, and the IDs
 * of the moved cards. The constructor makes a MoveTiles move with an empty card list, and
 * PreferredCardToAttatchTo starts at -1.
 */
using System;
using System.Collections.Generic;

[Serializable]
public class MovesData
{
    public enum MoveType
    {
        MoveTiles = 0,
        Confirm,
        UndoMove,
        TakeTile,
        ArrangeByColor,
        ArrangeByValue,
        AI
    }

    public MoveType TypeOfMove;
    public int MoveMakingSeat;
    public Card.CardLocation TargetLocation;
    public int TargetPositionX;
    public int TargetPositionY;
    public int PreferredCardToAttatchTo = -1;
    public List<int> MovedCards;

    public MovesData()
    {
        MovedCards = new List<int>();
        TypeOfMove = MoveType.MoveTiles;
    }

    /// <summary>
    /// MovedCards is copied into a new list, so changing the clone's list leaves this move's list
    /// untouched.
    /// </summary>
    internal MovesData Clone()
    {
        MovesData data = new MovesData();
        data.TypeOfMove = this.TypeOfMove;
        data.MoveMakingSeat = this.MoveMakingSeat;
        data.TargetLocation = this.TargetLocation;
        data.TargetPositionX = this.TargetPositionX;
        data.TargetPositionY = this.TargetPositionY;
        data.PreferredCardToAttatchTo = this.PreferredCardToAttatchTo;
        data.MovedCards = new List<int>();
        data.MovedCards.AddRange(this.MovedCards);

        return data;
    }
}
