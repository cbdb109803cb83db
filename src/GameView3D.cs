/*
 * Presents a tile game in 3D: one tile object per card, placed on a rack, on a board grid, on a
 * stack or at opponent seats, and turns mouse input into tile selections and moves. Init builds
 * the tiles and measures the screen areas, and must run before Activate, whose Reset uses both.
 * ArrangeFromGameData takes each new game state, resizes the board, and moves or deals tiles to
 * world positions got from grid coordinates. Mouse press, drag and release map the pointer back to
 * rack or board cells, grow a timed selection, and report hovers and finished moves through
 * events. Rack and board geometry live in shared fields that UpdateRackSize and UpdateBoardSize
 * recompute only when their inputs change.
 */
using Assets._OriginalGame.Scripts.Game;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class GameView3D : BaseView
{
    public GameObject BoardGridPlacemarker;
    public GameObject RackGridPlacemarker;
    public GameObject TilePrefab;
    /// <summary>
    /// Indexed by card type; the very last card's tile takes the entry after its own type's.
    /// </summary>
    public Texture[] _tilesTexture;

    public Camera GameCamera;
    public Vector3 StackLocation;

    /// <summary>
    /// Horizontal spacing between neighbouring cells, shared by rack and board, and also the gap
    /// between dragged tiles laid side by side.
    /// </summary>
    public Vector2 GridRackRightStep;
    /// <summary>
    /// World offset from one board row to the next.
    /// </summary>
    public Vector2 GridDownStep;
    /// <summary>
    /// World offset from one rack row to the next.
    /// </summary>
    public Vector2 RackDownStep;

    /// <summary>
    /// Opponent spots, ordered by how many seats each opponent sits after the local player,
    /// wrapping round.
    /// </summary>
    public Vector2[] EnemiesLocation;

    public Vector2 Tilesize;
    /// <summary>
    /// Lets the pointer resolve to cells up to this many beyond each edge of the current board
    /// grid.
    /// </summary>
    public int BoardScanPadding;
    public Vector3 DealPathPosition;

    private GameData _lastKnownGameData;
    private string _lastKnownPlayerID;

    private List<GameObject> _boardPlaceMarkers = new List<GameObject>();
    private List<GameObject> _rackPlaceMarkers = new List<GameObject>();
    /// <summary>
    /// Indexed by CardID, one tile per card.
    /// </summary>
    private TileContainer[] _tiles;

    public RectTransform BoardPlayArea;
    public Canvas BoardParentCanvas;
    /// <summary>
    /// Board area in screen pixels, fixed once by Init.
    /// </summary>
    Rect _boardScreenLimits;

    public float RackWorldYOffest;
    public Image RackPlayArea;

    List<TileContainer> _selectedTiles;
    /// <summary>
    /// Tile's target position minus the press point, so dragged tiles keep the offset at which they
    /// were grabbed.
    /// </summary>
    Vector3 _startOfSelectionPositionOffset;
    /// <summary>
    /// World point of the press; the selection keeps growing only while the pointer stays within
    /// 0.3 units of it.
    /// </summary>
    Vector3 _startOfSelectionPositionFixed;


    private int _rackWidth;
    private int _rackHeight;
    private int _boardGridWidth, _boardGridHeight;
    /// <summary>
    /// Board coordinate of grid cell (0,0): subtracted when placing tiles, added back when reading
    /// the pointer.
    /// </summary>
    private int _boardGridXOffset = 0, _boardGridYOffset = 0;

    /// <summary>
    /// World position of board cell (0,0); its z is the depth plane chosen by UpdateBoardSize.
    /// </summary>
    Vector3 _gridTopLeft = new Vector3();
    /// <summary>
    /// The very list passed to StartSelection, emptied from the front as cards join the selection.
    /// </summary>
    List<Card> _cardsToBeSelected;

    /// <summary>
    /// Scratch vectors shared by several methods, so none holds a value across a call into another
    /// method that writes it.
    /// </summary>
    Vector3 _tempVector3 = new Vector3();
    Vector3 _tempVector3B = new Vector3();
    Vector2 _tempVector2 = new Vector2();

    /// <summary>
    /// Board area corners at the current depth, inset by half a cell so they bound cell centres
    /// rather than edges.
    /// </summary>
    Vector3 _topLeftBoardCorner;
    Vector3 _bottomRightBoardCorner;

    /// <summary>
    /// World centre of rack slot (0,0), and the rack's top-middle anchor from which it is centred.
    /// </summary>
    Vector3 _rackCornerWorld = new Vector3();
    Vector3 _rackMiddleWorld = new Vector3();

    public event DMoveMadeDel EMoveMade;
    public event DTileSelectionDel EPlayerClickedATile;
    public event System.Action<int, int, List<Card>> ETilesHoverBoard;

    /// <summary>
    /// Builds the tiles, measures the board and rack areas, and returns the board area's column
    /// capacity over its row capacity: (width / height) divided by (right step length / down step
    /// length). E.g. a 10 by 5 area with steps 1 and 1.5 gives 2 / 0.667 = 3.
    /// </summary>
    public float
        Init()
    {
        GameCamera.opaqueSortMode = UnityEngine.Rendering.OpaqueSortMode.FrontToBack;
        GameCamera.transparencySortMode = TransparencySortMode.CustomAxis;
        _tiles = new TileContainer[Card.TOTAL_CARDS];
        _selectedTiles = new List<TileContainer>();
        for (int i = 0; i < _tiles.Length; i++)
        {
            _tiles[i] = new TileContainer();
            _tiles[i].TileObject = Instantiate(TilePrefab);
            // Texture and name follow the index modulo the type count, so CardIDs cycle through
            // the types.
            int cardTypeIndex = i % Card.NUM_OF_CARDS_TYPES;

            _tiles[i].TileObject.GetComponent<MeshRenderer>().material.mainTexture = _tilesTexture[cardTypeIndex];

            if (i == Card.TOTAL_CARDS - 1)
                _tiles[i].TileObject.GetComponent<MeshRenderer>().material.mainTexture = _tilesTexture[cardTypeIndex + 1];

            // Name gives number then group: with N numbers per group, type index N+2 yields "Card
            // 3 1".
            _tiles[i].TileObject.name = "Card " + (cardTypeIndex % Card.NUM_OF_TILE_NUMBERS + 1) + " " + (Mathf.FloorToInt(cardTypeIndex / Card.NUM_OF_TILE_NUMBERS));

            _tiles[i].Init();
        }

        Vector3[] boardScreenCorners = new Vector3[4];

        // Corners come bottom-left, top-left, top-right, bottom-right; entries 0 and 2 span the
        // screen rectangle.
        BoardPlayArea.GetWorldCorners(boardScreenCorners);
        boardScreenCorners[0] = GameCamera.WorldToScreenPoint(boardScreenCorners[0]);
        boardScreenCorners[2] = GameCamera.WorldToScreenPoint(boardScreenCorners[2]);
        _boardScreenLimits.xMin = boardScreenCorners[0].x;
        _boardScreenLimits.yMin = boardScreenCorners[0].y;
        _boardScreenLimits.xMax = boardScreenCorners[2].x;
        _boardScreenLimits.yMax = boardScreenCorners[2].y;


        Vector3[] rackScreenCorners = new Vector3[4];
        RackPlayArea.rectTransform.GetWorldCorners(rackScreenCorners);
        // Top-left and top-right give the rack's top edge, whose midpoint becomes the rack anchor.
        rackScreenCorners[1] = GameCamera.WorldToScreenPoint(rackScreenCorners[1]);
        rackScreenCorners[2] = GameCamera.WorldToScreenPoint(rackScreenCorners[2]);

        _tempVector3 = Vector3.Lerp(rackScreenCorners[1], rackScreenCorners[2], 0.5f);
        // Distance from the camera equal to minus its z, which meets world z = 0 for a camera
        // facing along +z.
        _tempVector3.z = -GameCamera.transform.position.z;
        _rackMiddleWorld = GameCamera.ScreenToWorldPoint(_tempVector3);

        _rackMiddleWorld.y += RackWorldYOffest;
        // Raised by the configured offset, then lowered half a tile so slot centres sit below the
        // top edge.
        _rackMiddleWorld.y -= Tilesize.y / 2;

        // Depth-0 corners feed only the ratio returned below; UpdateBoardSize recomputes them at
        // its own depth.
        CalculateBoardCorners3DForPlaneDepth(0);

        return Mathf.Abs((_bottomRightBoardCorner.x - _topLeftBoardCorner.x) / (_bottomRightBoardCorner.y - _topLeftBoardCorner.y) / (GridRackRightStep.magnitude / GridDownStep.magnitude));
    }
    /// <summary>
    /// Every activation snaps all tiles back to the stack and resets the rack.
    /// </summary>
    public override bool Activate()
    {
        bool result = base.Activate();
        Reset();
        return result;
    }

    /// <summary>
    /// Snaps each tile to the stack with animation skipped and sets the rack to its minimum width;
    /// needs Init's tiles and rack anchor.
    /// </summary>
    private void Reset()
    {
        for (int i = 0; i < _tiles.Length; i++)
        {
            _tiles[i].SetPosition(StackLocation, false, true);
        }

        UpdateRackSize(GameDataManipulator.MIN_RACK_WIDTH, GameDataManipulator.RACK_HEIGHT);
    }

    /// <summary>
    /// Waits for the end of the frame, then places every tile for the given state. On the deal turn
    /// the whole deal is animated with staggered delays; otherwise each tile goes where its
    /// location says, and a drop sound plays for cards a player moved.
    /// </summary>
    public IEnumerator ArrangeFromGameData(GameData gameData, string playerID, bool skipAnimation)
    {
        yield return new WaitForEndOfFrame();

        // Stored before any early exit; OnMouseUp replays these when a drop lands off both grids.
        _lastKnownGameData = gameData;
        _lastKnownPlayerID = playerID;

        if (gameData == null || gameData.State == GameData.GameState.WaitingForPlayer)
        {
            Reset();
            yield break;
        }

        // A player id missing from the game leaves every tile where it is.
        if (!gameData.ClientsByIDs.ContainsKey(playerID))
            yield break;

        UpdateBoardSize(gameData.BoardSizeWidth, gameData.BoardSizeHeight, gameData.BoardSizeX, gameData.BoardSizeY);

        Dictionary<string, Vector3> seatPositionByClientID = new Dictionary<string, Vector3>();
        int localPlayerSeat = gameData.ClientsByIDs[playerID].Seat;

        // Opponents map to EnemiesLocation by seats counted after the local one, wrapping: with 4
        // seats and local seat 2, seat 3 takes entry 0, seat 0 entry 1 and seat 1 entry 2.
        for (int i = 0; i < gameData.Clients.Count; i++)
        {
            if (gameData.Clients[i].ID != playerID)
            {
                if (gameData.Clients[i].Seat > localPlayerSeat)
                    seatPositionByClientID[gameData.Clients[i].ID] = EnemiesLocation[gameData.Clients[i].Seat - localPlayerSeat - 1];
                else
                    seatPositionByClientID[gameData.Clients[i].ID] = EnemiesLocation[gameData.Clients[i].Seat - localPlayerSeat - 1 + GameDataManipulator.AVALIBLE_SEATS];
            }

        }

        for (int i = 0; i < gameData.Cards.Length; i++)
        {
            // Tiles take the new card data before any placement below reads it.
            _tiles[gameData.Cards[i].CardID].UpdateCardData(gameData.Cards[i]);
        }

        if (gameData.CurrentTurnNum == -1)
        {

            SoundMaster.PlaySound(SoundMaster.SoundName.Deal);

            // Delays interleave players: card j of player i starts at (j * players + i) *
            // interval. E.g. DealTime 2.5, 2 players, 10 cards each gives an interval of 0.1, so
            // player 1's card j = 3 waits 0.7 s.
            float playerDealinterval = (GameSettings.Instance.DealTime - 0.5f) / (gameData.Clients.Count * MasterClient.CARDS_TO_DEAL);
            float clientDealinterval = playerDealinterval * gameData.Clients.Count;

            //Deal cards
            for (int i = 0; i < gameData.Clients.Count; i++)
            {
                for (int j = 0; j < gameData.CardsByPlayerID[gameData.Clients[i].ID].Count; j++)
                {
                    Card card = gameData.CardsByPlayerID[gameData.Clients[i].ID][j];
                    TileContainer tile = _tiles[card.CardID];
                    float dealdelay = (i * playerDealinterval) + j * clientDealinterval;

                    if (card.OwnerPlayerID == playerID)
                    {
                        // PositionX is a flat rack slot: with width 10, slot 13 is column 3, row
                        // 1.
                        tile.DealCard(GetRackWorldPosition((card.PositionX % _rackWidth), Mathf.FloorToInt(card.PositionX / _rackWidth)), DealPathPosition, true, dealdelay);
                    }
                    else
                    {
                        tile.DealCard(seatPositionByClientID[card.OwnerPlayerID], DealPathPosition, false, dealdelay);
                    }
                }
            }
        }
        else
        {
            //ARRANGE CARDS

            int cardsTouchedCounter = 0;
            // Every tile is placed, not only the ones listed in gameData.Cards.
            for (int i = 0; i < _tiles.Length; i++)
            {
                switch (_tiles[i].CurrentLocation)
                {
                    case Card.CardLocation.Stack:
                        _tiles[i].SetPosition(StackLocation, false, skipAnimation);
                        break;

                    case Card.CardLocation.Player:
                        if (_tiles[i].CurrentOwnerPlayerID == playerID)
                        {
                            Vector3 projectedPosition = GetRackWorldPosition((_tiles[i].CurrentPositionX % _rackWidth), Mathf.FloorToInt(_tiles[i].CurrentPositionX / _rackWidth));

                            // Cards marked as dealt fly in along the deal path with no delay.
                            if (_tiles[i].CardData.MoveType == Card.MovmentType.Deal)
                                _tiles[i].DealCard(projectedPosition, DealPathPosition, true, 0);
                            else
                                _tiles[i].SetPosition(projectedPosition,true, skipAnimation);
                        }
                        else
                        {
                            if (_tiles[i].CardData.MoveType == Card.MovmentType.Deal)
                                _tiles[i].DealCard(seatPositionByClientID[_tiles[i].CurrentOwnerPlayerID], DealPathPosition, false, 0);
                            else
                                _tiles[i].SetPosition(seatPositionByClientID[_tiles[i].CurrentOwnerPlayerID], false, skipAnimation);
                        }

                        // Counted for the sound: local rack cards moved by a player, and board
                        // cards moved by any player.
                        if (_tiles[i].CardData.MoveType == Card.MovmentType.Player && _tiles[i].CardData.OwnerPlayerID == _lastKnownPlayerID)
                            cardsTouchedCounter++;

                        break;

                    case Card.CardLocation.Board:

                        // Board coordinates minus the grid offset give grid-local cells.
                        _tiles[i].SetPosition(GetBoardWorldPosition(_tiles[i].CurrentPositionX - _boardGridXOffset, _tiles[i].CurrentPositionY - _boardGridYOffset), true, skipAnimation);

                        if (_tiles[i].CardData.MoveType == Card.MovmentType.Player)
                            cardsTouchedCounter++;

                        break;

                    default:
                        break;
                }
            }

            if (cardsTouchedCounter > 0)
            {
                if (cardsTouchedCounter == 1)
                {
                    SoundMaster.PlaySound(SoundMaster.SoundName.CardsDropOne);
                }
                else
                {
                    SoundMaster.PlaySound(SoundMaster.SoundName.CardsDroppedMany);
                }
            }
        }

        for (int i = 0; i < gameData.Cards.Length; i++)
        {
            _tiles[gameData.Cards[i].CardID].UpdateNeeded = false;
        }

    }

    /// <summary>
    /// Shifts tiles in the left list one way and those in the right list the other, resetting all
    /// others; a null or empty left list, or an empty right list, resets every tile.
    /// </summary>
    internal void SetHover(List<Card> leftOfSelectionCards, List<Card> rightOfSelectionCards)
    {
        for (int i = 0; i < _tiles.Length; i++)
        {
            if (leftOfSelectionCards == null || leftOfSelectionCards.Count == 0 || rightOfSelectionCards.Count == 0)
            {
                _tiles[i].SetHover(TileContainer.PositionOffset.None);
            }
            else if (leftOfSelectionCards.Contains(_tiles[i].CardData))
            {
                _tiles[i].SetHover(TileContainer.PositionOffset.Left);
            }
            else if (rightOfSelectionCards.Contains(_tiles[i].CardData))
            {
                _tiles[i].SetHover(TileContainer.PositionOffset.Right);
            }
            else
            {
                _tiles[i].SetHover(TileContainer.PositionOffset.None);
            }
        }
    }
    /// <summary>
    /// Unity calls this on a press over this object's collider. Ignored until a game is ongoing and
    /// past its deal; the board is searched only on the local player's turn, so otherwise only the
    /// rack answers. The first tile whose card sits in the hit cell is pressed.
    /// </summary>
    private void OnMouseDown()
    {
        if (_lastKnownGameData == null || _lastKnownGameData.State != GameData.GameState.Ongoing || _lastKnownGameData.CurrentTurnNum == -1)
            return;

        PositionLocation projectedPoint = GetMouseGridPositionAndLocation(_lastKnownGameData.ClientsByseats[_lastKnownGameData.CurrentSeat].ID == _lastKnownPlayerID);
        if (projectedPoint != null)
        {
            for (int i = 0; i < _tiles.Length; i++)
            {
                // Rack hits carry a flat slot index in PosX, matched against the card's PositionX.
                if (projectedPoint.location == Card.CardLocation.Player)
                {
                    if (_tiles[i].CardData.Location == Card.CardLocation.Player &&
                        _tiles[i].CardData.OwnerPlayerID == _lastKnownPlayerID &&
                        _tiles[i].CardData.PositionX == projectedPoint.PosX)
                    {
                        MouseDownOnTile(i, projectedPoint);
                        break;
                    }
                }
                else if (projectedPoint.location == Card.CardLocation.Board)
                {
                    if (_tiles[i].CardData.Location == Card.CardLocation.Board &&
                        _tiles[i].CardData.PositionX == projectedPoint.PosX &&
                        _tiles[i].CardData.PositionY == projectedPoint.PosY)
                    {
                        MouseDownOnTile(i, projectedPoint);
                        break;
                    }
                }
            }
        }
    }

    /// <summary>
    /// Stops selection growth left over from an earlier press, records the press point and the
    /// tile's offset from it, then reports the card.
    /// </summary>
    private void MouseDownOnTile(int index, PositionLocation mousePos)
    {
        CancelInvoke("AddCardToSelection");
        _startOfSelectionPositionFixed = mousePos.WorldPosition;
        _startOfSelectionPositionOffset = _tiles[index].TargetPosition - _startOfSelectionPositionFixed;
        // Callers must subscribe to EPlayerClickedATile before input arrives; a null event throws.
        EPlayerClickedATile(_tiles[index].CardData);
    }

    /// <summary>
    /// Clearing first makes a new selection replace the old; the first card joins at once.
    /// </summary>
    public void StartSelection(List<Card> cards)
    {
        _cardsToBeSelected = cards;
        _selectedTiles.Clear();
        AddCardToSelection();
    }

    private void AddCardToSelection()
    {
        PositionLocation mouseGrid = GetMouseGridPositionAndLocation(true);
        // Off both rack and board the selection stops growing.
        if (mouseGrid != null && (_startOfSelectionPositionFixed - mouseGrid.WorldPosition).magnitude < 0.3f)
        {
            // Press adds one card, 0.3 s later a second, and on the third call, 0.6 s after the
            // press, all the rest at once.
            int countOfTilesToAdd = _selectedTiles.Count == 2 ? _cardsToBeSelected.Count : 1;

            for (int i = 0; i < countOfTilesToAdd; i++)
            {
                // Always takes the head of the list, so cards join in the order given.
                _selectedTiles.Add(_tiles[_cardsToBeSelected[0].CardID]);
                _tiles[_cardsToBeSelected[0].CardID].SetSelected(true);
                _cardsToBeSelected.RemoveAt(0);
            }
            if (_cardsToBeSelected.Count > 0)
                Invoke("AddCardToSelection", 0.3f);

            SoundMaster.PlaySound(SoundMaster.SoundName.TileSelected);
        }
    }

    /// <summary>
    /// Moves selected tiles to the pointer in a row one right step apart, keeping the grab offset;
    /// outside both areas they stay put. The world point comes from whichever plane was hit, rack
    /// depth or board depth, so tiles change depth as they cross between them. Over the board the
    /// hovered cell and dragged cards are reported.
    /// </summary>
    private void OnMouseDrag()
    {
        PositionLocation positionOnBoard = GetMouseGridPositionAndLocation();
        if (positionOnBoard != null)
        {
            for (int i = 0; i < _selectedTiles.Count; i++)
            {
                // Marks the shared card data itself as being dragged.
                _selectedTiles[i].CardData.MoveType = Card.MovmentType.Drag;
                _selectedTiles[i].SetPosition(positionOnBoard.WorldPosition + (Vector3)(GridRackRightStep * i) + _startOfSelectionPositionOffset, true, false);
            }

            if (_selectedTiles.Count > 0 && positionOnBoard.location == Card.CardLocation.Board)
            {
                List<Card> cardsBeingDragged = new List<Card>();
                for (int i = 0; i < _selectedTiles.Count; i++)
                {
                    cardsBeingDragged.Add(_selectedTiles[i].CardData);
                }
                ETilesHoverBoard(positionOnBoard.PosX, positionOnBoard.PosY, cardsBeingDragged);
            }
        }
    }

    private void OnMouseUp()
    {
        // Acts only while something is selected; hover shifts are cleared before the move is
        // built.
        if (_selectedTiles.Count > 0)
        {
            SetHover(null, null);
            MovesData movesData = new MovesData();

            PositionLocation gridPositionOnMouseRelease = GetMouseGridPositionAndLocation();

            if (gridPositionOnMouseRelease != null && gridPositionOnMouseRelease.location == Card.CardLocation.Player)
            {
                // Rack targets carry the flat slot in PosX and 0 in PosY.
                movesData.TargetLocation = Card.CardLocation.Player;
            }
            else if (gridPositionOnMouseRelease != null && gridPositionOnMouseRelease.location == Card.CardLocation.Board)
            {
                movesData.TargetLocation = Card.CardLocation.Board;
            }

            // Released off both grids, no move is made and the tiles go back to their places;
            // otherwise the EMoveMade handler accepts or rejects the move.
            bool moveIsValid = gridPositionOnMouseRelease != null;
            if (moveIsValid)
            {
                movesData.TargetPositionX = gridPositionOnMouseRelease.PosX;
                movesData.TargetPositionY = gridPositionOnMouseRelease.PosY;
            }

            // Card ids are listed in selection order, and the selection is emptied before the move
            // is reported.
            for (int i = 0; i < _selectedTiles.Count; i++)
            {
                movesData.MovedCards.Add(_selectedTiles[i].CardData.CardID);
                _selectedTiles[i].SetSelected(false);
            }
            _selectedTiles.Clear();

            if (moveIsValid)
            {
                EMoveMade(movesData);
            }
            else
            {
                StartCoroutine(ArrangeFromGameData(_lastKnownGameData, _lastKnownPlayerID, false));
            }
            // Ends any selection growth still scheduled.
            CancelInvoke("AddCardToSelection");
        }
    }

    /// <summary>
    /// Slot centres from the rack corner: x right steps across, y rack rows down.
    /// </summary>
    private Vector3 GetRackWorldPosition(int posX, int posY)
    {
        return _rackCornerWorld + (Vector3)(GridRackRightStep * posX) + (Vector3)(RackDownStep * posY);
    }
    /// <summary>
    /// Takes grid-local cells; callers subtract the board offset first.
    /// </summary>
    private Vector3 GetBoardWorldPosition(float posX, float posY)
    {
        return _gridTopLeft + (Vector3)(GridRackRightStep * posX) + (Vector3)(GridDownStep * posY);
    }

    /// <summary>
    /// Nearest rack slot whose centre lies within half a rack row's length of the point, measured
    /// in 3D; null when none is that close.
    /// </summary>
    private PositionLocation GetRackGridPosition(Vector3 worldPos)
    {
        PositionLocation pos = new PositionLocation();
        pos.WorldPosition = worldPos;
        pos.location = Card.CardLocation.Player;
        float minMagnitude = 1000;
        for (int x = 0; x < _rackWidth; x++)
        {
            for (int y = 0; y < _rackHeight; y++)
            {
                Vector3 distance = (GetRackWorldPosition(x, y) - worldPos);
                if ((distance.magnitude < RackDownStep.magnitude / 2f) && distance.magnitude < minMagnitude)
                {
                    pos.PosX = x;
                    pos.PosY = y;
                    minMagnitude = distance.magnitude;
                }
            }
        }

        return pos.PosX != -1 ? pos : null;
    }

    /// <summary>
    /// Nearest cell within one row-step length, measured in x and y only, over x from -padding to
    /// width + padding inclusive and likewise for y; the result is turned back into board
    /// coordinates by adding the offsets. PosX -1 marks no hit.
    /// </summary>
    private PositionLocation GetBoardGridPosition(Vector3 worldPos)
    {
        PositionLocation pos = new PositionLocation();
        pos.WorldPosition = worldPos;
        pos.location = Card.CardLocation.Board;
        float minMagnitude = 1000;

        for (int x = -BoardScanPadding; x <= _boardGridWidth + BoardScanPadding; x++)
        {
            for (int y = -BoardScanPadding; y <= _boardGridHeight + BoardScanPadding; y++)
            {
                Vector2 distance = (Vector2)(GetBoardWorldPosition(x, y) - worldPos);

                if (distance.magnitude < GridDownStep.magnitude && distance.magnitude < minMagnitude)
                {
                    pos.PosX = x + _boardGridXOffset;
                    pos.PosY = y + _boardGridYOffset;
                    minMagnitude = distance.magnitude;
                }
            }
        }

        return pos.PosX != -1 ? pos : null;
    }

    /// <summary>
    /// Rack takes priority over board. The screen point is projected at the rack's depth for the
    /// rack and at the grid plane's depth for the board; a rack hit is flattened, so width 10,
    /// column 3, row 1 becomes PosX 13, PosY 0.
    /// </summary>
    private PositionLocation GetMouseGridPositionAndLocation(bool checkBoard = true)
    {
        PositionLocation pos = null;

        _tempVector3.x = Input.mousePosition.x;
        _tempVector3.y = Input.mousePosition.y;
        _tempVector3.z = -GameCamera.transform.position.z;

        Vector3 worldPoint = GameCamera.ScreenToWorldPoint(_tempVector3);

        pos = GetRackGridPosition(worldPoint);
        if (pos != null)
        {
            pos.PosX = pos.PosX + pos.PosY * _rackWidth;
            pos.PosY = 0;
        }
        else if (checkBoard)
        {
            _tempVector3.x = Input.mousePosition.x;
            _tempVector3.y = Input.mousePosition.y;
            _tempVector3.z = _gridTopLeft.z - GameCamera.transform.position.z;

            worldPoint = GameCamera.ScreenToWorldPoint(_tempVector3);

            pos = GetBoardGridPosition(worldPoint);
        }

        return pos;
    }

    /// <summary>
    /// No-op when the size is unchanged. Slots are centred on the anchor: width 14 with step 1 puts
    /// slot 0 at -6.5 and slot 13 at +6.5 from the middle. The rack UI's left edge moves to slot
    /// 0's centre and its right edge to 2.25 steps past the last slot, both converted into canvas
    /// space; only their x changes.
    /// </summary>
    internal void UpdateRackSize(int rackWidth, int rackHeight)
    {
        if (rackWidth == _rackWidth && rackHeight == _rackHeight)
            return;

        _rackWidth = rackWidth;
        _rackHeight = rackHeight;

        _rackCornerWorld.x = _rackMiddleWorld.x - GridRackRightStep.x * (rackWidth - 1) / 2;
        _rackCornerWorld.y = _rackMiddleWorld.y;
        _rackCornerWorld.z = _rackMiddleWorld.z;

        _tempVector2 = GameCamera.WorldToScreenPoint(_rackCornerWorld);
        Vector2 targetPos;
        RectTransformUtility.ScreenPointToLocalPointInRectangle(BoardParentCanvas.transform as RectTransform, _tempVector2, GameCamera, out targetPos);
        RackPlayArea.rectTransform.offsetMin = new Vector2(targetPos.x, RackPlayArea.rectTransform.offsetMin.y);

        _tempVector3.x = _rackMiddleWorld.x + GridRackRightStep.x * (rackWidth + 3.5f) / 2;
        _tempVector3.y = _rackMiddleWorld.y;
        _tempVector3.z = _rackMiddleWorld.z;

        _tempVector2 = GameCamera.WorldToScreenPoint(_tempVector3);
        RectTransformUtility.ScreenPointToLocalPointInRectangle(BoardParentCanvas.transform as RectTransform, _tempVector2, GameCamera, out targetPos);
        RackPlayArea.rectTransform.offsetMax = new Vector2(targetPos.x, RackPlayArea.rectTransform.offsetMax.y);
    }

    /// <summary>
    /// Searches depths from 0 in steps of 0.2 for the nearest plane where the grid, centred in the
    /// board area, fits; a deeper plane spans more world units in the same screen rectangle. Fit is
    /// judged by cell (0,0) lying inside the inset top-left corner, which centring mirrors to the
    /// other corners. Stops at the first fit or once depth reaches 100.
    /// </summary>
    public void UpdateBoardSize(int boardGridWidth, int boardGridHeight, int xOffset, int yOffset)
    {
        if (_boardGridWidth == boardGridWidth && _boardGridHeight == boardGridHeight && _boardGridXOffset == xOffset && _boardGridYOffset == yOffset)
            return;

        _boardGridWidth = boardGridWidth;
        _boardGridHeight = boardGridHeight;
        _boardGridXOffset = xOffset;
        _boardGridYOffset = yOffset;

        float step = 0.2f;

        // Starts one step back so the first tested depth is 0.
        _gridTopLeft.z = -step;

        bool done = false;
        do
        {
            _gridTopLeft.z += step;

            CalculateBoardCorners3DForPlaneDepth(_gridTopLeft.z);

            float middleX = _topLeftBoardCorner.x + (_bottomRightBoardCorner.x - _topLeftBoardCorner.x) / 2f;
            float middleY = _topLeftBoardCorner.y + (_bottomRightBoardCorner.y - _topLeftBoardCorner.y) / 2f;

            // Centres the grid: width 5 with step 1 puts column 0 two steps left of the middle.
            _gridTopLeft.x = middleX - GridRackRightStep.x * ((boardGridWidth - 1) / 2f);
            _gridTopLeft.y = middleY - GridDownStep.y * ((boardGridHeight - 1) / 2f);

            Vector3 topLeft = GetBoardWorldPosition(0, 0);
            done = topLeft.x >= _topLeftBoardCorner.x && topLeft.y <= _topLeftBoardCorner.y;
        }
        while (!done && _gridTopLeft.z < 100);
    }

    /// <summary>
    /// Projects the board's screen rectangle onto a plane at distance planeDepth minus camera z,
    /// taking top-left from (xMin, yMax) since screen y grows upward, then insets each side by half
    /// a cell.
    /// </summary>
    private void CalculateBoardCorners3DForPlaneDepth(float planeDepth)
    {
        _tempVector3.x = _boardScreenLimits.xMin;
        _tempVector3.y = _boardScreenLimits.yMax;
        _tempVector3.z = planeDepth - GameCamera.transform.position.z;
        _topLeftBoardCorner = GameCamera.ScreenToWorldPoint(_tempVector3);

        _tempVector3.x = _boardScreenLimits.xMax;
        _tempVector3.y = _boardScreenLimits.yMin;
        _tempVector3.z = planeDepth - GameCamera.transform.position.z;
        _bottomRightBoardCorner = GameCamera.ScreenToWorldPoint(_tempVector3);

        _topLeftBoardCorner.x += 0.5f * GridRackRightStep.magnitude;
        _topLeftBoardCorner.y -= 0.5f * GridDownStep.magnitude;
        _bottomRightBoardCorner.x -= 0.5f * GridRackRightStep.magnitude;
        _bottomRightBoardCorner.y += 0.5f * GridDownStep.magnitude;
    }

    /// <summary>
    /// Hit result of the pointer lookups; PosX -1 means no cell, and for rack hits PosX becomes a
    /// flat slot after GetMouseGridPositionAndLocation.
    /// </summary>
    private class PositionLocation
    {
        public Card.CardLocation location;
        public Vector3 WorldPosition;
        public int PosX = -1;
        public int PosY = -1;
    }

    public delegate void DMoveMadeDel(MovesData movesData);

    public delegate void DTileSelectionDel(Card card);
}
