using UnityEngine;
using UnityEngine.UI;
using System;

/// <summary>
/// Login screens: the first choice (guest, e-mail or Facebook), e-mail sign-up and sign-in,
/// password recovery, the wait screen and the failure screen. It only asks for logins; FlowMaster
/// and LoginMaster carry them out and pick the screens that follow.
/// </summary>
public class LoginView : BaseView, IBackButtonResponder
{
    public LoginMaster LoginMasterRef;

    public LoginScreenGameObject[] LoginScreens;
    public Text FacebookHintText;
    /// <summary>
    /// Shown when a form is sent with an empty field; its text is set in the scene.
    /// </summary>
    public Text EmptyFieldNotice;

    public InputField SignUpNameInput;
    public InputField SignUpEmailInput;
    public InputField SignUpPasswordInput;
    public InputField SignInEmailInput;
    public InputField SignInPasswordInput;
    public InputField RecoveryEmailInput;

    public event Action<LoginData> ELoginRequested;
    public event Action<string> ERecoverRequested;
    public event Action EMainMenuRequested;

    public enum LoginScreenName
    {
        Main,
        EmailSignUp,
        EmailSignIn,
        PasswordRecovery,
        PasswordRecoverySent,
        Wait,
        LoginFailure
    }

    [Serializable]
    public class LoginScreenGameObject
    {
        public LoginScreenName LoginScreenNameRef;
        public GameObject ScreenInst;
    }

    private LoginScreenName _currentScreen;
    private LoginData _failedLogin;

    public void Init()
    {
        _currentScreen = LoginScreenName.Main;
        EmptyFieldNotice.gameObject.SetActive(false);
        FacebookHintText.gameObject.SetActive(false);
    }

    /// <summary>
    /// Every activation starts on the first screen; FlowMaster sets another screen right after
    /// when it needs one.
    /// </summary>
    public override bool Activate()
    {
        bool activated = base.Activate();

        SetScreen(LoginScreenName.Main, false);

        return activated;
    }

    public void SetScreen(LoginScreenName screenName, bool showFacebookHint)
    {
        // Every listed screen is set active or inactive, so exactly the entries with this name
        // stay visible.
        for (int i = 0; i < LoginScreens.Length; i++)
        {
            LoginScreens[i].ScreenInst.SetActive(LoginScreens[i].LoginScreenNameRef == screenName);
        }

        FacebookHintText.gameObject.SetActive(showFacebookHint);
        EmptyFieldNotice.gameObject.SetActive(false);

        switch (screenName)
        {
            case LoginScreenName.Main:
                AnalyticsMaster.SendPageView(AnalyticsMaster.PageViewType.LoginMain);
                break;
            case LoginScreenName.EmailSignUp:
                AnalyticsMaster.SendPageView(AnalyticsMaster.PageViewType.LoginEmailSignUp);
                break;
            case LoginScreenName.EmailSignIn:
                AnalyticsMaster.SendPageView(AnalyticsMaster.PageViewType.LoginEmailSignIn);
                break;
            case LoginScreenName.PasswordRecovery:
                AnalyticsMaster.SendPageView(AnalyticsMaster.PageViewType.PasswordRecovery);
                break;
            case LoginScreenName.PasswordRecoverySent:
                AnalyticsMaster.SendPageView(AnalyticsMaster.PageViewType.PasswordRecoverySent);
                break;
            case LoginScreenName.Wait:
                AnalyticsMaster.SendPageView(AnalyticsMaster.PageViewType.LoginWait);
                break;
        }

        _currentScreen = screenName;
    }

    /// <summary>
    /// Shows the failure screen for the failed login and returns true; with no login data, or
    /// while the view is not shown (an auto-login from the splash), it returns false and leaves the
    /// screen to FlowMaster.
    /// </summary>
    public bool ShowLoginFailure(LoginData loginData)
    {
        if (loginData == null || !IsViewActive)
        {
            return false;
        }

        _failedLogin = loginData;
        SetScreen(LoginScreenName.LoginFailure, false);
        return true;
    }

    #region Screen buttons

    public void ShowMainScreen()
    {
        SetScreen(LoginScreenName.Main, false);
    }

