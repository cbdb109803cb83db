/*
 * Drives the log-in flow through the view handlers, then checks the screens, popups, profile
 * labels and Parse store that result. Each test starts from a fresh TestScene. Do wraps a handler
 * in Engine.Execute and then runs two seconds of engine time, so follow-up work has time to finish
 * before the asserts. Restart builds a new scene on the same data folder. That is how the tests
 * check what survives a restart, such as the saved session, the guest popup's shown-once state and
 * profile edits.
 */
using System;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using Parse;
using UnityEngine;
using Xunit;

/// <summary>The log-in jobs, run through LoginView's, AvatarView's and PopupView's handlers.</summary>
public class LoginTests
{
    /// <summary>
    /// Restart replaces this field, and the helpers read it through Get, so they always address the
    /// latest scene.
    /// </summary>
    private SceneBuilder _scene = TestScene.Start();

    private LoginView Login => _scene.Get<LoginView>();

    private void Do(Action handler)
    {
        Engine.Execute(handler);
        Engine.Run(2f);
    }

    private void SignUp()
    {
        Do(Login.ShowEmailSignUpScreen);
        Login.SignUpNameInput.text = "Alice";
        Login.SignUpEmailInput.text = "a@x.com";
        Login.SignUpPasswordInput.text = "pw1";
        Do(Login.EmailSignUpHandle);
    }

    private void SignUpAndLogOut()
    {
        SignUp();
        Do(_scene.Get<LoginMaster>().Logout);
    }

    private void SignIn(string password)
    {
        Do(Login.ShowEmailSignInScreen);
        Login.SignInEmailInput.text = "a@x.com";
        Login.SignInPasswordInput.text = password;
        Do(Login.EmailSignInHandle);
    }

    private void Restart()
    {
        // Passing the current data folder makes the new scene read the files the previous one
        // wrote.
        _scene = TestScene.Start(Engine.DataFolder);
    }

    private bool OnScreen(LoginView.LoginScreenName name)
    {
        // A screen counts only while the whole LoginView is active as well, so a screen left
        // active under a hidden view does not pass.
        return Login.gameObject.activeInHierarchy && Login.LoginScreens[(int)name].ScreenInst.activeSelf;
    }

    private bool PopupShown(PopupView.PopupName name)
    {
        return _scene.Get<PopupView>().Popups.Single(p => p.PopupNameRef == name).GameObjectRef.activeSelf;
    }

    /// <summary>
    /// Both must hold: the menu is up and the login view is hidden.
    /// </summary>
    private bool OnMenu => _scene.Get<MenuView>().gameObject.activeInHierarchy && !Login.gameObject.activeInHierarchy;

    [Fact]
    public async Task GuestLoginCreatesThePlayerAndShowsTheGuestPopupOnce()
    {
        Do(Login.GuestLoginHandle);

        Assert.True(OnMenu);
        Assert.StartsWith("G_", _scene.Get<ProfileStrip>().NameText.text);
        Assert.Equal("1", _scene.Get<ProfileStrip>().LevelText.text);
        // A new guest starts with 1000 gold coins and exactly one private and one public user-data
        // row.
        Assert.Equal(1000, (await new ParseQuery<PrivatePelveRioUserData>().FindAsync()).Single().GoldCoins);
        Assert.Single(await new ParseQuery<PublicPelveRioUserData>().FindAsync());
        Assert.True(PopupShown(PopupView.PopupName.GuestSignUp));

        // After the restart the guest is logged in again, and the sign-up popup is not shown a
        // second time.
        Restart();
        Assert.True(OnMenu);
        Assert.False(PopupShown(PopupView.PopupName.GuestSignUp));
    }

    [Fact]
    public void EmailSignUpThenLogInReachesTheMenu()
    {
        SignUpAndLogOut();
        Assert.True(OnScreen(LoginView.LoginScreenName.Main));

        SignIn("pw1");
        Assert.True(OnMenu);
        Assert.Equal("Alice", _scene.Get<ProfileStrip>().NameText.text);
    }

    [Theory]
    [InlineData(true)]
    [InlineData(false)]
    public void TakenEmailOrWrongPasswordShowsTheFailure(bool signUp)
    {
        SignUpAndLogOut();
        if (signUp)
        {
            // Resubmits the sign-up form without retyping it; the test expects this to fail
            // because the earlier account holds the address.
            Do(Login.EmailSignUpHandle);
        }
        else
        {
            SignIn("wrong");
        }
        Assert.True(OnScreen(LoginView.LoginScreenName.LoginFailure));
        Assert.False(_scene.Get<LoginMaster>().IsLoggedIn);
    }

