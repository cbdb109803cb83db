/*
 * Holds the game's tuning values set in the inspector and the player's choices, which are kept in
 * LocalStorage under fixed keys. Init publishes the component as the static Instance, and other
 * code, such as the translation code, reads Language through it. Each choice property reads
 * storage on every get. When nothing is stored, it writes the inspector default back through its
 * own setter. The rest of the class maps enum choices to coin costs, turn seconds and display
 * labels.
 */
using System;
using UnityEngine;

public class GameSettings : MonoBehaviour
{
    public LocalStorage LocalStorageRef;
    /// <summary>
    /// Assigned only in Init. Reads made through it before Init are null.
    /// </summary>
    public static GameSettings Instance;

    [Header("Versions")]
    public string LocalStorageVersion;
    public string PhotonVersion;

    [Header("Player controlled settings")]
    public GameData.TurnTimeType SingleTurnTimeDefault;
    private GameData.TurnTimeType _singleTurnTime;
    public int SinglePlayersNumDefault;
    private int _singlePlayersNum;

    public GameData.TurnTimeType MultiTurnTimeDefault;
    private GameData.TurnTimeType _multiTurnTime;
    public GameData.GameValueType MultiGameValueDefault;
    private GameData.GameValueType _multiGameValue;

    public TranslateUtil.LanguageName LanguageDefault;
    private TranslateUtil.LanguageName _language;

    public bool SoundsOnDefault;
    private bool _soundsOn;

    public int DifficultyLevelDefault;
    private int _difficultyLevel;

    [Header("General")]
    internal GamePlatformType GamePlatform;
    public bool IsAmazonBuild;
    /// <summary>
    /// When false, PlayerCoinsToRecommendedGameLevel always recommends High, whatever the coins.
    /// </summary>
    internal bool ImplementsCoins;
    public bool AllowSharing;
    internal bool IsFacebookBuild;
    public int MaxFacebookFriends;
    public string SiteURL;

    [Header("Network")]
    public int RetryFindRoomCount;
    public float ClientServerTimeDiffTolerance;            // in seconds, to account for latency in network messages
    public float TurnEndGraceTime;
    public float FacebookTimeout;
    public float PhotonConnectionTimeout;
    public float PhotonEnterLobbyTimeout;
    public float LoginTimeout;

    [Header("Economy")]
    public int[] EndGameXPAddition;
    public int SinglePlayerGameWin;
    public int MidValueEntranceCost;
    public int HighValueEntranceCost;
    public int LowValueGoldCost;
    public int MidValueGoldCost;
    public int HighValueGoldCost;
    public float HouseCommission;
    public int LevelUpReward;

    [Header("Gameplay")]
    public int[] GameTimes;
    [Header("Gameplay Pereferial")]
    public float AIAdditionTime;             // in seconds
    public float DealTime;                       // in seconds
    public int TurnsToKickInactivePlayer;
    public float TimeToRestartFullyDisconnectedGame;
    public float TimeToNotifyTimeoutOfRestartFullyDisconnectedGame;

    /// <summary>
    /// Storage keys for the properties below. Renaming a key makes existing stored choices look
    /// unset, so they fall back to the defaults.
    /// </summary>
    private string SINGLE_TURN_TIME_KEY = "SingleTurnTimeKey";
    private string SINGLE_PLAYERS_NUM_KEY = "SinglePlayersNumKey";

    private string MULTI_TURN_TIME_KEY = "MultiTurnTimeKey";
    private string MULTI_GAME_VALUE_KEY = "MultiGameValueKey";

    private string LANGUAGE_KEY = "LanguageKey";
    private string SOUNDS_ON_KEY = "SoundsOnKey";

    private string DIFFICULTY_LEVEL_KEY = "DifficultyLevelKey";

    private string GUEST_POPUP_MENU_FLAG = "GuestPopupMenuFlag";
    private string GUEST_POPUP_STORE_FLAG = "GuestPopupStoreFlag";

    public enum GamePlatformType
    {
        WebGL, Android, IOS
    };

    /// <summary>
    /// Must run before any code uses Instance. The translation Init reads Instance.Language, and
    /// SetCurrentLanguage writes it.
    /// </summary>
    public void Init()
    {
        Instance = this;
        GamePlatform = GamePlatformType.Android;
    }

