/*
 * Keeps the local player's PlayerData in memory and mirrors its changes into ParseManagerRef's
 * PublicData and PrivateData records. Init hooks the save-completed event and sets the static
 * Instance. InitPlayerData builds Player from those records and has to run before the change
 * methods, which do nothing while Player is null. Each change method edits Player, then calls
 * SyncPublicData or SyncPrivateData, which copy differing values back and start a save coroutine.
 * One shared flag allows a single save at a time; the save-completed handler clears it and, after
 * a success, syncs again so changes made during the save are sent.
 */
using System;
using UnityEngine;

public class DatabaseMaster : MonoBehaviour
{
    internal PlayerData Player;

    public ParseManager ParseManagerRef;
    public NonHumanPlayerInfoGenerator NonHumanPlayerInfoGeneratorRef;
    public MultiplayerMaster MultiplayerMasterRef;

    /// <summary>
    /// Shared by the public and private syncs: while it is true, neither starts a new save, so at
    /// most one save coroutine started here runs at a time.
    /// </summary>
    private bool _syncingPrivatePublicData;
    public static DatabaseMaster Instance;

    public void Init()
    {
        // This handler is what clears the sync flag; without the subscription the flag would stay
        // set after the first save and no later change would be sent.
        ParseManagerRef.EPublicPrivateDataSaved += PublicPrivateDataSaved;
        Instance = this;
    }

    public void InitPlayerData()
    {
        Player = new PlayerData();
        Player.DatabaseID = ParseManagerRef.GetUserObjectID();
        Player.FullName = ParseManagerRef.PublicData.PlayerName != null ? ParseManagerRef.PublicData.PlayerName : string.Empty;
        // A null or empty stored image URL is replaced by a random avatar of any gender. That
        // avatar then differs from PublicData, so the next public sync writes it back.
        Player.ImageUrl = !string.IsNullOrEmpty(ParseManagerRef.PublicData.PlayerImageURL) ? ParseManagerRef.PublicData.PlayerImageURL : NonHumanPlayerInfoGeneratorRef.GetRandomAvatar(NonHumanPlayerInfoGenerator.GenderName.Any);
        Player.XP = ParseManagerRef.PublicData.Score;
        Player.GoldCoins = ParseManagerRef.PrivateData.GoldCoins;
        Player.FacebookImageURL = ParseManagerRef.PrivateData.PlayerFaceBookImageURL != null ? ParseManagerRef.PrivateData.PlayerFaceBookImageURL : string.Empty;
        Player.TotalGamesPlayed = ParseManagerRef.PublicData.TotalGamesPlayed;
        Player.TotalSingleGamesPlayed = ParseManagerRef.PublicData.TotalSingleGamesPlayed;
    }

    public void ModifyXP(int offset)
    {
        if (Player == null)
        {
            return;
        }
        // Clamped at zero: with XP 30 and offset -50, Math.Max(0, -20) gives 0.
        Player.XP = Math.Max(0, Player.XP + offset);
        SyncPublicData();
    }

    public void ModifyCoins(int offset)
    {
        if (Player == null)
        {
            return;
        }
        // Coin balances stay unchanged when GameSettings has coins switched off.
        if (!GameSettings.Instance.ImplementsCoins)
        {
            return;
        }
        Player.GoldCoins = Math.Max(0, Player.GoldCoins + offset);
        SyncPrivateData();
    }

    public void ModifyPlayerData(string fullName, string imageURL)
    {
        if (Player == null)
        {
            return;
        }
        Player.FullName = fullName;
        Player.ImageUrl = imageURL;
        SyncPublicData();
    }

    public void IncreasePlayedGamesCount(bool isMultiplayer)
    {
        if (Player == null)
        {
            return;
        }
        if (isMultiplayer)
        {
            Player.TotalGamesPlayed++;
        }
        else
        {
            Player.TotalSingleGamesPlayed++;
        }

        SyncPublicData();
    }

    internal void ApplyFacebookImageToPlayer()
    {
        if (Player == null)
        {
            return;
        }
        Player.ImageUrl = Player.FacebookImageURL;
        SyncPublicData();
    }

    private void SyncPrivateData()
    {
        // Only GoldCoins is compared, so a change with no net effect, such as an offset of 0,
        // starts no save.
        bool syncNeeded = Player.GoldCoins != ParseManagerRef.PrivateData.GoldCoins;
        if (syncNeeded && !_syncingPrivatePublicData)
        {
            ParseManagerRef.PrivateData.GoldCoins = Player.GoldCoins;
            _syncingPrivatePublicData = true;
            StartCoroutine(ParseManagerRef.SavePrivateData(false));
        }
    }

    private void SyncPublicData()
    {
        // A placeholder profile (not logged in) has no backend record to keep in step.
        if (ParseManagerRef.PublicData == null)
            return;
        // Language and platform are not compared, but they are refreshed whenever a save does go
        // out.
        bool syncNeeded = ParseManagerRef.PublicData.Score != Player.XP || 
                          ParseManagerRef.PublicData.PlayerName != Player.FullName || 
                          ParseManagerRef.PublicData.PlayerImageURL != Player.ImageUrl ||
                          ParseManagerRef.PublicData.TotalGamesPlayed != Player.TotalGamesPlayed || 
                          ParseManagerRef.PublicData.TotalSingleGamesPlayed != Player.TotalSingleGamesPlayed;
        // While another save is in flight this is skipped; the new values stay in Player and are
        // picked up by the resync in PublicPrivateDataSaved.
        if (syncNeeded && !_syncingPrivatePublicData)
        {
            ParseManagerRef.PublicData.Score = Player.XP;
            ParseManagerRef.PublicData.PlayerName = Player.FullName;
            ParseManagerRef.PublicData.PlayerImageURL = Player.ImageUrl;
            ParseManagerRef.PublicData.TotalGamesPlayed = Player.TotalGamesPlayed;
            ParseManagerRef.PublicData.TotalSingleGamesPlayed = Player.TotalSingleGamesPlayed;
            ParseManagerRef.PublicData.PlayerLanguage = GameSettings.Instance.Language.ToString();
            ParseManagerRef.PublicData.PlayerPlatform = GameSettings.Instance.GamePlatform.ToString();
            _syncingPrivatePublicData = true;
            StartCoroutine(ParseManagerRef.SavePublicData(false));
        }
    }

    private void PublicPrivateDataSaved(bool success)
    {
        // On success, private data is synced first. If coins changed meanwhile, that save sets the
        // flag, and the public changes wait for the next callback. After a failure nothing is
        // resent until the next change method runs.
        _syncingPrivatePublicData = false;
        if (success)
        {
            SyncPrivateData();
            SyncPublicData();
        }
    }

    public void SaveShopEvent(string description, string price, float dollarValue, int coinsPreBuy, int coinsPostBuy, string device, string origGameView, string gameVersion, string store)
    {
        // The purchase record is saved on its own, without touching Player or the sync flag.
        PelveRioShopEvent shopEvent = new PelveRioShopEvent();
        shopEvent.Description = description;
        shopEvent.Price = price;
        shopEvent.DollarValue = dollarValue;
        shopEvent.CoinsPreBuy = coinsPreBuy;
        shopEvent.CoinsPostBuy = coinsPostBuy;
        shopEvent.Device = device;
        shopEvent.OrigGameView = origGameView;
        shopEvent.GameVersion = gameVersion;
        shopEvent.Store = store;
        StartCoroutine(ParseManagerRef.SaveShopEvent(shopEvent, false));
    }
}