    public void ShowEmailSignUpScreen()
    {
        SetScreen(LoginScreenName.EmailSignUp, false);
    }

    public void ShowEmailSignInScreen()
    {
        SetScreen(LoginScreenName.EmailSignIn, false);
    }

    /// <summary>
    /// The address typed on the sign-in screen is carried over.
    /// </summary>
    public void ShowPasswordRecoveryScreen()
    {
        RecoveryEmailInput.text = SignInEmailInput.text;
        SetScreen(LoginScreenName.PasswordRecovery, false);
    }

    #endregion

    #region Login buttons

    public void GuestLoginHandle()
    {
        LoginData login = new LoginData();
        login.LoginType = LoginData.LoginTypes.ThisDeviceOnly;
        ELoginRequested(login);
    }

    /// <summary>
    /// Also called by FlowMaster, which starts the Facebook login at once in Facebook builds.
    /// </summary>
    public void FacebookLoginHandle()
    {
        LoginData login = new LoginData();
        login.LoginType = LoginData.LoginTypes.Facebook;
        ELoginRequested(login);
    }

    public void EmailSignUpHandle()
    {
        string userName = SignUpNameInput.text.Trim();
        string email = SignUpEmailInput.text.Trim();
        string password = SignUpPasswordInput.text;

        if (userName.Length == 0 || email.Length == 0 || password.Length == 0)
        {
            EmptyFieldNotice.gameObject.SetActive(true);
            return;
        }

        LoginData login = new LoginData();
        login.LoginType = LoginData.LoginTypes.Email;
        login.IsSignUp = true;
        login.UserName = userName;
        login.Email = email;
        login.Password = password;
        ELoginRequested(login);
    }

    public void EmailSignInHandle()
    {
        string email = SignInEmailInput.text.Trim();
        string password = SignInPasswordInput.text;

        if (email.Length == 0 || password.Length == 0)
        {
            EmptyFieldNotice.gameObject.SetActive(true);
            return;
        }

        LoginData login = new LoginData();
        login.LoginType = LoginData.LoginTypes.Email;
        login.IsSignUp = false;
        login.Email = email;
        login.Password = password;
        ELoginRequested(login);
    }

    /// <summary>
    /// The first screen's choice to play without logging in.
    /// </summary>
    public void PlayWithoutLoginHandle()
    {
        EMainMenuRequested();
    }

    public void PasswordRecoveryHandle()
    {
        string email = RecoveryEmailInput.text.Trim();

        if (email.Length == 0)
        {
            EmptyFieldNotice.gameObject.SetActive(true);
            return;
        }

        ERecoverRequested(email);
    }

    /// <summary>
    /// A failed e-mail login goes back to its form, with what was typed still there; any other
    /// login is simply asked for again.
    /// </summary>
    public void TryAgainHandle()
    {
        if (_failedLogin == null)
        {
            SetScreen(LoginScreenName.Main, false);
        }
        else if (_failedLogin.LoginType == LoginData.LoginTypes.Email)
        {
            SetScreen(_failedLogin.IsSignUp ? LoginScreenName.EmailSignUp : LoginScreenName.EmailSignIn, false);
        }
        else
        {
            LoginData login = new LoginData();
            login.LoginType = _failedLogin.LoginType;
            ELoginRequested(login);
        }
    }

    /// <summary>
    /// Back: from a form to the first screen; from the first screen to the main menu, but only for
    /// a player already logged in (a guest who came here to sign up). The wait screen stays.
    /// </summary>
    public void BackHandle()
    {
        switch (_currentScreen)
        {
            case LoginScreenName.Wait:
                break;
            case LoginScreenName.Main:
                if (LoginMasterRef.IsLoggedIn)
                {
                    EMainMenuRequested();
                }
                break;
            case LoginScreenName.PasswordRecovery:
            case LoginScreenName.PasswordRecoverySent:
                SetScreen(LoginScreenName.EmailSignIn, false);
                break;
            default:
                SetScreen(LoginScreenName.Main, false);
                break;
        }
    }

    #endregion

    #region IBackButtonResponder implementation

    public void BackButtonClicked()
    {
        BackHandle();
    }

    #endregion
}
