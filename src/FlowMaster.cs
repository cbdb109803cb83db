/*
 * Runs the app's screen flow and routes events between login, networking, shop and view
 * components. On start it subscribes its handlers to events from those components, initialises
 * each of them in a fixed order, and then starts going online. A private State property decides
 * which top-level view is active, and most handlers set State first and then pick a sub-screen.
 * The Photon connect handler runs a one-time currency and shop setup on the first connection.
 * After that it restores a saved game, logs in automatically, or resets the flow. Handlers that
 * start a game check the state and the player's coins before entering Game and starting a
 * MultiplayerMaster coroutine. ResetFlow returns to the menu or login screen and plays XP and coin
 * gains.
 */
using UnityEngine;
using System.Collections;
using System;
using ExitGames.Client.Photon;

/// <summary>
/// A Unity MonoBehaviour: Unity calls Start and the OnApplication callbacks. The public references
/// are serialized fields; this class never assigns them, so each must be set on the component
/// before play.
/// </summary>
public class FlowMaster : MonoBehaviour
{
    /// <summary>
    /// Header only groups the fields that follow in the Unity Inspector and has no runtime effect.
    /// </summary>
    [Header("General")]
    public TranslateUtil TranslationUtilRef;
    public SlaveClient SlaveClientRef;
    public MasterClient MasterClientRef;
    public MultiplayerMaster MultiplayerMasterRef;
    public GameSettings GameSettingsRef;
    public LoginMaster LoginMasterRef;
    public LocalStorage LocalStorageRef;
    public DatabaseMaster DatabaseMasterRef;
    public ImageURLLoader ImageURLLoaderRef;
    public XPToLevelConverter XPToLevelConverterRef;
    public SoundMaster SoundMasterRef;
    public ShopMaster ShopMasterRef;
    public CurrencyHelper CurrencyHelperRef;
    public ParseManager ParseManagerRef;

    [Header("Views")]
    public LoginView LoginViewRef;
    public MenuView MenuViewRef;
    public InviteFriendsView InviteFriendsViewRef;
    public LobbyView LobbyViewRef;
    public CreateGameView CreateGameViewRef;
    public GameView3D GameView3DRef;
    public GameView2D GameView2DRef;
    public PopupView PopupViewRef;
    public ShopView ShopViewRef;
    public AvatarView AvatarViewRef;
    public AboutView AboutViewRef;
    public SettingsView SettingsViewRef;
    public ProfileStrip ProfileStripRef;
    public GameRulesView GameRulesViewRef;
    public BackgroundBlockerView BackgroundBlockerViewRef;

    /// <summary>
    /// Backing field for State, written only by the State setter after it has switched the views.
    /// </summary>
    private FlowState _state;
    /// <summary>
    /// Becomes true when ExecuteOnlineInit finishes, so PhotonConnectedHandler runs the currency
    /// and shop setup only on the first connection.
    /// </summary>
    private bool _onlineInitExecuted;
    /// <summary>
    /// Starts true, and OnApplicationPause acts only when its pauseStatus equals this value. The
    /// accepted calls therefore alternate pause(true), resume(false), pause(true), and a first
    /// resume call at launch is ignored.
    /// </summary>
    private bool _focusedStatus = true;

    /// <summary>
    /// StartCoroutine runs InitAll at once up to its first yield, so most components are already
    /// initialised when State is set to None on the next line.
    /// </summary>
    void Start()
    {
        StartCoroutine(InitAll());
        State = FlowState.None;
    }