    /// <summary>
    /// An empty or missing stored string means unset. The getter then assigns the default through
    /// the setter, which persists it. Later gets parse the stored enum name with Enum.Parse. A
    /// stored name that no longer matches a TurnTimeType member throws.
    /// </summary>
    internal GameData.TurnTimeType SingleTurnTime
    {
        get
        {
            string currentSingleTurnTime = LocalStorageRef.GetSetting<string>(SINGLE_TURN_TIME_KEY);
            if (string.IsNullOrEmpty(currentSingleTurnTime))
            {
                SingleTurnTime = SingleTurnTimeDefault;
            }
            else
            {
                _singleTurnTime = (GameData.TurnTimeType)Enum.Parse(typeof(GameData.TurnTimeType), currentSingleTurnTime);
            }
            return _singleTurnTime;
        }
        set
        {
            LocalStorageRef.SetSetting<string>(SINGLE_TURN_TIME_KEY, value.ToString());
            _singleTurnTime = value;
        }
    }

    /// <summary>
    /// GetSetting&lt;int&gt; is treated as returning Int32.MinValue when the key is unset. In that
    /// case the default is stored and returned. Any other value is returned as stored, with no
    /// range check.
    /// </summary>
    internal int SinglePlayersNum
    {
        get
        {
            _singlePlayersNum = LocalStorageRef.GetSetting<int>(SINGLE_PLAYERS_NUM_KEY);
            if (_singlePlayersNum == Int32.MinValue)
            {
                SinglePlayersNum = SinglePlayersNumDefault;
            }
            return _singlePlayersNum;
        }
        set
        {
            LocalStorageRef.SetSetting<int>(SINGLE_PLAYERS_NUM_KEY, value);
            _singlePlayersNum = value;
        }
    }

    /// <summary>
    /// Works like SingleTurnTime, with its own key, so single and multiplayer turn limits are kept
    /// apart.
    /// </summary>
    internal GameData.TurnTimeType MultiTurnTime
    {
        get
        {
            string currentMultiTurnTime = LocalStorageRef.GetSetting<string>(MULTI_TURN_TIME_KEY);
            if (string.IsNullOrEmpty(currentMultiTurnTime))
            {
                MultiTurnTime = MultiTurnTimeDefault;
            }
            else
            {
                _multiTurnTime = (GameData.TurnTimeType)Enum.Parse(typeof(GameData.TurnTimeType), currentMultiTurnTime);
            }
            return _multiTurnTime;
        }
        set
        {
            LocalStorageRef.SetSetting<string>(MULTI_TURN_TIME_KEY, value.ToString());
            _multiTurnTime = value;
        }
    }

    /// <summary>
    /// Stored as the enum member name. An unset value persists MultiGameValueDefault on first read.
    /// </summary>
    internal GameData.GameValueType MultiGameValue
    {
        get
        {
            string currentMultiGameValue = LocalStorageRef.GetSetting<string>(MULTI_GAME_VALUE_KEY);
            if (string.IsNullOrEmpty(currentMultiGameValue))
            {
                MultiGameValue = MultiGameValueDefault;
            }
            else
            {
                _multiGameValue = (GameData.GameValueType)Enum.Parse(typeof(GameData.GameValueType), currentMultiGameValue);
            }
            return _multiGameValue;
        }
        set
        {
            LocalStorageRef.SetSetting<string>(MULTI_GAME_VALUE_KEY, value.ToString());
            _multiGameValue = value;
        }
    }

    /// <summary>
    /// Stored as the LanguageName member name. The translation code writes this through
    /// SetCurrentLanguage, which also raises the language-changed event.
    /// </summary>
    internal TranslateUtil.LanguageName Language
    {
        get
        {
            string currentLanguage = LocalStorageRef.GetSetting<string>(LANGUAGE_KEY);
            if (string.IsNullOrEmpty(currentLanguage))
            {
                Language = LanguageDefault;
            }
            else
            {
                _language = (TranslateUtil.LanguageName)Enum.Parse(typeof(TranslateUtil.LanguageName), currentLanguage);
            }
            return _language;
        }
        set
        {
            LocalStorageRef.SetSetting<string>(LANGUAGE_KEY, value.ToString());
            _language = value;
        }
    }

    /// <summary>
    /// Stored as 1 or 0. The unset sentinel persists SoundsOnDefault. Any stored value other than 1
    /// reads as off.
    /// </summary>
    internal bool SoundsOn
    {
        get
        {
            int isOn = LocalStorageRef.GetSetting<int>(SOUNDS_ON_KEY);
            if (isOn == Int32.MinValue)
            {
                SoundsOn = SoundsOnDefault;
            }
            else if (isOn == 1)
            {
                _soundsOn = true;
            }
            else
            {
                _soundsOn = false;
            }

            return _soundsOn;
        }
        set
        {
            LocalStorageRef.SetSetting<int>(SOUNDS_ON_KEY, value ? 1 : 0);
            _soundsOn = value;
        }
    }

