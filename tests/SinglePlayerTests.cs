/*
 * Drives a single-player game against the computer through the scene, reading private game state
 * by reflection. StartGame raises the login view's private event, picks single play, seeds Unity's
 * random generator and starts the game. RunUntil lets frames pass until a condition holds, and
 * Drag stands in for the player's mouse gestures. The helpers read the slave client's game data
 * fresh on each call, so each read shows the state after the frames just run. SlipTests reuses
 * StartGame, Game, RunUntil and TilePoint.
 */
using System;
using System.Linq;
using System.Reflection;
using UnityEngine;
using Xunit;
using Assets._OriginalGame.Scripts.Game;

/// <summary>A single-player game against the computer, from the menu to its end, as a player who has not logged in.</summary>
public class SinglePlayerTests
{
    /// <summary>
    /// Flags for reaching private instance fields and methods through reflection.
    /// </summary>
    const BindingFlags Hidden = BindingFlags.NonPublic | BindingFlags.Instance;

    /// <summary>Menu (LoginView's EMainMenuRequested, as its play-without-login button raises it), single play, the start button.</summary>
    internal static SceneBuilder StartGame(int seed)
    {
        SceneBuilder scene = TestScene.Start();
        LoginView login = scene.Get<LoginView>();
        // Invokes the delegate stored in the private event field directly, as the menu button
        // would.
        Engine.Execute(() => ((Action)typeof(LoginView).GetField("EMainMenuRequested", Hidden).GetValue(login))());
        Engine.Execute(() => scene.Get<MenuView>().SinglePlayClicked());
        Engine.Run(3f);
        // The seed is set just before StartTheGame, so the deal follows it and a given seed gives
        // the same racks each time.
        UnityEngine.Random.InitState(seed);
        Engine.Execute(() => scene.Get<MasterClient>().StartTheGame());
        Engine.Run(3f);
        return scene;
    }

    internal static GameData Game(SceneBuilder scene)
    {
        // _gameData is declared on GameDataManipulator, so the field is looked up on that type and
        // read from the slave client.
        return (GameData)typeof(GameDataManipulator).GetField("_gameData", Hidden).GetValue(scene.Get<SlaveClient>());
    }

    static string Me(SceneBuilder scene)
    {
        return Game(scene).Clients.Find(c => c.IsHuman).ID;
    }

    static Card[] Rack(SceneBuilder scene, string id)
    {
        return Game(scene).Cards.Where(c => c.Location == Card.CardLocation.Player && c.OwnerPlayerID == id).ToArray();
    }

    static bool MyTurn(SceneBuilder scene)
    {
        GameData game = Game(scene);
        // CurrentTurnNum of -1 means no turn has begun yet, so it is not yet the player's turn.
        return game.State == GameData.GameState.Ongoing && game.CurrentTurnNum > -1 && game.Clients.Find(c => c.ID == Me(scene)).Seat == game.CurrentSeat;
    }

    /// <summary>Lets frames pass until the condition holds (at most a game-time limit).</summary>
    internal static void RunUntil(Func<bool> condition, float seconds = 120f)
    {
        // Polls in half-second steps. The final assert fails the test if the condition still does
        // not hold when the limit is reached.
        for (float t = 0; t < seconds && !condition(); t += 0.5f)
        {
            Engine.Run(0.5f);
        }
        Assert.True(condition());
    }

    /// <summary>Where a tile is on screen (the stand-in camera maps world x, y to screen x, y).</summary>
    internal static Vector3 TilePoint(SceneBuilder scene, Card card)
    {
        // _tiles is indexed by card ID.
        TileContainer[] tiles = (TileContainer[])typeof(GameView3D).GetField("_tiles", Hidden).GetValue(scene.Get<GameView3D>());
        return tiles[card.CardID].TileObject.transform.position;
    }

    /// <summary>A board cell's point on screen, in absolute board coordinates.</summary>
    static Vector3 CellPoint(SceneBuilder scene, int x, int y)
    {
        GameData game = Game(scene);
        // GetBoardWorldPosition takes board-relative cells, so the board origin is subtracted:
        // cell (101,102) on a board at (100,100) becomes (1,2).
        return (Vector3)typeof(GameView3D).GetMethod("GetBoardWorldPosition", Hidden).Invoke(scene.Get<GameView3D>(), new object[] { (float)(x - game.BoardSizeX), (float)(y - game.BoardSizeY) });
    }

    /// <summary>Presses on a point, drags to another and releases there, as a quick gesture.</summary>
    static void Drag(SceneBuilder scene, Vector3 from, Vector3 to)
    {
        Input.MouseTarget = scene.Get<GameView3D>().gameObject;
        Input.SetMouse(from, true);
        Engine.Run(0.1f);
        Input.SetMouse(to, true);
        Engine.Run(0.1f);
        Input.SetMouse(to, false);
        Engine.Run(0.5f);
    }

    /// <summary>Seed 20 deals the player a group of 6s and a group of 11s, and a computer seat plays first.</summary>
    const int Seed = 20;

