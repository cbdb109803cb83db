/*
 * Reports analytics to Google Analytics through a GoogleAnalyticsV4 component that Awake takes
 * from the same GameObject and stores in a static field. Until that field is set, every hit is
 * dropped without error. Event and screen hits are built with hit builders, and each one carries
 * every custom dimension stored so far. SendPageView skips a screen that repeats the last one
 * reported. The coin, login, navigation, game-start, game and rating helpers turn game data into a
 * category, action, label and value, then pass them to SendEvent.
 */
using UnityEngine;
using System.Linq;

public class AnalyticsMaster : MonoBehaviour
{
    #region types
    /// <summary>
    /// Pairs a dimension key with its value; the key's int becomes the custom dimension index and
    /// the value's name becomes the sent string.
    /// </summary>
    private struct CustomAnalyticsDimension
    {
        public DimensionKey Key;
        public DimensionValue Value;
    }

    /// <summary>
    /// Each number is cast to int and used as the custom dimension slot, so renumbering a member
    /// moves its data to another slot.
    /// </summary>
    public enum DimensionKey
    {
        UserLoginType = 0,
    }

    /// <summary>
    /// Sent by name through ToString, e.g. "ExistingLogin", not by number.
    /// </summary>
    public enum DimensionValue
    {
        NoLogin = 0,
        ExistingLogin = 1,
    }

    /// <summary>
    /// The screen name sent is the member name, so renaming a member changes the name reported for
    /// that screen.
    /// </summary>
    public enum PageViewType
    {
        None = 0,
        Splash = 1,
        LoginMain = 2,
        LoginWait = 3,
        LoginEmailSignIn = 4,
        LoginEmailSignUp = 5,
        PasswordRecovery = 6,
        PasswordRecoverySent = 7,
        MainMenu = 8,
        Avatar = 9,
        Settings = 10,
        Shop = 11,
        Rules = 12,
        About = 13,
        RateUs = 14,
        Lobby = 15,
        CreateGame = 16,
        FriendsInvite = 17,
        WaitForGameMasterAlone = 18,
        WaitForGameMasterWithPlayers = 19,
        WaitForGameSlave = 20,
        WaitForGameInit = 21,
        InGame = 22,
        GuestPopupMenu = 23,
        GuestPopupStore = 24,
    }

    public enum UINavigationEventType
    {
        CreateFromMenu = 0,
        CreateFromLobby = 1,
        ShopCart = 2,
        ShopMoney = 3,
        FacebookLoginAvatar = 4,
        FacebookLoginGuestPopup = 5,
        EmailLoginGuestPopup = 6,
    }

    public enum UIGameStartEventType
    {
        PlayNow = 0,
        SinglePlayer = 1,
        CreateGame = 2,
        JoinExisting = 3,
        JoinEmpty = 4
    }

    public enum LoginEventType
    {
        LoginStarted, LoginSuccess, LogoutInitiated, LoginFailed, UnityAppInitiated
    }

    public enum LoginFailedReason
    {
        None = 0,
        TimeOut = 1,
        RetryMaxedOut = 2,
        FacebookNotConnected = 3,
    }
    #endregion

    /// <summary>
    /// Starts at None, so a SendPageView(None) call before any other page is skipped.
    /// </summary>
    private static PageViewType _lastScreen = PageViewType.None;

    /// <summary>
    /// Static and shared by all the static senders; stays null until Awake runs.
    /// </summary>
    private static GoogleAnalyticsV4 _googleAnalytics = null;
    /// <summary>
    /// Holds at most one entry per key, because SetCustomDimension never adds a key twice and
    /// nothing removes one.
    /// </summary>
    private static System.Collections.Generic.List<CustomAnalyticsDimension>
        _customDimensions = new System.Collections.Generic.List<CustomAnalyticsDimension>();