    IEnumerator InitAll()
    {
        // Logs app start to analytics with an empty detail string.
        AnalyticsMaster.SendLoginEvent(AnalyticsMaster.LoginEventType.UnityAppInitiated, string.Empty);
        
        Screen.sleepTimeout = SleepTimeout.NeverSleep;
        // Raises Unity's cap on a single frame's time step to 10 seconds, so a long stall is not
        // clipped to the default maximum.
        Time.maximumDeltaTime = 10;

        // Subscriptions are made before any Init call, so events raised during initialisation
        // already reach these handlers.
        LoginMasterRef.EComplete += LoginComplete;
        MultiplayerMasterRef.EDisconnected += PhotonDisconnectedHandler;
        MultiplayerMasterRef.EConnected += PhotonConnectedHandler;
        MultiplayerMasterRef.EUnableToConnectToRoom += UnableToConnectToRoom;
        MultiplayerMasterRef.EReconnected += Reconnected;
        LoginViewRef.ELoginRequested += LoginRequestedByUser;
        LoginViewRef.ERecoverRequested += PasswordRecoverRequestedByUser;
        LoginViewRef.EMainMenuRequested += GoToMainMenu;
        MenuViewRef.EPlayNow += PlayNow;
        MenuViewRef.EGoToLobby += GoToLobby;
        MenuViewRef.ESinglePlay += SinglePlayer;
        MenuViewRef.EGotoCreate += GoToCreate;
        AvatarViewRef.EPlayerInfoChanged += PlayerInfoChanged;
        AvatarViewRef.ELoginRequested += LoginRequestedByUser;
        // ResetFlow takes two bools, matching the signature of the ELeaveGame event it is attached
        // to here.
        SlaveClientRef.ELeaveGame += ResetFlow;
        GameView2DRef.EPlayNow += PlayNow;
        GameView2DRef.ESinglePlay += SinglePlayer;
        GameView2DRef.EPauseClicked += PauseClicked;
        
        LobbyViewRef.EBackClicked += GoToMainMenu;
        ProfileStripRef.EAvatarClicked += GoToAvatar;
        ProfileStripRef.EShopClicked += GoToShop;
        
        LobbyViewRef.EJoinRoom += JoinGame;
        LobbyViewRef.ECreateGameFromFakeTable += CreateGameWithValue;
        LobbyViewRef.EGotoCreate += GoToCreate;
        ShopMasterRef.EPurchaseSuccessful += SuccessfulPurchaseComplete;

        CreateGameViewRef.ECreateGame += CreateGameWithValue;
        PopupViewRef.EGotoStoreClicked += GoToShop;
        PopupViewRef.ELevelUpPopupClosed += LevelUpPopupClosed;
        
        PopupViewRef.ELoginEmailRequested += SetEmailSignupScreen;
        PopupViewRef.ELoginFacebookRequested += LoginRequestedByUser;

        PopupViewRef.EOfflineConfirmed += OfflineModeConfirmedByUser;

        // Sizes LeanTween's internal pool so it can run up to 50 tweens at once.
        LeanTween.init(50);
        LocalStorageRef.Init();
        
        GameSettingsRef.Init();
        // Set after GameSettings.Init, so it overrides whatever Init chose; while it stays false,
        // the Facebook branches below are skipped.
        GameSettingsRef.IsFacebookBuild = false;
        // GameView3D must initialise before MultiplayerMaster, because its return value is passed
        // to MultiplayerMaster.Init.
        float boardSizeRat = GameView3DRef.Init();
        XPToLevelConverterRef.Init();
        DatabaseMasterRef.Init();
        LoginMasterRef.Init();
        LoginViewRef.Init();
        SlaveClientRef.Init();
        MasterClientRef.Init();
        MultiplayerMasterRef.Init(boardSizeRat);
        PopupViewRef.Init();
        ImageURLLoaderRef.Init();
        GameView2DRef.Init();
        LobbyViewRef.Init();
        AboutViewRef.Init();
        AvatarViewRef.Init();
        SoundMasterRef.Init();
        ProfileStripRef.Init();
        GameRulesViewRef.Init();
        BackgroundBlockerViewRef.Init();
        MenuViewRef.Init();
        InviteFriendsViewRef.Init();

        // Waits one frame, so translation, settings and create-game views initialise a frame after
        // everything else.
        yield return null;

        TranslationUtilRef.Init();

        SettingsViewRef.Init();
        CreateGameViewRef.Init();
        
        // Re-applies the splash view set now that every view has been initialised.
        State = FlowState.None;

        DebugAndTest.AddMessage("Go online", DebugAndTest.MessageType.Blue);
        // Connecting is asynchronous; success arrives later through EConnected in
        // PhotonConnectedHandler, and failure through EDisconnected.
        StartCoroutine(MultiplayerMasterRef.GoOnline());
    }

    #region State

    /// <summary>
    /// None is the splash state: the menu view is active with its Splash screen.
    /// </summary>
    private enum FlowState
    {
        None,
        Login,
        Menu,
        Lobby,
        Game

    }

