using System;
using System.Security.Cryptography;
using System.Text;
using UnityEngine;

/// <summary>
/// 
/// LocalStorage Class
///
/// Handles all data stored locally. Currently including the player's
/// preferences, auto-login data and the last game data.
///
/// </summary>
public class LocalStorage : MonoBehaviour
{  
    #region references
    public GameSettings GameSettingsRef;
    #endregion

    #region prefs keys
    private readonly string GAME_DATA = "GameData";
    private readonly string LAST_ROOM = "LastRoom";
    private readonly string LAST_LOGIN = "LastLogin";
    private readonly string TIMER_ON_QUIT = "TimerOnQuit";
    private readonly string ABSOLUTE_TIME_ON_QUIT = "AbsoluteTimeOnQuit";
    private readonly string CURRENT_PREFIX_CHECK = "CurrentPrefixCheck";
    #endregion

    /// <summary>
    /// Runs once per LocalStorageVersion value: when the marker key for the current version is
    /// missing, every PlayerPrefs entry is wiped (including data written under older version
    /// prefixes) and the marker is stored, so raising LocalStorageVersion clears all saved data on
    /// the next start.
    /// </summary>
    public void Init()
    {
        // if a new version was released (logins, deleting all data, etc) we set the prefix to a new number
        if (PlayerPrefs.HasKey(GameSettingsRef.LocalStorageVersion + CURRENT_PREFIX_CHECK) == false)
        {
            // DeleteAll must come before the marker is set, or the new marker would be erased
            // along with the old data.
            PlayerPrefs.DeleteAll();
            PlayerPrefs.SetInt(GameSettingsRef.LocalStorageVersion + CURRENT_PREFIX_CHECK, 1);
            PlayerPrefs.Save();
        } 
    }

    #region Player Prefs

    /// <summary>
    /// Gets a setting from the different type of settings.
    /// </summary>
    /// <returns>The setting.</returns>
    public T GetSetting<T>(string key)
    {
        // Every key is stored as LocalStorageVersion + key, so values written under another
        // version prefix are never read back here.
        if (PlayerPrefs.HasKey(GameSettingsRef.LocalStorageVersion + key))
        {
            if (typeof(T) == typeof(int))
                return (T)Convert.ChangeType(PlayerPrefs.GetInt(GameSettingsRef.LocalStorageVersion + key), typeof(T));
            else if (typeof(T) == typeof(string))
                return (T)Convert.ChangeType(PlayerPrefs.GetString(GameSettingsRef.LocalStorageVersion + key), typeof(T));
            else if (typeof(T) == typeof(float))
                return (T)Convert.ChangeType(PlayerPrefs.GetFloat(GameSettingsRef.LocalStorageVersion + key), typeof(T));
            else
                return default(T); // not a valid setting type, will never trigger
        }
        else
        {
            // A missing key returns sentinel values rather than throwing: int.MinValue for int,
            // null for string and float.MinValue for float. Callers must test for these sentinels,
            // because 0 or an empty string can be real stored values.
            if (typeof(T) == typeof(int))
                return (T)Convert.ChangeType(int.MinValue, typeof(T));
            else if (typeof(T) == typeof(string))
                return (T)Convert.ChangeType(null, typeof(T));
            else if (typeof(T) == typeof(float))
                return (T)Convert.ChangeType(float.MinValue, typeof(T));
            else
                return default(T); // not a valid setting type, will never trigger
        }
    }

    /// <summary>
    /// Sets the setting to a setting type.
    /// </summary>
    /// <param name="value">Value.</param>
    public void SetSetting<T>(string key, T value)
    {
        // Only int, string and float are written; any other T is ignored silently, with nothing
        // stored and no error.
        if (typeof(T) == typeof(int))
            PlayerPrefs.SetInt(GameSettingsRef.LocalStorageVersion + key, (int)Convert.ChangeType(value, typeof(int)));
        else if (typeof(T) == typeof(string))
            PlayerPrefs.SetString(GameSettingsRef.LocalStorageVersion + key, (string)Convert.ChangeType(value, typeof(string)));
        else if (typeof(T) == typeof(float))
            PlayerPrefs.SetFloat(GameSettingsRef.LocalStorageVersion + key, (float)Convert.ChangeType(value, typeof(float)));
    }

    #endregion

    /// <summary>
    /// Gets the saved game data.
    /// </summary>
    /// <value>The saved game data.</value>
    public GameData SavedGameData
    {
        get
        {
            if (PlayerPrefs.HasKey(GameSettingsRef.LocalStorageVersion + GAME_DATA))
            {
                // The stored value is JSON from JsonUtility, so only the fields JsonUtility
                // serializes survive a round trip.
                GameData gameData = JsonUtility.FromJson<GameData>(PlayerPrefs.GetString(GameSettingsRef.LocalStorageVersion + GAME_DATA));
                // FinalizeAction is called on every load so the object is rebuilt after
                // deserialization before any caller receives it.
                gameData.FinalizeAction(); // on sreialization, functions are lost.
                return gameData;
            }
            else
                return null;
        }
        set
        {
            // Setting null deletes the key, so the getter returns null afterwards instead of an
            // empty object.
            if (value != null)
                PlayerPrefs.SetString(GameSettingsRef.LocalStorageVersion + GAME_DATA, JsonUtility.ToJson(value));
            else
                PlayerPrefs.DeleteKey(GameSettingsRef.LocalStorageVersion + GAME_DATA);
        }
    }

