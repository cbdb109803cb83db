/*
 * Connects the game to a Parse backend: signs players in by email, guest device secret or
 * Facebook, loads or creates each player's private and public data objects linked from the user
 * record, saves them with retries, fetches store products and confirms PayPal purchases through a
 * cloud function. Results come back only through events: each async Parse task either raises an
 * event from its continuation or sets flags that a Unity coroutine polls each frame before raising
 * it. Init must run before any object of the registered classes is created, and the data methods
 * and GetUserObjectID need a logged-in current user. PrivateData and PublicData are shared between
 * loading, saving and Logout, and all retrying coroutines share one retry counter. The two
 * ParseObject subclasses map typed properties onto named fields of their Parse classes.
 */
using Parse;
using System.Collections;
using System.Collections.Generic;
using System.Security.Cryptography;
using System.Threading.Tasks;
using UnityEngine;
using System.Text;
using System;

public class ParseManager : MonoBehaviour
{

    /// <summary>
    /// Signature of the events below; success is false when the underlying Parse task faulted or
    /// was canceled.
    /// </summary>
    internal delegate void ParseEventDel(bool success);
    internal event ParseEventDel EParseConnected;
    internal event ParseEventDel EPrivateDataReceived;
    internal event ParseEventDel EPublicDataReceived;
    internal event ParseEventDel EPublicPrivateDataSaved;
    /// <summary>
    /// Receives the products chosen for the player's currency, an empty list if no row matches, or
    /// null once every retry has failed.
    /// </summary>
    internal event Action<List<ProductDesc>> EProductDatasReceived;
    /// <summary>
    /// Receives the product name returned by the cloud confirmation, or null when the call failed
    /// or returned nothing.
    /// </summary>
    internal event Action<string> EPaypalConfirmed;

    /// <summary>
    /// Filled by GetPrivateData and GetPublicData, written back by SavePrivateData and
    /// SavePublicData, and set to null by Logout; the save coroutines assume both are set.
    /// </summary>
    internal PrivatePelveRioUserData PrivateData;
    internal PublicPelveRioUserData PublicData;

    /// <summary>
    /// Field names on the Parse user that hold pointers to the player's private and public data
    /// objects.
    /// </summary>
    private const string USER_PRIVATE_DATA = "PrivatePelveRioUserData";
    private const string USER_PUBLIC_DATA = "PublicPelveRioUserData";
    /// <summary>
    /// PlayerPrefs key under which the guest secret is kept on the device.
    /// </summary>
    private const string GUEST_SECRET = "GuestSecret";

    /// <summary>
    /// The first call sets the counter to 10 and each retry decrements it before trying, so retries
    /// 1 through 9 run (counter 9 down to 1) and the tenth retry sees 0 and gives up, for 10
    /// attempts in all.
    /// </summary>
    private const int RETRY_COUNT_TOTAL = 10;
    /// <summary>
    /// One counter for all four retrying coroutines; a non-retry call to any of them sets it back
    /// to RETRY_COUNT_TOTAL.
    /// </summary>
    private int _retryCount;

    /// <summary>
    /// Registers the ParseObject subclasses so the SDK builds these typed objects for their class
    /// names; call it once before any login, query or save that involves them.
    /// </summary>
    internal void Init()
    {
        ParseObject.RegisterSubclass<PublicPelveRioUserData>();
        ParseObject.RegisterSubclass<PrivatePelveRioUserData>();
        ParseObject.RegisterSubclass<ProductData>();
        ParseObject.RegisterSubclass<CurrencySymbols>();
        ParseObject.RegisterSubclass<PelveRioShopEvent>();
    }

    internal void EmailSignUp(string email, string password)
    {
        // The email doubles as user name, so a later EmailLogin takes the email address as the
        // name.
        ParseUser user = new ParseUser();
        user.Username = email;
        user.Password = password;
        user.Email = email;

        // SignUpAsync returns a plain Task, which selects the non-generic LoginCallback overload.
        user.SignUpAsync().ContinueWith((t) => LoginCallback(t));
    }