    /// <summary>
    /// Each case activates exactly one of the login, menu, lobby or game views and deactivates the
    /// others. The profile strip is shown only in Menu and Lobby. Views are switched even when
    /// value equals the current state.
    /// </summary>
    private  FlowState State
    {
        get { return _state; }
        set
        {
            switch (value)
            {
                case FlowState.None:
                    LoginViewRef.Deactivate();
                    MenuViewRef.Activate();
                    MenuViewRef.SetCurrentScreen(MenuView.MenuScreenName.Splash);
                    LobbyViewRef.Deactivate();
                    GameView2DRef.Deactivate();
                    GameView3DRef.Deactivate();
                    ProfileStripRef.Deactivate();
                    break;
                
                case FlowState.Game:
                    LoginViewRef.Deactivate();
                    MenuViewRef.Deactivate();
                    LobbyViewRef.Deactivate();
                    GameView2DRef.Activate();
                    // The game view opens on its initializing screen while the multiplayer
                    // coroutine started by the caller sets up the room.
                    GameView2DRef.ShowScreen(GameView2D.GameScreenName.InitializingGame);
                    GameView3DRef.Activate();
                    ProfileStripRef.Deactivate();
                    break;
                
                case FlowState.Login:
                    LoginViewRef.Activate();
                    MenuViewRef.Deactivate();
                    LobbyViewRef.Deactivate();
                    GameView2DRef.Deactivate();
                    GameView3DRef.Deactivate();
                    ProfileStripRef.Deactivate();
                    break;
                
                case FlowState.Menu:
                    LoginViewRef.Deactivate();
                    MenuViewRef.Activate();
                    MenuViewRef.SetCurrentScreen(MenuView.MenuScreenName.MainMenu);
                    LobbyViewRef.Deactivate();
                    GameView2DRef.Deactivate();
                    GameView3DRef.Deactivate();
                    ProfileStripRef.Activate();
                    break;
                
                case FlowState.Lobby:
                    LoginViewRef.Deactivate();
                    MenuViewRef.Deactivate();
                    LobbyViewRef.Activate();
                    GameView2DRef.Deactivate();
                    GameView3DRef.Deactivate();
                    ProfileStripRef.Activate();
                    break;
            }
            
            _state = value;
        }
    }

    /// <summary>
    /// Shows the login view. In a Facebook build it also starts Facebook login at once; otherwise
    /// the login view keeps whatever screen it already has.
    /// </summary>
    private void SetPreloginScreen()
    {
        State = FlowState.Login;
        
        if(GameSettingsRef.IsFacebookBuild)
        {
            LoginViewRef.FacebookLoginHandle();
            return;
        }

    }


    /// <summary>
    /// Opens the login view directly on the e-mail sign-up screen, without the Facebook hint.
    /// </summary>
    private void SetEmailSignupScreen()
    {
        State = FlowState.Login;
        LoginViewRef.SetScreen(LoginView.LoginScreenName.EmailSignUp, false);
    }

    #endregion
    

    /// <summary>
    /// Popups, cleanup and the offline profile apply only when stateChanged is true. GoOnline is
    /// restarted on every call, so each disconnect event triggers a new connection attempt.
    /// </summary>
    void PhotonDisconnectedHandler(bool stateChanged)
    {
        DebugAndTest.AddMessage("Photon disconnected", DebugAndTest.MessageType.Red);
        
        if (stateChanged)
        {
            if (State != FlowState.Game)
                PopupViewRef.ShowPopup(PopupView.PopupName.NetworkErrorInMenu);
            else
            {
                PopupViewRef.ShowPopup(PopupView.PopupName.NetworkErrorInGame);
                // Inside a game, the client game state is reset and the host timers are stopped,
                // so nothing keeps ticking while disconnected.
                SlaveClientRef.Reset();
                MasterClientRef.StopAllTimers();
            }
            
            if (!LoginMasterRef.IsLoggedIn)
            {
                // With no login, the menu shows a placeholder profile with zero coins and XP.
                DatabaseMasterRef.Player = new PlayerData();
                DatabaseMasterRef.Player.FullName = "offline";
                DatabaseMasterRef.Player.GoldCoins = 0;
                DatabaseMasterRef.Player.XP = 0;
                DatabaseMasterRef.Player.ImageUrl = "???";
                MenuViewRef.UpdatePlayerData(DatabaseMasterRef.Player, false);
            }
                
            MenuViewRef.OfflineMode = true;

        }

        StartCoroutine(MultiplayerMasterRef.GoOnline());
    }

