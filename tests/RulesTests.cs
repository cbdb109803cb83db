using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;

/// <summary>The jobs that need no host: the room-property round trip, a move judged by the rules, the computer's plan and the DeckBits solver.</summary>
public class RulesTests
{
    /// <summary>The master's move check (ValidateAndApplyMove), opened to the tests; it judges on the game data given.</summary>
    class MoveJudge : MasterClient
    {
        public string Judge(GameData game, MovesData move)
        {
            _gameData = game;
            MoveValidationState state = ValidateAndApplyMove(move, true);
            return state.IsValid ? null : state.DebugError;
        }
    }

    /// <summary>A two-seat game set up as MasterClient's CreateNewGame, AddNewGameClient and DealToClients leave it, seat 0 to play
    /// holding card IDs 0..13 (face 1-10 of colour 0, and the 9s and 10s of colours 1 and 2).</summary>
    static GameData NewGame()
    {
        GameData game = new GameData();
        for (int seat = 0; seat < 2; seat++)
        {
            game.Clients.Add(new GameClient { ID = "P" + seat, Seat = seat, IsHuman = seat == 0, RackWidth = GameDataManipulator.MIN_RACK_WIDTH,
                RackHeight = GameDataManipulator.RACK_HEIGHT, BoardSizeRatio = 3.2f, PlayersName = "Name" + seat });
        }
        // The board starts at (100,100), MINIMAL_BOARD_ROW_COUNT rows high, floor(4 * 3.2) wide.
        game.BoardSizeX = 100; game.BoardSizeY = 100; game.BoardSizeHeight = 4; game.BoardSizeWidth = 12;
        int[][] hands = { new[] { 0, 1, 2, 3, 4, 5, 6, 7, 8, 9, 21, 22, 34, 35 }, Enumerable.Range(53, 14).ToArray() };
        for (int i = 0; i < game.Cards.Length; i++)
        {
            game.Cards[i].SetID(i);
            game.Cards[i].Location = game.Cards[i].LocationAtStart = Card.CardLocation.Stack;
        }
        for (int seat = 0; seat < 2; seat++)
        {
            for (int i = 0; i < hands[seat].Length; i++)
            {
                Card card = game.Cards[hands[seat][i]];
                card.Location = card.LocationAtStart = Card.CardLocation.Player;
                card.OwnerPlayerID = game.Clients[seat].ID;
                card.PositionX = card.PositionXAtStart = i;
            }
        }
        game.CurrentSeat = 0;
        game.CurrentTurnNum = 0;
        game.State = GameData.GameState.Ongoing;
        game.FinalizeAction();
        return game;
    }

    [Fact]
    public void GameDataSurvivesTheRoomPropertiesDictionary()
    {
        GameData game = NewGame();
        game.IsMultiplayer = game.IsPaused = true;
        game.CurrentSeat = 1; game.GameValue = GameData.GameValueType.Mid; game.TurnTime = GameData.TurnTimeType.Short;
        game.EndOfCurrentTurnServerTime = 12.5; game.StartOfPause = 42;
        GameClient other = game.Clients[1];
        other.FirstMeldPlaced = other.IsFinalRound = true; other.InactiveTurns = 2; other.CurrentMoveNum = 5;
        other.PlayersImageURL = "file:///avatar.png"; other.PlayersLevel = 7; other.RackHeight = 3;
        Card moved = game.Cards[9];
        moved.Location = Card.CardLocation.Board; moved.PositionX = 103; moved.PositionY = 101; moved.PositionYAtStart = 1; moved.MoveType = Card.MovmentType.Drag;
        game.FinalizeAction();

        // As MultiplayerMaster.UpdateGameDataInRoom writes the room's properties and GetRoomGameData reads them back.
        Dictionary<string, object> properties = new Dictionary<string, object>();
        SerializerHelper.Reset();
        game.Serialize(ref properties);
        GameData copy = new GameData();
        Assert.True(copy.Deserialize(properties));

        // Every public field of the game, its clients and its cards, written as LocalStorage saves a game.
        Assert.Equal(JsonUtility.ToJson(game), JsonUtility.ToJson(copy));
        Assert.True(copy.IsSeatTaken(1));
        Assert.False(copy.IsSeatTaken(2));
    }

    [Fact]
    public void AFirstMeldUnder30PointsIsRefusedAndOneOf30Accepted()
    {
        Engine.Execute(() =>
        {
            // The master with the two components its move check reads (turn times, server time), kept inactive: nothing else runs.
            GameObject master = new GameObject("Master");
            master.SetActive(false);
            MoveJudge judge = master.AddComponent<MoveJudge>();
            judge.GameSettingsRef = master.AddComponent<GameSettings>();
            judge.MultiplayerMasterRef = master.AddComponent<MultiplayerMaster>();
            judge.Init();
            MovesData confirm = new MovesData { TypeOfMove = MovesData.MoveType.Confirm, MoveMakingSeat = 0 };

            // Three 9s (IDs 8, 21, 34) score 27.
            GameData nines = NewGame();
            MovesData move = new MovesData { TargetLocation = Card.CardLocation.Board, TargetPositionX = 102, TargetPositionY = 101, MoveMakingSeat = 0 };
            move.MovedCards.AddRange(new[] { 8, 21, 34 });
            Assert.Null(judge.Judge(nines, move));
            Assert.Equal("First meld sum os too low: 27", judge.Judge(nines, confirm));
            Assert.False(nines.Clients[0].FirstMeldPlaced);
            Assert.Equal(0, nines.CurrentSeat);

            // Three 10s (IDs 9, 22, 35) score 30.
            GameData tens = NewGame();
            move.MovedCards = new List<int> { 9, 22, 35 };
            Assert.Null(judge.Judge(tens, move));
            Assert.Null(judge.Judge(tens, confirm));
            Assert.True(tens.Clients[0].FirstMeldPlaced);
            Assert.Equal(1, tens.CurrentSeat);
            Assert.Equal(new[] { 9, 22, 35 }, tens.Cards.Where(c => c.Location == Card.CardLocation.Board).Select(c => c.CardID).OrderBy(id => id));
        });
    }

