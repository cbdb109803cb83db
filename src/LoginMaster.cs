/*
 * Runs sign-in as a state machine: Login resets the saved data, works out a total timeout, logs
 * out of Parse and Facebook, then enters PrepareToLogin, which starts the monitoring coroutine and
 * moves to ConnectToFacebook or ExecutingLogin. Each async step sends a request to FacebookMaster
 * or ParseManager, and the matching event handler records Success or Failed in _asyncTaskState.
 * The coroutine polls that value every frame and either advances to the next state or sets the
 * same state again, which counts as a retry. EComplete reports the end result, and Init must run
 * first so that the handlers are attached before any result arrives.
 */
using System.Collections;
using System.Collections.Generic;
using Parse;
using UnityEngine;

/// <summary>
/// 
/// LoginMaster Class
/// 
/// Checks to perform when logging in:
/// 1) Sign into Parse 
/// 2) If the user is logging in with facebook, Check for facebook connection, if not prompt the user to login with FB (or link it).
///     - Get the facebook data (Name, picture)
/// 3) Make sure parse has all the private user data
/// 4) Give the player the public data model
/// 
/// </summary>
public class LoginMaster : MonoBehaviour
{
    #region references

    public FacebookMaster FacebookMasterRef;
    public ParseManager ParseManagerRef;
    public GameSettings GameSettingsRef;
    public NonHumanPlayerInfoGenerator NonHumanPlayerInfoGeneratorRef;
    #endregion
    
    #region events

    /// <summary>
    /// Reason passed to EComplete: Login from LoggedIn, Logout from LoggedOut and LoginFailure from
    /// LoginFailure.
    /// </summary>
    public enum CompleteReasons
    {
        Login,
        Logout,
        LoginFailure
    }

    public delegate void LoginCompleteHandler(CompleteReasons reason, bool isNewUser);
    /// <summary>
    /// Invoked directly without a null check, so a handler must be attached before Login or Logout
    /// can reach a final state.
    /// </summary>
    public event LoginCompleteHandler EComplete;
    #endregion

    #region privates

    /// <summary>
    /// Measured against Time.time and covering the whole sequence, not each step; for example,
    /// LoginTimeout 20 plus FacebookTimeout 10 gives a Facebook login 30 seconds in total.
    /// </summary>
    private float _loginTotalTimeout;
    private LoginData _loginData;
    /// <summary>
    /// Reset to 10 whenever a new state is entered and decreased on each retry of the same state;
    /// the tenth retry brings it to 0 and fails the login, so a step runs at most ten times.
    /// </summary>
    private int _attemptsCounter;
    /// <summary>
    /// Both stay null unless the new login links the current Parse user; they are then copied from
    /// ParseManagerRef and passed to GetPrivateData and GetPublicData.
    /// </summary>
    private PrivatePelveRioUserData _privateSavedData;
    private PublicPelveRioUserData _publicSavedData;
    private LoginProcessState _loginState;
    /// <summary>
    /// Handoff between the event handlers, which write Success or Failed, and the coroutine, which
    /// reads the result and resets it to None.
    /// </summary>
    private AsyncTaskState _asyncTaskState;
    /// <summary>
    /// Cleared at PrepareToLogin, set from GetPrivateData's return value and reported with
    /// EComplete on LoggedIn.
    /// </summary>
    private bool _isNewUser;
    #endregion
    #region statesStuff

    private enum LoginProcessState
    {
        LoggedOut,
        PrepareToLogin,
        ConnectToFacebook,
        ExecutingLogin,
        GettingFacebookData,
        GettingPrivateData,
        GettingPublicData,
        LoggedIn,
        LoginFailure,
    }

    private enum AsyncTaskState
    {
        None,
        Running,
        Success,
        Failed
    }

    #endregion

    // Init the master (fb and parse)
    public void Init()
    {
        // Every handler ignores results unless the login is in its own step, so a callback
        // arriving late for an earlier step changes nothing.
        FacebookMasterRef.EConnectionComplete += FacebookConnected; // assign fb event
        FacebookMasterRef.EDetailsComplete += FacebookDetailsReceived;
        ParseManagerRef.EParseConnected += ParseConnected;
        ParseManagerRef.EPrivateDataReceived += PrivateDataReceived;
        ParseManagerRef.EPublicDataReceived += PublicDataReceived;
        ParseManagerRef.Init();
    }

    #region actions

    #region GetterSetter

    public bool IsLoggedIn
    {
        get { return _loginState == LoginProcessState.LoggedIn; }
    }
    /// <summary>
    /// True for every state from PrepareToLogin to GettingPublicData; the coroutine keeps looping
    /// only while this holds.
    /// </summary>
    public bool IsProcessing
    {
        get { return _loginState != LoginProcessState.LoggedIn && _loginState != LoginProcessState.LoggedOut && _loginState != LoginProcessState.LoginFailure; }
    }