    internal void EmailLogin(string email, string password)
    {
        // LogInAsync returns Task<ParseUser>, which selects the generic LoginCallback overload.
        ParseUser.LogInAsync(email, password).ContinueWith((t) => LoginCallback(t));
    }

    /// <summary>
    /// Builds a user name from the device identifier and a device-local secret, then looks it up:
    /// no match signs up a new user, a match logs in, with the secret as password either way.
    /// </summary>
    internal void GuestLoginSignUp(string uniqueIdentifier)
    {
        // The guest's password is a random secret kept on this device, since the user name can be queried;
        // the name is made with it too, so a device that lost its secret signs up anew instead of being refused.
        string guestSecret = PlayerPrefs.GetString(GUEST_SECRET);
        // A missing or empty entry creates a new secret: 32 random bytes become 64 lowercase hex
        // characters, saved at once so later launches reuse it.
        if (string.IsNullOrEmpty(guestSecret))
        {
            byte[] secret = new byte[32];
            RandomNumberGenerator.Create().GetBytes(secret);
            foreach (byte x in secret)
            {
                guestSecret += string.Format("{0:x2}", x);
            }
            PlayerPrefs.SetString(GUEST_SECRET, guestSecret);
            PlayerPrefs.Save();
        }

        // Identifier and secret are concatenated before hashing, so the same identifier with a new
        // secret gives a different user name.
        byte[] data = System.Text.Encoding.UTF8.GetBytes(uniqueIdentifier + guestSecret);

        SHA256Managed shaM = new SHA256Managed();

        // SHA-256 yields 32 bytes, formatted below as a 64-character lowercase hex user name.
        byte[] result = shaM.ComputeHash(data);
        string hashString = string.Empty;
        foreach (byte x in result)
        {
            hashString += string.Format("{0:x2}", x);
        }

        // Looks for a user with exactly this name; the result decides between sign-up and login.
        ParseQuery<ParseUser> query = ParseUser.Query.WhereEqualTo("username", hashString);

        query.FindAsync().ContinueWith(t =>
        {
            // A failed lookup reports failure without trying either sign-up or login.
            if (t.IsFaulted || t.IsCanceled)
            {
                EParseConnected(false);
            }
            else
            {
                List<ParseUser> userMatches = new List<ParseUser>(t.Result);
                // Zero matches means this identifier and secret pair has never signed up.
                if (userMatches.Count == 0)
                {
                    // sign up & log in
                    ParseUser user = new ParseUser();
                    user.Username = hashString;
                    user.Password = guestSecret;
                    user.SignUpAsync().ContinueWith((x) => LoginCallback(x));
                }
                else
                {
                    // log in only
                    ParseUser.LogInAsync(hashString, guestSecret).ContinueWith((x) => LoginCallback(x));
                }
            }
        });
    }

    /// <summary>
    /// Logs in or creates a Parse user tied to the Facebook id and access token; the outcome goes
    /// to EParseConnected.
    /// </summary>
    internal void FacebookLogin(string userId, string tokenString, DateTime expirationTime)
    {
        ParseFacebookUtils.LogInAsync(userId, tokenString, expirationTime).ContinueWith(t => LoginCallback(t));
    }

    /// <summary>
    /// LogOutAsync is not awaited; the cached data objects are cleared whether or not anyone was
    /// logged in, and an exception is only printed.
    /// </summary>
    public void Logout()
    {
        try
        {
            if (ParseUser.CurrentUser != null)
            {
                ParseUser.LogOutAsync();
            }
            PrivateData = null;
            PublicData = null;
        }
        catch(Exception e)
        {
            print(e.Message);
        }       
    }