    /// <summary>
    /// Same unset handling as SinglePlayersNum. The level is returned as stored, with no bounds
    /// check.
    /// </summary>
    internal int DifficultyLevel
    {
        get
        {
            _difficultyLevel = LocalStorageRef.GetSetting<int>(DIFFICULTY_LEVEL_KEY);
            if (_difficultyLevel == Int32.MinValue)
            {
                DifficultyLevel = DifficultyLevelDefault;
            }
            
            return _difficultyLevel;
        }
        set
        {
            LocalStorageRef.SetSetting<int>(DIFFICULTY_LEVEL_KEY, value);
            _difficultyLevel = value;
        }
    }

    /// <summary>
    /// Has no default. Both unset and 0 read as false, and only a stored nonzero value reads true.
    /// The setter stores 1 or 0, and no field caches it.
    /// </summary>
    internal bool GuestPopupMenuFlag
    {
        get
        {
            int shouldDisplayPopup = LocalStorageRef.GetSetting<int>(GUEST_POPUP_MENU_FLAG);
            return shouldDisplayPopup != Int32.MinValue && shouldDisplayPopup != 0;
        }
        set
        {
            LocalStorageRef.SetSetting<int>(GUEST_POPUP_MENU_FLAG, value ? 1 : 0);
        }
    }

    /// <summary>
    /// Same storage rule as GuestPopupMenuFlag, under its own key.
    /// </summary>
    internal bool GuestPopupStoreFlag
    {
        get
        {
            int shouldDisplayPopup = LocalStorageRef.GetSetting<int>(GUEST_POPUP_STORE_FLAG);
            return shouldDisplayPopup != Int32.MinValue && shouldDisplayPopup != 0;
        }
        set
        {
            LocalStorageRef.SetSetting<int>(GUEST_POPUP_STORE_FLAG, value ? 1 : 0);
        }
    }

    /// <summary>
    /// Any value outside Low, Mid and High costs 0.
    /// </summary>
    internal int GameValueToCoins(GameData.GameValueType valueType)
    {
        switch (valueType)
        {
            case GameData.GameValueType.Low:
                return LowValueGoldCost;
            case GameData.GameValueType.Mid:
                return MidValueGoldCost;
            case GameData.GameValueType.High:
                return HighValueGoldCost;
        }
        return 0;
    }

    /// <summary>
    /// With coins in use, the thresholds are compared in order. For example, with
    /// MidValueEntranceCost 100 and HighValueEntranceCost 500, 50 coins gives Low, 250 gives Mid
    /// and 500 gives High.
    /// </summary>
    internal GameData.GameValueType PlayerCoinsToRecommendedGameLevel(int playerCoins)
    {
        return !ImplementsCoins ? GameData.GameValueType.High : (playerCoins < MidValueEntranceCost ? GameData.GameValueType.Low : (playerCoins < HighValueEntranceCost ? GameData.GameValueType.Mid : GameData.GameValueType.High));
    }

    /// <summary>
    /// Returns seconds from GameTimes, with Short, Midium and Long at indices 0, 1 and 2, so the
    /// array needs at least three entries. Unlimited and unknown values return 0.
    /// </summary>
    internal int GameTimeValueToTime(GameData.TurnTimeType gameTime)
    {
        switch (gameTime)
        {
            case GameData.TurnTimeType.Unlimited:
                return 0;
            case GameData.TurnTimeType.Short:
                return GameTimes[0];
            case GameData.TurnTimeType.Midium:
                return GameTimes[1];
            case GameData.TurnTimeType.Long:
                return GameTimes[2];
        }
        return 0;
    }

    /// <summary>
    /// The labels are fixed numbers followed by a translated unit word. They are built from
    /// literals, not from GameTimes. Unknown values fall back to the translated "off".
    /// </summary>
    internal string TimeLimitToString(GameData.TurnTimeType timeLimit)
    {
        switch (timeLimit)
        {
            case GameData.TurnTimeType.Unlimited:
                return TranslateUtil.Translate("off");
            case GameData.TurnTimeType.Short:
                return string.Format("30 {0}", TranslateUtil.Translate("sec"));
            case GameData.TurnTimeType.Midium:
                return string.Format("1 {0}", TranslateUtil.Translate("min"));
            case GameData.TurnTimeType.Long:
                return string.Format("2 {0}", TranslateUtil.Translate("min"));
        }
        return TranslateUtil.Translate("off");
    }
}