    public LoginData LoginData
    {
        get { return _loginData; }
    }

    #endregion

    private void SetLoginState(LoginProcessState value)
    {
        // Do not allow changing login state when it's not required
        if (value == LoginProcessState.PrepareToLogin && _loginState != LoginProcessState.LoggedOut && _loginState != LoginProcessState.LoginFailure && _loginState != LoginProcessState.LoggedIn)
            return;

        // Setting the state that is already current means a retry: the counter drops and the
        // step's request is sent again.
        bool isRetry = value == _loginState;

        DebugAndTest.AddMessage("LoginState: " + value, DebugAndTest.MessageType.Yellow);

        if (isRetry)
        {
            _attemptsCounter--;
            if (_attemptsCounter == 0)
            {
                // LoginFailure differs from the current state, so this nested call resets the
                // counter, logs out and raises EComplete before returning here.
                SetLoginState(LoginProcessState.LoginFailure);
                AnalyticsMaster.SendLoginEvent(
                    AnalyticsMaster.LoginEventType.LoginFailed,
                    _loginData.LoginType.ToString(),
                    AnalyticsMaster.LoginFailedReason.RetryMaxedOut);
                return;
            }
        }
        else
        {
            _attemptsCounter = 10;
        }

        // Updated before the switch so that nested calls and the event handlers see the new state.
        _loginState = value; // update the state

        switch (value)
        {
            case LoginProcessState.PrepareToLogin:
                _isNewUser = false;
                // Started once per login; it ends when IsProcessing turns false or the timeout
                // fires.
                StartCoroutine(ProcessAsyncAndTimeoutCR());
                // Facebook must connect first because FacebookLogin needs the token from that
                // connection.
                if (_loginData.LoginType == global::LoginData.LoginTypes.Facebook) SetLoginState(LoginProcessState.ConnectToFacebook);//Facebook login specific behaviour
                else SetLoginState(LoginProcessState.ExecutingLogin);

                break;

            case LoginProcessState.ConnectToFacebook:
                _asyncTaskState = AsyncTaskState.Running; // Start async
                FacebookMasterRef.Connect(); // Connect to facebook

                break;

            case LoginProcessState.ExecutingLogin:
                _asyncTaskState = AsyncTaskState.Running;
                switch (_loginData.LoginType)
                {
                    case global::LoginData.LoginTypes.Email:
                        if (_loginData.IsSignUp)
                            ParseManagerRef.EmailSignUp(_loginData.Email, _loginData.Password);
                        else
                            ParseManagerRef.EmailLogin(_loginData.Email, _loginData.Password);
                        break;

                    case global::LoginData.LoginTypes.ThisDeviceOnly:
                        // The guest account is keyed by the SHA-256 hex digest of the device
                        // identifier that LocalStorage caches.
                        ParseManagerRef.GuestLoginSignUp(LocalStorage.UniqueIdentifier);
                        break;

                    case global::LoginData.LoginTypes.Facebook:
                        // Uses the token obtained in the ConnectToFacebook step.
                        ParseManagerRef.FacebookLogin(FacebookMasterRef.Token.UserId, FacebookMasterRef.Token.TokenString, FacebookMasterRef.Token.ExpirationTime);
                        break;
                }
                break;

            case LoginProcessState.GettingFacebookData:
                _asyncTaskState = AsyncTaskState.Running;
                FacebookMasterRef.GetMyData();
                break;

            case LoginProcessState.GettingPrivateData:
                _asyncTaskState = AsyncTaskState.Running;
                // Only a Facebook login passes the profile image URL; the call's return value is
                // the new-user flag.
                if (LoginData.LoginType == global::LoginData.LoginTypes.Facebook)
                    _isNewUser = ParseManagerRef.GetPrivateData(_privateSavedData, _loginData.LoginType, FacebookMasterRef.ImageUrl);
                else
                    _isNewUser = ParseManagerRef.GetPrivateData(_privateSavedData, _loginData.LoginType, string.Empty);
                break;

            // Unlike the other async steps, this one does not set _asyncTaskState to Running
            // before its request; the coroutine only reacts once PublicDataReceived reports a
            // result.
            case LoginProcessState.GettingPublicData:
                // Display data by login type: Facebook uses its own name and image, Email uses the
                // entered user name with a random avatar, and a guest gets a generated name and a
                // random avatar.
                if (LoginData.LoginType == global::LoginData.LoginTypes.Facebook)
                    ParseManagerRef.GetPublicData(_publicSavedData, FacebookMasterRef.UserName, FacebookMasterRef.ImageUrl);
                else if (LoginData.LoginType == global::LoginData.LoginTypes.Email)
                    ParseManagerRef.GetPublicData(_publicSavedData, _loginData.UserName, NonHumanPlayerInfoGeneratorRef.GetRandomAvatar(NonHumanPlayerInfoGenerator.GenderName.Any));
                else
                    ParseManagerRef.GetPublicData(_publicSavedData, NonHumanPlayerInfoGeneratorRef.GetGuestName(), NonHumanPlayerInfoGeneratorRef.GetRandomAvatar(NonHumanPlayerInfoGenerator.GenderName.Any));
                break;

            case LoginProcessState.LoggedOut:
                LogoutParseAndFB();
                EComplete(CompleteReasons.Logout, false);
                break;

            case LoginProcessState.LoginFailure:
                LogoutParseAndFB();
                EComplete(CompleteReasons.LoginFailure, false);
                break;

            case LoginProcessState.LoggedIn:
                AnalyticsMaster.SendLoginEvent(AnalyticsMaster.LoginEventType.LoginSuccess, LoginData.LoginType.ToString(), AnalyticsMaster.LoginFailedReason.None);
                EComplete(CompleteReasons.Login, _isNewUser);
                break;
        }
    }