    static Card Tile(int face, int color)
    {
        return new Card { Value = face - 1, Color = color };
    }

    static string Key(Card c)
    {
        return c.IsJoker ? "J" : (c.Value + 1) + "/" + c.Color;
    }

    /// <summary>Three or more tiles, no jokers: one face in distinct colours (at most four), or one colour with consecutive faces.</summary>
    static bool IsValidSet(List<Card> set)
    {
        List<Card> byValue = set.OrderBy(c => c.Value).ToList();
        bool group = set.Count <= 4 && set.All(c => c.Value == set[0].Value) && set.Select(c => c.Color).Distinct().Count() == set.Count;
        bool run = set.All(c => c.Color == set[0].Color) && byValue.Select((c, i) => c.Value - i).Distinct().Count() == 1;
        return set.Count >= 3 && !set.Any(c => c.IsJoker) && (group || run);
    }

    [Fact]
    public void TheComputersPlanHoldsValidSetsOfTheTilesGiven()
    {
        List<List<Card>> board = new List<List<Card>> { new List<Card> { Tile(10, 0), Tile(11, 0), Tile(12, 0) } };
        List<Card> hand = new List<Card> { Tile(13, 0), Tile(10, 1), Tile(10, 2), Tile(10, 3), Tile(7, 1), Tile(8, 1), Tile(9, 1), Tile(2, 2) };

        // As GameDataManipulator.CalculateAIMoves calls it once the seat has melded.
        List<List<Card>> plan = Integ.Go(board, hand, 2, 1, false);

        // The sets come first and the tiles kept in hand last: only the 2 that fits nowhere.
        Assert.Equal(new[] { "2/2" }, plan[plan.Count - 1].Select(Key));
        Assert.Equal(3, plan.Count - 1);
        Assert.All(plan.Take(plan.Count - 1), set => Assert.True(IsValidSet(set), string.Join(" ", set.Select(Key))));
        Assert.Equal(board.SelectMany(s => s).Concat(hand).Select(Key).OrderBy(k => k), plan.SelectMany(s => s).Select(Key).OrderBy(k => k));
    }

    static DeckBits Cards(params (int number, int suit)[] cards)
    {
        DeckBits bits = new DeckBits();
        foreach ((int number, int suit) in cards)
        {
            bits.Add(number, suit, 0);
        }
        return bits;
    }

    [Fact]
    public void ValidGroupsOfAHandAreTheRunsAndGroupsItHolds()
    {
        DeckBits hand = Cards((3, 0), (4, 0), (5, 0), (6, 0), (7, 0), (7, 1), (7, 2), (9, 3));
        DeckBits[] expected =
        {
            Cards((3, 0), (4, 0), (5, 0)), Cards((4, 0), (5, 0), (6, 0)), Cards((5, 0), (6, 0), (7, 0)),
            Cards((3, 0), (4, 0), (5, 0), (6, 0)), Cards((4, 0), (5, 0), (6, 0), (7, 0)),
            Cards((3, 0), (4, 0), (5, 0), (6, 0), (7, 0)), Cards((7, 0), (7, 1), (7, 2)),
        };
        // DeckBits enumerates as DeckBits, so the groups are compared by their bits written out.
        Assert.Equal(expected.Select(b => b.ToHex()).OrderBy(h => h), ValidGroups.Of(hand).Select(b => b.ToHex()).OrderBy(h => h));

        // With a joker, the one-joker forms join: 1 and 2 with the joker standing for the 3 (series1 holds the joker's card).
        DeckBits withJoker = new DeckBits(Algo.Bit(1, 0) | Algo.Bit(2, 0) | Algo.JokerBit, 0);
        Assert.Equal(new[] { new DeckBits(Algo.Bit(1, 0) | Algo.Bit(2, 0), Algo.Bit(3, 0)).ToHex() }, ValidGroups.Of(withJoker).Select(b => b.ToHex()));
    }

    [Fact]
    public void APieceSetCountsEachCopyOfATile()
    {
        // One 5 does not hold two.
        Assert.False(PieceSet.Parse("5C").contains(PieceSet.Parse("5C 5C")));

        // Taking one of two 5s leaves one, which still makes the run 3-4-5.
        PieceSet rack = PieceSet.Parse("3C 4C 5C 5C");
        rack.removePiece(Piece.Parse("5C"));
        Assert.Contains(PieceSet.Parse("3C 4C 5C"), PieceSet.setsIn(rack));
    }
}