    /// <summary>
    /// Gets the name of the saved room.
    /// </summary>
    /// <value>The name of the room.</value>
    public string SavedRoomName
    {
        get
        {
            if (PlayerPrefs.HasKey(GameSettingsRef.LocalStorageVersion + LAST_ROOM))
                return PlayerPrefs.GetString(GameSettingsRef.LocalStorageVersion + LAST_ROOM);
            else
                return null;
        }
        set
        {
            // A null value goes straight to PlayerPrefs.SetString; unlike the properties above,
            // null does not remove the key.
            PlayerPrefs.SetString(GameSettingsRef.LocalStorageVersion + LAST_ROOM, value);
        }
    }

    /// <summary>
    /// Gets the last login data.
    /// </summary>
    /// <value>The last login data.</value>
    public LoginData SavedLoginData
    {
        get
        {
            // Returns null when no login has been saved yet, so callers must check for null before
            // auto-login.
            if (PlayerPrefs.HasKey(GameSettingsRef.LocalStorageVersion + LAST_LOGIN))
                return JsonUtility.FromJson<LoginData>(PlayerPrefs.GetString(GameSettingsRef.LocalStorageVersion + LAST_LOGIN));
            else
                return null;
        }
        set
        {
            if (value != null)
                PlayerPrefs.SetString(GameSettingsRef.LocalStorageVersion + LAST_LOGIN, JsonUtility.ToJson(value));
            else
                PlayerPrefs.DeleteKey(GameSettingsRef.LocalStorageVersion + LAST_LOGIN);
        }
    }

    /// <summary>
    /// Gets or sets the timers data on qut.
    /// </summary>
    /// <value>The timers data on qut.</value>
    public float TimersDataOnQuit
    {
        get
        {
            // Returns 0 when nothing has been saved yet.
            if (PlayerPrefs.HasKey(GameSettingsRef.LocalStorageVersion + TIMER_ON_QUIT))
                return PlayerPrefs.GetFloat(GameSettingsRef.LocalStorageVersion + TIMER_ON_QUIT);
            else
                return 0;
        }
        set
        {
            PlayerPrefs.SetFloat(GameSettingsRef.LocalStorageVersion + TIMER_ON_QUIT, value);
        }
    }

    /// <summary>
    /// Gets or sets the absolute time on quit.
    /// </summary>
    /// <value>The absolute time on quit.</value>
    public string AbsoluteTimeOnQuit
    {
        get
        {
            // The missing-key default is the string "0", not null, so callers parsing this value
            // always get a number to parse.
            if (PlayerPrefs.HasKey(GameSettingsRef.LocalStorageVersion + ABSOLUTE_TIME_ON_QUIT))
                return PlayerPrefs.GetString(GameSettingsRef.LocalStorageVersion + ABSOLUTE_TIME_ON_QUIT);
            else
                return "0";
        }
        set
        {
            PlayerPrefs.SetString(GameSettingsRef.LocalStorageVersion + ABSOLUTE_TIME_ON_QUIT, value);
        }
    }

    /// <summary>
    /// Gets the unique identifier.
    /// </summary>
    /// <value>The unique identifier.</value>
    private static string _uniqueIDCache = null;
    /// <summary>
    /// The SHA-256 of SystemInfo.deviceUniqueIdentifier is encoded as 64 lowercase hex characters
    /// (32 bytes at two characters each). It is computed once and cached in a static field, so it
    /// stays the same on one device and serves as the key for guest accounts.
    /// </summary>
    public static string UniqueIdentifier
    {
        get
        {
            if (_uniqueIDCache == null)
            {
                // Create byte array of unhashed value
                byte[] textToBytes = Encoding.UTF8.GetBytes(SystemInfo.deviceUniqueIdentifier);

                // Create Hash algorithm provider
                SHA256 shaM = new SHA256Managed();
                // Create the hash value from the array of bytes
                var hashValue = shaM.ComputeHash(textToBytes);
                // Get the hash value string
                string hash = string.Empty;
                foreach (byte x in hashValue)
                {
                    // The "x2" format pads each byte to two digits, for example 0x0A becomes "0a",
                    // so the output length is always 64.
                    hash += String.Format("{0:x2}", x);
                }
                _uniqueIDCache = hash;
            }
            return _uniqueIDCache;
        }
    }
}
