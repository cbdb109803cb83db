/*
 * Exercises multiplayer through the Photon and Parse objects: play now, create game, the lobby,
 * other players joining, network loss and re-entry after a restart. Menu and Restart build their
 * scenes through Seats, which gives each table seat a layout element the scene lacks. ListRoom
 * puts rooms made by other players on PhotonNetwork.Server before the lobby reads them. Table
 * reads the room's GameData from MultiplayerMaster, and RunUntil waits, with a time limit, for a
 * room or game state. QuitInADealtGame followed by Restart mimics quitting mid-game and starting
 * again on the same data folder.
 */
using System;
using System.IO;
using System.Linq;
using ExitGames.Client.Photon;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class MultiplayerTests
{
    /// <summary>The scene started and a guest logged in, at the main menu.</summary>
    private static SceneBuilder Menu(string dataFolder = null)
    {
        SceneBuilder scene = Seats(TestScene.Start(dataFolder));
        Engine.Execute(() => scene.Get<LoginView>().GuestLoginHandle());
        Engine.Run(3f);
        return scene;
    }

    /// <summary>Until the single-game branch's scene (a layout element on each table seat) is merged.</summary>
    private static SceneBuilder Seats(SceneBuilder scene)
    {
        // Only seats without a LayoutElement get one, so a scene that already has them is left
        // unchanged.
        foreach (GameSeatView seat in scene.Get<GameView2D>().Seats.Where(s => s.GetComponent<LayoutElement>() == null))
        {
            seat.gameObject.AddComponent<LayoutElement>();
        }
        return scene;
    }

    /// <summary>A table another player made, as the lobby lists it, with its first player's name and avatar.</summary>
    private static void ListRoom(string name, string value, int maxPlayers = 4, string state = "WaitingForPlayer")
    {
        // The state and value arguments go under the keys s and v. The first player's name is the
        // room name plus 1, under c.[0]n, and its image URL is an http address, which WWW cannot
        // load.
        PhotonNetwork.Server.AddRoom(name, new Hashtable { { "s", state }, { "v", value }, { "t", "Short" },
            { "c.[0]n", name + "1" }, { "c.[0]u", "http://example.com/" + name + ".png" }, { "c.[0]s", 0 }, { "c.[0]l", 3 } },
            new[] { "s", "v", "t", "c.[0]n", "c.[0]u", "c.[0]s", "c.[0]l" }, maxPlayers, 1);
    }

    private static GameData Table(SceneBuilder scene)
    {
        return scene.Get<MultiplayerMaster>().GetRoomGameData();
    }

    private static bool Shown(SceneBuilder scene, PopupView.PopupName name)
    {
        return scene.Get<PopupView>().Popups.First(p => p.PopupNameRef == name).GameObjectRef.activeSelf;
    }

    [Fact]
    public void PlayNowWithNoTableWaitingMakesOneThatComputerPlayersFillAndDeal()
    {
        SceneBuilder scene = Menu();

        Engine.Execute(() => scene.Get<MenuView>().PlayNowClicked());
        // True once the local client is in a room, within two seconds of engine time.
        Assert.True(Engine.RunUntil(() => PhotonNetwork.inRoom, 2f));
        Assert.True(PhotonNetwork.isMasterClient);
        Assert.Single(Table(scene).Clients);

        // Three computer-addition intervals plus half a second; the asserts below expect every
        // seat but the local one to be filled and the tiles dealt by then.
        Engine.Run(scene.Get<GameSettings>().AIAdditionTime * 3 + 0.5f);
        GameData table = Table(scene);
        Assert.Equal(GameData.GameState.Ongoing, table.State);
        Assert.Equal(GameDataManipulator.AVALIBLE_SEATS - 1, table.Clients.Count(c => !c.IsHuman));
        // Every seat, computer or human, holds exactly CARDS_TO_DEAL tiles.
        Assert.All(table.Clients, c => Assert.Equal(MasterClient.CARDS_TO_DEAL, table.Cards.Count(card => card.OwnerPlayerID == c.ID)));
    }

    [Fact]
    public void PlayNowLooksForAWaitingTableFromThePreferredStakeDownward()
    {
        SceneBuilder scene = Menu();
        ListRoom("low", "Low");
        ListRoom("mid", "Mid");
        MultiplayerMaster multiplayer = scene.Get<MultiplayerMaster>();

        // Started directly with High as the preferred stake. No High table is listed, so the
        // search steps down and reaches Mid before Low.
        Engine.Execute(() => multiplayer.StartCoroutine(multiplayer.SeatAtFirstAvailablePlace(GameData.GameValueType.High, new PlayerData { FullName = "me" })));

        Assert.True(Engine.RunUntil(() => PhotonNetwork.inRoom, 2f));
        Assert.Equal("mid", PhotonNetwork.room.name);
    }

    [Fact]
    public void CreateGameMakesATableWithTheChosenTurnTime()
    {
        SceneBuilder scene = Menu();
        CreateGameView create = scene.Get<CreateGameView>();
        Engine.Execute(() => scene.Get<MenuView>().CreateGameClicked());

        Engine.Execute(() => create.TurnTimeClicked()); // 1 min by default, now 30 s
        Engine.Execute(() => create.GameBetAmountClicked());
        Engine.Execute(() => create.PlayButtonClicked());

        Assert.True(Engine.RunUntil(() => PhotonNetwork.inRoom, 2f));
        Assert.True(scene.Get<GameView2D>().gameObject.activeSelf);
        Assert.Equal(GameData.TurnTimeType.Short, Table(scene).TurnTime);
        Assert.Equal(GameData.GameValueType.High, Table(scene).GameValue); // every table is High without coins
    }

    [Fact]
    public void LobbyListsTablesRefusesAFullOneAndSeatsAtAnEmptyOne()
    {
        SceneBuilder scene = Menu();
        // A High table for one player.
        ListRoom("anna", "High", 1);
        Engine.Execute(() => scene.Get<MenuView>().JoinGameClicked());
        Engine.Run(0.5f);
        LobbyRoomView[] rows = scene.Get<LobbyView>().GetComponentsInChildren<LobbyRoomView>();
        // The lobby shows MinVisibleRooms rows even with a single table listed; the rows beyond it
        // are empty.
        Assert.Equal(scene.Get<LobbyView>().MinVisibleRooms, rows.Length);
        Assert.Equal("anna1", rows[0].Players[0].PlayerName.text);
        // The listed avatar's http URL cannot be opened by WWW, so the failure sprite is shown.
        Assert.Same(scene.Get<ImageURLLoader>().UnsuccessfulLoadImage, rows[0].Players[0].PlayerImage.sprite);

        // Seat 1 at a table for one player is refused with the GameAlreadyStarted popup, and the
        // lobby stays open.
        Engine.Execute(() => rows[0].OnSeatClicked(1));
        Engine.Run(0.5f);
        Assert.True(Shown(scene, PopupView.PopupName.GameAlreadyStarted));
        Assert.True(scene.Get<LobbyView>().gameObject.activeSelf);

        Engine.Execute(() => scene.Get<PopupView>().HideLatestPopup());
        // The second row has no table; taking its seat 0 makes a new room with the local player as
        // master client.
        Engine.Execute(() => rows[1].OnSeatClicked(0));
        Assert.True(Engine.RunUntil(() => PhotonNetwork.inRoom, 2f));
        Assert.True(PhotonNetwork.isMasterClient);
    }

    [Fact]
    public void AnotherPlayerJoinsTheLocalTableAndTheComputerTakesHerIdleSeat()
    {
        SceneBuilder scene = Menu();
        Engine.Execute(() => scene.Get<MenuView>().CreateGameClicked());
        Engine.Execute(() => scene.Get<CreateGameView>().PlayButtonClicked());
        Assert.True(Engine.RunUntil(() => PhotonNetwork.inRoom, 2f));

        // Program.Run returns an empty string when a join succeeds, and text starting with Refused
        // once the table is full.
        Assert.Equal(string.Empty, Program.Run(scene, "join Eve"));
        Assert.True(Table(scene).Clients.Find(c => c.PlayersName == "Eve").IsHuman);
        Assert.True(Engine.RunUntil(() => Table(scene).State == GameData.GameState.Ongoing, scene.Get<GameSettings>().AIAdditionTime * 3 + 1));
        // The joined player's ID is her name prefixed with PL_.
        Assert.Equal(MasterClient.CARDS_TO_DEAL, Table(scene).Cards.Count(c => c.OwnerPlayerID == "PL_Eve"));
        Assert.StartsWith("Refused", Program.Run(scene, "join Zed"));
        Assert.Equal(GameDataManipulator.AVALIBLE_SEATS, Table(scene).Clients.Count);

        // The local player takes a tile on each of its turns; Eve never moves, so the timer takes
        // one for her, until the computer plays her seat.
        string me = scene.Get<MultiplayerMaster>().GetPlayerID();
        Func<string, GameClient> seat = id => Table(scene).Clients.Find(c => c.ID == id);
        while (seat("PL_Eve").IsHuman)
        {
            // Waits for the local player's turn, or for the computer to have taken Eve's seat; one
            // second later the local player takes a tile.
            Assert.True(Engine.RunUntil(() => seat(me).Seat == Table(scene).CurrentSeat || !seat("PL_Eve").IsHuman, 200f));
            Engine.Run(1f);
            Engine.Execute(() => scene.Get<GameView2D>().TakeHandle());
        }
        // For example, with CARDS_TO_DEAL 14 and TurnsToKickInactivePlayer 3, Eve ends holding 17
        // tiles.
        Assert.Equal(MasterClient.CARDS_TO_DEAL + scene.Get<GameSettings>().TurnsToKickInactivePlayer, Table(scene).Cards.Count(c => c.Location == Card.CardLocation.Player && c.OwnerPlayerID == "PL_Eve"));
    }

    [Fact]
    public void LosingTheNetworkInAGameOffersOfflineModeAndTheGameComesBackOnline()
    {
        SceneBuilder scene = Menu();
        Engine.Execute(() => scene.Get<MenuView>().PlayNowClicked());
        Engine.Run(1f);

        PhotonNetwork.NetworkAvailable = false;
        Engine.Run(0.5f);
        Assert.True(Shown(scene, PopupView.PopupName.NetworkErrorInGame));
        // The popup's middle button chooses offline mode, which also closes the game view.
        Engine.Execute(() => scene.Get<PopupView>().PopupTemplateMiddleButton.onClick.Invoke());
        Assert.True(scene.Get<MenuView>().OfflineMode);
        Assert.False(scene.Get<GameView2D>().gameObject.activeSelf);

        PhotonNetwork.NetworkAvailable = true;
        // With the network back, offline mode must end within the connection timeout plus two
        // seconds, and the client must land in the lobby.
        Assert.True(Engine.RunUntil(() => !scene.Get<MenuView>().OfflineMode, scene.Get<GameSettings>().PhotonConnectionTimeout + 2));
        Assert.False(Shown(scene, PopupView.PopupName.NetworkErrorInGame));
        Assert.True(PhotonNetwork.insideLobby);
    }

    /// <summary>Plays a multiplayer game to the deal and quits the app.</summary>
    private static SceneBuilder QuitInADealtGame()
    {
        // A fresh temporary folder, so the saved game belongs to this test alone.
        SceneBuilder scene = Menu(Path.Combine(Path.GetTempPath(), "rummi-" + Guid.NewGuid().ToString("N")));
        Engine.Execute(() => scene.Get<MenuView>().PlayNowClicked());
        Engine.Run(scene.Get<GameSettings>().AIAdditionTime * 3 + 1f);
        Engine.ApplicationQuit();
        return scene;
    }

    /// <summary>Starts the app again on the same data; the server keeps only the rooms listed by otherPlayers.</summary>
    private static SceneBuilder Restart(Action otherPlayers = null)
    {
        // The folder is read before Engine.Reset and set again after it, so the new scene loads
        // what the quit game saved.
        string dataFolder = Engine.DataFolder;
        Engine.Reset();
        Engine.DataFolder = dataFolder;
        // Rooms from before the quit are dropped; otherPlayers then lists any rooms that should
        // exist when the scene starts.
        PhotonNetwork.Server.Clear();
        otherPlayers?.Invoke();
        Parse.ParseClient.ResetForTests();
        // Three seconds let start-up, and any automatic re-entry, begin.
        SceneBuilder scene = Seats(SceneBuilder.Build());
        Engine.Run(3f);
        return scene;
    }

    [Fact]
    public void AfterARestartThePlayerReentersTheSavedGame()
    {
        GameData dealt = Table(QuitInADealtGame());

        SceneBuilder scene = Restart();

        Assert.True(Engine.RunUntil(() => PhotonNetwork.inRoom, 2f));
        Engine.Run(0.5f);
        Assert.True(scene.Get<GameView2D>().gameObject.activeSelf);
        GameData table = Table(scene);
        Assert.Equal(GameData.GameState.Ongoing, table.State);
        string me = dealt.Clients.First(c => c.IsHuman).ID;
        // xUnit's Subset takes the superset first, so every tile the local player held at the quit
        // must still be in the rack.
        Assert.Subset(table.Cards.Where(c => c.OwnerPlayerID == me).Select(c => c.CardID).ToHashSet(), dealt.Cards.Where(c => c.OwnerPlayerID == me).Select(c => c.CardID).ToHashSet());
    }

    [Theory]
    [InlineData(false)] // away too long: Reconnected(false)
    [InlineData(true)]  // the table is still listed but refuses the rejoin: UnableToConnectToRoom
    public void ARefusedReentryForgetsTheSavedGameSoTheNextTableIsNew(bool tableStillListed)
    {
        SceneBuilder before = QuitInADealtGame();
        string room = before.Get<LocalStorage>().SavedRoomName;
        if (!tableStillListed)
        {
            // The quit time is set one second beyond TimeToRestartFullyDisconnectedGame in the
            // past and stored as ticks; with a setting of 60, the quit was 61 seconds ago.
            before.Get<LocalStorage>().AbsoluteTimeOnQuit = DateTime.Now.AddSeconds(-before.Get<GameSettings>().TimeToRestartFullyDisconnectedGame - 1).Ticks.ToString();
        }

        // The saved room name is listed as an Ongoing room for one player, so the rejoin is
        // refused.
        SceneBuilder scene = Restart(() => { if (tableStillListed) ListRoom(room, "High", 1, "Ongoing"); });

        Assert.False(PhotonNetwork.inRoom);
        if (tableStillListed)
        {
            Assert.True(Shown(scene, PopupView.PopupName.GameAlreadyStarted));
            Engine.Execute(() => scene.Get<LobbyView>().BackButtonClicked());
        }
        Engine.Execute(() => scene.Get<MenuView>().PlayNowClicked());
        Assert.True(Engine.RunUntil(() => PhotonNetwork.inRoom, 2f));
        // A new table is waiting for players, so the saved game was not re-entered.
        Assert.Equal(GameData.GameState.WaitingForPlayer, Table(scene).State);
    }

    [Fact]
    public void LobbyWithMoreTablesThanItsRowsFillsTheRows()
    {
        SceneBuilder scene = Menu();
        LobbyView lobby = scene.Get<LobbyView>();
        // Two more tables than the lobby has rows.
        for (int i = 0; i < lobby.MaxVisibleRooms + 2; i++)
        {
            ListRoom("t" + i, "High");
        }
        Engine.Execute(() => scene.Get<MenuView>().JoinGameClicked());
        Engine.Run(2f);
        // Row 0 shows t0's first player, whose name is t0 followed by 1.
        Assert.Equal("t01", lobby.GetComponentsInChildren<LobbyRoomView>()[0].Players[0].PlayerName.text);
    }

    [Fact]
    public void APlayerEnteringAPlaceFreedInARunningGameLeavesTheDealAlone()
    {
        SceneBuilder scene = Menu();
        Engine.Execute(() => scene.Get<MenuView>().CreateGameClicked());
        Engine.Execute(() => scene.Get<CreateGameView>().PlayButtonClicked());
        Assert.True(Engine.RunUntil(() => PhotonNetwork.inRoom, 2f));
        Program.Run(scene, "join Eve");
        Assert.True(Engine.RunUntil(() => Table(scene).State == GameData.GameState.Ongoing, scene.Get<GameSettings>().AIAdditionTime * 3 + 1));
        string me = scene.Get<MultiplayerMaster>().GetPlayerID();
        int[] rack = Table(scene).Cards.Where(c => c.OwnerPlayerID == me).Select(c => c.CardID).ToArray();

        // Eve drops out and Zed takes her place in the room: the game has no seat for him.
        PhotonNetwork.room.RemovePlayer(PhotonNetwork.room.Players.First(p => !p.isLocal));
        Engine.Run(0.5f);
        // Zed's join into the room succeeds, but he gets no seat in the game.
        Assert.Equal(string.Empty, Program.Run(scene, "join Zed"));
        Engine.Run(1f);

        // The local rack, in order, must be unchanged by Zed's arrival.
        Assert.Equal(rack, Table(scene).Cards.Where(c => c.OwnerPlayerID == me).Select(c => c.CardID).ToArray());
    }

    [Fact]
    public void PlayNowsSeatSearchEndsWhenTheConnectionDropsWhileJoining()
    {
        SceneBuilder scene = Menu();
        ListRoom("low", "Low");
        MultiplayerMaster multiplayer = scene.Get<MultiplayerMaster>();
        bool ended = false;
        // Wraps the search so that ended becomes true only after SeatAtFirstAvailablePlace
        // finishes.
        System.Collections.IEnumerator Seat()
        {
            yield return multiplayer.StartCoroutine(multiplayer.SeatAtFirstAvailablePlace(GameData.GameValueType.Low, new PlayerData { FullName = "me" }));
            ended = true;
        }

        // The table's owner (another copy of the game) never confirms the seat, so the search waits in the room.
        Engine.Execute(() => multiplayer.StartCoroutine(Seat()));
        Assert.True(Engine.RunUntil(() => PhotonNetwork.inRoom, 2f));
        // Dropping the network while the search waits in the room must end it within two seconds.
        PhotonNetwork.NetworkAvailable = false;

        Assert.True(Engine.RunUntil(() => ended, 2f));
    }
}