    /// <summary>
    /// On the first connection this defers to ExecuteOnlineInit, which sets the flag and calls back
    /// here. So the else branch also runs for the first connection, once the shop is ready.
    /// </summary>
    void PhotonConnectedHandler()
    {
        if (!_onlineInitExecuted)
        {
            StartCoroutine(ExecuteOnlineInit());
        }
        else
        {
            PopupView.Instance.HidePopup(PopupView.PopupName.NetworkErrorInGame);
            PopupView.Instance.HidePopup(PopupView.PopupName.NetworkErrorInMenu);
            MenuViewRef.OfflineMode = false;

            if (LocalStorageRef.SavedGameData != null)
            {
                // AbsoluteTimeOnQuit holds a tick count as text. For example, a quit 30 seconds
                // ago gives a difference of 300,000,000 ticks, which is 30 TotalSeconds.
                TimeSpan offlineDuration = new TimeSpan(DateTime.Now.Ticks - long.Parse(LocalStorageRef.AbsoluteTimeOnQuit));
            
                State = FlowState.Game;
                // The argument to ReenterRoom is true when the player was away for less than
                // TimeToRestartFullyDisconnectedGame, or when the saved game was single-player.
                StartCoroutine(MultiplayerMasterRef.ReenterRoom(offlineDuration.TotalSeconds < GameSettingsRef.TimeToRestartFullyDisconnectedGame || !LocalStorageRef.SavedGameData.IsMultiplayer));
            }

            DebugAndTest.AddMessage("Photon connected", DebugAndTest.MessageType.Green);
            
            if (!LoginMasterRef.IsLoggedIn)
            {
                // Saved login data means an earlier login succeeded, because LoginComplete stores
                // the data only on success.
                if (LocalStorageRef.SavedLoginData != null)
                {
                    AnalyticsMaster.SetCustomDimension(AnalyticsMaster.DimensionKey.UserLoginType, AnalyticsMaster.DimensionValue.ExistingLogin);
                    DebugAndTest.AddMessage("Auto Logging in", DebugAndTest.MessageType.Green);
                    if(GameSettingsRef.IsFacebookBuild)
                    {
                        LoginViewRef.FacebookLoginHandle();
                    }
                    else
                    {
                        LoginMasterRef.Login(LocalStorageRef.SavedLoginData);
                        MenuViewRef.SetFacebookHint(CheckFacebookHintNeeded(LoginMasterRef.LoginData.LoginType));
                    }
                }
                else
                {
                    AnalyticsMaster.SetCustomDimension(AnalyticsMaster.DimensionKey.UserLoginType, AnalyticsMaster.DimensionValue.NoLogin);
                    
                    // While a restored game is being entered, the login screen is not shown over
                    // it.
                    if (State != FlowState.Game)
                        SetPreloginScreen();
                }
            }

            // With no saved game to restore, ResetFlow(false, false) picks the menu or login
            // screen from the login state without leaving a room or touching storage.
            if (LocalStorageRef.SavedGameData == null)
                ResetFlow(false, false);
        }
    }
    
    /// <summary>
    /// Polls once per frame, with no limit, first until the currency symbol is available and then
    /// until the shop reports itself initialised. The shop view is initialised only after that.
    /// </summary>
    IEnumerator ExecuteOnlineInit()
    {
        CurrencyHelperRef.Init();
        while (CurrencyHelper.CurrencySymbol == null)
        {
            yield return null;
        }
		ShopMasterRef.Init();
        while(!ShopMasterRef.initialized)
        {
            yield return null;
        }
		
        DebugAndTest.AddMessage("Finished shopmaster init", DebugAndTest.MessageType.Yellow);
		ShopViewRef.Init();
        _onlineInitExecuted = true;
        PhotonConnectedHandler();
    }
    
    /// <summary>
    /// Inside a game, the player's choice leaves the room and deletes the saved game. Elsewhere it
    /// opens the menu in offline mode.
    /// </summary>
    void OfflineModeConfirmedByUser()
    {
        PopupView.Instance.HidePopup(PopupView.PopupName.NetworkErrorInGame);
        PopupView.Instance.HidePopup(PopupView.PopupName.NetworkErrorInMenu);

        if (State == FlowState.Game)
        {
            ResetFlow(true, true);
        }
        else
        {
            State = FlowState.Menu;
            MenuViewRef.PlayMenuAnimation();
            MenuViewRef.OfflineMode = true;

        }
    }
    