    private void Awake()
    {
        // The component must be on the same GameObject; bundleVersion is then set from
        // Application.version.
        _googleAnalytics = GetComponent<GoogleAnalyticsV4>();
        _googleAnalytics.bundleVersion = Application.version;
    }
    /// <summary>
    /// Sends Google Event
    /// </summary>
    private static void SendEvent(string category, string action, string label, int value, bool nonInteraction)
    {
        // With no component yet, e.g. before Awake, the event is dropped and nothing is queued.
        if (_googleAnalytics != null)
        {
            EventHitBuilder ev = new EventHitBuilder()
            .SetEventCategory(category)
            .SetEventAction(action)
            .SetEventLabel(label)
            .SetEventValue(value);

            // Attaches every stored dimension, so a dimension set earlier rides on all later
            // events.
            for (int ind = 0; ind < _customDimensions.Count; ind++)
                ev.SetCustomDimension((int)_customDimensions[ind].Key, _customDimensions[ind].Value.ToString());

            _googleAnalytics.LogEvent(ev);
        }
    }

    /// <summary>
    /// Sets parameters to be sent with each event or page-view.
    /// </summary>
    public static void SetCustomDimension(DimensionKey key, DimensionValue value)
    {
        // The first value for a key wins: setting UserLoginType to NoLogin and later to
        // ExistingLogin keeps NoLogin.
        if (!_customDimensions.Any(x => x.Key == key))
        {
            _customDimensions.Add(new CustomAnalyticsDimension()
            {
                Key = key,
                Value = value
            });
        }
    }

    /// <summary>
    /// Sends Google Screenview
    /// </summary>
    public static void SendPageView(PageViewType page)
    {
        // A page sent twice in a row is reported once; the sequence Shop, Shop, Lobby, Shop
        // reports three screens.
        if (_lastScreen != page)
        {
            if (_googleAnalytics != null)
            {
                AppViewHitBuilder appView = new AppViewHitBuilder()
                    .SetScreenName(page.ToString());

                for (int ind = 0; ind < _customDimensions.Count; ind++)
                    appView.SetCustomDimension((int)_customDimensions[ind].Key, _customDimensions[ind].Value.ToString());

                _googleAnalytics.LogScreen(appView);
            }
            // Updated even when the component is null, so a page requested before Awake is not
            // sent if it is requested again next.
            _lastScreen = page;
        }
    }

    /// <summary>
    /// Sends Event Of a transition for a score
    /// </summary>
    internal static void SendMoneyEvent(int startCoins, int endCoins, int playedGames)
    {
        // Only a change of bucket is reported: 450 to 600 coins goes from bucket 1 to bucket 2,
        // giving a "Rise" with label "2" and playedGames as the value; 450 to 480 sends nothing.
        int startCoinCategory = GetCoinRange(startCoins);
        int endCoinCategory = GetCoinRange(endCoins);
        if (startCoinCategory != endCoinCategory)
        {
            if (startCoinCategory < endCoinCategory)
                SendEvent("Coins", "Rise", endCoinCategory.ToString(), playedGames, true);
            else
                SendEvent("Coins", "Fall", endCoinCategory.ToString(), playedGames, true);
        }
    }

    /// <summary>
    /// receives coinSum and returns its category
    /// </summary>
    private static int GetCoinRange(int coins)
    {
        // Buckets: below 100 is 0 (negatives too), 100 to 499 is 1, 500 to 9999 is 2 plus the
        // whole thousands (2500 gives 4), 10000 to 99999 is 12 plus the whole ten-thousands (10000
        // gives 13), and from 100000 it is 22 plus the whole hundred-thousands (100000 gives 23);
        // the integer division is done before FloorToInt.
        if (coins < 100)
            return 0;
        else if (coins < 500)
            return 1;
        else if (coins < 10000)
            return 2 + Mathf.FloorToInt(coins / 1000);
        else if (coins < 100000)
            return 12 + Mathf.FloorToInt(coins / 10000);
        else
            return 22 + Mathf.FloorToInt(coins / 100000);
    }