    /// <summary>
    /// Both overloads map a faulted or canceled task to EParseConnected(false) and any other to
    /// true; two exist because sign-up returns Task and login returns Task&lt;ParseUser&gt;.
    /// </summary>
    private void LoginCallback(Task t)
    {
        if (t.IsFaulted || t.IsCanceled)
        {
            EParseConnected(false);
        }
        else
        {
            EParseConnected(true);
        }
    }

    private void LoginCallback(Task<ParseUser> t)
    {
        if (t.IsFaulted || t.IsCanceled)
        {
            EParseConnected(false);
        }
        else
        {
            EParseConnected(true);
        }
    }

    /// <summary>
    /// Fetches the private data the current user already points to; otherwise takes the linked data
    /// or a fresh record, saves it and points the user at it. The return value is true only for a
    /// fresh record and comes back before any fetch or save ends; EPrivateDataReceived reports that
    /// outcome.
    /// </summary>
    internal bool GetPrivateData(
        PrivatePelveRioUserData linkedPrivateSavedData
        , LoginData.LoginTypes loginType
        , string facebookImageUrl)
    {
        bool firstTimePlayer = false;

        if (ParseUser.CurrentUser.ContainsKey(USER_PRIVATE_DATA))
        {
            // Get returns a reference whose fields may not be loaded yet; FetchIfNeededAsync loads
            // them from the server.
            PrivateData = ParseUser.CurrentUser.Get<PrivatePelveRioUserData>(USER_PRIVATE_DATA);
            PrivateData.FetchIfNeededAsync().ContinueWith(t =>
            {
                if (t.IsFaulted || t.IsCanceled)
                {
                    EPrivateDataReceived(false);
                }
                else
                {
                    PrivateData = t.Result;
                    EPrivateDataReceived(true);
                }
            });
        }
        else
        {
            // Create linked account
            if (linkedPrivateSavedData != null)
            {
                PrivateData = linkedPrivateSavedData;
            }
            // New account
            else
            {
                firstTimePlayer = true;
                // New players start with 1000 gold coins and the login type they used.
                PrivateData = new PrivatePelveRioUserData();
                PrivateData.GoldCoins = 1000;
                PrivateData.LoginType = loginType;
            }

            // The image URL is written only when the record is created or linked here, not when an
            // existing one is fetched.
            PrivateData.PlayerFaceBookImageURL = facebookImageUrl;

            PrivateData.SaveAsync().ContinueWith(ts =>
            {
                if (ts.IsFaulted || ts.IsCanceled)
                {
                    EPrivateDataReceived(false);
                }
                else
                {
                    // The user's pointer is set only after the data object has saved, so a failed
                    // save leaves the user without the field and the next call takes this path
                    // again. The user save is not awaited and the event fires at once.
                    ParseUser.CurrentUser[USER_PRIVATE_DATA] = PrivateData;
                    ParseUser.CurrentUser.SaveAsync();

                    EPrivateDataReceived(true);
                }
            });
        }

        return firstTimePlayer;
    }

    /// <summary>
    /// Same shape as GetPrivateData for the public record, with defName and defImage as defaults
    /// and every counter starting at zero.
    /// </summary>
    internal void GetPublicData(PublicPelveRioUserData linkedPublicSavedData, string defName, string defImage)
    {
        if (ParseUser.CurrentUser.ContainsKey(USER_PUBLIC_DATA))
        {
            PublicData = ParseUser.CurrentUser.Get<PublicPelveRioUserData>(USER_PUBLIC_DATA);
            PublicData.FetchIfNeededAsync().ContinueWith(t =>
            {
                if (t.IsFaulted || t.IsCanceled)
                {
                    EPublicDataReceived(false);
                }
                else
                {
                    PublicData = t.Result;
                    EPublicDataReceived(true);
                }
            });
        }
        else
        {
            if (linkedPublicSavedData != null)
            {
                // Linked data is attached to the user and reported as received without first
                // saving the data object and without waiting for the user save.
                PublicData = linkedPublicSavedData;
                ParseUser.CurrentUser[USER_PUBLIC_DATA] = PublicData;
                ParseUser.CurrentUser.SaveAsync();
                EPublicDataReceived(true);
            }
            else
            {
                PublicData = new PublicPelveRioUserData();
                PublicData.PlayerName = defName;
                PublicData.PlayerImageURL = defImage;
                PublicData.Level = 0;
                PublicData.Score = 0;
                PublicData.TotalGamesPlayed = 0;
                PublicData.TotalSingleGamesPlayed = 0;
                PublicData.TotalGamesWon = 0;

                PublicData.SaveAsync().ContinueWith(ts =>
                {
                    if (ts.IsFaulted || ts.IsCanceled)
                    {
                        EPublicDataReceived(false);
                    }
                    else
                    {
                        ParseUser.CurrentUser[USER_PUBLIC_DATA] = PublicData;
                        ParseUser.CurrentUser.SaveAsync();
                        EPublicDataReceived(true);
                    }
                });
            }
        }
    }