    /// <summary>
    /// On success, only the client game state is reset. On failure, the flow is reset, and the
    /// timeout popup appears if the time away is still below the notify threshold.
    /// </summary>
    void Reconnected(bool success)
    {
        if (success)
            SlaveClientRef.Reset();
        else
        {
            // The saved game is cleared, so the next room made does not load it.
            ResetFlow(false, true);

            // Measured from the same stored quit time as in PhotonConnectedHandler; for example,
            // 45 seconds away shows the popup if the threshold is 60.
            TimeSpan offlineDuration = new TimeSpan(DateTime.Now.Ticks - long.Parse(LocalStorageRef.AbsoluteTimeOnQuit));

            if (offlineDuration.TotalSeconds < GameSettingsRef.TimeToNotifyTimeoutOfRestartFullyDisconnectedGame)
                PopupViewRef.ShowPopup(PopupView.PopupName.DisconnectedAfter2UnplayedTurns);
        }
    }

    /// <summary>
    /// Accepted only from the Menu state. It needs at least the Low game value in coins and seats
    /// the player at the level recommended for their coin balance.
    /// </summary>
    void PlayNow()
    {
        if (State != FlowState.Menu)
            return;

        if (!CheckFunds(GameData.GameValueType.Low))
        {
            // The popup's callback opens the shop screen. "#,###" groups the cost, so 1500 is
            // shown as "1,500" with the current culture's separator.
            PopupViewRef.ShowPopup(PopupView.PopupName.YouNeedMoreCoins, delegate()
            {
                MenuViewRef.SetCurrentScreen(MenuView.MenuScreenName.Shop);
            }, GameSettingsRef.GameValueToCoins(GameData.GameValueType.Low).ToString("#,###"));
            
            return;
        }

        AnalyticsMaster.SendUIGameStartEvent(AnalyticsMaster.UIGameStartEventType.PlayNow, GameSettingsRef.PlayerCoinsToRecommendedGameLevel(DatabaseMasterRef.Player.GoldCoins), DatabaseMasterRef.Player.GoldCoins);

        State = FlowState.Game;
        StartCoroutine(MultiplayerMasterRef.SeatAtFirstAvailablePlace(GameSettingsRef.PlayerCoinsToRecommendedGameLevel(DatabaseMasterRef.Player.GoldCoins), DatabaseMasterRef.Player));
    }

    /// <summary>
    /// Unlike PlayNow, this does not check the current State; only the coin check can stop it.
    /// </summary>
    void JoinGame(string roomName, int seatNum, GameData.GameValueType gameValue)
    {
        if (!CheckFunds(gameValue))
        {
            PopupViewRef.ShowPopup(PopupView.PopupName.YouNeedMoreCoins, delegate()
            {
                MenuViewRef.SetCurrentScreen(MenuView.MenuScreenName.Shop);
            }, GameSettingsRef.GameValueToCoins(gameValue).ToString("#,###"));
            
            return;
        }
        
        AnalyticsMaster.SendUIGameStartEvent(AnalyticsMaster.UIGameStartEventType.JoinExisting, gameValue, DatabaseMasterRef.Player.GoldCoins);
        
        State = FlowState.Game;
        StartCoroutine(MultiplayerMasterRef.JoinGame(roomName, seatNum, DatabaseMasterRef.Player));
    }

    /// <summary>
    /// Builds without coins always pass. Otherwise an equal balance is enough: 500 coins passes a
    /// 500-coin game value.
    /// </summary>
    bool CheckFunds(GameData.GameValueType gameValue)
    {
        if (!GameSettingsRef.ImplementsCoins)
            return true;

        return DatabaseMasterRef.Player.GoldCoins >= GameSettingsRef.GameValueToCoins(gameValue);
    }

    /// <summary>
    /// Accepted only from the Menu state and needs no coins. The analytics event is sent only for
    /// logged-in players, because it reads their coin balance.
    /// </summary>
    void SinglePlayer()
    {
        if (State != FlowState.Menu)
            return;

        if (LoginMasterRef.IsLoggedIn)
            AnalyticsMaster.SendUIGameStartEvent(AnalyticsMaster.UIGameStartEventType.SinglePlayer, GameSettingsRef.PlayerCoinsToRecommendedGameLevel(DatabaseMasterRef.Player.GoldCoins), DatabaseMasterRef.Player.GoldCoins);
        
        State = FlowState.Game;
        StartCoroutine(MultiplayerMasterRef.StartSinglePlayerGame());
    }