    /// <summary>
    /// sends login specific events CODE 1
    /// </summary>
    internal static void SendLoginEvent(LoginEventType eventType, string details, LoginFailedReason failReason = LoginFailedReason.None)
    {
        // The fail reason's number is the event value, so calls without one send 0 (None).
        SendEvent("Login", eventType.ToString(), details, (int)failReason, true);
    }

    /// <summary>
    /// sends UI navigation events CODE 2
    /// </summary>
    internal static void SendUINavigationEvent(UINavigationEventType eventType)
    {
        // Sent as an interactive event with an empty label and -1 as the value.
        SendEvent("UI_Navigation", eventType.ToString(), string.Empty, -1, false);
    }

    /// <summary>
    /// sends UI game start events CODE 3
    /// </summary>
    internal static void SendUIGameStartEvent(UIGameStartEventType eventType, GameData.GameValueType gameValue, int playerCoins)
    {
        // Label joins the game value name and the level GameSettings recommends for the player's
        // coins.
        SendEvent("UI_GameStart", eventType.ToString(), "Game_" + gameValue.ToString() + "_Player_" + GameSettings.Instance.PlayerCoinsToRecommendedGameLevel(playerCoins), -1, false);
    }

    /// <summary>
    /// Sends Game finished/initiated EVENT CODE 4
    /// </summary>
    internal static void SendGameEvent(GameData gameData)
    {
        // Any state other than Ongoing is reported as a finished game.
        if (gameData.State == GameData.GameState.Ongoing)
        {
            SendEvent("Game", "Started", PlayersFromGameData(gameData), -1, true);
        }
        else
        {//game finished
            // The winner is taken to be the client whose hand has the lowest card total; a tie
            // goes to the earliest client, since only a strictly lower score replaces the current
            // one.
            int lowestScoreClientIndex = 0;
            int lowestScore = int.MaxValue;
            for (int cInd = 0; cInd < gameData.Clients.Count; cInd++)
            {
                int score = 0;
                for (int cardInd = 0; cardInd < gameData.CardsByPlayerID[gameData.Clients[cInd].ID].Count; cardInd++)
                {
                    Card card = gameData.CardsByPlayerID[gameData.Clients[cInd].ID][cardInd];
                    // A joker counts as GameDataManipulator.JOKER_VALUE, any other card as its
                    // Value.
                    score += card.IsJoker ? GameDataManipulator.JOKER_VALUE : card.Value;
                }
                if (score < lowestScore)
                {
                    lowestScore = score;
                    lowestScoreClientIndex = cInd;
                }
            }
            // The event value is 1 when that lowest-scoring client is human, else 0.
            SendEvent("Game", "Ended", PlayersFromGameData(gameData), gameData.Clients[lowestScoreClientIndex].IsHuman ? 1 : 0, true);

        }
    }

    /// <summary>
    /// Category, action and label are fixed strings; only the rating varies.
    /// </summary>
    internal static void SendRateEvent(int rating)
    {
        SendEvent("Rating_Cat", "Rating_Act", "Rating_Lab", rating, false);
    }

    /// <summary>
    /// returns a label with the number of players, the number of humans (or single) and the turn time
    /// </summary>
    private static string PlayersFromGameData(GameData gameData)
    {
        // Builds labels such as "4p_2human_" followed by TurnTime for multiplayer, or "2p_single_"
        // followed by TurnTime otherwise.
        if (gameData.IsMultiplayer)
        {
            int humans = 0;
            for (int cInd = 0; cInd < gameData.Clients.Count; cInd++)
            {
                if (gameData.Clients[cInd].IsHuman)
                    humans++;
            }
            return gameData.Clients.Count + "p_" + humans + "human_" + gameData.TurnTime.ToString();
        }
        else
            return gameData.Clients.Count + "p_single_" + gameData.TurnTime.ToString();
    }

}