    /// <summary>
    /// Saves PrivateData and polls the save once per frame; success raises
    /// EPublicPrivateDataSaved(true), failure restarts the coroutine as a retry until the shared
    /// counter runs out, which raises it with false.
    /// </summary>
    internal IEnumerator SavePrivateData(bool isRetry = false)
    {
        // Waits one frame before doing anything.
        yield return null;

        if (!isRetry)
        {
            _retryCount = RETRY_COUNT_TOTAL;
        }
        else
        {
            _retryCount--;
            if (_retryCount <= 0)
            {
                EPublicPrivateDataSaved(false);
                yield break;
            }
        }

        bool finished = false;
        bool success = false;

        // The continuation only sets flags; the loop below reads them, so the event is raised from
        // the coroutine rather than from the task continuation.
        PrivateData.SaveAsync()
            .ContinueWith(t =>
            {
                if (t.IsFaulted || t.IsCanceled)
                {
                    success = false;
                    finished = true;
                }
                else
                {
                    success = true;
                    finished = true;
                }
            });

        while (!finished)
        {
            yield return null;
        }

        // A failure starts a new coroutine with isRetry true, which decrements the counter instead
        // of resetting it.
        if (success)
        {
            EPublicPrivateDataSaved(true);
        }
        else
        {
            // Retry since error happened
            StartCoroutine(SavePrivateData(true));
        }
    }

    /// <summary>
    /// Same retry loop as SavePrivateData, for PublicData, reporting through the same
    /// EPublicPrivateDataSaved event.
    /// </summary>
    internal IEnumerator SavePublicData(bool isRetry = false)
    {
        yield return null;

        if (!isRetry)
        {
            _retryCount = RETRY_COUNT_TOTAL;
        }
        else
        {
            _retryCount--;
            if (_retryCount <= 0)
            {
                EPublicPrivateDataSaved(false);
                yield break;
            }
        }

        bool finished = false;
        bool success = false;

        PublicData.SaveAsync()
            .ContinueWith(t =>
            {
                if (t.IsFaulted || t.IsCanceled)
                {
                    success = false;
                    finished = true;
                }
                else
                {
                    success = true;
                    finished = true;
                }
            });

        while (!finished)
        {
            yield return null;
        }

        if (success)
        {
            EPublicPrivateDataSaved(true);
        }
        else
        {
            // Retry since error happened
            StartCoroutine(SavePublicData(true));
        }
    }

    /// <summary>
    /// Asks Parse to send a reset mail to the address; the task is not awaited and no event reports
    /// its result.
    /// </summary>
    internal void RecoverPass(string email)
    {
        ParseUser.RequestPasswordResetAsync(email);
    }