    /// <summary>
    /// Central login function
    /// </summary>
    public void Login(LoginData loginData)
    {
        // A login still running is kept, as SetLoginState refuses PrepareToLogin then.
        if (IsProcessing)
            return;

        // Read from the previous _loginData before it is replaced; IsLoggedIn is checked first, so
        // no earlier login is needed when it is false. Linking holds only when a Facebook user is
        // logged in and the new login is Email or Facebook.
        loginData.linkCurentParseUser = IsLoggedIn && _loginData.LoginType == global::LoginData.LoginTypes.Facebook && loginData.LoginType != global::LoginData.LoginTypes.ThisDeviceOnly;
        _loginData = loginData;
        _privateSavedData = null;
        _publicSavedData = null;

        if (_loginData.linkCurentParseUser)
        {
            if (ParseManagerRef.PrivateData != null)
                _privateSavedData = ParseManagerRef.PrivateData;
            if (ParseManagerRef.PublicData != null)
                _publicSavedData = ParseManagerRef.PublicData;
        }
        
        // Facebook adds its own allowance because it has two extra async steps, connecting and
        // fetching details.
        if (_loginData.LoginType == LoginData.LoginTypes.Facebook) 
        {
            _loginTotalTimeout = GameSettingsRef.LoginTimeout + GameSettingsRef.FacebookTimeout;
        }
        else
        {
            _loginTotalTimeout = GameSettingsRef.LoginTimeout;
        }
        // The linking data was already taken from ParseManagerRef above; this call closes both
        // sessions before the new sequence starts.
        LogoutParseAndFB();

        // Accepted because the IsProcessing check above rules out an active login.
        SetLoginState(LoginProcessState.PrepareToLogin); // Set the login state

        // Sent after the first request of the sequence has been issued.
        AnalyticsMaster.SendLoginEvent(AnalyticsMaster.LoginEventType.LoginStarted, LoginData.LoginType.ToString(), AnalyticsMaster.LoginFailedReason.None);
    }

    /// <summary>
    /// Logs the user out
    /// </summary>
    public void Logout()
    {
        // Not blocked during a login; it moves to LoggedOut, which makes IsProcessing false and
        // ends the coroutine's loop.
        SetLoginState(LoginProcessState.LoggedOut);
        // LoginData is null if Login has never been called.
        AnalyticsMaster.SendLoginEvent(AnalyticsMaster.LoginEventType.LogoutInitiated, LoginData != null ? LoginData.LoginType.ToString() : "noLoginData", AnalyticsMaster.LoginFailedReason.None);

    }
  
    private void LogoutParseAndFB()
    {
        // Facebook is logged out only when connected, while Parse logout is always called.
        if (FacebookMasterRef.State == FacebookMaster.ConnectionState.LoggedIn)
            FacebookMasterRef.LogOut();
        ParseManagerRef.Logout();

    }