    /// <summary>
    /// Reached both from the create-game view and from a fake table in the lobby; fromFakeTable
    /// only changes the analytics event type.
    /// </summary>
    void CreateGameWithValue(GameData.GameValueType gameValue, GameData.TurnTimeType turnTime, bool fromFakeTable)
    {
        // Builds without coins always create a High-value game, and this happens before the state
        // check.
        if (!GameSettingsRef.ImplementsCoins)
            gameValue = GameData.GameValueType.High;
        
        if ((State != FlowState.Menu) && (State != FlowState.Lobby))
            return;
        
        if (!CheckFunds(gameValue))
        {
            PopupViewRef.ShowPopup(PopupView.PopupName.YouNeedMoreCoins, delegate()
            {
                MenuViewRef.SetCurrentScreen(MenuView.MenuScreenName.Shop);
            }, GameSettingsRef.GameValueToCoins(gameValue).ToString("#,###"));
            
            return;
        }

        if(fromFakeTable)
            AnalyticsMaster.SendUIGameStartEvent(AnalyticsMaster.UIGameStartEventType.JoinEmpty, gameValue, DatabaseMasterRef.Player.GoldCoins);
        else
            AnalyticsMaster.SendUIGameStartEvent(AnalyticsMaster.UIGameStartEventType.CreateGame, gameValue, DatabaseMasterRef.Player.GoldCoins);

        State = FlowState.Game;
        StartCoroutine(MultiplayerMasterRef.CreateEmptyGame(gameValue, turnTime));
    }

    /// <summary>
    /// Clears the saved game so it is not restored again, then opens the lobby before showing the
    /// popup.
    /// </summary>
    void UnableToConnectToRoom()
    {
        LocalStorageRef.SavedGameData = null;
        GoToLobby();
        PopupViewRef.ShowPopup(PopupView.PopupName.GameAlreadyStarted);
    }


    void GoToMainMenu()
    {
        // A player who is not logged in plays on a placeholder profile, as when offline.
        if (DatabaseMasterRef.Player == null)
            DatabaseMasterRef.Player = new PlayerData { FullName = "offline", ImageUrl = "???" };
        State = FlowState.Menu;
    }

    /// <summary>
    /// Accepted only from Menu or Lobby; the create screen is a sub-screen of the menu view.
    /// </summary>
    void GoToCreate()
    {
        if ((State != FlowState.Menu) && (State != FlowState.Lobby))
            return;

        State = FlowState.Menu;
        MenuViewRef.SetCurrentScreen(MenuView.MenuScreenName.CreateGame);
    }

    /// <summary>
    /// Reads Player.GoldCoins, so Player must already be set when this is called.
    /// </summary>
    void GoToLobby()
    {
        State = FlowState.Lobby;
        // The lobby filters rooms by the level recommended for the player's current coin balance.
        LobbyViewRef.SetRoomLevel(GameSettingsRef.PlayerCoinsToRecommendedGameLevel(DatabaseMasterRef.Player.GoldCoins), true);
    }

    void GoToShop()
    {
        State = FlowState.Menu;
        MenuViewRef.SetCurrentScreen(MenuView.MenuScreenName.Shop);
    }

    void GoToAvatar()
    {
        State = FlowState.Menu;
        MenuViewRef.SetCurrentScreen(MenuView.MenuScreenName.Avatar);
    }

    /// <summary>
    /// Saved login data is cleared before the attempt, so a failed login leaves none stored.
    /// LoginComplete saves it again only on success.
    /// </summary>
    void LoginRequestedByUser(LoginData loginData)
    {
        State = FlowState.Login;
        LoginViewRef.SetScreen(LoginView.LoginScreenName.Wait, CheckFacebookHintNeeded(loginData.LoginType));

        LocalStorageRef.SavedLoginData = null;
        LoginMasterRef.Login(loginData);
    }

    /// <summary>
    /// Returns false for every login type, so each hint argument below is false.
    /// </summary>
    bool CheckFacebookHintNeeded(LoginData.LoginTypes loginType)
    {
        return false;
    }