    /// <summary>
    /// Fetches every ProductData row and keeps only those priced in the player's currency, falling
    /// back to USD rows when none match, with the shared retry counter on failure.
    /// </summary>
    internal IEnumerator RetrieveProductDatas(bool isRetry = false)
    {
        yield return null;

        if (!isRetry)
        {
            _retryCount = RETRY_COUNT_TOTAL;
        }
        else
        {
            _retryCount--;
            if (_retryCount <= 0)
            {
                EProductDatasReceived(null);
                yield break;
            }
        }

        bool complete = false;
        List<ProductDesc> retVal = null;

        var query = new ParseQuery<ProductData>();
        // The query has no filter, so all rows of the class come back.
        query.FindAsync().ContinueWith(t =>
        {
            if (t.IsCanceled || t.IsFaulted)
            {
                complete = true;
            }
            else
            {
                var productDatas = new List<ProductData>(t.Result);
                var productDescsUSD = new List<ProductDesc>();
                var productDescsCurrency = new List<ProductDesc>();

                for (int i = 0; i < productDatas.Count; i++)
                {
                    var currency = productDatas[i].Get<string>("Currency");
                    // Codes are compared in upper case, so a stored "eur" matches when
                    // CurrencyHelper.CurrencyCode is "EUR".
                    currency = currency.ToUpper();

                    if(currency == CurrencyHelper.CurrencyCode)
                    {
                        productDescsCurrency.Add(CreateProductDesc(productDatas[i]));
                    }
                    else if (currency == "USD")
                    {
                        productDescsUSD.Add(CreateProductDesc(productDatas[i]));
                    }
                }

                // With local code "EUR", rows EUR, EUR, USD, USD, USD give the two EUR products;
                // with no EUR rows, the three USD ones; with neither, an empty list, which is not
                // null and so is delivered without retry.
                retVal = productDescsCurrency.Count > 0 ? productDescsCurrency : productDescsUSD;

                complete = true;
            }
        });

        while(!complete)
        {
            yield return null;
        }

        // retVal stays null only when the query faulted or was canceled, and that case triggers a
        // retry.
        if (retVal == null)
        {
            // Retry since error happened
            StartCoroutine(RetrieveProductDatas(true));
            yield break;
        }

        EProductDatasReceived(retVal);
    }

    private IEnumerator ProductDatasReceived(List<ProductDesc> products)
    {
        yield return null;

        EProductDatasReceived(products);
    }

    /// <summary>
    /// Copies the six fields the store uses from the Parse object into a ProductDesc.
    /// </summary>
    private ProductDesc CreateProductDesc(ProductData productData)
    {
        return new ProductDesc()
        {
            ProductID = productData.ProductID
            , Cost = productData.Cost
            , Currency = productData.Currency
            , Description = productData.Description
            , Discount = productData.Discount
            , CoinValue = productData.CoinValue
        };

    }

    /// <summary>
    /// Calls the "paypal_confirm" cloud function with the request and maps its answer to the
    /// "productName" string, or to null on failure or a null result; the coroutine then raises
    /// EPaypalConfirmed with that value.
    /// </summary>
    internal void CallPaypalConfirm(Dictionary<string, object> request)
    {
        StartCoroutine(PaypalConfirmed(ParseCloud.CallFunctionAsync<IDictionary<string, object>>("paypal_confirm", request).ContinueWith(t =>
        {
            if (t.IsFaulted || t.IsCanceled || t.Result == null)
            {
                Debug.Log("PayPal.confirmPayPalPayment() - FAILURE: " + t.Exception);
                return null;
            }
            else
            {
                var res = t.Result;
                var productName = (string)res["productName"];

                return productName;
            }
        })));
    }

    /// <summary>
    /// Polls once per frame until the mapping task completes, so the event is raised from the
    /// coroutine.
    /// </summary>
    private IEnumerator PaypalConfirmed(Task<string> confirm)
    {
        while (!confirm.IsCompleted)
        {
            yield return null;
        }
        EPaypalConfirmed(confirm.Result);
    }

    /// <summary>
    /// Needs a logged-in user.
    /// </summary>
    internal string GetUserObjectID()
    {
        return ParseUser.CurrentUser.ObjectId;
    }