    [Fact]
    public void EmptyFieldIsRefused()
    {
        SignIn(string.Empty);
        Assert.True(OnScreen(LoginView.LoginScreenName.EmailSignIn));
        Assert.True(Login.EmptyFieldNotice.gameObject.activeSelf);
        // A refused submit must not leave the log-in marked as processing.
        Assert.False(_scene.Get<LoginMaster>().IsProcessing);
    }

    [Fact]
    public void PasswordRecoveryIsSent()
    {
        SignUpAndLogOut();
        Do(Login.ShowEmailSignInScreen);
        Login.SignInEmailInput.text = "a@x.com";
        Do(Login.ShowPasswordRecoveryScreen);
        Do(Login.PasswordRecoveryHandle);

        Assert.True(OnScreen(LoginView.LoginScreenName.PasswordRecoverySent));
        Assert.Equal(new[] { "a@x.com" }, ParseClient.PasswordResetRequests);
    }

    [Fact]
    public void FacebookIsRefusedFromEachButton()
    {
        Do(Login.FacebookLoginHandle);
        Assert.True(OnScreen(LoginView.LoginScreenName.LoginFailure));

        Do(Login.GuestLoginHandle);
        Do(_scene.Get<PopupView>().FacebookLoginFromGuestPopup);
        Assert.True(OnScreen(LoginView.LoginScreenName.LoginFailure));

        Do(Login.GuestLoginHandle);
        Do(_scene.Get<AvatarView>().ChooseFacebookAvatar);
        Assert.True(OnScreen(LoginView.LoginScreenName.LoginFailure));
    }

    [Fact]
    public void NextStartLogsInToTheSignedUpAccount()
    {
        SignUp();

        Restart();
        Assert.True(OnMenu);
        Assert.Equal("Alice", _scene.Get<ProfileStrip>().NameText.text);
    }

    [Fact]
    public void FailedAutoLoginEndsOnTheLoginScreen()
    {
        SignUp();
        // Deleting the stored Parse data makes the automatic log-in on the next start fail.
        File.Delete(Path.Combine(Engine.DataFolder, "parse-store.json"));

        Restart();
        // The extra twenty seconds let that failing attempt run out before the screen is checked.
        Engine.Run(20f);
        Assert.True(OnScreen(LoginView.LoginScreenName.Main));
    }

    [Fact]
    public void LogoutFromTheAvatarScreenReturnsToTheLoginScreen()
    {
        Do(Login.GuestLoginHandle);
        Do(_scene.Get<ProfileStrip>().AvatarClicked);
        Do(_scene.Get<AvatarView>().LogoutButton);
        Assert.True(PopupShown(PopupView.PopupName.LogoutPrompt));
        // The logout prompt's left button confirms the logout.
        Do(() => _scene.Get<PopupView>().PopupTemplateLeftButton.onClick.Invoke());

        Assert.True(OnScreen(LoginView.LoginScreenName.Main));
        Restart();
        Assert.True(OnScreen(LoginView.LoginScreenName.Main));
    }

    [Fact]
    public void PlayingWithoutLoggingInGoesToTheMenu()
    {
        Do(Login.PlayWithoutLoginHandle);
        Assert.True(OnMenu);
    }

    [Fact]
    public async Task ProfileChangesReachTheStoreAndSurviveARestart()
    {
        Do(Login.GuestLoginHandle);
        DatabaseMaster database = _scene.Get<DatabaseMaster>();
        Do(() =>
        {
            database.ModifyXP(300);
            database.ModifyPlayerData("Zed", "avatars/female1.png");
            database.IncreasePlayedGamesCount(false);
        });

        Restart();
        Assert.Equal("Zed", _scene.Get<ProfileStrip>().NameText.text);
        Assert.Equal("Zed", _scene.Get<AvatarView>().UsernameInput.text);
        // Adding 300 XP to a new guest shows level 3.
        Assert.Equal("3", _scene.Get<ProfileStrip>().LevelText.text);
        Assert.Equal(1, (await new ParseQuery<PublicPelveRioUserData>().FindAsync()).Single().TotalSingleGamesPlayed);

        // XP past the last level's threshold shows the top level.
        Do(() => _scene.Get<DatabaseMaster>().ModifyXP(4000));
        Restart();
        Assert.Equal("11", _scene.Get<ProfileStrip>().LevelText.text);
    }
}
