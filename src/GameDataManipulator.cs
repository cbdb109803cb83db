/*
 * Checks and applies moves in a turn-based tile game whose board holds horizontal sets: runs of
 * one color with consecutive values, or groups of one value in distinct colors, with jokers
 * filling gaps. ValidateAndApplyMove is the entry point and dispatches to rack rearranging, board
 * placement, undo, dealing and turn ending. The board helpers lay each set along one row inside
 * the rectangle given by BoardSizeX/Y/Width/Height and push neighbouring sets apart so one empty
 * column separates them. _grid mirrors board card positions cell by cell and is shared by those
 * helpers, so CreateGrid must rebuild it from BoardCards before it is read after positions change
 * elsewhere. A rack card's PositionX is linear, row times RackWidth plus column. The AI section
 * turns a target arrangement of sets into AIMove steps, and AIMoveToClientMove turns each step
 * into a MovesData of the kind ValidateAndApplyMove accepts.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System;

public class GameDataManipulator : MonoBehaviour
{
    /// <summary>
    /// EndTurn advances CurrentSeat modulo this count and skips seats with no entry in
    /// ClientsByseats, so seat numbers run 0..3.
    /// </summary>
    public static int AVALIBLE_SEATS = 4;
    /// <summary>
    /// RearrangePlayerTiles and MinimizeRackSize never size a rack below this many columns per row,
    /// even for a nearly empty hand.
    /// </summary>
    public static int MIN_RACK_WIDTH = 10;// we always want 10 tiles extended towards left and right
    public static int RACK_HEIGHT = 2;
    /// <summary>
    /// MakeSureClientBoardSizeFitsCards tries board heights from this minimum up to
    /// MAXIMAL_BOARD_ROW_COUNT; CheckMoveWithinBoardRange adds rows only while the height is below
    /// that maximum.
    /// </summary>
    protected static int MINIMAL_BOARD_ROW_COUNT = 4;
    static int MAXIMAL_BOARD_ROW_COUNT = 7;
    /// <summary>
    /// AnalyzeSequence sets IsValidLength only from this many tiles, so a shorter set can be
    /// logically valid and still fail ValidateBoard; CalculateFirstMeldAIMove gives up on hands
    /// smaller than this.
    /// </summary>
    static int MIN_SEQ_LENGTH = 3;
    internal static int JOKER_VALUE = 30;

    /// <summary>
    /// Value means same value in different colors, Color means one color with consecutive values;
    /// Unknown is left when fewer than two non-jokers decide the kind or when the first two
    /// disagree on both.
    /// </summary>
    protected enum SeqType { Unknown, Color, Value };

    /// <summary>
    /// ValidateBoard and CalculateFirstMeldAIMove require the PointValue of sets made purely of
    /// rack tiles to add up to at least this before a player's first meld counts.
    /// </summary>
    int MIN_SUM_ON_FIRST_MELD = 30;

    /// <summary>
    /// Board coordinates index _grid directly, so every board card's PositionX and PositionY must
    /// stay within 0..199.
    /// </summary>
    int _gridWidth = 200;
    int _gridHeight = 200;
    internal int _boardStartX = 100;
    internal int _boardStartY = 100;

    public GameSettings GameSettingsRef;
    public MultiplayerMaster MultiplayerMasterRef;
    protected GameData _gameData;
    internal Card[][] _grid;
    /// <summary>
    /// Allocates the jagged grid as _grid[x][y], column first; it must run before any method that
    /// reads or writes _grid, and cells stay empty until CreateGrid fills them.
    /// </summary>
    public virtual void Init() {
        _grid = new Card[_gridWidth][];
        for (int i = 0; i < _gridWidth; i++) {
            _grid[i] = new Card[_gridHeight];
        }
    }
    
    /// <summary>
    /// Result of ValidateAndApplyMove. IsValid starts false, so every branch that returns without
    /// setting it reports a rejected move; DebugError and ErrorNotification describe the first rule
    /// that failed.
    /// </summary>
    protected class MoveValidationState {
        public bool IsValid = false;
        public bool IsRackOnlyMove = false;
        public bool IsTurnEndingMove = false;
        public bool WasJokerAdded = false;
        public string DebugError = string.Empty;
        public ErrorNotificationType ErrorNotification = ErrorNotificationType.None;
        public enum ErrorNotificationType { None, InvalidBoard, BoardTileToRack, FirstMeldManipulation,FirstMeldSum}
    }

    /// <summary>
    /// Works on a clone of movesData, so the TargetPositionY rewrites made by
    /// CheckMoveWithinBoardRange land on the clone and not on the caller's object. Checks run in a
    /// fixed order: game state, then rack-only moves, then turn ownership, then the move type, and
    /// only the first branch that applies runs. The returned state tells the caller whether the
    /// move was applied and whether it ended the turn.
    /// </summary>
    protected virtual MoveValidationState ValidateAndApplyMove(MovesData movesData, bool slaveHasTimeOrMaster) {
        movesData = movesData.Clone();
        MoveValidationState retVal = new MoveValidationState();
        // Every card starts as Hardset and the moved cards become Player; helpers later switch
        // cards they relocate to Auto while leaving Player cards alone, so after the call MoveType
        // separates tiles the player dragged, tiles the code shifted, and untouched tiles.
        for (int i = 0; i < _gameData.Cards.Length; i++) {
            _gameData.Cards[i].MoveType = Card.MovmentType.Hardset;
        }
        if (movesData.TypeOfMove == MovesData.MoveType.MoveTiles) {
            for (int i = 0; i < movesData.MovedCards.Count; i++) {
                _gameData.CardsByCardIDs[movesData.MovedCards[i]].MoveType = Card.MovmentType.Player;
            }
        }
        // Sorting the rack is always rack-only. A MoveTiles is rack-only when it targets the rack
        // and every moved card is on the rack right now; a single card from the board makes it a
        // board move that needs the turn, and the loop stops at that card.
        if (movesData.TypeOfMove == MovesData.MoveType.ArrangeByColor || movesData.TypeOfMove == MovesData.MoveType.ArrangeByValue) {
            retVal.IsRackOnlyMove = true;
        } else {
            retVal.IsRackOnlyMove = (movesData.TypeOfMove==MovesData.MoveType.MoveTiles) && movesData.TargetLocation == Card.CardLocation.Player;
            for (int i = 0; i < movesData.MovedCards.Count && retVal.IsRackOnlyMove; i++) {
                retVal.IsRackOnlyMove &= (_gameData.CardsByCardIDs[movesData.MovedCards[i]].Location == Card.CardLocation.Player);
            }
        }
        if (_gameData.State != GameData.GameState.Ongoing) {
            retVal.DebugError = "Game is not ongoing";
        } else if (retVal.IsRackOnlyMove) {

            // Rack rearranging is accepted even during another seat's turn and with
            // slaveHasTimeOrMaster false, because this branch comes before the turn check.
            RearrangePlayerTiles(movesData);
            retVal.IsValid = true;
        } else if (movesData.MoveMakingSeat != _gameData.CurrentSeat || !slaveHasTimeOrMaster) {
            retVal.DebugError = "Move out of turn (and not rack movment) ***";
        } else if (movesData.TypeOfMove == MovesData.MoveType.Confirm) {
            retVal.IsTurnEndingMove = true;
            bool tilePlaced = false;
            for (int i = 0; i < _gameData.BoardCards.Count; i++) {
                if (_gameData.BoardCards[i].LocationAtStart == Card.CardLocation.Player) {
                    tilePlaced = true;
                    break;
                }
            }
            if (tilePlaced) {
                ValidateBoard(!_gameData.ClientsByseats[_gameData.CurrentSeat].FirstMeldPlaced, ref retVal);
                if (retVal.IsValid) { // valid move
                    _gameData.ClientsByseats[_gameData.CurrentSeat].FirstMeldPlaced = true;
                    MinimizeRackSize(_gameData.ClientsByseats[_gameData.CurrentSeat]);
                    EndTurn();
                } else {/*invalid board*/ }
            } else {
                retVal.DebugError = "Move not made";
            }
        } else if (movesData.TypeOfMove == MovesData.MoveType.TakeTile) {
            retVal.IsTurnEndingMove = true;
            retVal.WasJokerAdded = DealCardToCurrentPlayer();

            EndTurn();
            retVal.IsValid = true;
        } else if (movesData.TypeOfMove == MovesData.MoveType.UndoMove) {
            UndoMove();

            retVal.IsValid = true;
        } else if (movesData.TypeOfMove == MovesData.MoveType.MoveTiles) {
            // Tiles laid from a rack this turn may return to it, but any tile that began the turn
            // on the board rejects the whole move. MakeSureClientBoardSizeFitsCards runs whether
            // or not the move was accepted.
            if (movesData.TargetLocation == Card.CardLocation.Player) {
                retVal.IsValid = true;
                for (int i = 0; i < movesData.MovedCards.Count; i++) {
                    if (_gameData.CardsByCardIDs[movesData.MovedCards[i]].LocationAtStart == Card.CardLocation.Board) {
                        retVal.DebugError = "Cant move board tiles to rack";
                        retVal.ErrorNotification = MoveValidationState.ErrorNotificationType.BoardTileToRack;
                        retVal.IsValid = false;
                        break;
                    }
                }
                if (retVal.IsValid) {
                    RearrangePlayerTiles(movesData);
                }
                MakeSureClientBoardSizeFitsCards();
            } else if (movesData.TargetLocation == Card.CardLocation.Board) {
                // Only the first moved card is compared, so dropping a block back onto the first
                // card's own cell counts as no move.
                if (movesData.TargetPositionX == _gameData.CardsByCardIDs[movesData.MovedCards[0]].PositionX && movesData.TargetPositionY == _gameData.CardsByCardIDs[movesData.MovedCards[0]].PositionY) {
                    retVal.DebugError = "nothing moved";
                    retVal.IsValid = false;
                } else if (CheckMoveWithinBoardRange(movesData, ref retVal)) {
                    #region move & FELTOLANI

                    // The steps below depend on their order. The grid is rebuilt from the board,
                    // the moved cards are marked as on the board, the set they left is inspected
                    // while they still occupy their old cells, and only then are those cells
                    // cleared so FindFullSequenceAfterMove sees the board without them.
                    CreateGrid();
                    for (int i = 0; i < movesData.MovedCards.Count; i++) {
                        _gameData.CardsByCardIDs[movesData.MovedCards[i]].Location = Card.CardLocation.Board;
                    }
                    // A non-null result is the rest of a value group from which one or two
                    // interior tiles were taken; the block below closes the hole they left.
                    List<Card> movedCardOriginalSequnce = CheckTileOriginalPosForValueSeq(movesData);
                    for (int i = 0; i < movesData.MovedCards.Count; i++) {
                        Card card = _gameData.CardsByCardIDs[movesData.MovedCards[i]];
                        if (card.Location == Card.CardLocation.Board) {
                            _grid[card.PositionX][card.PositionY] = null;
                        }
                    }
                    if (movedCardOriginalSequnce != null) {
                        bool isOneRow = true;
                        for (int i = 1; i < movedCardOriginalSequnce.Count; i++) {
                            if (movedCardOriginalSequnce[i].PositionY != (movedCardOriginalSequnce[0].PositionY)) {
                                isOneRow = false;
                                break;
                            }
                        }
                        // The span test holds only when the first and last tiles of the old group
                        // stayed, so the removed tiles came from inside. Example: a group at
                        // x=10..13 losing the tile at 11 keeps 10, 12 and 13; 13-10 = 3 = 3+1-1,
                        // and the three are repacked at 11..13.
                        if (isOneRow && (movedCardOriginalSequnce[movedCardOriginalSequnce.Count-1].PositionX-movedCardOriginalSequnce[0].PositionX == movedCardOriginalSequnce.Count + movesData.MovedCards.Count-1) ) {
                        RelocateCardsOnBoard(movedCardOriginalSequnce, movedCardOriginalSequnce[0].PositionX + 1, movedCardOriginalSequnce[0].PositionY, true);
                        for (int i = 1; i < movedCardOriginalSequnce.Count; i++) {
                            movedCardOriginalSequnce[i].MoveType = Card.MovmentType.Auto;
                        }
}
                    }
                    // The moved cards are still off the grid, so FindFullSequenceAfterMove
                    // measures the neighbours of an empty target span. The set it returns may
                    // start with tiles left of the target, so RelocateCardsOnBoard keeps its first
                    // card's X and lays the rest after it; placeOnGrid false also clears the set's
                    // cells still on the grid, so ClearSpaceForTilesOnBoard sees only the other
                    // sets on that row.
                    Sequence movedSeq = FindFullSequenceAfterMove(movesData);
                    _gameData.CardsByCardIDs[movesData.MovedCards[0]].PositionX = movesData.TargetPositionX;
                    _gameData.CardsByCardIDs[movesData.MovedCards[0]].PositionY = movesData.TargetPositionY;
                    RelocateCardsOnBoard(movedSeq.Cards, movedSeq.Cards[0].PositionX, movedSeq.Cards[0].PositionY,false);
                    _gameData.FinalizeAction();
                    // ClearSpaceForTilesOnBoard may shift other sets, move whole sets to other
                    // rows or add a row, and finally writes the placed set onto the grid; the
                    // board rectangle is then refit around all board cards.
                    ClearSpaceForTilesOnBoard(movedSeq);
                    MakeSureClientBoardSizeFitsCards();
                    #endregion
                    #region check anyone on board//end game if needed
                    // When the current player's rack is empty after the move, the whole board is
                    // checked and a valid board ends the game. The move itself is reported valid
                    // at the next step whatever that check found.
                    if ( _gameData.CardsByPlayerID[_gameData.ClientsByseats[_gameData.CurrentSeat].ID].Count == 0) {
                        ValidateBoard(!_gameData.ClientsByseats[_gameData.CurrentSeat].FirstMeldPlaced, ref retVal);
                        if (retVal.IsValid) { // valid move, count points, match ends!
                            _gameData.State = GameData.GameState.Ended;
                        }
                    }
                    #endregion
                    retVal.IsValid = true;
                }
            }
        }
        return retVal;
    }
    /// <summary>
    /// Only the row is checked, and a target row inside the board returns true at once. For a row
    /// above or below the board, rows holding nothing but the moved cards count as empty, and sets
    /// shift one row toward the nearest empty row to free the edge row the player aimed past. With
    /// no empty row the board grows by one row unless it already has MAXIMAL_BOARD_ROW_COUNT rows,
    /// in which case the move fails. The target row is clamped onto the board in movesData.
    /// </summary>
    bool CheckMoveWithinBoardRange(MovesData movesData, ref MoveValidationState retVal) {
        if (movesData.TargetPositionY > _gameData.BoardSizeY + _gameData.BoardSizeHeight - 1 || movesData.TargetPositionY < _gameData.BoardSizeY) {
            // GetIsRowEmpty and GetAllSequencesFromRow read the grid; the moved cards passed as
            // the mask count as empty cells, so a row emptied by this very move qualifies.
            CreateGrid();
            List<Card> movedCards = new List<Card>();
            for (int i = 0; i < movesData.MovedCards.Count; i++) {
                movedCards.Add(_gameData.CardsByCardIDs[movesData.MovedCards[i]]);
            }
            List<int> emptyRows = new List<int>();
            for (int i = 0; i < _gameData.BoardSizeHeight; i++) {
                if (GetIsRowEmpty(_gameData.BoardSizeY + i, movedCards)) {
                    emptyRows.Add(_gameData.BoardSizeY + i);
                }
            }
            if (emptyRows.Count > 0) {
                // EMPTY SPACE FOUND, GRACIOUSLY MOVE BORAD
                if (movesData.TargetPositionY > _gameData.BoardSizeY + _gameData.BoardSizeHeight - 1) {
                    // moving down, everything gets moved up one row starting from last emptyRow until bottom
                    for (int i = emptyRows[emptyRows.Count - 1] + 1; i < (_gameData.BoardSizeY + _gameData.BoardSizeHeight); i++) {
                        // Rows are moved starting just below the last empty row, so each one drops
                        // into a row that was just vacated. Example: rows 100..103, row 101 empty,
                        // target row 104: rows 102 and 103 move up to 101 and 102, and the freed
                        // row 103 becomes the target. placeOnGrid true keeps the grid in step.
                        List<Sequence> seqs = GetAllSequencesFromRow(i);
                        for (int si = 0; si < seqs.Count; si++) {
                            RelocateCardsOnBoard(seqs[si].Cards, seqs[si].Cards[0].PositionX, i - 1, true);
                        }
                    }
                    movesData.TargetPositionY = _gameData.BoardSizeY + _gameData.BoardSizeHeight - 1;
                } else {//moving up, everything gets moved down one row starting from first emptyRow until top
                    // Mirror of the downward case: rows above the first empty row shift down by
                    // one, starting next to the empty row, and the top row becomes the target.
                    for (int i = emptyRows[0] - 1; i >= _gameData.BoardSizeY; i--) {
                        List<Sequence> seqs = GetAllSequencesFromRow(i);
                        for (int si = 0; si < seqs.Count; si++) {
                            RelocateCardsOnBoard(seqs[si].Cards, seqs[si].Cards[0].PositionX, i + 1, true);
                        }
                    }
                    movesData.TargetPositionY = _gameData.BoardSizeY;
                }
            } else {
                if (movesData.TargetPositionY > _gameData.BoardSizeY + _gameData.BoardSizeHeight - 1) {
                    // USER IS MOVING DOWN
                    // NO EMPTY SPACE, attempt to open up another row\column of space at the bottom
                    if (_gameData.BoardSizeHeight < MAXIMAL_BOARD_ROW_COUNT) {
                        // The board gains a bottom row, or its window slides down one row if its
                        // top row is empty; either way the target becomes the new bottom row.
                        EnlargeBoardByOneRow(true, true);
                        movesData.TargetPositionY = _gameData.BoardSizeY + _gameData.BoardSizeHeight - 1;
                    } else {
                        retVal.DebugError = "placement out of range";
                        retVal.IsValid = false;
                        return false;
                    }
                } else {
                    // NO EMPTY SPACE, attempt to open up another row\column of space at the top
                    if (_gameData.BoardSizeHeight < MAXIMAL_BOARD_ROW_COUNT) {
                        // The board gains a top row, or its window slides up one row if its bottom
                        // row is empty; the target becomes the new top row.
                        EnlargeBoardByOneRow(false, true);
                        movesData.TargetPositionY = _gameData.BoardSizeY;
                    } else {
                        retVal.DebugError = "placement out of range";
                        retVal.IsValid = false;
                        return false;
                    }
                }
            }
        }
        return true;
    }
    /// <summary>
    /// Reads the grid before the moved cards leave it and takes them as side by side from the first
    /// moved card's X. It walks left to the start of that card's run, then right to its end,
    /// keeping the cards outside the moved span. Example: a run at x=20..23 with one card moved
    /// from 21 keeps 20, 22 and 23. The result is null for more than two moved cards, a card not on
    /// the board, a moved span touching either end of the run, or a run that was not a valid,
    /// full-length value group.
    /// </summary>
    List<Card> CheckTileOriginalPosForValueSeq(MovesData movesData) {
        if (movesData.MovedCards.Count > 2) {
            return null;
        }
        if (_gameData.CardsByCardIDs[movesData.MovedCards[0]].Location != Card.CardLocation.Board) {
            return null;
        }
        int row = _gameData.CardsByCardIDs[movesData.MovedCards[0]].PositionY;
        int x = _gameData.CardsByCardIDs[movesData.MovedCards[0]].PositionX;
        while (x >= 0 && _grid[x][row] != null) {
            x--;
        }
        x++;
        if (x == _gameData.CardsByCardIDs[movesData.MovedCards[0]].PositionX) {
            return null;
        }
        Sequence newSeq = new Sequence();
        List<Card> remainingCards = new List<Card>();
        while (x <= _grid.Length - 1 && _grid[x][row] != null) {
            newSeq.Cards.Add(_grid[x][row]);
            if (x < _gameData.CardsByCardIDs[movesData.MovedCards[0]].PositionX || x > _gameData.CardsByCardIDs[movesData.MovedCards[0]].PositionX + movesData.MovedCards.Count - 1) {
                remainingCards.Add(_grid[x][row]);
            }
            x++;
        }
        x--;
        // The run ends exactly where the moved span ends, so the moved tiles were at its right end
        // and there is no hole to close.
        if (x == _gameData.CardsByCardIDs[movesData.MovedCards[0]].PositionX + movesData.MovedCards.Count - 1) {
            return null;
        }
        AnalyzeSequence(newSeq, false);
        if (newSeq.Type == SeqType.Value && newSeq.IsValidLogic && newSeq.IsValidLength) {
            return remainingCards;
        } else {
            return null;
        }
    }
    /// <summary>
    /// Sends every board card back to its start-of-turn state: cards that began on the board regain
    /// their start coordinates, and cards that began on a rack go to the current player's first
    /// free rack slot with PositionY 0, their row being encoded in PositionX. EndTurn snapshots
    /// those start fields, so undo reaches back to the start of the current turn.
    /// </summary>
    void UndoMove() {
        string playerID = _gameData.ClientsByseats[_gameData.CurrentSeat].ID;
        for (int i = 0; i < _gameData.Cards.Length; i++) {
            if (_gameData.Cards[i].Location != Card.CardLocation.Stack) {
                _gameData.Cards[i].MoveType = Card.MovmentType.Auto;
            }
            if (_gameData.Cards[i].Location == Card.CardLocation.Board) {
                _gameData.Cards[i].Location = _gameData.Cards[i].LocationAtStart;
                if (_gameData.Cards[i].LocationAtStart == Card.CardLocation.Board) {
                    _gameData.Cards[i].PositionX = _gameData.Cards[i].PositionXAtStart;
                    _gameData.Cards[i].PositionY = _gameData.Cards[i].PositionYAtStart;
                } else if (_gameData.Cards[i].LocationAtStart == Card.CardLocation.Player) {
                    _gameData.Cards[i].PositionX = FindFirstFreeLocationOnRack(playerID);
                    _gameData.Cards[i].PositionY = 0;
                    _gameData.FinalizeAction();
                }
            }
        }
        _gameData.FinalizeAction();
        MakeSureClientBoardSizeFitsCards();
    }
    /// <summary>
    /// Clears all 200 x 200 cells and writes each board card at its own coordinates, so the grid
    /// mirrors BoardCards; two board cards on one cell leave only the later one there. Callers run
    /// it before reading the grid whenever positions may have changed outside the grid-aware
    /// helpers.
    /// </summary>
    protected void CreateGrid() {
        for (int i = 0; i < _grid.Length; i++) {
            for (int y = 0; y < _grid[i].Length; y++) {
                _grid[i][y] = null;
            }
        }
        for (int i = 0; i < _gameData.BoardCards.Count; i++) {
            _grid[_gameData.BoardCards[i].PositionX][_gameData.BoardCards[i].PositionY] = _gameData.BoardCards[i];
        }
    }


    /// <summary>
    /// Lays the cards in list order on row posY from column posX. An old cell is cleared only if it
    /// still holds this card, which lets overlapping shifts work: moving A,B from 10,11 to 11,12
    /// writes A over B's cell, and B's clear then finds A there and leaves it. With placeOnGrid
    /// false the cards are only taken off the grid, and the caller must write them later or rebuild
    /// it. Player-moved cards keep their MoveType; all others become Auto.
    /// </summary>
    void RelocateCardsOnBoard(List<Card> movedCards, int posX, int posY,bool placeOnGrid) {
        
        for (int i = 0; i < movedCards.Count; i++) {
            if ( movedCards[i].Location == Card.CardLocation.Board && _grid[movedCards[i].PositionX][movedCards[i].PositionY] == movedCards[i]) {
                _grid[movedCards[i].PositionX][movedCards[i].PositionY] = null;
            }
            if (movedCards[i].MoveType != Card.MovmentType.Player) {
                movedCards[i].MoveType = Card.MovmentType.Auto;
            }
            movedCards[i].PositionX = posX + i;
            movedCards[i].PositionY = posY;
            if (placeOnGrid) {
                _grid[posX+i][posY] = movedCards[i];
            }
        }

    }
    /// <summary>
    /// Refits the board rectangle around the bounding box of all board cards: the smallest height
    /// from MINIMAL_BOARD_ROW_COUNT whose derived width covers the box, capped at
    /// MAXIMAL_BOARD_ROW_COUNT, then the old X and Y clamped so the box lies inside. The rectangle
    /// can shrink as well as grow. Returns false for an empty board and otherwise true only when
    /// nothing changed.
    /// </summary>
    bool MakeSureClientBoardSizeFitsCards() {
        if (_gameData.BoardCards.Count == 0) {
            return false;
        }
        int[] sizes = new int[] {_gameData.BoardSizeX,_gameData.BoardSizeWidth, _gameData.BoardSizeY ,_gameData.BoardSizeHeight };
        int bsx = int.MaxValue;
        int bsy = int.MaxValue;
        int bex = int.MinValue;
        int bey = int.MinValue;
        for (int i = 0; i < _gameData.BoardCards.Count; i++) {
            bsx = Mathf.Min(bsx, _gameData.BoardCards[i].PositionX);
            bsy = Mathf.Min(bsy, _gameData.BoardCards[i].PositionY);
            bex = Mathf.Max(bex, _gameData.BoardCards[i].PositionX);
            bey = Mathf.Max(bey, _gameData.BoardCards[i].PositionY);
        }
        
        int trialRows = MINIMAL_BOARD_ROW_COUNT;
        int trialWidth = 0;
        bool fits = false;
        do {
            trialWidth = GetBoardWidthFromHeightAndClients(trialRows);
            fits = ((trialRows - 1) >= (bey - bsy) && (trialWidth - 1) >= (bex - bsx));
            // Each pass tries one more row; on exit trialRows is one past the last height tried,
            // so the decrement yields the height that fit, or the maximum when none did.
            trialRows++;
        } while (fits == false && trialRows <= MAXIMAL_BOARD_ROW_COUNT);
        trialRows--;
        // now apply sizes;
        _gameData.BoardSizeWidth = trialWidth;
        _gameData.BoardSizeHeight = trialRows;
        // Example: X=100, width 12, cards spanning 95..104: max(100, 105-12=93) keeps 100, then
        // min(100, 95) moves X to 95, so the board covers 95..106.
        _gameData.BoardSizeX = Mathf.Max(_gameData.BoardSizeX, bex+1 - _gameData.BoardSizeWidth);
        _gameData.BoardSizeX = Mathf.Min(_gameData.BoardSizeX, bsx);
        _gameData.BoardSizeY = Mathf.Max(_gameData.BoardSizeY, bey+1 - _gameData.BoardSizeHeight);
        _gameData.BoardSizeY = Mathf.Min(_gameData.BoardSizeY, bsy);
        for (int i = 0; i < _gameData.BoardCards.Count; i++) {
            if (_gameData.BoardCards[i].MoveType != Card.MovmentType.Player) {
                _gameData.BoardCards[i].MoveType = Card.MovmentType.Auto;
            }

        }
        return ((sizes[0] == _gameData.BoardSizeX) && (sizes[1] == _gameData.BoardSizeWidth) && (sizes[2] == _gameData.BoardSizeY) && (sizes[3] == _gameData.BoardSizeHeight));

    }
    /// <summary>
    /// Width is the height times the smallest BoardSizeRatio among all clients, rounded down:
    /// height 4 with a smallest ratio of 3.5 gives 14 columns.
    /// </summary>
    internal int GetBoardWidthFromHeightAndClients(int height) {
        float ratio = 1000;
        for (int i = 0; i < _gameData.Clients.Count; i++) {
            ratio = Mathf.Min(ratio, _gameData.Clients[i].BoardSizeRatio);
        }
        return Mathf.FloorToInt(height * ratio);
    }

    /// <summary>
    /// Called while the moved cards are off the grid and the target cells hold only other cards;
    /// prev collects the run ending just left of TargetPositionX. Candidates are tried in order,
    /// keeping the first AnalyzeSequence accepts: the moved cards replacing jokers that fill the
    /// whole target span, then bridging the runs on both sides, then either side alone, or with
    /// PreferredCardToAttatchTo one chosen side. Length is not checked, so a two-card result
    /// counts; with no match the moved cards are returned alone.
    /// </summary>
    Sequence FindFullSequenceAfterMove(MovesData moves) {
        List<Card> movedCards = new List<Card>();
        for (int i = 0; i < moves.MovedCards.Count; i++) {
            movedCards.Add(_gameData.CardsByCardIDs[moves.MovedCards[i]]);
        }
        List<Card> prev = new List<Card>();
        int x = 0;
        while (_grid[moves.TargetPositionX-1 - x][moves.TargetPositionY] != null) {
            prev.Insert(0, _grid[moves.TargetPositionX-1 - x][moves.TargetPositionY]);
            x++;
        }
        // Walks back from the last cell of the target span while cells are occupied; afterwards
        // cells x..Count-1 are all occupied, x equals MovedCards.Count when the last target cell
        // is free, and x == 0 means the whole span is occupied.
        x = moves.MovedCards.Count - 1;
        List<Card> after = new List<Card>();
        while (_grid[(moves.TargetPositionX) + x][moves.TargetPositionY] != null && x > -1) {
            x -= 1;
        }
        x += 1;
        bool joker = false;
        if (x == 0) {
            joker = true;
            for (int i = 0; i < moves.MovedCards.Count; i++) {
                if (_grid[moves.TargetPositionX + i][moves.TargetPositionY] == null || (_grid[moves.TargetPositionX + i][moves.TargetPositionY].IsJoker == false)) {
                    joker = false;
                }
            }
        }

        // after is the run starting at TargetPositionX + x. In the joker case the jokers inside
        // the target span go to afterMoved and the cards beyond them to beforeMoved; only
        // beforeMoved joins the joker candidate, so the displaced jokers drop out of it.
        List<Card> beforeMoved = new List<Card>();
        List<Card> afterMoved = new List<Card>();
        while (_grid[moves.TargetPositionX + x][moves.TargetPositionY] != null) {
            after.Add(_grid[moves.TargetPositionX + x][moves.TargetPositionY]);
            if (joker) {
                if (x < moves.MovedCards.Count) {
                    afterMoved.Add(_grid[moves.TargetPositionX + x][moves.TargetPositionY]);
                } else {
                    beforeMoved.Add(_grid[moves.TargetPositionX + x][moves.TargetPositionY]);
                }
            }
            x++;
        }
        bool seqFound = false;
        Sequence seq = new Sequence();
        if (joker) {
            seq.Cards.Clear();
            seq.Cards.AddRange(prev);
            seq.Cards.AddRange(movedCards);
            seq.Cards.AddRange(beforeMoved);
            AnalyzeSequence(seq);
            if (seq.IsValidLogic) {
                seqFound = true;
            }
        }
        if (!seqFound && prev.Count > 0 && after.Count > 0) {
            seq.Cards.Clear();
            seq.Cards.AddRange(prev); seq.Cards.AddRange(movedCards); seq.Cards.AddRange(after);
            AnalyzeSequence(seq);
            if (seq.IsValidLogic) {
                seqFound = true;
            }
        }
        // Without a preferred card both one-sided joins are tried, the left side first.
        if (moves.PreferredCardToAttatchTo == -1) {
            if (!seqFound && prev.Count > 0) {
                seq.Cards.Clear();
                seq.Cards.AddRange(prev);
                seq.Cards.AddRange(movedCards);
                AnalyzeSequence(seq);
                if (seq.IsValidLogic) {
                    seqFound = true;
                }
            }
            if (!seqFound && after.Count > 0) {
                seq.Cards.Clear();
                seq.Cards.AddRange(movedCards);
                seq.Cards.AddRange(after);
                AnalyzeSequence(seq);
                if (seq.IsValidLogic) {
                    seqFound = true;
                }
            }
        } else {
            // The preferred card picks the side: if it is in prev the set grows leftward from the
            // card nearest the target, otherwise rightward through after. Growth stops at the
            // first card that breaks the set and that card is removed again. Example: prev holds
            // 2, 5, 6 of one color and 7 of that color is moved: 6 and 5 join, 2 fails and is
            // dropped, giving 5, 6, 7.
            bool rightOfPrev = false;
            for (int i = 0; i < prev.Count; i++) {
                if (prev[i].CardID == moves.PreferredCardToAttatchTo) {
                    rightOfPrev = true;
                    break;
                }
            }
            seq.Cards.Clear();
            seq.Cards.AddRange(movedCards);
            if (rightOfPrev) {
                int i2 = prev.Count;
                do {
                    i2--;
                    seq.Cards.Insert(0, prev[i2]);
                    AnalyzeSequence(seq);
                } while (i2 > 0 && seq.IsValidLogic);
                if (seq.IsValidLogic == false) {
                    seq.Cards.RemoveAt(0);
                }
                // seqFound needs at least one neighbour to have joined; otherwise the moved cards
                // are analysed alone below.
                if (seq.Cards.Count > movedCards.Count) {
                    seqFound = true;
                }

            } else {
                int i2 = -1;
                do {
                    i2++;
                    seq.Cards.Add(after[i2]);
                    AnalyzeSequence(seq);
                } while (i2 < after.Count-1 && seq.IsValidLogic);
                if (seq.IsValidLogic == false) {
                    seq.Cards.RemoveAt(seq.Cards.Count - 1);
                }
                if (seq.Cards.Count > movedCards.Count) {
                    seqFound = true;
                }

            }

        }
        if (!seqFound) {
            seq.Cards = movedCards;
            AnalyzeSequence(seq);
        }

        return seq;
    }
    #region make sure board is clean

    /// <summary>
    /// Expects the placed set off the grid, so the sets read from its row are the others. If they
    /// plus the placed set, with one blank between each, exceed the board width, some sets leave
    /// the row: the mask search picks them, they are re-homed largest first on the nearest other
    /// row with room, and the placed set is finally fitted into its own row by
    /// ClearSpaceForTilesOnRow. When a removed set fits no row, the board gains a bottom row and
    /// the whole procedure restarts.
    /// </summary>
    void ClearSpaceForTilesOnBoard(Sequence placedSeq) {

        List<Sequence> seqs = GetAllSequencesFromRow(placedSeq.Cards[0].PositionY); // minimal row computation
        // Example: sets of 3 and 4 on a 14-wide row and a placed set of 5: 3+1+4 = 8, plus 1 + 5
        // gives 14, which still fits.
        int lenWithSeq = SumSequncesTotalLength(seqs) + 1 + placedSeq.Cards.Count;
        if (lenWithSeq > _gameData.BoardSizeWidth) {

            // Ascending size makes the low mask bits stand for the smallest sets.
            seqs.Sort(new Comparison<Sequence>((a, b) => {
                return a.Cards.Count - b.Cards.Count;
            }));
            int mask = 0;
            bool fits;
            // mask is a bit set over the sequences, already sorted by size. Counting up tries
            // removal sets with small sequences first. It stops at the set removing every
            // sequence, even when the placed one alone is wider than the board.
            do {
                mask += 1;
                // SumSequncesTotalLength skips the sets whose bit is set, so sum is the row length
                // if those sets leave.
                int sum = SumSequncesTotalLength(seqs, mask);
                sum += 1 + placedSeq.Cards.Count;
                fits = sum <= _gameData.BoardSizeWidth;
            } while (!fits && mask < (1 << seqs.Count) - 1);
            List<Sequence> removedSeqs = new List<Sequence>();
            for (int i = 0; i < seqs.Count; i++) {
                if ((1 << i & mask) != 0) {
                    removedSeqs.Add(seqs[i]);
                }
            }
            // The largest removed sets are placed first, while the other rows still have the most
            // room.
            removedSeqs.Sort(new Comparison<Sequence>((a, b) => {
                return b.Cards.Count - a.Cards.Count;
            }));
            List<int> otherRows = new List<int>();
            for (int i = 0; i < _gameData.BoardSizeHeight; i++) {
                if (_gameData.BoardSizeY + i != placedSeq.Cards[0].PositionY) {
                    otherRows.Add(_gameData.BoardSizeY + i);
                }
            }
            // Rows nearest the placed row come first, ties going to the row nearer the board's
            // middle. Example: rows 100..103 with the set on 101: rows 100 and 102 are both one
            // away, the middle is 100 + 4/2 = 102, so 102 comes before 100, then 103.
            otherRows.Sort(new Comparison<int>((a, b) => {
                int distA=Math.Abs(a-placedSeq.Cards[0].PositionY);
                int distB =Math.Abs(b-placedSeq.Cards[0].PositionY);
                if (distA != distB) {
                    return distA - distB;
                }
                distA = Math.Abs(a - _gameData.BoardSizeY - Mathf.RoundToInt(_gameData.BoardSizeHeight / 2));
                distB = Math.Abs(b - _gameData.BoardSizeY - Mathf.RoundToInt(_gameData.BoardSizeHeight / 2));
                return distA-distB;
            }));
            for (int i = 0; i < removedSeqs.Count; i++) {
                int curRow = -1;
                do {
                    curRow++;
                    List<Sequence> cs = GetAllSequencesFromRow(otherRows[curRow]);
                    lenWithSeq = SumSequncesTotalLength(cs) + 1 + removedSeqs[i].Cards.Count;
                } while (lenWithSeq > _gameData.BoardSizeWidth && curRow < otherRows.Count-1);
                if (lenWithSeq <= _gameData.BoardSizeWidth) {
                    // found space for the seq on the row
                    RelocateCardsOnBoard(removedSeqs[i].Cards, removedSeqs[i].Cards[0].PositionX, otherRows[curRow],false);
                    ClearSpaceForTilesOnRow(removedSeqs[i]);
                } else {
                    // No row can take this set. The board grows by one bottom row without the
                    // sliding shortcut and the call starts over for the placed set; sets already
                    // moved stay where they went.
                    EnlargeBoardByOneRow(true, false);
                    ClearSpaceForTilesOnBoard(placedSeq);
                    return;
                }
            }
        }
        ClearSpaceForTilesOnRow(placedSeq);

    }

    /// <summary>
    /// With tryToYShiftIfPossible and an empty row on the far edge, the board window only slides
    /// one row toward the requested side and keeps its size. Otherwise the height grows by one, the
    /// width is recomputed for it, X moves left by half the added width (integer division, so 3
    /// added columns move X by 1), and growing at the top also decreases BoardSizeY by one. No
    /// height limit is applied here.
    /// </summary>
    void EnlargeBoardByOneRow(bool enlargeFromBottom, bool tryToYShiftIfPossible) {
        bool verticalShifted = false;
        if (tryToYShiftIfPossible) {
            if (enlargeFromBottom) {
                verticalShifted = GetIsRowEmpty(_gameData.BoardSizeY, null);
            } else {
                verticalShifted = GetIsRowEmpty(_gameData.BoardSizeY + _gameData.BoardSizeHeight - 1, null);
            }
        }
        if (verticalShifted) {
            if (enlargeFromBottom) {
                _gameData.BoardSizeY += 1;
            } else {
                _gameData.BoardSizeY -= 1;
            }
        } else {
            _gameData.BoardSizeHeight += 1;
            int oldWidth = _gameData.BoardSizeWidth;
            _gameData.BoardSizeWidth = GetBoardWidthFromHeightAndClients(_gameData.BoardSizeHeight);
            _gameData.BoardSizeX -= Mathf.FloorToInt((_gameData.BoardSizeWidth - oldWidth) / 2);
            if (!enlargeFromBottom) {
                _gameData.BoardSizeY -= 1;
            }
        }
    }

    /// <summary>
    /// Orders the row's sets together with the placed set by midpoint: x*2 + length-1 is twice the
    /// midpoint, so a 3-tile set at x=10 scores 22. It then counts the columns the sets on each
    /// side need, each with its one-column gap, pulls the placed set far enough inside the board to
    /// leave that room, and pushes its neighbours outward. The placed set is written to the grid
    /// last, since it arrives off the grid.
    /// </summary>
    void ClearSpaceForTilesOnRow(Sequence placedSeq) {
        List<Sequence> seqs = GetAllSequencesFromRow(placedSeq.Cards[0].PositionY);
        seqs.Add(placedSeq);
        seqs.Sort(new Comparison<Sequence>((a, b) => {
            int sumA = a.Cards[0].PositionX * 2 + (a.Cards.Count - 1);
            int sumB = b.Cards[0].PositionX * 2 + (b.Cards.Count - 1);
            return sumA - sumB;
        }));
        int index = seqs.IndexOf(placedSeq);
        int lengthBeforePlaced = index;
        int lengthAfterPlaced = seqs.Count - index - 1;
        for (int i = 0; i < seqs.Count; i++) {
            if (i < index) {
                lengthBeforePlaced += seqs[i].Cards.Count;
            } else if (i > index) {
                lengthAfterPlaced += seqs[i].Cards.Count;
            }
        }
        // Example: board X=100, width 14, one 3-tile set to the left: lengthBeforePlaced = 1 + 3 =
        // 4, so a placed set starting before column 104 is moved to 104.
        if (placedSeq.Cards[0].PositionX < _gameData.BoardSizeX + lengthBeforePlaced) {
            RelocateCardsOnBoard(placedSeq.Cards, (_gameData.BoardSizeX + lengthBeforePlaced), placedSeq.Cards[0].PositionY,false);
        } else if (placedSeq.Cards[0].PositionX > _gameData.BoardSizeX + _gameData.BoardSizeWidth - lengthAfterPlaced - placedSeq.Cards.Count) {
            RelocateCardsOnBoard(placedSeq.Cards, (_gameData.BoardSizeX + _gameData.BoardSizeWidth - lengthAfterPlaced - placedSeq.Cards.Count), placedSeq.Cards[0].PositionY,false);
        }
        // Each left neighbour must end with one blank before the set to its right; the loop stops
        // at the first one that already does, leaving sets further left untouched.
        for (int i = index - 1; i >= 0; i--) {
            int maxPosX = seqs[i + 1].Cards[0].PositionX - 1 - seqs[i].Cards.Count;
            if (seqs[i].Cards[0].PositionX > maxPosX) {
                RelocateCardsOnBoard(seqs[i].Cards, maxPosX, seqs[i].Cards[0].PositionY,true);
            } else {
                break;
            }
        }
        // Each right neighbour must start one blank after the set to its left; again the first set
        // already far enough ends the loop.
        for (int i = index + 1; i < seqs.Count; i++) {
            int minPost = (seqs[i - 1].Cards[0].PositionX + seqs[i - 1].Cards.Count) + 1;
            if (seqs[i].Cards[0].PositionX < minPost) {
                RelocateCardsOnBoard(seqs[i].Cards, minPost, seqs[i].Cards[0].PositionY,true);
            } else {
                break;
            }
        }
        for (int i = 0; i < placedSeq.Cards.Count; i++) {
            _grid[placedSeq.Cards[i].PositionX][placedSeq.Cards[i].PositionY] = placedSeq.Cards[i];
        }
    }

    /// <summary>
    /// Total columns of the unmasked sets laid with one blank between them: lengths 3 and 4 give 4
    /// + 5 - 1 = 8. An empty list or a full mask gives -1, so adding 1 + n yields exactly n for a
    /// lone set of n.
    /// </summary>
    int SumSequncesTotalLength(List<Sequence> seqs, int mask = 0) {
        int retVal = 0;
        for (int i = 0; i < seqs.Count; i++) {
            if ((1 << i & mask) == 0) {
                retVal += 1 + seqs[i].Cards.Count;
            }
        }
        return retVal - 1;
    }
    #endregion
    /// <summary>
    /// Holds the cards of one run together with what AnalyzeSequence derives from them. Color and
    /// Value are set only for the matching Type and ClearStatus does not reset them, so read them
    /// only after checking Type. firstNonJoker and secondNonJoker are indexes into Cards, -1 when
    /// absent.
    /// </summary>
    protected class Sequence {
        public bool IsValidLogic = false;
        public bool IsValidLength = false;
        public SeqType Type = SeqType.Unknown;
        public bool HasPlayerTiles = false;
        public bool HasBoardTiles=false;
        public int Color = 0;
        public int Value = 0;
        public int firstNonJoker = -1;
        public int secondNonJoker = -1;
        public List<Card> Cards = new List<Card>();
        public int PointValue = -1;
        internal void ClearStatus() {
            IsValidLogic = false;
            IsValidLength = false;
            firstNonJoker = -1;
            secondNonJoker = -1;
            Type = SeqType.Unknown;
            HasPlayerTiles = false;
            HasBoardTiles = false;
            PointValue = -1;
        }
    }
    /// <summary>
    /// A single card is logically valid on its own. The first two non-jokers pick the kind: equal
    /// values make a value group, which holds at most NUM_OF_COLORS cards and needs every non-joker
    /// to share that value in a color not seen yet; equal colors make a run, where slot i must hold
    /// value first - firstNonJoker + i within 0..NUM_OF_TILE_NUMBERS-1 and jokers may stand in any
    /// slot. Fewer than two non-jokers is accepted with Type Unknown; any other pair or broken rule
    /// returns with IsValidLogic false.
    /// </summary>
    void AnalyzeSequence(Sequence seq,bool calculateSum=false) {
        seq.ClearStatus();
        seq.IsValidLength = seq.Cards.Count >= MIN_SEQ_LENGTH;
        if (seq.Cards.Count == 1) {
            seq.IsValidLogic = true;
            return;
        }
        for (int i = 0; i < seq.Cards.Count; i++) {
            if (seq.Cards[i].LocationAtStart == Card.CardLocation.Player) {
                seq.HasPlayerTiles = true;
            } else if (seq.Cards[i].LocationAtStart == Card.CardLocation.Board) {
                seq.HasBoardTiles = true;
            }
            if (!seq.Cards[i].IsJoker) {
                if (seq.firstNonJoker == -1) {
                    seq.firstNonJoker = i;
                } else if (seq.secondNonJoker == -1) {
                    seq.secondNonJoker = i;
                }
            }

        }
        if (seq.secondNonJoker != -1) {//2 actual tile on board, others might be joker
            if (seq.Cards[seq.firstNonJoker].Value == seq.Cards[seq.secondNonJoker].Value) {
                seq.Type = SeqType.Value;
                seq.Value = seq.Cards[seq.firstNonJoker].Value;
                if (seq.Cards.Count > Card.NUM_OF_COLORS) {//max sequence length for same value is 4
                    return;
                }
                bool[] hasColor = new bool[4];
                for (int i = 0; i < seq.Cards.Count; i++) {
                    if (seq.Cards[i].IsJoker == false) {//if its not a joker, check if its a card we didnt see yet
                        if (hasColor[seq.Cards[i].Color] == true || seq.Cards[i].Value != seq.Cards[seq.firstNonJoker].Value) {
                            return;
                        }
                    }

                    if (seq.Cards[i].IsJoker == false) {
                        hasColor[seq.Cards[i].Color] = true;
                    }
                }
                seq.IsValidLogic = true;
            } else if (seq.Cards[seq.firstNonJoker].Color == seq.Cards[seq.secondNonJoker].Color) {
                seq.Type = SeqType.Color;
                seq.Color = seq.Cards[seq.firstNonJoker].Color;
                for (int i = 0; i < seq.Cards.Count; i++) {
                    // Example: joker, red 4, joker, red 6 gives firstNonJoker 1 and expected
                    // values 3, 4, 5, 6, which passes; joker, red 0, red 1 fails because the joker
                    // would have to be -1.
                    int val = seq.Cards[seq.firstNonJoker].Value - seq.firstNonJoker + i;
                    if (val >= 0 && val < Card.NUM_OF_TILE_NUMBERS) {
                        if (seq.Cards[i].IsJoker == false) {
                            if (seq.Cards[i].Color != seq.Cards[seq.firstNonJoker].Color) {
                                return;
                            } else if (seq.Cards[i].Value != val) {
                                return;
                            }
                        }
                    } else {
                        return;
                    }
                }
                seq.IsValidLogic = true;

            } else {
                return;
            }
        } else {//1 actual card on board, its all jokers
            seq.IsValidLogic = true;
        }
        // Points count only for a valid, full-length set and are zero when any card began the turn
        // on the board. A value group scores Value+1 per card, jokers included; a run scores the
        // series (val+1) .. (val+count), so a three-card run from Value 9 scores 10+11+12 = 33.
        if (calculateSum) {
            if (!seq.IsValidLogic || !seq.IsValidLength) {
                return;
            }
            if (seq.HasBoardTiles) {
                seq.PointValue = 0;
            } else if (seq.Type == SeqType.Value) {
                seq.PointValue = (seq.Cards[seq.firstNonJoker].Value + 1) * seq.Cards.Count; ;
            } else {
                int val = seq.Cards[seq.firstNonJoker].Value - seq.firstNonJoker;
                seq.PointValue = Mathf.RoundToInt((((val + 1) + (val + 1) + seq.Cards.Count - 1) / 2f) * seq.Cards.Count);
            }
        }
    }

    protected enum CardSortType { Color, Value, XPosition, ColorThenJokers };
    /// <summary>
    /// Sorts the given list in place, so a list taken from _gameData.CardsByPlayerID changes order
    /// for every other reader. XPosition orders by column; ColorThenJokers puts jokers first and
    /// orders the rest by color; Color and Value put jokers last and order by that key, then the
    /// other key, then CardID, which gives a fixed order for non-jokers.
    /// </summary>
    protected void CardSort(ref List<Card> cards, CardSortType sortType) {
        if (sortType == CardSortType.XPosition) {
            cards.Sort((a, b) => { return  a.PositionX - b.PositionX; });
        } else if (sortType == CardSortType.ColorThenJokers) {
            cards.Sort((a, b) => { return  a.IsJoker != b.IsJoker? a.IsJoker?-1:1: a.IsJoker?0 : (a.Color - b.Color  ); });
        } else {
            cards.Sort((a, b) => {
                if (a.IsJoker != b.IsJoker) {
                    return a.IsJoker ? 1 : -1;
                }
                if (!a.IsJoker) {
                    if (sortType == CardSortType.Value) {
                        return a.Value != b.Value ? a.Value - b.Value : a.Color != b.Color ? a.Color - b.Color : a.CardID - b.CardID;
                    }else if (sortType == CardSortType.Color) {
                        return a.Color != b.Color ? a.Color - b.Color : a.Value != b.Value ? a.Value - b.Value : a.CardID - b.CardID;
                    }
                }
                return 0;
            });
        }
    }

    /// <summary>
    /// Rebuilds the grid and checks every run on every grid row. Each must be logically valid and
    /// at least MIN_SEQ_LENGTH long; the first failure sets the error and returns with IsValid
    /// untouched. On a first meld a set may not mix tiles that began on the board with rack tiles,
    /// an existing set may only move as a whole block, and the sets made purely of rack tiles must
    /// reach MIN_SUM_ON_FIRST_MELD points.
    /// </summary>
    void ValidateBoard(bool isFirstMeld, ref MoveValidationState validationState) {
        CreateGrid();
        List<Sequence> allSeqs = GetAllSequencesFromRow(-1);
        int firstMeldSum = 0;
        for (int i = 0; i < allSeqs.Count; i++) {
            AnalyzeSequence(allSeqs[i],true);
            if (allSeqs[i].IsValidLogic==false || allSeqs[i].IsValidLength==false){
                validationState.DebugError="Invalid seq: "+ allSeqs[i].Cards[0].Color +" "+ allSeqs[i].Cards[0].Value;
                validationState.ErrorNotification = MoveValidationState.ErrorNotificationType.InvalidBoard;
                return;
            } else {
                if (isFirstMeld) {
                    if (allSeqs[i].HasBoardTiles) {
                        if (allSeqs[i].HasPlayerTiles) {
                            validationState.DebugError = "Cant add tiles to existing sequences on first meld : " + allSeqs[i].Cards[0].Color + " " + allSeqs[i].Cards[0].Value;
                            validationState.ErrorNotification = MoveValidationState.ErrorNotificationType.FirstMeldManipulation;
                            return;
                        } else {
                            for (int j = 0; j < allSeqs[i].Cards.Count; j++) {
                                // Every card must have shifted by the same (x, y) as the first
                                // one: a set moved from 10..12 on row 100 to 20..22 on row 101
                                // passes with offset (10, 1), while reordering its cards does not.
                                int offsetX = allSeqs[i].Cards[0].PositionX - allSeqs[i].Cards[0].PositionXAtStart;
                                int offsetY = allSeqs[i].Cards[0].PositionY - allSeqs[i].Cards[0].PositionYAtStart;
                                if (allSeqs[i].Cards[j].PositionX - allSeqs[i].Cards[j].PositionXAtStart != offsetX || allSeqs[i].Cards[j].PositionY - allSeqs[i].Cards[j].PositionYAtStart != offsetY) {
                                    validationState.DebugError = "Cant add tiles to existing sequences on first meld : " + allSeqs[i].Cards[0].Color + " " + allSeqs[i].Cards[0].Value;
                                    validationState.ErrorNotification = MoveValidationState.ErrorNotificationType.FirstMeldManipulation;
                                    return;
                                }
                            }
                        }
                    } else {
                        firstMeldSum += allSeqs[i].PointValue;
                    }
                }
            }
        }
        if (isFirstMeld) {
            if (firstMeldSum < MIN_SUM_ON_FIRST_MELD) {
                validationState.DebugError = "First meld sum os too low: " + firstMeldSum;
                validationState.ErrorNotification = MoveValidationState.ErrorNotificationType.FirstMeldSum;
                return;
            }
        }
        validationState.IsValid = true;
    }

    /// <summary>
    /// A set is a maximal run of occupied cells in one row, cards ordered left to right; the run is
    /// closed at the end of each row, so it never spans rows. Row -1 scans every row of the whole
    /// 200 x 200 grid, not just the board rectangle.
    /// </summary>
    protected List<Sequence> GetAllSequencesFromRow(int row) { // row==-1 for any valid row
        List<Sequence> retVal = new List<Sequence>();
        Sequence curSeq = null;
        int start = row > -1 ? row : 0;
        int end = row > -1 ? 1 : _grid[0].Length;
        for (int j = 0; j < end; j++) {
            for (int i = 0; i < _grid.Length; i++) {
                if (_grid[i][start + j] == null) {
                    if (curSeq != null) {
                        retVal.Add(curSeq);
                        curSeq = null;
                    }
                } else {
                    if (curSeq == null) {
                        curSeq = new Sequence();
                    }
                    curSeq.Cards.Add(_grid[i][start + j]);
                }
            }
            if (curSeq != null) {
                retVal.Add(curSeq);
                curSeq = null;
            }
        }
        return retVal;
    }
    /// <summary>
    /// Checks only the board's columns and stops at the first occupied cell; cards listed in mask
    /// count as empty, so a row holding only the cards being moved qualifies. A null mask means no
    /// exceptions.
    /// </summary>
    protected bool GetIsRowEmpty(int row, List<Card> mask) {
        int i = _gameData.BoardSizeX;
        bool empty = true;
        bool terminate;
        while (empty && i < _gameData.BoardSizeX + _gameData.BoardSizeWidth) {
            terminate = (_grid[i][row] == null || (mask != null && mask.IndexOf(_grid[i][row]) > -1));
            empty = terminate;
            i++;
        }
        return empty;
    }

    /// <summary>
    /// Undoes the turn's board changes first, so taking a tile also takes back anything laid this
    /// turn. With an empty stack it returns false and deals nothing. Otherwise the rack is widened
    /// for one more card, the last stack card goes to the first free slot, and both its current and
    /// start-of-turn fields are set so a later UndoMove leaves it on the rack. Returns whether that
    /// card is a joker.
    /// </summary>
    protected bool DealCardToCurrentPlayer() {
        UndoMove();
        if (_gameData.StackCards.Count == 0) {
            return false;
        }
        GameClient client = _gameData.ClientsByseats[_gameData.CurrentSeat];
        MinimizeRackSize(client,1);
        int firstLocation = FindFirstFreeLocationOnRack(_gameData.ClientsByseats[_gameData.CurrentSeat].ID);
        Card card = _gameData.StackCards[_gameData.StackCards.Count - 1];
        card.Location = Card.CardLocation.Player;
        card.LocationAtStart = Card.CardLocation.Player;
        card.OwnerPlayerID = client.ID;
        card.PositionX = firstLocation;
        card.PositionXAtStart = firstLocation;
        card.PositionY = 0;
        card.PositionYAtStart = 0;
        card.MoveType = Card.MovmentType.Deal;
        _gameData.FinalizeAction();
        return card.IsJoker;
    }


    /// <summary>
    /// A CurrentTurnNum of -1 means no turn has been counted yet: inactivity counters reset and the
    /// seat does not advance. Otherwise a multiplayer player whose InactiveTurns reached the kick
    /// threshold stops being human, the seat passes to the next occupied one, and every card's
    /// current place becomes its start-of-turn place, which fixes what UndoMove can restore. The
    /// incoming player's InactiveTurns rises by one at each turn start.
    /// </summary>
    protected virtual void EndTurn() {
        bool isLastTurn = false;
        if (_gameData.CurrentTurnNum > -1) {
            string playerID = _gameData.ClientsByseats[_gameData.CurrentSeat].ID;
            if (_gameData.IsMultiplayer) {
                if (_gameData.ClientsByseats[_gameData.CurrentSeat].InactiveTurns == GameSettingsRef.TurnsToKickInactivePlayer) {
                    _gameData.ClientsByseats[_gameData.CurrentSeat].IsHuman = false;
                }
            }
            do {
                _gameData.CurrentSeat = (_gameData.CurrentSeat + 1) % AVALIBLE_SEATS;
            } while (_gameData.ClientsByseats.ContainsKey(_gameData.CurrentSeat) == false);
            // The flag is read before it is rewritten: a player whose turn begins with an empty
            // stack is marked, and when the turn comes back to that player the game ends instead
            // of a timer starting. Example: the stack empties, seat 1 starts its turn and is
            // flagged, every other seat plays once more, and seat 1's next turn ends the game.
            isLastTurn = _gameData.ClientsByseats[_gameData.CurrentSeat].IsFinalRound;
            _gameData.ClientsByseats[_gameData.CurrentSeat].IsFinalRound = _gameData.StackCards.Count == 0;
            for (int i = 0; i < _gameData.Cards.Length; i++) {
                _gameData.Cards[i].PositionXAtStart = _gameData.Cards[i].PositionX;
                _gameData.Cards[i].PositionYAtStart = _gameData.Cards[i].PositionY;
                _gameData.Cards[i].LocationAtStart = _gameData.Cards[i].Location;
            }
        } else {
            for (int i = 0; i < _gameData.Clients.Count; i++) {
                _gameData.Clients[i].InactiveTurns = 0;
            }
        }
        _gameData.ClientsByseats[_gameData.CurrentSeat].InactiveTurns++;
        _gameData.CurrentTurnNum++;
        if (isLastTurn) {
            _gameData.State = GameData.GameState.Ended;
        } else {
            SetTurnEndTime(false);
        }
    }
    /// <summary>
    /// The deadline is absolute server time: now plus DealTime for a dealing turn, otherwise now
    /// plus the configured turn length converted by GameTimeValueToTime.
    /// </summary>
    protected void SetTurnEndTime(bool isDealingTurn) {
        if (isDealingTurn) {
            _gameData.EndOfCurrentTurnServerTime = MultiplayerMasterRef.GetServerTime() + GameSettingsRef.DealTime; ;
        } else {
            _gameData.EndOfCurrentTurnServerTime = MultiplayerMasterRef.GetServerTime() + GameSettingsRef.GameTimeValueToTime(_gameData.TurnTime);
        }
    }
    /// <summary>
    /// While paused, the seconds since StartOfPause, measured on the local clock, are added back,
    /// so the remaining time stays about constant during the pause.
    /// </summary>
    protected float TurnTimeRemaning() {
        float pausedtime = _gameData.IsPaused ? ((DateTime.Now.Ticks - _gameData.StartOfPause) / TimeSpan.TicksPerSecond) : 0;
        return (float)(_gameData.EndOfCurrentTurnServerTime - MultiplayerMasterRef.GetServerTime() + pausedtime);

    }
    /// <summary>
    /// Sorts the player's own list in place by X and returns the first index i where the i-th card
    /// sits beyond i, the first hole in a rack packed from slot 0: cards at 0, 1 and 3 give 2, and
    /// a rack with no hole gives the card count. The slot is a linear rack index, so it can fall in
    /// the second row.
    /// </summary>
    int FindFirstFreeLocationOnRack(string clientID) {
        List<Card> cards = _gameData.CardsByPlayerID[clientID];
        cards.Sort((a, b) => {
            return a.PositionX - b.PositionX;
        });
        int firstAvailableIndex = 0;
        while (firstAvailableIndex<cards.Count && cards[firstAvailableIndex].PositionX <= firstAvailableIndex) {
            firstAvailableIndex++;
        }
        return firstAvailableIndex;
    }
    /// <summary>
    /// Works on the list stored in CardsByPlayerID, not a copy, so its sorting and removals change
    /// that shared list. A sort request lays the cards out in Color or Value order; a drop puts the
    /// moved cards side by side at the target slot and shifts the others out of the way.
    /// </summary>
    void RearrangePlayerTiles(MovesData movesData) {
        GameClient client = _gameData.ClientsByseats[movesData.MoveMakingSeat];
        List<Card> cards = _gameData.CardsByPlayerID[client.ID];
        for (int i = 0; i < cards.Count; i++) {
            if (cards[i].MoveType != Card.MovmentType.Player) {
                cards[i].MoveType = Card.MovmentType.Auto;
            }
        }
        if (movesData.TypeOfMove == MovesData.MoveType.ArrangeByColor || movesData.TypeOfMove == MovesData.MoveType.ArrangeByValue) {
            if (movesData.TypeOfMove == MovesData.MoveType.ArrangeByColor) {
                CardSort(ref cards, CardSortType.Color);
            } else if (movesData.TypeOfMove == MovesData.MoveType.ArrangeByValue) {
                CardSort(ref cards, CardSortType.Value);
            }
            // Cards wrap after rackWidth columns but rows are spaced by the client's RackWidth.
            // Example: 14 cards, two rows, RackWidth 12: rackWidth = max(10, 7) = 10, so cards
            // 0..9 take slots 0..9 and cards 10..13 take 12..15.
            int rackWidth = Mathf.Max(MIN_RACK_WIDTH, Mathf.CeilToInt(((float)cards.Count) / client.RackHeight));
            for (int i = 0; i < cards.Count; i++) {
                int row = Mathf.FloorToInt((float)i / rackWidth);
                cards[i].PositionX = (i % rackWidth) + (row * client.RackWidth);
            }
            // Room is kept for the tiles laid on the board this turn, which may come back.
            MinimizeRackSize(client, _gameData.BoardCards.FindAll(c => c.LocationAtStart == Card.CardLocation.Player && c.OwnerPlayerID == client.ID).Count);
        } else {
            // The moved cards leave the list first, so they do not count as obstacles at their own
            // target slots.
            int i2 = 0;
            while (i2 < cards.Count) {
                bool contained = false;
                for (int j = 0; j < movesData.MovedCards.Count; j++) {
                    if (cards[i2].CardID == movesData.MovedCards[j]) {
                        cards.RemoveAt(i2);
                        contained = true;
                        break;
                    }
                }
                if (!contained) {
                    i2++;
                }
            }
            Card[] rackSlots = new Card[_gameData.ClientsByseats[movesData.MoveMakingSeat].RackWidth * _gameData.ClientsByseats[movesData.MoveMakingSeat].RackHeight];
            // The column is pulled left so the block fits in one row, and the row is kept.
            // Example: RackWidth 12, target X 22, three cards: column min(10, 9) = 9, row 1,
            // firstSlot 21.
            int firstSlot = Mathf.Min(movesData.TargetPositionX % _gameData.ClientsByseats[movesData.MoveMakingSeat].RackWidth, _gameData.ClientsByseats[movesData.MoveMakingSeat].RackWidth - movesData.MovedCards.Count) + Mathf.FloorToInt(movesData.TargetPositionX / _gameData.ClientsByseats[movesData.MoveMakingSeat].RackWidth) * _gameData.ClientsByseats[movesData.MoveMakingSeat].RackWidth;
            // This is one less than the midpoint of the dropped block, rounded down: firstSlot 21
            // with 3 cards gives 21, so the compaction below runs only for blocks of five or more
            // cards.
            int deltaForOtherSeats = Mathf.FloorToInt((((firstSlot * 2) + movesData.MovedCards.Count - 1) / 2f) - 1);
            cards.Sort((a, b) => {
                return a.PositionX - b.PositionX;
            });
            for (int i3 = 0; i3 < cards.Count; i3++) {
                rackSlots[cards[i3].PositionX] = cards[i3];
            }
            // Walks left from deltaForOtherSeats until it has passed as many empty slots as lie
            // between firstSlot and it, then slides the cards in that stretch left over those
            // holes, so part of the block's room is taken from the left side.
            if (deltaForOtherSeats > firstSlot) {
                int j2 = deltaForOtherSeats;
                int emptyCount = deltaForOtherSeats - firstSlot;
                while (j2 > 0 && emptyCount > 0) {
                    if (rackSlots[j2] == null) {
                        emptyCount--;
                    }
                    j2--;
                }
                emptyCount = 0;
                for (int k = j2; k < deltaForOtherSeats; k++) {
                    if (rackSlots[k] == null) {
                        emptyCount++;
                    } else {
                        rackSlots[k].PositionX -= emptyCount;
                        rackSlots[k - emptyCount] = rackSlots[k];
                        if (emptyCount > 0) {
                            rackSlots[k] = null;
                        }
                    }
                }
            }
            // Cards from firstSlot on that overlap the block are pushed right one after another
            // until a gap absorbs them. Example: firstSlot 3, two moved cards, others at 3, 4, 5,
            // 8: they move to 5, 6, 7 and the card at 8 ends the loop. X is linear, so a push can
            // carry a card from the end of one row to the start of the next; cards pushed past the
            // last slot are collected.
            List<Card> cardsLeftOutOfRange = new List<Card>();
            int curPos = firstSlot + movesData.MovedCards.Count;
            for (int j3 = 0; j3 < cards.Count; j3++) {
                if (cards[j3].PositionX >= firstSlot) {
                    if (cards[j3].PositionX < curPos) {
                        cards[j3].PositionX = curPos;
                        curPos++;
                        if (cards[j3].PositionX >= _gameData.ClientsByseats[movesData.MoveMakingSeat].RackWidth * _gameData.ClientsByseats[movesData.MoveMakingSeat].RackHeight) {
                            cardsLeftOutOfRange.Add(cards[j3]);
                        }
                    } else {
                        break;
                    }
                }
            }
            for (int j4 = 0; j4 < movesData.MovedCards.Count; j4++) {
                _gameData.CardsByCardIDs[movesData.MovedCards[j4]].PositionX = firstSlot + j4;
                _gameData.CardsByCardIDs[movesData.MovedCards[j4]].Location = Card.CardLocation.Player;
            }
            // Cards pushed off the end of the rack go into the lowest empty slots, found after
            // rebuilding the slot map without them.
            if (cardsLeftOutOfRange.Count > 0) {
                for (int i4 = 0; i4 < rackSlots.Length; i4++) {
                    rackSlots[i4] = null;
                }
                for (int i5 = 0; i5 < cards.Count; i5++) {
                    if (cardsLeftOutOfRange.IndexOf(cards[i5]) < 0) {
                        rackSlots[cards[i5].PositionX] = cards[i5];
                    }
                }
                int j5 = 0;
                while (j5 < rackSlots.Length && cardsLeftOutOfRange.Count > 0) {
                    if (rackSlots[j5] == null) {
                        cardsLeftOutOfRange[0].PositionX = j5;
                        cardsLeftOutOfRange.RemoveAt(0);
                    }
                    j5++;
                }
            }
            _gameData.FinalizeAction();
        }
    }
    /// <summary>
    /// Sizes the rack to hold its cards plus cardsAddition. It first widens one column at a time
    /// while capacity is short, moving each card whose X is at or past RackWidth right by one,
    /// which keeps second-row cards in their column, and copies the new X into the start position.
    /// If no widening was needed it compacts and narrows instead. The player's list in
    /// CardsByPlayerID is sorted in place by X.
    /// </summary>
    void MinimizeRackSize(GameClient client, int cardsAddition = 0) {
        List<Card> cards = _gameData.CardsByPlayerID[client.ID];
        CardSort(ref cards, CardSortType.XPosition);
        bool notWidened = true;
        while ((client.RackWidth * client.RackHeight) < cards.Count + cardsAddition) {
            notWidened = false;
            for (int i = 0; i < cards.Count; i++) {
                if (cards[i].PositionX >= client.RackWidth) {
                    cards[i].PositionX += 1;
                    cards[i].PositionXAtStart = cards[i].PositionX;
                }
            }
            client.RackWidth += 1;
        }
        if (notWidened) {
            int emptySpot = 0;
            int rowFreeNum = 1000;
            // find longest contigues empty sequence in each row

            for (int row = 0; row < client.RackHeight; row++) {
                // Free room per row counts leading space in full, each gap between cards minus
                // two, and trailing space; rowFreeNum keeps the smallest over rows and emptySpot
                // the rightmost occupied column. Example: width 14, cards at columns 3 and 13:
                // leading 3, middle gap 13-3-2 = 8, trailing 0, total 11.
                int seqFree = 0;
                int lastIndex = -2;
                for (int i = 0; i < cards.Count; i++) {
                    if (Mathf.Floor((float)cards[i].PositionX / client.RackWidth) == row) {
                        int posInRowOfCard = cards[i].PositionX % client.RackWidth;
                        seqFree += Mathf.Max(0, posInRowOfCard - lastIndex - 2);//no need for seqs of 1 and 2, just save time by turning them into seqs of 0
                        emptySpot = Mathf.Max(emptySpot, posInRowOfCard);
                        lastIndex = posInRowOfCard;
                    }
                }
                seqFree += client.RackWidth - lastIndex - 1;
                rowFreeNum = Mathf.Min(rowFreeNum, seqFree);
            }
            // The rack never shrinks below room for the cards plus cardsAddition.
            int fitTo = Mathf.Max(MIN_RACK_WIDTH, Mathf.CeilToInt((float)(cards.Count + cardsAddition) / client.RackHeight));
            int cardMovshift = 0;
            // Only a rack with a card at column MIN_RACK_WIDTH or beyond is compacted: fitTo
            // becomes the width minus the tightest row's free room, and cardMovshift is how far
            // each row may close up. Otherwise cardMovshift stays 0, the loop below moves nothing,
            // and the rack only narrows to fitTo.
            if (emptySpot >= MIN_RACK_WIDTH) {
                fitTo = Mathf.Max(client.RackWidth - rowFreeNum, fitTo);
                cardMovshift = client.RackWidth - fitTo;
            }
            // Each row is right-aligned against column fitTo-1 from its rightmost card leftward,
            // keeping the original spacing but cutting gaps wider than two while the row's budget
            // lasts. Example: fitTo 12, budget 2, cards at 13 and 3: 13 moves to 11; the gap of 10
            // shrinks by 2 to 8, so the limit for the next card is 3 and it stays.
            for (int row = 0; row < client.RackHeight; row++) {
                int moveable = cardMovshift;
                int maxPos = fitTo + (client.RackWidth * row) - 1;
                int prevPos = -1;
                for (int j = cards.Count - 1; j >= 0; j--) {
                    if (moveable > 0 && Mathf.Floor((float)(cards[j].PositionX / client.RackWidth)) == row) {
                        int freeInSeq = prevPos == -1 ? 0 : prevPos - cards[j].PositionX;
                        if (freeInSeq > 2) {
                            int reduction = Mathf.Min(moveable, freeInSeq - 2);
                            freeInSeq = freeInSeq - reduction;
                            moveable = moveable - reduction;
                        }
                        maxPos -= freeInSeq;
                        prevPos = cards[j].PositionX;
                        if (cards[j].PositionX > maxPos) {
                            cards[j].PositionX = maxPos;
                            if (cards[j].MoveType != Card.MovmentType.Player) {
                                cards[j].MoveType = Card.MovmentType.Auto;
                            }
                        }
                    }
                }
            }
            // Narrowing shifts every card outside row 0 left by one per removed column, keeping
            // the second row's columns, and records the shift as the start position too.
            while (client.RackWidth > fitTo) {
                for (int i = 0; i < cards.Count; i++) {
                    if (cards[i].PositionX >= client.RackWidth) {
                        cards[i].PositionX -= 1;
                        cards[i].PositionXAtStart = cards[i].PositionX;
                    }
                }
                client.RackWidth -= 1;
            }
        }
    }


    #region calculate AI move
    /// <summary>
    /// A set on the board before the AI move. BreakdownAIMoves removes from Cards the cards it
    /// matches to target sets, so what remains is the pool FindCardToFillSeq may take from;
    /// ChildrenCount counts the target sets matched to it.
    /// </summary>
    protected class AIResultParent : Sequence {
        public int ChildrenCount = 0;
    }
    /// <summary>
    /// A set in the AI's target arrangement with its best board match: MatchingCards are its cards
    /// found in the parent, PositioningCard is the leftmost matched parent card and serves as the X
    /// anchor for moves, and MatchStartPosition is the lowest index of a matched card in Cards.
    /// </summary>
    protected class AIResultChild : Sequence {
        public enum SeqMatchType { None, Identical, Partial, Extended, Modified }
        public SeqMatchType MatchType = SeqMatchType.None;
        public AIResultParent ParentSeq;
        public float MatchRate = 0;
        public List<Card> MatchingCards = new List<Card>();
        public int MatchStartPosition = 0;
        public Card PositioningCard;
    }
    /// <summary>
    /// One step for the AI to send: take a tile, confirm, or move the cards in CardMoves to a place
    /// given relative to TargetSeq's PositioningCard.
    /// </summary>
    protected class AIMove {
        public AIResultChild TargetSeq;
        public int TargetPosition;//0-targetCard.PositionX,TargetPosition represents the first free position within the seq, else, relative tp the existing card
        public bool IsTakeCard = false;
        internal bool isConfirmMove = false;
        public int MoveMakingSeat = 0;
        public List<AIMoveCard> CardMoves = new List<AIMoveCard>();
    }
    protected class AIMoveCard {
        public Card Card;
        public bool IsFromBoard;
    }
    /// <summary>
    /// Reads the board as sets from the grid and gets a target arrangement for the seat, from
    /// Integ.Go once the first meld is down and from CalculateFirstMeldAIMove before that; both
    /// results are read as board sets followed by the leftover hand. With no result, or a leftover
    /// hand as large as the whole hand, the only step is taking a tile. Otherwise the arrangement
    /// is broken into steps; if none of them places a rack tile a take-tile step is added, else a
    /// confirm step when asked for.
    /// </summary>
    protected List<AIMove> CalculateAIMoves(int clientSeat, bool addConfirmationMove) {
        string playerID = _gameData.ClientsByseats[clientSeat].ID;
        List<Card> hand = _gameData.CardsByPlayerID[playerID];
        CreateGrid();
        List<Sequence> boardState = GetAllSequencesFromRow(-1);
        List<List<Card>> boardSets = new List<List<Card>>();
        for (int i = 0; i < boardState.Count; i++) {
            boardSets.Add(boardState[i].Cards);
        }
        // The hand is copied so sorting and removals during the search leave the list in
        // CardsByPlayerID as it was; the Card objects themselves are shared.
        List<Card> handcards = CopyCardList(_gameData.CardsByPlayerID[playerID]);
        List<List<Card>> result;
        if (_gameData.ClientsByseats[clientSeat].FirstMeldPlaced) {
            result = Integ.Go(boardSets, handcards, 2, _gameData.CurrentTurnNum,_gameData.StackCards.Count==0);
        } else {
            result = CalculateFirstMeldAIMove(boardSets, handcards);
        }
        if (result == null || result[result.Count - 1].Count == _gameData.CardsByPlayerID[playerID].Count) {
            List<AIMove> retValLast = new List<AIMove>();
            retValLast.Add(new AIMove() { IsTakeCard = true });
            retValLast[0].MoveMakingSeat = clientSeat;
            return retValLast;
        }
        List<Sequence> seqs = new List<Sequence>();
        for (int i = 0; i < result.Count; i++) {
            seqs.Add(new Sequence());
            seqs[i].Cards= result[i];
        }
        List<AIMove> retVal = BreakdownAIMoves(seqs, CopyCardList(_gameData.CardsByPlayerID[playerID]), boardState);
        {
            bool anyMove = false;
            for (int i = 0; i < retVal.Count; i++) {
                for (int j = 0; j < retVal[i].CardMoves.Count; j++) {
                    anyMove |= retVal[i].CardMoves[j].IsFromBoard == false;
                }
            }
            if (!anyMove || retVal.Count == 0) {
                retVal.Add(new AIMove() { IsTakeCard = true });
            } else if (addConfirmationMove) {
                retVal.Add(new AIMove() { isConfirmMove = true });
            }
        }
        for (int i = 0; i < retVal.Count; i++) {
            retVal[i].MoveMakingSeat = clientSeat;
        }
        return retVal;
    }
    /// <summary>
    /// Builds sets from the hand alone, as ValidateBoard forbids touching board sets on a first
    /// meld: one pass over the hand in value order and one in color order, each taking valid sets
    /// of at least three greedily from left to right. A card used by sets of both passes keeps only
    /// the set with more points, the color-pass set on a tie. If the surviving sets reach
    /// MIN_SUM_ON_FIRST_MELD they are appended to a copy of the board sets, with what is left of
    /// the hand last; otherwise null.
    /// </summary>
    private List<List<Card>> CalculateFirstMeldAIMove(List<List<Card>> boardState, List<Card> hand) {
        if (hand.Count < MIN_SEQ_LENGTH) {
            return null;
        }
        List<List<Card>> newBoardCards = new List<List<Card>>();
        for (int s = 0; s < boardState.Count; s++) {
            newBoardCards.Add(CopyCardList(boardState[s]));
        }
        List<Sequence> valueSeqs = new List<Sequence>();
        List<Sequence> colorSeqs = new List<Sequence>();

        for (int r = 0; r < 2; r++) {
            List<Sequence> seqsRef;
            if (r == 0) {
                CardSort(ref hand, CardSortType.Value);
                seqsRef = valueSeqs;
            } else {
                CardSort(ref hand, CardSortType.Color);
                seqsRef = colorSeqs;
            }
            for (int i = 0; i < hand.Count - 1; i++) {
                // The out argument moves i to the last card of the found set, or leaves it when
                // none is found, so the loop's i++ continues after that set.
                Sequence seq = FindFirstValidSeqFromCardList(hand, i, true, out i);
                if (seq != null) {
                    seq.IsValidLogic = true;
                    seqsRef.Add(seq);
                }
            }
        }


        for (int i = 0; i < valueSeqs.Count; i++) {
            for (int j = 0; j < colorSeqs.Count; j++) {
                if (valueSeqs[i].IsValidLogic && colorSeqs[j].IsValidLogic) {
                    bool collision = false;
                    for (int k = 0; k < valueSeqs[i].Cards.Count && !collision; k++) {
                        for (int l = 0; l < colorSeqs[j].Cards.Count && !collision; l++) {
                            collision = valueSeqs[i].Cards[k].CardID == colorSeqs[j].Cards[l].CardID;
                        }
                    }
                    if (collision) {
                        if (valueSeqs[i].PointValue > colorSeqs[j].PointValue) {
                            colorSeqs[j].IsValidLogic = false;
                        } else {
                            valueSeqs[i].IsValidLogic = false;
                        }
                    }
                }
            }
        }
        int oldSum = 0;
        for (int i = 0; i < valueSeqs.Count; i++) {
            if (valueSeqs[i].IsValidLogic) {
                oldSum += valueSeqs[i].PointValue;
            }
        }
        for (int i = 0; i < colorSeqs.Count; i++) {
            if (colorSeqs[i].IsValidLogic) {
                oldSum += colorSeqs[i].PointValue;
            }
        }
        if (oldSum >= MIN_SUM_ON_FIRST_MELD) {
            for (int i = 0; i < valueSeqs.Count; i++) {
                if (valueSeqs[i].IsValidLogic) {
                    newBoardCards.Add(valueSeqs[i].Cards);
                }
                for (int j = 0; j < valueSeqs[i].Cards.Count; j++) {
                    hand.Remove(valueSeqs[i].Cards[j]);
                }
            }
            for (int i = 0; i < colorSeqs.Count; i++) {
                if (colorSeqs[i].IsValidLogic) {
                    newBoardCards.Add(colorSeqs[i].Cards);
                }
                for (int j = 0; j < colorSeqs[i].Cards.Count; j++) {
                    hand.Remove(colorSeqs[i].Cards[j]);
                }
            }
            newBoardCards.Add(hand);
            return newBoardCards;
        }
        return null;
    }
    /// <summary>
    /// Grows a set from startIndex along the list, skipping a card equal to the one before it so a
    /// duplicate does not break a group. It keeps extending while AnalyzeSequence accepts the set
    /// and, once a long-enough set was seen, stops at the first card that breaks it, drops that
    /// card and returns with points computed. A break before any acceptable set, or none by the
    /// end, returns null. Example in value order red 4, blue 4, yellow 4, red 5: the first three
    /// return with endingIndex 2.
    /// </summary>
    protected Sequence FindFirstValidSeqFromCardList(List<Card> hand, int startIndex, bool enforceLength, out int endingIndex) {
        endingIndex = startIndex;
        Sequence seq = new Sequence();
        bool validFound=false;
        for (int endIndex = startIndex; endIndex < hand.Count; endIndex++) {
            if (endIndex == startIndex || CompareCardsValue(hand[endIndex - 1],hand[endIndex])==false) {
                seq.Cards.Add(hand[endIndex]);
                AnalyzeSequence(seq);
                if (seq.IsValidLogic) {
                        if (!enforceLength || seq.IsValidLength == true) {
                            validFound = true;
                        }
                } else if (validFound) {
                    seq.Cards.RemoveAt(seq.Cards.Count-1);
                    endingIndex = endIndex - 1;
                    AnalyzeSequence(seq, true);
                    return seq;
                } else {
                    return null;
                }
            }
        }
        if (validFound) {
            endingIndex = hand.Count - 1;
            AnalyzeSequence(seq, true);
            return seq;
        }
        return null;
    }

    /// <summary>
    /// Compares the target arrangement with the board. The last entry is taken as the leftover hand
    /// and dropped. Each target set is matched greedily to a board set, consuming the matched board
    /// cards; the sets are then ordered by match kind and turned into steps that add cards around
    /// the matched anchor, while new sets are built from unclaimed board cards or hand cards.
    /// Identical and Partial matches produce no step.
    /// </summary>
    List<AIMove> BreakdownAIMoves(List<Sequence> aiResult, List<Card> handInitialState, List<Sequence> boardInitialState) {
        List<Card> leftInHandCards = aiResult[aiResult.Count - 1].Cards;
        aiResult.RemoveAt(aiResult.Count - 1);
        #region parse initialBoard into  AIResultParent 
        List<AIResultParent> initialBoardParsed = new List<AIResultParent>();
        for (int i = 0; i < boardInitialState.Count; i++) {
            initialBoardParsed.Add(new AIResultParent());
            initialBoardParsed[i].Cards = boardInitialState[i].Cards;
            AnalyzeSequence(initialBoardParsed[i]);
        }
        #endregion
        #region parse result into AIResultChild
        List<AIResultChild> resultParsed = new List<AIResultChild>();
        for (int i = 0; i < aiResult.Count; i++) {
            resultParsed.Add(new AIResultChild());
            resultParsed[i].Cards=aiResult[i].Cards;
            AnalyzeSequence(resultParsed[i]);
        }
        #endregion
        #region determine best match between current aiResult and the starting point InitialBoardState for each seq from parent
        List<AIResultChild> copyForBroken = new List<AIResultChild>();
        copyForBroken.AddRange(resultParsed);
        // Each pass picks the best remaining (target, board) pair: an Identical match always wins,
        // Extended or Partial beat Modified and compete by matchRate, and Modified is taken only
        // when nothing better turned up. A displaced candidate's MatchType is reset to None. The
        // loop ends when no pair matches.
        while (copyForBroken.Count > 0) {
            AIResultChild bestMatch = null;
            List<Card> bestCardsMatchInChild = null;
            List<Card> bestCardsMatchInParent = null;
            for (int i = 0; i < copyForBroken.Count; i++) {
                for (int j = 0; j < initialBoardParsed.Count; j++) {
                    List<Card> matchInChild;
                    List<Card> matchInParent;

                    float matchRate;
                    AIResultChild.SeqMatchType match = CompareSeq(copyForBroken[i], initialBoardParsed[j], out matchRate, out matchInChild, out matchInParent);
                    bool bestUpdated = false;
                    if (match == AIResultChild.SeqMatchType.Modified) {
                        if (bestMatch == null) {
                            bestUpdated = true;
                        } else if (bestMatch.MatchType == AIResultChild.SeqMatchType.Modified && matchRate > bestMatch.MatchRate) {
                            bestUpdated = true;
                        }

                    } else if (match == AIResultChild.SeqMatchType.Extended || match == AIResultChild.SeqMatchType.Partial) {
                        if (bestMatch == null || bestMatch.MatchType == AIResultChild.SeqMatchType.Modified) {
                            bestUpdated = true;
                        } else if (bestMatch.MatchType == AIResultChild.SeqMatchType.Partial || bestMatch.MatchType == AIResultChild.SeqMatchType.Extended) {
                            if (matchRate > bestMatch.MatchRate) {
                                bestUpdated = true;
                            }
                        }
                    } else if (match == AIResultChild.SeqMatchType.Identical) {
                        bestUpdated = true;
                    }
                    if (bestUpdated) {
                        if (bestMatch != null) {
                            bestMatch.MatchType = AIResultChild.SeqMatchType.None;
                        }
                        bestMatch = copyForBroken[i];
                        bestMatch.MatchType = match;
                        bestMatch.MatchRate = matchRate;
                        bestMatch.ParentSeq = initialBoardParsed[j];
                        bestCardsMatchInChild = matchInChild;
                        bestCardsMatchInParent = matchInParent;
                    }
                }
            }

            if (bestMatch != null) {
                //result SEQ CAN BE EXTENDED BY ANOTHER PARENT SEQ
                bestMatch.ParentSeq.ChildrenCount++;
                // The anchor is the leftmost matched board card, and the matched cards are taken
                // out of their board set so no other target set or fill can use them. For a value
                // group the matched cards are sorted to the end, so new cards are placed to their
                // left.
                bestMatch.MatchingCards = bestCardsMatchInChild;
                bestMatch.PositioningCard = bestCardsMatchInParent[0];
                for (int i = 0; i < bestCardsMatchInParent.Count; i++) {
                    if (bestCardsMatchInParent[i].PositionX < bestMatch.PositioningCard.PositionX) {
                        bestMatch.PositioningCard = bestCardsMatchInParent[i];
                    }
                }
                if (bestMatch.Type == SeqType.Value) {
                    bestMatch.Cards.Sort((a, b) => {
                        bool f = bestMatch.MatchingCards.Contains(a);
                        bool s = bestMatch.MatchingCards.Contains(b);
                        return f == s ? 0 : f ? 1 : -1;
                    });
                }
                bestMatch.MatchStartPosition = bestMatch.Cards.IndexOf(bestMatch.MatchingCards[0]);
                for (int i = 1; i < bestMatch.MatchingCards.Count; i++) {
                    bestMatch.MatchStartPosition = Mathf.Min(bestMatch.MatchStartPosition, bestMatch.Cards.IndexOf(bestMatch.MatchingCards[i]));
                }
                for (int i = 0; i < bestCardsMatchInParent.Count; i++) {
                    bestMatch.ParentSeq.Cards.Remove(bestCardsMatchInParent[i]);
                }
                copyForBroken.Remove(bestMatch);
            } else {
                break;
            }
        }
        #endregion 
        #region sort resultParsed by match type
        // Step order is Identical, Partial, new sets (None), Extended, Modified. List.Sort is not
        // stable, so sets of one kind may come in any order.
        resultParsed.Sort((a, b) => {
            if (a.MatchType != b.MatchType) {
                if (a.MatchType == AIResultChild.SeqMatchType.Identical) {
                    return -1;
                }
                if (b.MatchType == AIResultChild.SeqMatchType.Identical) {
                    return 1;
                }
                if (a.MatchType == AIResultChild.SeqMatchType.Partial) {
                    return -1;
                }
                if (b.MatchType == AIResultChild.SeqMatchType.Partial) {
                    return 1;
                }
                if (a.MatchType == AIResultChild.SeqMatchType.None) {
                    return -1;
                }
                if (b.MatchType == AIResultChild.SeqMatchType.None) {
                    return 1;
                }

                if (a.MatchType == AIResultChild.SeqMatchType.Extended) {
                    return -1;
                }
                if (b.MatchType == AIResultChild.SeqMatchType.Extended) {
                    return 1;
                }
                return 0;
            } else {
                return 0;
            }
        });
        #endregion
        #region decompose parsed result into a simple list of commands, eg move card to left\right of seq with x,y, add card to rack etc..
        List<AIMove> flattenedMovesNoLimit = new List<AIMove>();
        for (int i = 0; i < resultParsed.Count; i++) {
            // A new set takes each card from the unclaimed board cards if an equal one is there,
            // else from the hand copy; both pools shrink as cards are taken.
            if (resultParsed[i].MatchType == AIResultChild.SeqMatchType.None) {
                // result with no match, simply created new seq from seq cards.
                AIMove newValueMove = new AIMove();
                newValueMove.TargetSeq = resultParsed[i];
                flattenedMovesNoLimit.Add(newValueMove);
                for (int j = 0; j < resultParsed[i].Cards.Count; j++) {
                    newValueMove.CardMoves.Add(FindCardToFillSeq(resultParsed[i].Cards[j], initialBoardParsed, handInitialState));
                }
            } else if (resultParsed[i].MatchType == AIResultChild.SeqMatchType.Extended || resultParsed[i].MatchType == AIResultChild.SeqMatchType.Modified) {
                // Cards before the first matched card form a step at TargetPosition -matchStart,
                // left of the anchor, and after each matched card a new step starts one past it.
                // Example: target A, B, M1, M2, C with M1 and M2 matched: A and B go to -2, and C
                // to +2, right after M2 at +1. Steps left empty are dropped.
                int matchStart = 0;
                for (int j = 0; j < resultParsed[i].Cards.Count; j++) {
                    if (resultParsed[i].MatchingCards.Contains(resultParsed[i].Cards[j])) {
                        matchStart = j;
                        break;
                    }
                }
                AIMove placmentMove = new AIMove();
                placmentMove.TargetSeq = resultParsed[i];
                flattenedMovesNoLimit.Add(placmentMove);
                placmentMove.TargetPosition = (-matchStart);
                for (int j = 0; j < resultParsed[i].Cards.Count; j++) {
                    if (resultParsed[i].MatchingCards.Contains(resultParsed[i].Cards[j])==false) {
                        placmentMove.CardMoves.Add(FindCardToFillSeq(resultParsed[i].Cards[j], initialBoardParsed, handInitialState));
                    } else {
                        if (placmentMove.CardMoves.Count > 0) {
                            placmentMove = new AIMove();
                            placmentMove.TargetSeq = resultParsed[i];
                            flattenedMovesNoLimit.Add(placmentMove);
                        }
                        placmentMove.TargetPosition = (j - matchStart + 1);
                    }
                }
                if (placmentMove.CardMoves.Count == 0) {
                    flattenedMovesNoLimit.Remove(placmentMove);
                }
            }
        }

        #endregion
        // Splits each step into chunks whose cards all come from the hand, or are board cards
        // sitting side by side on one row; each chunk becomes its own move at TargetPosition plus
        // its offset. Chunks left of an existing set are reversed so the one nearest the anchor
        // goes first: with -2 split into -2 and -1, the -1 chunk lands against the set and the -2
        // chunk then lands against it.
        List<List<AIMove>> flattenedMovesPerSeqWithBoardCardsGroupedByOngoingAddition = new List<List<AIMove>>();
        for (int i = 0; i < flattenedMovesNoLimit.Count; i++) {
            flattenedMovesPerSeqWithBoardCardsGroupedByOngoingAddition.Add(new List<AIMove>());
            if (flattenedMovesNoLimit[i].CardMoves.Count > 1) {
                int removeIndex = 0;
                for (int j = 1; j < flattenedMovesNoLimit[i].CardMoves.Count; j++) {
                    bool noAdjecencyBreak = flattenedMovesNoLimit[i].CardMoves[j].IsFromBoard == false && flattenedMovesNoLimit[i].CardMoves[j - 1].IsFromBoard == false;
                    noAdjecencyBreak |= flattenedMovesNoLimit[i].CardMoves[j].IsFromBoard == true && flattenedMovesNoLimit[i].CardMoves[j - 1].IsFromBoard == true && flattenedMovesNoLimit[i].CardMoves[j].Card.PositionY==flattenedMovesNoLimit[i].CardMoves[j-1].Card.PositionY && Mathf.Abs(flattenedMovesNoLimit[i].CardMoves[j].Card.PositionX-flattenedMovesNoLimit[i].CardMoves[j-1].Card.PositionX)==1;
                    if (noAdjecencyBreak==false) {
                        //create moveiter start:removeIndex, liveCount:j
                        AIMove setMove = new AIMove();
                        setMove.TargetPosition = flattenedMovesNoLimit[i].TargetPosition + removeIndex;
                        setMove.CardMoves = flattenedMovesNoLimit[i].CardMoves.GetRange(removeIndex, j - removeIndex);
                        setMove.TargetSeq = flattenedMovesNoLimit[i].TargetSeq;
                        flattenedMovesPerSeqWithBoardCardsGroupedByOngoingAddition[i].Add(setMove);
                        removeIndex = j;
                    }
                }
                AIMove lastMove = new AIMove();
                lastMove.TargetPosition = flattenedMovesNoLimit[i].TargetPosition + removeIndex;
                lastMove.CardMoves = flattenedMovesNoLimit[i].CardMoves.GetRange(removeIndex, flattenedMovesNoLimit[i].CardMoves.Count - removeIndex);
                lastMove.TargetSeq = flattenedMovesNoLimit[i].TargetSeq;
                flattenedMovesPerSeqWithBoardCardsGroupedByOngoingAddition[i].Add(lastMove);
                if (flattenedMovesNoLimit[i].TargetPosition < 0 && flattenedMovesNoLimit[i].TargetSeq.MatchType != AIResultChild.SeqMatchType.None) {
                    flattenedMovesPerSeqWithBoardCardsGroupedByOngoingAddition[i].Reverse();
                }
            } else {
                flattenedMovesPerSeqWithBoardCardsGroupedByOngoingAddition[i].Add(flattenedMovesNoLimit[i]);
            }
        }


        flattenedMovesNoLimit = new List<AIMove>();
        for (int i = 0; i < flattenedMovesPerSeqWithBoardCardsGroupedByOngoingAddition.Count; i++) {
            for (int j = 0; j < flattenedMovesPerSeqWithBoardCardsGroupedByOngoingAddition[i].Count; j++) {
                flattenedMovesNoLimit.Add(flattenedMovesPerSeqWithBoardCardsGroupedByOngoingAddition[i][j]);
            }
        }
        return flattenedMovesNoLimit;
    }
    /// <summary>
    /// Turns one step into a MovesData aimed at the board. For a new set with no anchor yet it
    /// picks a random row with room for the cards plus a blank each side, or any row when none has
    /// room, then a free column, preferring one with blanks on both sides, and makes the first
    /// moved card the set's PositioningCard. Later steps read the anchor's position at conversion
    /// time, so each step must be converted only after the previous one has been applied.
    /// </summary>
    protected MovesData AIMoveToClientMove(AIMove aiMove) {
        MovesData retVal = new MovesData();
        retVal.MoveMakingSeat = aiMove.MoveMakingSeat;
        retVal.TargetLocation = Card.CardLocation.Board;
        if (aiMove.IsTakeCard) {
            retVal.TypeOfMove = MovesData.MoveType.TakeTile;
        }else if (aiMove.isConfirmMove) {
            retVal.TypeOfMove = MovesData.MoveType.Confirm;
        } else {
            retVal.TypeOfMove = MovesData.MoveType.MoveTiles;
            List<Card> move = new List<Card>();
            for (int i = 0; i < aiMove.CardMoves.Count; i++) {
                move.Add(aiMove.CardMoves[i].Card);
                retVal.MovedCards.Add(move[i].CardID);
            }
            if (aiMove.TargetSeq.MatchType == AIResultChild.SeqMatchType.None && aiMove.TargetSeq.PositioningCard==null) {
                CreateGrid();
                List<int> goodRows = new List<int>();
                for (int i = 0; i < _gameData.BoardSizeHeight; i++) {
                    if ((_gameData.BoardSizeWidth- SumSequncesTotalLength(GetAllSequencesFromRow(_gameData.BoardSizeY + i))) >= aiMove.CardMoves.Count + 2) {
                        goodRows.Add(_gameData.BoardSizeY+i);
                    }
                }
                aiMove.TargetSeq.PositioningCard = move[0];
                if (goodRows.Count > 0) {
                    retVal.TargetPositionY = goodRows[UnityEngine.Random.Range(0, goodRows.Count)];
                } else {
                    retVal.TargetPositionY = UnityEngine.Random.Range(_gameData.BoardSizeY, _gameData.BoardSizeY+_gameData.BoardSizeHeight);
                }
                List<int> freeCol = new List<int>();
                for (int i = 0; i < _gameData.BoardSizeWidth; i++) {
                    if (_grid[_gameData.BoardSizeX + i][retVal.TargetPositionY] == null) {
                        freeCol.Add(_gameData.BoardSizeX + i);
                    }
                }
                // Columns that leave an empty column each side of the set come first, so it joins no
                // neighbouring set.
                List<int> apartCol = freeCol.FindAll(x => Array.FindIndex(_grid, x - 1, aiMove.CardMoves.Count + 2, column => column[retVal.TargetPositionY] != null) < 0);
                retVal.TargetPositionX = apartCol.Count > 0 ? apartCol[UnityEngine.Random.Range(0, apartCol.Count)] : freeCol[UnityEngine.Random.Range(0, freeCol.Count)];
            } else {
                retVal.TargetPositionX = (aiMove.TargetSeq.PositioningCard.PositionX + aiMove.TargetPosition);
                retVal.TargetPositionY = aiMove.TargetSeq.PositioningCard.PositionY;
                retVal.PreferredCardToAttatchTo = aiMove.TargetSeq.PositioningCard.CardID;
                // A block placed left of the anchor moves right if any cell of its span is taken,
                // to sit just after the rightmost occupied one. Example: anchor X 50,
                // TargetPosition -2, two cards: cells 48 and 49; if only 48 is taken the target
                // becomes 49.
                if (aiMove.TargetPosition < 0) {
                    for (int i = aiMove.TargetPosition + aiMove.CardMoves.Count; i > aiMove.TargetPosition; i--) {
                        if (_grid[aiMove.TargetSeq.PositioningCard.PositionX + i - 1][retVal.TargetPositionY] != null) {
                            retVal.TargetPositionX = (aiMove.TargetSeq.PositioningCard.PositionX + i);
                            break;
                        }
                    }
                }
            }

        }

        return retVal;
    }

    /// <summary>
    /// Looks for a card equal in value and color, or any joker for a joker, first among board cards
    /// no target set claimed and then in the hand copy, and removes the one it takes so it cannot
    /// be used twice. Returns null when neither pool has one.
    /// </summary>
    AIMoveCard FindCardToFillSeq(Card card, List<AIResultParent> initialBoardParsed, List<Card> handInitialState) {
        for (int j = 0; j < initialBoardParsed.Count; j++) {
            for (int k = 0; k < initialBoardParsed[j].Cards.Count; k++) {
                if (initialBoardParsed[j].Cards.Contains(initialBoardParsed[j].Cards[k]) && CompareCardsValue(card, initialBoardParsed[j].Cards[k])) {
                    PrintCardList("bring card " + CardToString(card) + " from board", initialBoardParsed[j].Cards);
                    AIMoveCard retVal = new AIMoveCard() { Card = initialBoardParsed[j].Cards[k], IsFromBoard = true };
                    initialBoardParsed[j].Cards.RemoveAt(k);
                    return retVal;
                }
            }
        }
        for (int i = 0; i < handInitialState.Count; i++) {
            if (CompareCardsValue(card, handInitialState[i])) {
                AIMoveCard retVal = new AIMoveCard() { Card = handInitialState[i], IsFromBoard = false };
                handInitialState.RemoveAt(i);
                return retVal;
            }
        }
        return null;
    }
    /// <summary>
    /// Sets of a different kind, value or color do not match. For value groups every pair of equal
    /// cards counts. For runs the child is walked from its first card equal to a non-joker of the
    /// parent, stepping through the parent in lockstep; a break restarts the match list, so the
    /// last contiguous stretch is kept. Fewer than two matches is None; otherwise lengths and match
    /// count decide, e.g. a 3-card parent fully inside a 5-card child is Extended with rate 0.6.
    /// </summary>
    AIResultChild.SeqMatchType CompareSeq(AIResultChild child, AIResultParent parent, out float matchRate, out List<Card> matchingCardsChild, out List<Card> matchingCardsParent) {
        matchRate = 0;
        matchingCardsChild = new List<Card>();
        matchingCardsParent = new List<Card>();
        if (child.Type != parent.Type) {
            return AIResultChild.SeqMatchType.None;
        }
        if (child.Type == SeqType.Value && child.Value != parent.Value) {
            return AIResultChild.SeqMatchType.None;
        }
        if (child.Type == SeqType.Color && child.Color != parent.Color) {
            return AIResultChild.SeqMatchType.None;
        }
        if (child.Type == SeqType.Value) {
            for (int j = 0; j < child.Cards.Count; j++) {
                for (int k = 0; k < parent.Cards.Count; k++) {
                    if (CompareCardsValue(child.Cards[j], parent.Cards[k])) {
                        matchingCardsChild.Add(child.Cards[j]);
                        matchingCardsParent.Add(parent.Cards[k]);
                    }
                }
            }
        } else {
            bool contigiousCurrentlyFound = false;
            for (int j = -1, k = 0; k < child.Cards.Count && j < parent.Cards.Count; k++) {
                if (j == -1) {
                    for (int r = 0; r < parent.Cards.Count; r++) {
                        if (CompareCardsValue(child.Cards[k], parent.Cards[r]) && !parent.Cards[r].IsJoker) {
                            j = r;
                            break;
                        }
                    }
                }
                if (j > -1) {
                    if (CompareCardsValue(child.Cards[k], parent.Cards[j])) {
                        if (!contigiousCurrentlyFound) {
                            matchingCardsChild.Clear();
                            matchingCardsParent.Clear();
                        }
                        matchingCardsChild.Add(child.Cards[k]);
                        matchingCardsParent.Add(parent.Cards[j]);
                        contigiousCurrentlyFound = true;
                    } else {
                        contigiousCurrentlyFound = false;
                    }
                    j++;
                }
            }
        }
        int matchCount = matchingCardsChild.Count;
        if (matchCount < 2) {
            return AIResultChild.SeqMatchType.None;
        }
        if (child.Cards.Count > parent.Cards.Count) {
            if (matchCount == parent.Cards.Count) {
                matchRate = ((float)matchCount) / child.Cards.Count;
                return AIResultChild.SeqMatchType.Extended;
            } else {
                matchRate = ((float)matchCount) / (child.Cards.Count);
                return AIResultChild.SeqMatchType.Modified;
            }

        } else if (child.Cards.Count < parent.Cards.Count) {
            if (matchCount == child.Cards.Count) {
                matchRate = ((float)matchCount) / parent.Cards.Count;
                return AIResultChild.SeqMatchType.Partial;
            } else {
                matchRate = ((float)matchCount) / (child.Cards.Count);
                return AIResultChild.SeqMatchType.Modified;
            }

        } else {
            if (matchCount == child.Cards.Count) {
                return AIResultChild.SeqMatchType.Identical;
            } else {
                matchRate = ((float)matchCount) / (child.Cards.Count);
                return AIResultChild.SeqMatchType.Modified;
            }
        }
    }
    /// <summary>
    /// Compares faces, not identities: two copies of one tile match, and any joker matches any
    /// joker.
    /// </summary>
    bool CompareCardsValue(Card a, Card b) {
        if (a.IsJoker != b.IsJoker) {
            return false;
        }
        if (a.IsJoker) {
            return true;
        }
        return a.Value == b.Value && a.Color == b.Color;
    }
    /// <summary>
    /// A new list holding the same Card objects; reordering or removing from it leaves the original
    /// list as it was, but card fields changed through it are shared.
    /// </summary>
    List<Card> CopyCardList(List<Card> original) {
        List<Card> clone = new List<Card>();
        clone.AddRange(original);
        return clone;
    }
    void PrintCardList(string header, List<Card> cards) {
    }
    /// <summary>
    /// Shows Value + 1 followed by one letter chosen by the color index from a fixed four-letter
    /// string.
    /// </summary>
    string CardToString(Card card) {
        if (card.IsJoker) {
            return "J";
        } else {
            string colors = "LBYR";
            return ((card.Value + 1) + " " + colors[card.Color]);
        }
    }
    #endregion
}