    /// <summary>
    /// Saves a shop event with the shared retry counter; it raises no event and stops silently once
    /// the counter reaches zero.
    /// </summary>
    internal IEnumerator SaveShopEvent(PelveRioShopEvent shopEvent, bool isRetry = false)
    {
        yield return null;

        if (!isRetry)
        {
            _retryCount = RETRY_COUNT_TOTAL;
        }
        else
        {
            _retryCount--;
            if (_retryCount <= 0)
            {
                yield break;
            }
        }

        bool finished = false;
        bool success = false;

        shopEvent.SaveAsync()
            .ContinueWith(t =>
            {
                if (t.IsFaulted || t.IsCanceled)
                {
                    success = false;
                    finished = true;
                }
                else
                {
                    success = true;
                    finished = true;
                }
            });

        while (!finished)
        {
            yield return null;
        }

        if (!success)
        {
            // Retry since error happened
            StartCoroutine(SaveShopEvent(shopEvent, true));
        }
    }
}

/// <summary>
/// The Parse class name must match the name passed to the base constructor, here both
/// "PrivatePelveRioUserData".
/// </summary>
[ParseClassName("PrivatePelveRioUserData")]
public class PrivatePelveRioUserData : ParseObject
{
    public const string CLASS_NAME = "PrivatePelveRioUserData";

    /// <summary>
    /// Each constant is the field name used both in the attribute and in the property accessors.
    /// </summary>
    private const string PLAYER_GOLD_COINS = "GoldCoins";
    public const string LOGIN_TYPE = "LoginType";
    public const string PLAYER_FACEBOOK_IMAGE_URL = "PlayerFaceBookImageURL";

    public PrivatePelveRioUserData() : base(typeof(PrivatePelveRioUserData).Name)
    {

    }

    [ParseFieldName(PLAYER_GOLD_COINS)]
    public int GoldCoins
    {
        get { return GetProperty<int>(PLAYER_GOLD_COINS); }
        set { SetProperty<int>(value, PLAYER_GOLD_COINS); }
    }

    /// <summary>
    /// Stored on the server as the enum member's name; the getter parses it back, so the field must
    /// hold a valid member name or Enum.Parse throws.
    /// </summary>
    [ParseFieldName(LOGIN_TYPE)]
    public LoginData.LoginTypes LoginType
    {
        get
        {
            string value = GetProperty<string>(LOGIN_TYPE);
            return (LoginData.LoginTypes)Enum.Parse(typeof(LoginData.LoginTypes), value);
        }
        set
        {
            string stringValue = Enum.GetName(value.GetType(), value);
            SetProperty<string>(stringValue, LOGIN_TYPE);
        }
    }

    [ParseFieldName(PLAYER_FACEBOOK_IMAGE_URL)]
    public string PlayerFaceBookImageURL
    {
        get { return GetProperty<string>(PLAYER_FACEBOOK_IMAGE_URL); }
        set { SetProperty<string>(value, PLAYER_FACEBOOK_IMAGE_URL);  }
    }

    /// <summary>
    /// Copies the field values into a new object with no object id, so saving the copy creates a
    /// new record rather than updating this one.
    /// </summary>
    internal PrivatePelveRioUserData Clone()
    {
        return new PrivatePelveRioUserData()
        {
            GoldCoins = GoldCoins
            ,LoginType = LoginType
            ,PlayerFaceBookImageURL = PlayerFaceBookImageURL
        };
    }
}

/// <summary>
/// Public counterpart holding level, score, game counters and profile fields; the class name and
/// base constructor name must match.
/// </summary>
[ParseClassName("PublicPelveRioUserData")]
public class PublicPelveRioUserData : ParseObject
{
    public const string CLASS_NAME = "PublicPelveRioUserData";