    //Call it since we need to monitor progress
    IEnumerator ProcessAsyncAndTimeoutCR()
    {
        // Taken once, so the timeout spans every step and retry of this login.
        float lastLoginSequenceStart = Time.time;
        while (IsProcessing)
        {
            if (_asyncTaskState == AsyncTaskState.Success || _asyncTaskState == AsyncTaskState.Failed)
            {
                bool success = _asyncTaskState == AsyncTaskState.Success;
                // Cleared before the transition so that the same result isn't handled again next
                // frame and the next step starts from a fresh value.
                _asyncTaskState = AsyncTaskState.None;

                switch (_loginState)
                {
                    case LoginProcessState.ConnectToFacebook:
                        // Both the reported success and FacebookMaster's own state must agree
                        // before moving on.
                        if (success && FacebookMasterRef.State == FacebookMaster.ConnectionState.LoggedIn)
                            SetLoginState(LoginProcessState.ExecutingLogin);
                        else
                        {
                            SetLoginState(LoginProcessState.LoginFailure);
                            AnalyticsMaster.SendLoginEvent(
                                AnalyticsMaster.LoginEventType.LoginFailed,
                                LoginData.LoginType.ToString(),
                                AnalyticsMaster.LoginFailedReason.FacebookNotConnected);
                        }
                        break;
                    case LoginProcessState.ExecutingLogin:
                        if (success)
                        {
                            if (_loginData.LoginType == global::LoginData.LoginTypes.Facebook)
                                SetLoginState(LoginProcessState.GettingFacebookData);
                            else
                                SetLoginState(LoginProcessState.GettingPrivateData);
                        }
                        else
                            SetLoginState(_loginState);
                        break;
                    case LoginProcessState.GettingFacebookData:
                        if (success && FacebookMasterRef.State == FacebookMaster.ConnectionState.LoggedIn)
                            SetLoginState(LoginProcessState.GettingPrivateData);
                        else
                        {
                            SetLoginState(LoginProcessState.LoginFailure);
                            AnalyticsMaster.SendLoginEvent(
                                AnalyticsMaster.LoginEventType.LoginFailed,
                                LoginData.LoginType.ToString(),
                                AnalyticsMaster.LoginFailedReason.FacebookNotConnected);
                        }
                        break;
                    case LoginProcessState.GettingPrivateData:
                        if (success)
                            SetLoginState(LoginProcessState.GettingPublicData);
                        else
                            SetLoginState(_loginState);
                        break;
                    case LoginProcessState.GettingPublicData:
                        if (success)
                            SetLoginState(LoginProcessState.LoggedIn);
                        else
                            SetLoginState(_loginState);
                        break;
                }
            }
            // Checked every frame, whether or not a result has arrived.
            if (Time.time - lastLoginSequenceStart > _loginTotalTimeout)
            {
                SetLoginState(LoginProcessState.LoginFailure);
                AnalyticsMaster.SendLoginEvent(AnalyticsMaster.LoginEventType.LoginFailed,LoginData.LoginType.ToString(),AnalyticsMaster.LoginFailedReason.TimeOut);
                yield break;
            }
            // Waits one frame before polling again.
            yield return null;
        }
    }


    #region each login state ended

    /// <summary>
    /// Result of the Parse sign-in or sign-up made in ExecutingLogin.
    /// </summary>
    private void ParseConnected(bool success)
    {
        if (_loginState == LoginProcessState.ExecutingLogin)
        {
            if (success)
                _asyncTaskState = AsyncTaskState.Success;
            else
                _asyncTaskState = AsyncTaskState.Failed;
        }
    }

    private void PrivateDataReceived(bool success)
    {
        if (_loginState == LoginProcessState.GettingPrivateData)
        {
            if (success)
                _asyncTaskState = AsyncTaskState.Success;
            else
                _asyncTaskState = AsyncTaskState.Failed;
        }
    }

    /// <summary>
    /// The only signal that ends GettingPublicData, since that step never marks itself Running.
    /// </summary>
    private void PublicDataReceived(bool success)
    {
        if (_loginState == LoginProcessState.GettingPublicData)
        {
            if (success)
                _asyncTaskState = AsyncTaskState.Success;
            else
                _asyncTaskState = AsyncTaskState.Failed;
        }
    }

    /// <summary>
    /// The coroutine also checks FacebookMaster.State before it trusts a reported success.
    /// </summary>
    private void FacebookConnected(bool success)
    {
        if (_loginState == LoginProcessState.ConnectToFacebook)
        {
            if (success)
                _asyncTaskState = AsyncTaskState.Success;
            else
                _asyncTaskState = AsyncTaskState.Failed;
        }
    }

    /// <summary>
    /// A success here leads to GettingPrivateData, which then uses FacebookMasterRef.ImageUrl.
    /// </summary>
    private void FacebookDetailsReceived(bool success)
    {
        if (_loginState == LoginProcessState.GettingFacebookData)
        {
            if (success)
                _asyncTaskState = AsyncTaskState.Success;
            else
                _asyncTaskState = AsyncTaskState.Failed;

        }
    }
    
    /// <summary>
    /// Passed straight to ParseManager whatever the current login state.
    /// </summary>
    internal void RecoverPass(string email)
    {
        ParseManagerRef.RecoverPass(email);
    }
    #endregion
    #endregion
}
