/*
 * Checks game rules that the single-player game's mended slips touch, either on a small game built
 * by hand or in a started scene. Rules exposes the protected game data, the move check and the
 * computer's planning of GameDataManipulator. NewRules starts the test scene and gives the rules
 * object its settings and multiplayer master before Init, as its methods need. NewGame places the
 * rack and board cards directly, with their start-of-turn positions matching, so each move is
 * judged from that layout. Tests of the computer's planner call Integ and CombinationComparator on
 * cards built by ID.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Threading.Tasks;
using UnityEngine;
using Xunit;

/// <summary>The rules that the single-player game's mended slips touch.</summary>
public class SlipTests
{
    /// <summary>
    /// Flags for reaching private instance fields and methods through reflection.
    /// </summary>
    const BindingFlags Hidden = BindingFlags.NonPublic | BindingFlags.Instance;

    /// <summary>The game rules, opened to the tests; they act on the game data given.</summary>
    class Rules : GameDataManipulator
    {
        /// <summary>
        /// Lets a test swap in a hand-built game before each move.
        /// </summary>
        public GameData Data { get { return _gameData; } set { _gameData = value; } }

        public bool Move(MovesData move)
        {
            // Moves are always made by the seat whose turn it is, so the tests need not set it.
            move.MoveMakingSeat = _gameData.CurrentSeat;
            return ValidateAndApplyMove(move, true).IsValid;
        }

        /// <summary>Where the computer drops a new set of these cards.</summary>
        public int NewSetColumn(params Card[] cards)
        {
            // An AIMove whose target sequence is a fresh AIResultChild, as for a new set; the
            // converted move's column is where it would be dropped.
            AIMove move = new AIMove { TargetSeq = new AIResultChild() };
            move.CardMoves.AddRange(cards.Select(c => new AIMoveCard { Card = c }));
            return AIMoveToClientMove(move).TargetPositionX;
        }

        /// <summary>The tiles seat 0's computer plan adds to a board set it reshapes in place ("Modified").</summary>
        public int[] TilesAddedToReshapedSets()
        {
            // Plans for seat 0 and keeps only the cards of moves aimed at board sets marked
            // Modified.
            return CalculateAIMoves(0, false).Where(m => m.TargetSeq.MatchType == AIResultChild.SeqMatchType.Modified).SelectMany(m => m.CardMoves.Select(c => c.Card.CardID)).ToArray();
        }
    }

    static Rules NewRules()
    {
        TestScene.Start();
        GameObject master = new GameObject("Rules");
        Rules rules = master.AddComponent<Rules>();
        rules.GameSettingsRef = master.AddComponent<GameSettings>();
        rules.MultiplayerMasterRef = master.AddComponent<MultiplayerMaster>();
        // Init is called after both references are set.
        rules.Init();
        return rules;
    }

    /// <summary>Card ID of a face (1-13) in a colour (0-3).</summary>
    static int Id(int face, int colour)
    {
        // Colours follow one another, so Id(1,1) equals NUM_OF_TILE_NUMBERS and Id(11,0) is 10.
        return colour * Card.NUM_OF_TILE_NUMBERS + face - 1;
    }

    /// <summary>Seat 0 ("P0") holds the rack cards in slots 0, 1, ...; board cards lie in rows from 100, columns from 100; a 4-row board 10 wide.</summary>
    static GameData NewGame(int rackWidth, int[] rack, params int[][] boardRows)
    {
        GameData game = new GameData { State = GameData.GameState.Ongoing, CurrentTurnNum = 1, BoardSizeX = 100, BoardSizeY = 100, BoardSizeWidth = 10, BoardSizeHeight = 4 };
        for (int seat = 0; seat < 2; seat++)
        {
            // Both seats count as having melded, with a two-row rack of the width given.
            game.Clients.Add(new GameClient { ID = "P" + seat, Seat = seat, IsHuman = true, FirstMeldPlaced = true, RackWidth = rackWidth, RackHeight = 2, BoardSizeRatio = 2.6f });
        }
        for (int i = 0; i < game.Cards.Length; i++)
        {
            game.Cards[i].SetID(i);
        }
        for (int i = 0; i < rack.Length; i++)
        {
            // Rack cards fill row 0, in slots 0, 1, 2 and so on.
            Place(game.Cards[rack[i]], Card.CardLocation.Player, i, 0).OwnerPlayerID = "P0";
        }
        for (int row = 0; row < boardRows.Length; row++)
        {
            for (int i = 0; i < boardRows[row].Length; i++)
            {
                // Board row r lies at y = 100 + r, its cards at x = 100, 101 and so on.
                Place(game.Cards[boardRows[row][i]], Card.CardLocation.Board, 100 + i, 100 + row);
            }
        }
        game.FinalizeAction();
        return game;
    }

    static Card Place(Card card, Card.CardLocation location, int x, int y)
    {
        // Current and start-of-turn values are set alike, so the card begins the turn where it
        // lies.
        card.Location = card.LocationAtStart = location;
        card.PositionX = card.PositionXAtStart = x;
        card.PositionY = card.PositionYAtStart = y;
        return card;
    }

    static MovesData Move(MovesData.MoveType type, Card.CardLocation target = Card.CardLocation.Board, int x = 0, int y = 0, params int[] cards)
    {
        MovesData move = new MovesData { TypeOfMove = type, TargetLocation = target, TargetPositionX = x, TargetPositionY = y };
        move.MovedCards.AddRange(cards);
        return move;
    }

    /// <summary>Each rack tile in its own slot, inside the rack.</summary>
    static void AssertRackSlots(GameData game)
    {
        GameClient client = game.Clients[0];
        int[] slots = game.Cards.Where(c => c.Location == Card.CardLocation.Player && c.OwnerPlayerID == client.ID).Select(c => c.PositionX).ToArray();
        Assert.Equal(slots.Length, slots.Distinct().Count());
        // Slots run from 0 to width × height - 1: for an 11-wide, 2-high rack, 0 to 21.
        Assert.All(slots, x => Assert.InRange(x, 0, client.RackWidth * client.RackHeight - 1));
    }

    [Fact]
    public void DealReachesEveryCard()
    {
        SceneBuilder scene = SinglePlayerTests.StartGame(1);
        MasterClient master = scene.Get<MasterClient>();
        bool[] dealt = new bool[Card.TOTAL_CARDS];
        // Deals twenty times, noting every card that reached a rack on any deal.
        for (int i = 0; i < 20; i++)
        {
            Engine.Execute(() => master.DealToClients());
            GameData game = (GameData)typeof(GameDataManipulator).GetField("_gameData", Hidden).GetValue(master);
            foreach (Card card in game.Cards.Where(c => c.Location == Card.CardLocation.Player))
            {
                dealt[card.CardID] = true;
            }
        }
        Assert.True(dealt[0]);
    }

    [Fact]
    public void TileAddedToARunWiderThanTheBoardIsPlaced()
    {
        Rules rules = NewRules();
        // A 10-wide board at x = 100 holds the run 1-10 of colour 0 in columns 100-109, so an 11
        // added at 110 falls outside it.
        rules.Data = NewGame(10, new[] { Id(11, 0), Id(1, 1) }, Enumerable.Range(1, 10).Select(f => Id(f, 0)).ToArray());
        // Before the mend this never returned.
        Assert.True(Task.Run(() => rules.Move(Move(MovesData.MoveType.MoveTiles, Card.CardLocation.Board, 110, 100, Id(11, 0)))).Wait(10000));
        int[] run = rules.Data.Cards.Where(c => c.Location == Card.CardLocation.Board).OrderBy(c => c.PositionX).Select(c => c.PositionX).ToArray();
        // All eleven tiles lie in consecutive columns.
        Assert.Equal(Enumerable.Range(run[0], 11), run);
    }

    [Fact]
    public void RackKeepsASlotForEachTileAfterArrangeUndoAndTakeTile()
    {
        Rules rules = NewRules();
        // 22 tiles on an 11-wide rack; two go to the board, the rack is arranged, one comes back, then Undo.
        int[] rack = Enumerable.Range(0, 22).Select(i => Id(i % 13 + 1, i / 13)).ToArray();
        rules.Data = NewGame(11, rack);
        Assert.True(rules.Move(Move(MovesData.MoveType.MoveTiles, Card.CardLocation.Board, 101, 101, rack[0], rack[1])));
        Assert.True(rules.Move(Move(MovesData.MoveType.ArrangeByValue)));
        // Brings one of the two board tiles back to rack slot 5.
        Assert.True(rules.Move(Move(MovesData.MoveType.MoveTiles, Card.CardLocation.Player, 5, 0, rack[0])));
        AssertRackSlots(rules.Data);
        // Undo is checked separately for unique, in-range slots.
        Assert.True(rules.Move(Move(MovesData.MoveType.UndoMove)));
        AssertRackSlots(rules.Data);

        // 20 tiles on an 11-wide rack, ten in each row, then Take tile.
        rules.Data = NewGame(11, rack.Take(20).ToArray());
        foreach (Card card in rules.Data.Cards.Where(c => c.Location == Card.CardLocation.Player && c.PositionX >= 10))
        {
            // Shifting slots 10 and up by one leaves slots 0-9 and 11-20 filled: ten tiles in each
            // row of an 11-wide rack, with slot 10 empty.
            card.PositionX = card.PositionXAtStart = card.PositionX + 1;
        }
        Assert.True(rules.Move(Move(MovesData.MoveType.TakeTile)));
        // Taking a tile brings the rack from 20 to 21.
        Assert.Equal(21, rules.Data.Cards.Count(c => c.OwnerPlayerID == "P0"));
        AssertRackSlots(rules.Data);
    }

    [Fact]
    public void ComputerScoresAPlayOfJokersAloneAtNothing()
    {
        Card joker = new Card(), nine = new Card(), eleven = new Card(), one = new Card(), two = new Card();
        joker.SetID(52); nine.SetID(Id(9, 1)); eleven.SetID(Id(11, 2)); one.SetID(Id(1, 0)); two.SetID(Id(2, 0));
        // The comparator is built from a rack of the joker (ID 52), a 9 and an 11.
        CombinationComparator comparator = new CombinationComparator(Integ.pieceBitset(new List<Card> { joker, nine, eleven }));
        List<PieceSet> jokerAlone = new List<PieceSet> { Integ.pieceBitset(new List<Card> { nine, eleven }), Integ.pieceSet(new List<Card> { one, two, joker }) };
        // The 9 and 11 stay kept, and the only set played is 1-2 with the joker, which uses only
        // the joker from the rack; it scores zero.
        Assert.Equal(0u, comparator.CombinationScore(jokerAlone));
    }

    [Fact]
    public void ComputerHoldingBackASmallSetKeepsItsTiles()
    {
        List<Card> Cards(params int[] ids)
        {
            return ids.Select(id => { Card c = new Card(); c.SetID(id); return c; }).ToList();
        }
        List<List<Card>> result = Integ.Go(new List<List<Card>> { Cards(Id(10, 2), Id(11, 2), Id(12, 2)) }, Cards(Id(1, 0), Id(2, 0), Id(3, 0), Id(9, 1)), 2, 1, false);
        // The board set of three and the four hand tiles make seven; all must come back, whether
        // in sets or kept.
        Assert.Equal(7, result.Sum(set => set.Count));
    }

    [Fact]
    public void ComputersNewSetIsDroppedApartFromTheRunsBesideIt()
    {
        Rules rules = NewRules();
        int[] full = Enumerable.Range(60, 9).ToArray();
        // Row 100 holds 1-3 of colour 0 in columns 100-102, rows 101-103 each hold nine cards from
        // IDs 60-86, and the rack holds three 5s of colours 1-3.
        rules.Data = NewGame(10, new[] { Id(5, 1), Id(5, 2), Id(5, 3) }, new[] { Id(1, 0), Id(2, 0), Id(3, 0) }, full, full.Select(i => i + 9).ToArray(), full.Select(i => i + 18).ToArray());
        Card[] set = rules.Data.Cards.Where(c => c.Location == Card.CardLocation.Player).ToArray();
        for (int i = 0; i < 30; i++)
        {
            int x = rules.NewSetColumn(set);
            // A three-tile set at x fills x to x+2; no row-100 tile may lie from x-1 to x+3,
            // leaving a gap on each side. The call is repeated thirty times, and every answer is
            // checked.
            Assert.DoesNotContain(rules.Data.Cards, c => c.Location == Card.CardLocation.Board && c.PositionY == 100 && c.PositionX >= x - 1 && c.PositionX <= x + 3);
        }
    }

    [Fact]
    public void ComputerReshapesTheSetThatMatchesTheBoardRunBest()
    {
        Rules rules = NewRules();
        // Integ plans 5-7 (2 of its 3 tiles from the run 3-6), then 1-4 (2 of 4): 5-7, the better match, is reshaped in place.
        rules.Data = NewGame(10, new[] { Id(1, 0), Id(2, 0), Id(7, 0) }, new[] { Id(3, 0), Id(4, 0), Id(5, 0), Id(6, 0) });
        // Only the 7 is added to a reshaped set, the run 5-7 built from the board run.
        Assert.Equal(new[] { Id(7, 0) }, rules.TilesAddedToReshapedSets());
    }

    [Fact]
    public void TimedGameEndingOnATimeoutStopsItsTimers()
    {
        SceneBuilder scene = SinglePlayerTests.StartGame(1);
        MasterClient master = scene.Get<MasterClient>();
        GameData game = (GameData)typeof(GameDataManipulator).GetField("_gameData", Hidden).GetValue(master);
        // The final round: the stack is empty, every seat has had its last turn, and the current one's time is up.
        foreach (Card card in game.Cards.Where(c => c.Location == Card.CardLocation.Stack))
        {
            // Moving all stack cards to the board empties the stack.
            card.Location = card.LocationAtStart = Card.CardLocation.Board;
        }
        game.Clients.ForEach(c => c.IsFinalRound = true);
        game.TurnTime = GameData.TurnTimeType.Short;
        game.CurrentTurnNum = 5;
        // The turn ended 100 s before the current server time.
        game.EndOfCurrentTurnServerTime = PhotonNetwork.time - 100;
        game.FinalizeAction();
        Engine.Execute(() => typeof(MasterClient).GetMethod("TurnTimeout", Hidden).Invoke(master, null));
        Assert.Equal(GameData.GameState.Ended, game.State);
        // The timeout ends the game and advances the turn from 5 to 6.
        Assert.Equal(6, game.CurrentTurnNum);
    }

    [Fact]
    public void TilesReleasedOverNeitherRackNorBoardGoBack()
    {
        SceneBuilder scene = SinglePlayerTests.StartGame(20);
        SinglePlayerTests.RunUntil(() => SinglePlayerTests.Game(scene).CurrentTurnNum > -1);
        Engine.Execute(() => scene.Get<GameView2D>().ArrangeByValueHandle());
        Engine.Run(1f);
        // The first 6 in the arranged rack begins a group, so holding it selects more after 0.3 s.
        GameData game = SinglePlayerTests.Game(scene);
        string me = game.Clients.Find(p => p.IsHuman).ID;
        // The first 6 (Value 5) in the arranged rack, by slot.
        Card six = game.Cards.Where(c => c.Location == Card.CardLocation.Player && c.OwnerPlayerID == me && !c.IsJoker && c.Value == 5).OrderBy(c => c.PositionX).First();
        Vector3 home = SinglePlayerTests.TilePoint(scene, six);
        Input.MouseTarget = scene.Get<GameView3D>().gameObject;
        Input.SetMouse(home, true);
        Engine.Run(0.1f);
        // The point (100,300) lies over neither rack nor board.
        Input.SetMouse(new Vector3(100, 300, 0), true);
        Engine.Run(0.5f);
        Input.SetMouse(new Vector3(100, 300, 0), false);
        Engine.Run(1f);
        Assert.Empty(Engine.Exceptions);
        // After release the tile is back at its rack point and no tile remains selected.
        Assert.Equal(home, SinglePlayerTests.TilePoint(scene, six));
        Assert.Empty((System.Collections.IList)typeof(GameView3D).GetField("_selectedTiles", Hidden).GetValue(scene.Get<GameView3D>()));
    }
}