    private const string PLAYER_LEVEL = "Level";
    private const string PLAYER_NAME = "PlayerName";
    private const string PLAYER_SCORE = "Score";
    private const string PLAYER_IMAGE_URL = "PlayerImageURL";
    private const string PLAYER_COUNTRY = "PlayerCountry";
    private const string PLAYER_LANGUAGE = "PlayerLanguage";
    private const string PLAYER_PLATFORM = "PlayerPlatform";
    private const string TOTAL_GAMES_PLAYED = "TotalGamesPlayed";
    private const string TOTAL_SINGLE_GAMES_PLAYED = "TotalSingleGamesPlayed";
    private const string TOTAL_GAMES_WON = "TotalGamesWon";

    public PublicPelveRioUserData() : base(typeof(PublicPelveRioUserData).Name)
    {

    }

    [ParseFieldName(PLAYER_LEVEL)]
    public int Level
    {
        get { return GetProperty<int>(PLAYER_LEVEL); }
        set { SetProperty<int>(value, PLAYER_LEVEL); }
    }

    [ParseFieldName(PLAYER_NAME)]
    public string PlayerName
    {
        get { return GetProperty<string>(PLAYER_NAME); }
        set { SetProperty<string>(value, PLAYER_NAME); }
    }

    [ParseFieldName(PLAYER_IMAGE_URL)]
    public string PlayerImageURL
    {
        get { return GetProperty<string>(PLAYER_IMAGE_URL); }
        set { SetProperty<string>(value, PLAYER_IMAGE_URL); }
    }

    [ParseFieldName(PLAYER_SCORE)]
    public int Score
    {
        get { return GetProperty<int>(PLAYER_SCORE); }
        set { SetProperty<int>(value, PLAYER_SCORE); }
    }

    [ParseFieldName(TOTAL_GAMES_PLAYED)]
    public int TotalGamesPlayed
    {
        get { return GetProperty<int>(TOTAL_GAMES_PLAYED); }
        set { SetProperty<int>(value, TOTAL_GAMES_PLAYED); }
    }

    [ParseFieldName(TOTAL_SINGLE_GAMES_PLAYED)]
    public int TotalSingleGamesPlayed
    {
        get { return GetProperty<int>(TOTAL_SINGLE_GAMES_PLAYED); }
        set { SetProperty<int>(value, TOTAL_SINGLE_GAMES_PLAYED); }
    }

    [ParseFieldName(TOTAL_GAMES_WON)]
    public int TotalGamesWon
    {
        get { return GetProperty<int>(TOTAL_GAMES_WON); }
        set { SetProperty<int>(value, TOTAL_GAMES_WON); }
    }

    [ParseFieldName(PLAYER_COUNTRY)]
    public string PlayerCountry
    {
        get { return GetProperty<string>(PLAYER_COUNTRY); }
        set { SetProperty<string>(value, PLAYER_COUNTRY); }
    }

    [ParseFieldName(PLAYER_LANGUAGE)]
    public string PlayerLanguage
    {
        get { return GetProperty<string>(PLAYER_LANGUAGE); }
        set { SetProperty<string>(value, PLAYER_LANGUAGE); }
    }

    [ParseFieldName(PLAYER_PLATFORM)]
    public string PlayerPlatform
    {
        get { return GetProperty<string>(PLAYER_PLATFORM); }
        set { SetProperty<string>(value, PLAYER_PLATFORM); }
    }

    /// <summary>
    /// Copies all ten properties into a new object without an object id, like the private Clone.
    /// </summary>
    internal PublicPelveRioUserData Clone()
    {
        return new PublicPelveRioUserData()
        {
            Level = Level
            ,PlayerName = PlayerName
            ,PlayerImageURL = PlayerImageURL
            ,Score = Score
            ,TotalGamesPlayed = TotalGamesPlayed
            ,TotalSingleGamesPlayed = TotalSingleGamesPlayed
            ,TotalGamesWon = TotalGamesWon
            ,PlayerCountry = PlayerCountry
            ,PlayerLanguage = PlayerLanguage
            ,PlayerPlatform = PlayerPlatform
        };
    }
}
