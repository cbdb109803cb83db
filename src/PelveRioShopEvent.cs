/*
 * Parse object recording a shop purchase: description, price, store, device, game version,
 * originating view, coin balances before and after the buy, and a dollar value. Each property
 * reads and writes the Parse field named by its constant, and the same constant labels the
 * property through ParseFieldName.
 */
using System;
using Parse;
  
[ParseClassName("PelveRioShopEvent")]
public class PelveRioShopEvent : ParseObject
{
    /// <summary>
    /// These constants are the Parse column names; the attribute and the accessors share them, so
    /// both always use the same key.
    /// </summary>
    private const string DESCRIPTION = "Description";
    private const string PRICE = "Price";
    private const string STORE = "Store";
    private const string DEVICE = "Device";
    private const string GAME_VERSION = "GameVersion";
    private const string ORIG_GAME_VIEW = "OrigGameView";
    private const string COINS_PRE_BUY = "CoinsPreBuy";
    private const string COINS_POST_BUY = "CoinsPostBuy";
    private const string DOLLAR_VALUE = "DollarValue";

    /// <summary>
    /// Passes the C# type name as the Parse class name, matching the ParseClassName attribute.
    /// </summary>
    public PelveRioShopEvent() : base(typeof(PelveRioShopEvent).Name)
    {
        return;
    }

    #region Object Data

    [ParseFieldName(DESCRIPTION)]
    public string Description
    {
        get { return GetProperty <string>(DESCRIPTION); }
        set { SetProperty<string>(value, DESCRIPTION); }
    }

    [ParseFieldName(PRICE)]
    public string Price
    {
        // The price is stored as text, while DollarValue holds a number.
        get { return GetProperty <string>(PRICE); }
        set { SetProperty<string>(value, PRICE); }
    }

    [ParseFieldName(STORE)]
    public string Store
    {
        get { return GetProperty <string>(STORE); }
        set { SetProperty<string>(value, STORE); }
    }

    [ParseFieldName(DEVICE)]
    public string Device
    {
        get { return GetProperty <string>(DEVICE); }
        set { SetProperty<string>(value, DEVICE); }
    }

    [ParseFieldName(GAME_VERSION)]
    public string GameVersion
    {
        get { return GetProperty <string>(GAME_VERSION); }
        set { SetProperty<string>(value, GAME_VERSION); }
    }

    [ParseFieldName(ORIG_GAME_VIEW)]
    public string OrigGameView
    {
        get { return GetProperty <string>(ORIG_GAME_VIEW); }
        set { SetProperty<string>(value, ORIG_GAME_VIEW); }
    }

    [ParseFieldName(COINS_PRE_BUY)]
    public int CoinsPreBuy
    {
        get { return GetProperty<int>(COINS_PRE_BUY); }
        set { SetProperty<int>(value, COINS_PRE_BUY); }
    }

    [ParseFieldName(COINS_POST_BUY)]
    public int CoinsPostBuy
    {
        // Subtracting CoinsPreBuy gives the coins gained: 500 before and 1500 after is 1000.
        get { return GetProperty<int>(COINS_POST_BUY); }
        set { SetProperty<int>(value, COINS_POST_BUY); }
    }

    [ParseFieldName(DOLLAR_VALUE)]
    public float DollarValue
    {
        get { return GetProperty<float>(DOLLAR_VALUE); }
        set { SetProperty<float>(value, DOLLAR_VALUE); }
    }

    #endregion
}