    /// <summary>
    /// Clears saved login data, asks LoginMaster to send a recovery e-mail, and at once shows the
    /// confirmation screen.
    /// </summary>
    void PasswordRecoverRequestedByUser(string email)
    {
        LocalStorageRef.SavedLoginData = null;
        LoginMasterRef.RecoverPass(email);
        LoginViewRef.SetScreen(LoginView.LoginScreenName.PasswordRecoverySent, false);
    }

    /// <summary>
    /// A successful login updates player data and storage in any state, but screens change only
    /// outside a game, so a running game is not interrupted.
    /// </summary>
    void LoginComplete(LoginMaster.CompleteReasons reason, bool isNewUser)
    {
        if (reason == LoginMaster.CompleteReasons.Login)
        {
		    // A new user in a coin build gets the sign-up bonus popup, and both guest popup flags
		    // are cleared.
		    if (isNewUser && GameSettingsRef.ImplementsCoins)
		    {
		        PopupViewRef.ShowPopup(PopupView.PopupName.SignUpBonus);
                GameSettingsRef.GuestPopupMenuFlag = false;
                GameSettingsRef.GuestPopupStoreFlag = false;
		    }
		    else
		    {
		        // A guest login on this device only shows the guest sign-up popup once, until
		        // something clears GuestPopupMenuFlag again.
		        if (LoginMasterRef.LoginData.LoginType == LoginData.LoginTypes.ThisDeviceOnly
		            && !GameSettingsRef.GuestPopupMenuFlag)
		        {
		            GameSettingsRef.GuestPopupMenuFlag = true;
		            PopupViewRef.ShowPopup(PopupView.PopupName.GuestSignUp);
		            AnalyticsMaster.SendPageView(AnalyticsMaster.PageViewType.GuestPopupMenu);
		        }
		    }
            
            DatabaseMasterRef.InitPlayerData();

            if (LoginMasterRef.LoginData.LoginType == LoginData.LoginTypes.Facebook &&
                LoginMasterRef.LoginData.linkCurentParseUser)
            {
                DatabaseMasterRef.ApplyFacebookImageToPlayer();
            }

		    MenuViewRef.UpdatePlayerData(DatabaseMasterRef.Player, LoginMasterRef.LoginData.LoginType == LoginData.LoginTypes.Facebook);
            LocalStorageRef.SavedLoginData = LoginMasterRef.LoginData;
        }
        else
        {
            // Logout and failure both drop the stored login, so the next connection does not log
            // in automatically.
            LocalStorageRef.SavedLoginData = null;
        }

        if (State != FlowState.Game)
        {
            if (reason == LoginMaster.CompleteReasons.Login)
            {
                DebugAndTest.AddMessage("Login success", DebugAndTest.MessageType.Green);

                State = FlowState.Menu;
                MenuViewRef.PlayMenuAnimation();

            }
            else if (reason == LoginMaster.CompleteReasons.Logout)
            {
                SetPreloginScreen();
            }
            else if (reason == LoginMaster.CompleteReasons.LoginFailure)
            {
                DebugAndTest.AddMessage("Login failed", DebugAndTest.MessageType.Red);

                // ShowLoginFailure returns false when the login view does not handle the failure;
                // the prelogin screen is shown then.
                if(!LoginViewRef.ShowLoginFailure(LoginMasterRef.LoginData))
                {
                    SetPreloginScreen();
                }
            }
        }
    }

    /// <summary>
    /// Adds the purchased coins, refreshes the menu profile, and plays a coin-only gain animation
    /// with zero XP.
    /// </summary>
    public void SuccessfulPurchaseComplete(int addedGoldCoins)
    {
        DatabaseMasterRef.ModifyCoins(addedGoldCoins); 
        MenuViewRef.UpdatePlayerData(DatabaseMasterRef.Player, LoginMasterRef.LoginData.LoginType == LoginData.LoginTypes.Facebook);
        MenuViewRef.PlayAddedAnimations(0, addedGoldCoins);
    }

