/*
 * Wraps the Facebook Unity SDK. Start begins initialization, Connect waits for it and then logs
 * in, and GetMyData and GetMyCurrency request Graph API data. Each of these asynchronous steps
 * answers through its own event with a success flag, after storing any results in UserID,
 * UserName, ImageUrl or CurrencyData. State records how far the connection has got.
 */
using Facebook.Unity;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class FacebookMaster : MonoBehaviour
{
    public enum ConnectionState
    {
        None,
        Initialized,
        LoggedIn,
        Error
    }

    internal delegate void FacebookEventDel(bool success);
    internal event FacebookEventDel EConnectionComplete;
    internal event FacebookEventDel EDetailsComplete;
    internal event FacebookEventDel ECurrencyComplete;
    internal event Action<List<object>> EFriendsComplete;

    /// <summary>
    /// None until FB.Init calls back; LogOut sets it back to Initialized.
    /// </summary>
    internal ConnectionState State;
    internal string UserID;
    internal string UserName;
    internal string ImageUrl;
    internal Dictionary<string, object> CurrencyData;

    private void Start()
    {
        StartFB();
    }

    private void StartFB()
    {
        FB.Init(OnInitialized, OnHide);
    }

    private void OnHide(bool isUnityShown)
    {
    }

    private void OnInitialized()
    {
        this.State = ConnectionState.Initialized;
        // App activation is reported only in Facebook builds.
        if (GameSettings.Instance.IsFacebookBuild)
        {
            FB.ActivateApp();
        }
    }

    internal void Connect()
    {
        StartCoroutine(ConnectImp());
    }

    private IEnumerator ConnectImp()
    {
        // Polls every quarter second until FB.Init has finished, so Connect can be called before
        // initialization completes.
        while (!FB.IsInitialized)
        {
            yield return new WaitForSeconds(0.25f);
        }

        if (!FB.IsLoggedIn)
        {
            FB.LogInWithReadPermissions(new List<string>() { "public_profile", "user_friends" }, FBConnectCallback);
        }
        else
        {
            // An existing login skips the dialog and reports success at once.
            State = ConnectionState.LoggedIn;
            EConnectionComplete(true);
        }
    }

    void FBConnectCallback(ILoginResult result)
    {
        // Success is judged by FB.IsLoggedIn after the callback rather than by the result, so a
        // dismissed dialog also counts as failure.
        if (!FB.IsLoggedIn)
        {
            Debug.LogWarning("FBLoginCallback - Error: " + result.Error);
            State = ConnectionState.Error;
            EConnectionComplete(false);
        }
        else
        {
            State = ConnectionState.LoggedIn;
            EConnectionComplete(true);
        }
    }

    internal void GetMyData()
    {
        // Unlike Connect, this neither waits for initialization nor checks login; the outcome
        // arrives through FBUserCallback and EDetailsComplete.
        FB.API("/me", HttpMethod.GET, FBUserCallback);
    }

    void FBUserCallback(IGraphResult result)
    {
        if (string.IsNullOrEmpty(result.Error))
        {
            UserID = GetDataValueForKey(result.ResultDictionary, "id");
            UserName = GetDataValueForKey(result.ResultDictionary, "name");
            // The picture address is built from the returned id, so a missing id leaves that
            // segment empty.
            ImageUrl = "https://graph.facebook.com/" + GetDataValueForKey(result.ResultDictionary, "id") + "/picture?type=large&return_ssl_resources=1";
            EDetailsComplete(true);
        }
        else
        {
            EDetailsComplete(false);
        }
    }

    string GetDataValueForKey(IDictionary<string, object> dict, string key)
    {
        object outObj;
        if (dict.TryGetValue(key, out outObj))
        {
            // A missing key yields an empty string rather than null.
            return (string)outObj;
        }
        else
        {
            return string.Empty;
        }
    }

    internal void GetMyCurrency()
    {
        FB.API("/me?fields=currency", HttpMethod.GET, CurrencyCallback);
    }

    void CurrencyCallback(IGraphResult result)
    {
        if (string.IsNullOrEmpty(result.Error))
        {
            // The as cast leaves CurrencyData null when the currency value is not a
            // Dictionary<string, object>.
            CurrencyData = result.ResultDictionary["currency"] as Dictionary<string, object>;
            ECurrencyComplete(true);
        }
        else
        {
            ECurrencyComplete(false);
        }
    }

    public AccessToken Token
    {
        get
        {
            return AccessToken.CurrentAccessToken;
        }
    }

    public void InviteFriendsToApp()
    {
        FB.Mobile.AppInvite(new Uri("https://fb.me/YOUR_APP_LINK_ID"), new Uri("https://lh4.ggpht.com/YOUR_PREVIEW_IMAGE_ID=w300"), InviteSentCallback);
    }

    void FBFriendsCallback(IGraphResult result)
    {
        if (string.IsNullOrEmpty(result.Error))
        {
            List<object> data = (List<object>)result.ResultDictionary["data"];
            StartCoroutine(SendFriendsReceivedEvent(data));
        }
        else
        {
            StartCoroutine(SendFriendsReceivedEvent(new List<object>()));
        }
    }

    internal void InviteSelected(List<string> friendIds)
    {
        FB.AppRequest("Come play Pelverio with me!", friendIds);
    }

    IEnumerator SendFriendsReceivedEvent(List<object> friends)
    {
        // Waiting one frame makes EFriendsComplete handlers run from this coroutine instead of
        // inside the SDK callback.
        yield return null;
        EFriendsComplete(friends);
    }

    void InviteSentCallback(IAppInviteResult result)
    {
    }

    public void LogOut()
    {
        // The finally block resets State even if FB.LogOut throws; the cached user fields are
        // cleared only when it returns normally.
        try
        {
            FB.LogOut();
            this.UserID = this.UserName = this.ImageUrl = null;
        }
        finally
        {
            State = ConnectionState.Initialized;
        }
    }
}