    [Fact]
    public void GameStartsWithFourteenTilesEachAndTheComputerPlays()
    {
        SceneBuilder scene = StartGame(Seed);
        GameData game = Game(scene);
        Assert.All(game.Clients, c => Assert.Equal(14, Rack(scene, c.ID).Length));
        // 56 is 14 tiles for each of four seats; every other tile stays on the stack.
        Assert.Equal(Card.TOTAL_CARDS - 56, game.Cards.Count(c => c.Location == Card.CardLocation.Stack));
        // The player's rack tiles lie on two rows, at screen heights 170 and 110.
        Assert.All(Rack(scene, Me(scene)), c => Assert.Contains(TilePoint(scene, c).y, new[] { 170f, 110f }));

        RunUntil(() => MyTurn(scene));
        Engine.Run(1f);
        game = Game(scene);
        Assert.True(game.CurrentTurnNum > 0);
        Assert.Contains(game.Clients, c => !c.IsHuman && Rack(scene, c.ID).Length != 14);
        // Each board tile is drawn exactly at its cell's point.
        Assert.All(game.Cards.Where(c => c.Location == Card.CardLocation.Board), c => Assert.Equal(CellPoint(scene, c.PositionX, c.PositionY), TilePoint(scene, c)));
    }

    [Fact]
    public void FirstMeldUnder30IsRefusedWithItsNoticeAnd30OrMoreIsAccepted()
    {
        SceneBuilder scene = StartGame(Seed);
        RunUntil(() => MyTurn(scene));
        GameData game = Game(scene);
        // The first board row holding no tile, so the new group cannot touch an existing set.
        int row = Enumerable.Range(game.BoardSizeY, game.BoardSizeHeight).First(y => !game.Cards.Any(c => c.Location == Card.CardLocation.Board && c.PositionY == y));
        foreach (int value in new[] { 6, 11 })
        {
            // One tile of each colour with this face, at most three, skipping jokers.
            Card[] group = Rack(scene, Me(scene)).Where(c => !c.IsJoker && c.Value + 1 == value).GroupBy(c => c.Color).Select(g => g.First()).Take(3).ToArray();
            Drag(scene, TilePoint(scene, group[0]), CellPoint(scene, Game(scene).BoardSizeX + 1, row));
            for (int i = 1; i < group.Length; i++)
            {
                // Reads the previous tile's cell from fresh game data, since the drop may have
                // placed it at a different cell than the one aimed at.
                Card last = Game(scene).Cards.First(c => c.CardID == group[i - 1].CardID);
                Drag(scene, TilePoint(scene, group[i]), CellPoint(scene, last.PositionX + 1, last.PositionY));
            }
            Engine.Execute(() => scene.Get<GameView2D>().ConfirmHandle());
            Engine.Run(1f);
            // The 6s sum to 18, under 30, so the turn stays with the player; the 11s sum to 33, so
            // the turn passes.
            Assert.Equal(value == 6, MyTurn(scene));
            // Another free row, different from the one just used.
            row = Enumerable.Range(Game(scene).BoardSizeY, Game(scene).BoardSizeHeight).First(y => y != row && !Game(scene).Cards.Any(c => c.Location == Card.CardLocation.Board && c.PositionY == y));
            if (value == 6)
            {
                Assert.Equal("Your initial move must have a value of 30 points or more", scene.Get<GameView2D>().NotificationText.text);
            }
        }
        Assert.True(Game(scene).Clients.Find(c => c.IsHuman).FirstMeldPlaced);
        // Both groups stay on the board: 14 - 3 - 3 leaves 8 in the rack.
        Assert.Equal(8, Rack(scene, Me(scene)).Length);
    }

    [Fact]
    public void GameDrivenToItsEndShowsRanksAndGivesXP()
    {
        SceneBuilder scene = StartGame(Seed);
        while (Game(scene).State == GameData.GameState.Ongoing)
        {
            RunUntil(() => MyTurn(scene) || Game(scene).State != GameData.GameState.Ongoing, 300f);
            if (MyTurn(scene))
            {
                // On each of its turns the player only presses Take tile, until the game ends.
                Engine.Execute(() => scene.Get<GameView2D>().TakeHandle());
            }
        }
        Engine.Run(2f);
        GameView2D view = scene.Get<GameView2D>();
        Assert.True(Array.Find(view.GameScreens, s => s.GameScreenNameRef == GameView2D.GameScreenName.GameOver).GameObjectRef.activeInHierarchy);
        // Rows by rank, the winner (no tiles left) first; the player's XP is its rank's.
        Assert.Equal("1", view.GameOverItems[0].RankText.text);
        // Ranks are listed in ascending order.
        Assert.Equal(view.GameOverItems.Select(r => int.Parse(r.RankText.text)).OrderBy(r => r), view.GameOverItems.Select(r => int.Parse(r.RankText.text)));
        // A player who has not logged in is shown as "offline".
        EndGameEntryView mine = view.GameOverItems.Single(r => r.PlayerNameText.text == "offline");
        PlayerData player = (PlayerData)typeof(DatabaseMaster).GetField("Player", Hidden).GetValue(scene.Get<DatabaseMaster>());
        // XP is the rank's entry in EndGameXPAddition: rank 2 gives element 1.
        Assert.Equal(scene.Get<GameSettings>().EndGameXPAddition[int.Parse(mine.RankText.text) - 1], player.XP);
        Assert.Equal(player.XP.ToString(), mine.PremiumXPPointsEarnedText.text);

        Engine.Execute(() => view.BackToMenu());
        Engine.Run(1f);
        // Returning to the menu hides the game view.
        Assert.False(view.gameObject.activeSelf);
    }
}