    /// <summary>
    /// Always restarts GoOnline first. It then optionally leaves the room and stops host timers,
    /// optionally deletes the saved game, and finally picks the screen from the login state.
    /// </summary>
    void ResetFlow(bool leaveActiveGame, bool deleteLastGameData)
    {
        StartCoroutine(MultiplayerMasterRef.GoOnline());
        
        if (leaveActiveGame)
        {
            MultiplayerMasterRef.LeaveRoom();
            MasterClientRef.StopAllTimers();
        }
        
        if (deleteLastGameData)
            LocalStorageRef.SavedGameData = null;
        
        if (LoginMasterRef.IsLoggedIn)
        {
            State = FlowState.Menu;
            MenuViewRef.UpdatePlayerData(DatabaseMasterRef.Player, LoginMasterRef.LoginData.LoginType == LoginData.LoginTypes.Facebook);

            // The XP and coins earned in the finished game are read from the game view and
            // animated on the menu profile.
            int addingXP = GameView2DRef.ProfileXPAddition;
            int addingCoins = GameView2DRef.ProfileCoinsAddition;

            MenuViewRef.PlayAddedAnimations(addingXP, addingCoins);

            // Compares whole levels before and after the gain. If XP is now 1200 and 300 were
            // added, a popup appears when GetLevelFromXP(1200) floors higher than
            // GetLevelFromXP(900).
            if (Mathf.FloorToInt(XPToLevelConverter.GetLevelFromXP(DatabaseMasterRef.Player.XP)) >
                Mathf.FloorToInt(XPToLevelConverter.GetLevelFromXP(DatabaseMasterRef.Player.XP - addingXP)))
                {
                    PopupView.Instance.ShowPopup(PopupView.PopupName.LevelUp, null,  Mathf.FloorToInt(XPToLevelConverter.GetLevelFromXP(DatabaseMasterRef.Player.XP)).ToString("#,###"));
                }
        }
        else if (LoginMasterRef.IsProcessing)
        {
            // While a login is still running, a player leaving a game sees the wait screen;
            // otherwise the splash state is shown.
            if (leaveActiveGame)
            {
                State = FlowState.Login;
                LoginViewRef.SetScreen(LoginView.LoginScreenName.Wait, CheckFacebookHintNeeded(LoginMasterRef.LoginData.LoginType));
            }
            else
                State = FlowState.None;
        }
        else
        {
            // With no login and no connection, the player goes to the menu to play offline; when
            // online, the login screen is shown.
            if (MultiplayerMasterRef.OnlineState != MultiplayerMaster.PhotonServerConnectionState.Online)
                State = FlowState.Menu;
            else
               SetPreloginScreen();
        }
    }

    /// <summary>
    /// Saves the new name and image URL through DatabaseMaster, then refreshes the menu profile.
    /// </summary>
    void PlayerInfoChanged(string fullName, string imageURL)
    {
        DatabaseMasterRef.ModifyPlayerData(fullName, imageURL);
        MenuViewRef.UpdatePlayerData(DatabaseMasterRef.Player, LoginMasterRef.LoginData.LoginType == LoginData.LoginTypes.Facebook);
    }
    
    /// <summary>
    /// The level-up coin reward is granted when the popup closes, and only the profile strip is
    /// refreshed and animated.
    /// </summary>
    void LevelUpPopupClosed()
    {
        DatabaseMasterRef.ModifyCoins(GameSettingsRef.LevelUpReward);
        ProfileStripRef.UpdatePlayerData(DatabaseMasterRef.Player);
        ProfileStripRef.PlayAddedAnimations(0, GameSettingsRef.LevelUpReward);
    }

    /// <summary>
    /// Saves timer data only while in a game.
    /// </summary>
    void QuitHandler()
    {
        if(State == FlowState.Game)
            SlaveClientRef.SaveTimersData();
    }


    /// <summary>
    /// Forwards the pause toggle from the game view to the host client's single-player pause.
    /// </summary>
    void PauseClicked(bool isPaused)
    {
        MasterClientRef.SetPauseSingle(isPaused);
                
    }

	#region EditorKeysAndPredsavedData

	/// <summary>
	/// Unity calls this once before the application exits.
	/// </summary>
	void OnApplicationQuit()
	{
		QuitHandler();
	}	
	
	/// <summary>
	/// Unity calls this with true on pause and false on resume. The _focusedStatus check accepts
	/// only calls that alternate with the previous accepted one.
	/// </summary>
	void OnApplicationPause(bool pauseStatus)
	{
		if(_focusedStatus == pauseStatus)//editor launch glitch
		{
			if (pauseStatus)
			{
				// The game view's pause handling runs only when a saved game exists.
				if (LocalStorageRef.SavedGameData != null)
					GameView2DRef.PauseHandle();
			}
		    _focusedStatus = !pauseStatus;
		}
	}
	
	#endregion
}
