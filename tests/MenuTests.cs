/*
 * Covers the menu's other screens, with most tests starting from Menu, which logs a guest into a
 * fresh install and closes the guest sign-up popup. Actions go through Engine.Execute, and
 * Engine.Run advances time so that coroutines and timed hides get to run. ShowScreen, Escape and
 * Shown drive and read MenuView, while Popup and Stars read the popups and the rating stars. When
 * a value must outlive the scene, as stored settings do, the test gives TestScene.Start its own
 * temporary folder and starts a second scene on it.
 */
using System;
using System.Linq;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Xunit;

/// <summary>The menu's other screens, each run from the main menu as a guest reaches it.</summary>
public class MenuTests
{
    [Fact]
    public void SettingsAreStoredForTheNextGameAndLabelsFollowTheLanguage()
    {
        // The folder is unique to each run, so the second scene at the end reads only what this
        // test stored.
        string folder = System.IO.Path.Combine(System.IO.Path.GetTempPath(), "rummi-" + Guid.NewGuid().ToString("N"));
        SceneBuilder scene = Menu(folder);
        ShowScreen(scene, MenuView.MenuScreenName.Settings);
        SettingsView settings = scene.Get<SettingsView>();
        // One click on each control moves turn time to 30 sec, the player count to 2 and sounds to
        // Off, as the assert below expects.
        Engine.Execute(settings.SingleTurnTimeClicked);
        Engine.Execute(settings.SinglePlayersNumClicked);
        Engine.Execute(settings.SoundsClicked);
        Assert.Equal(new[] { "30 sec", "2", "Off" }, new[] { settings.SingleTurnTimeText.text, settings.SinglePlayersNumText.text, settings.SoundsText.text });
        // The game screen's own sounds button; the settings screen reads it when shown again.
        ShowScreen(scene, MenuView.MenuScreenName.MainMenu);
        Engine.Execute(scene.Get<GameView2D>().SoundPressed);
        ShowScreen(scene, MenuView.MenuScreenName.Settings);
        Assert.Equal("On", settings.SoundsText.text);

        // Only English is loaded, so it stays English; the translated labels are written again.
        Text guestText = scene.Get<PopupView>().GuestPopupContentTranslate.GetComponent<Text>();
        string translated = guestText.text;
        // Both labels are blanked first, so the asserts below pass only if LanguageClicked writes
        // them again.
        guestText.text = settings.LanguageText.text = string.Empty;
        Engine.Execute(settings.LanguageClicked);
        Assert.Equal(TranslateUtil.LanguageName.English, GameSettings.Instance.Language);
        Assert.Equal("English", settings.LanguageText.text);
        Assert.Equal(translated, guestText.text);

        // The next game reads them through GameSettings, as after a restart.
        GameSettings stored = TestScene.Start(folder).Get<GameSettings>();
        // Short is the 30 sec turn time. SoundsOn is true because the game screen's button turned
        // sounds back on after the settings screen turned them off.
        Assert.Equal(GameData.TurnTimeType.Short, stored.SingleTurnTime);
        Assert.Equal(2, stored.SinglePlayersNum);
        Assert.True(stored.SoundsOn);
    }

    [Fact]
    public void AvatarRenameKeepsTheImageAPresetIsAppliedAndFacebookAsksForALogIn()
    {
        SceneBuilder scene = Menu();
        Engine.Execute(scene.Get<ProfileStrip>().AvatarClicked);
        AvatarView avatar = scene.Get<AvatarView>();
        // This object is read before the rename, and the later asserts check this same object.
        PlayerData player = scene.Get<DatabaseMaster>().Player;
        string image = player.ImageUrl;
        avatar.UsernameInput.text = "Bob";
        Engine.Execute(avatar.ApplyButton);
        Assert.Equal("Bob", scene.Get<ProfileStrip>().NameText.text);
        Assert.NotNull(image);
        // Renaming alone must leave the avatar image as it was.
        Assert.Equal(image, player.ImageUrl);

        GameObject frame = avatar.FemaleAvatarImages[1].transform.parent.gameObject;
        // The frame of the second female avatar is selected first, and the test expects
        // ChooseAvatar to move the chosen-avatar marker under it.
        EventSystem.current.SetSelectedGameObject(frame);
        Engine.Execute(() => avatar.ChooseAvatar("avatars/female2.png"));
        Engine.Execute(avatar.ApplyButton);
        Assert.Equal("avatars/female2.png", player.ImageUrl);
        Assert.Same(frame.transform, avatar.ChosenAvatar.transform.parent);

        // The Facebook picture needs a Facebook log-in, which the stand-in refuses.
        Engine.Execute(avatar.ChooseFacebookAvatar);
        // This gives the refused Facebook log-in time to bring the login view back in place of the
        // menu.
        Engine.Run(2f);
        Assert.True(scene.Get<LoginView>().gameObject.activeSelf);
        Assert.False(scene.Get<MenuView>().gameObject.activeSelf);
    }

    [Fact]
    public void AboutRulesPrivacyAndRateUs()
    {
        SceneBuilder scene = Menu();
        ShowScreen(scene, MenuView.MenuScreenName.About);
        Assert.Equal("Version: " + Application.version, scene.Get<AboutView>().VersionText.text);
        PrivacyView privacy = scene.Get<PrivacyView>();
        // Scrolled to the bottom (0) so that TopButton's move back to 1 can be seen. After half a
        // second the position must equal 1 to three decimal places.
        privacy.ScrollRectRef.verticalNormalizedPosition = 0;
        Engine.Execute(privacy.TopButton);
        Engine.Run(0.5f);
        Assert.Equal(1f, privacy.ScrollRectRef.verticalNormalizedPosition, 3);
        ShowScreen(scene, MenuView.MenuScreenName.GameRules);
        Assert.Equal("Full rules", scene.Get<GameRulesView>().TextComponent.text);

        // The intro fills all five stars; four or five open the store, fewer the feedback page, none nothing.
        ShowScreen(scene, MenuView.MenuScreenName.RateUs);
        // Lets the intro finish filling the stars.
        Engine.Run(1.5f);
        RateUsView rate = scene.Get<RateUsView>();
        Assert.Equal("11111", Stars(rate));
        // With five stars this click opens the store page, which is the first URL checked below.
        Engine.Execute(rate.RateButton);
        // Index 1 fills the first two stars (11000), and the next rate click opens the feedback
        // page whose URL ends in r=2.
        Engine.Execute(() => rate.ChooseRating(1));
        Assert.Equal("11000", Stars(rate));
        Engine.Execute(rate.RateButton);
        // -1 clears every star, so this third click opens nothing and the URL count stays at two.
        Engine.Execute(() => rate.ChooseRating(-1));
        Engine.Execute(rate.RateButton);
        Assert.Equal(2, Application.OpenedURLs.Count);
        Assert.Equal("market://details?id=" + Application.bundleIdentifier, Application.OpenedURLs[0]);
        Assert.StartsWith("http://lorsatra-apps.com/rateus/?", Application.OpenedURLs[1]);
        Assert.EndsWith("&r=2", Application.OpenedURLs[1]);
    }

    [Fact]
    public void InviteFriendsNeedsFacebookWhichRefuses()
    {
        SceneBuilder scene = Menu();
        MenuView menu = scene.Get<MenuView>();
        // The invite button stays hidden for a guest who has no Facebook log-in.
        Assert.False(menu.InviteFriendsButton.gameObject.activeSelf);
        Engine.Execute(menu.ShareClicked);
        Engine.Run(1f);
        Assert.False(Popup(scene, PopupView.PopupName.InviteFriends).activeSelf);
        Assert.Equal(MenuView.MenuScreenName.MainMenu, Shown(scene));
        // The refused share must end quietly, with no exception recorded by the engine.
        Assert.Empty(Engine.Exceptions);
    }

    [Fact]
    public void OfflineModeButtonShowsItsPopupForFiveSeconds()
    {
        SceneBuilder scene = Menu();
        // Three seconds without the network bring up the menu's network-error popup; its middle
        // button then switches to offline mode.
        PhotonNetwork.NetworkAvailable = false;
        Engine.Run(3f);
        Engine.Execute(scene.Get<PopupView>().PopupTemplateMiddleButton.onClick.Invoke);
        MenuView menu = scene.Get<MenuView>();
        Assert.True(menu.OfflineMode);
        Assert.False(Popup(scene, PopupView.PopupName.NetworkErrorInMenu).activeSelf);

        Engine.Execute(menu.OfflineModeButtonHandler);
        Assert.True(Popup(scene, PopupView.PopupName.OfflinePopup).activeSelf);
        // Just past five seconds, so the popup's timed hide has run.
        Engine.Run(5.1f);
        Assert.False(Popup(scene, PopupView.PopupName.OfflinePopup).activeSelf);

        // Set up with a second object, the popup hides both.
        PopupView popups = scene.Get<PopupView>();
        GameObject second = new GameObject("OfflinePopup2");
        second.SetActive(false);
        // Popups is an array, so the extra entry is added by building a new one. The handler must
        // then show and later hide every object listed under OfflinePopup.
        popups.Popups = popups.Popups.Append(new PopupView.PopupNameGameObject { PopupNameRef = PopupView.PopupName.OfflinePopup, GameObjectRef = second }).ToArray();
        Engine.Execute(menu.OfflineModeButtonHandler);
        Assert.True(second.activeSelf);
        Engine.Run(5.1f);
        Assert.False(Popup(scene, PopupView.PopupName.OfflinePopup).activeSelf);
        Assert.False(second.activeSelf);
    }

    [Fact]
    public void BackKeyOnEachMenuScreenAndTheQuitPopup()
    {
        SceneBuilder scene = Menu();
        // Pairs of a screen to show and the screen the back key must lead to; the loop reads them
        // two at a time.
        var back = new[]
        {
            MenuView.MenuScreenName.Settings, MenuView.MenuScreenName.MainMenu, MenuView.MenuScreenName.Shop, MenuView.MenuScreenName.MainMenu,
            MenuView.MenuScreenName.Avatar, MenuView.MenuScreenName.MainMenu, MenuView.MenuScreenName.CreateGame, MenuView.MenuScreenName.MainMenu,
            MenuView.MenuScreenName.About, MenuView.MenuScreenName.Settings, MenuView.MenuScreenName.GameRules, MenuView.MenuScreenName.Settings,
            MenuView.MenuScreenName.RateUs, MenuView.MenuScreenName.About
        };
        for (int i = 0; i < back.Length; i += 2)
        {
            ShowScreen(scene, back[i]);
            Escape();
            Assert.Equal(back[i + 1], Shown(scene));
        }

        ShowScreen(scene, MenuView.MenuScreenName.MainMenu);
        GameObject quit = Popup(scene, PopupView.PopupName.QuitGame);
        // On the main menu the back key opens the quit popup, and a second press closes it.
        Escape();
        Assert.True(quit.activeSelf);
        Escape();
        Assert.False(quit.activeSelf);

        // Closed by its own No, the popup no longer holds the back key (mended).
        PopupView popups = scene.Get<PopupView>();
        Escape();
        Engine.Execute(popups.PopupTemplateRightButton.onClick.Invoke);
        ShowScreen(scene, MenuView.MenuScreenName.Settings);
        Escape();
        Assert.Equal(MenuView.MenuScreenName.MainMenu, Shown(scene));

        Escape();
        // Reopening the popup and pressing its left button confirms quitting.
        Engine.Execute(popups.PopupTemplateLeftButton.onClick.Invoke);
        Assert.True(Application.QuitRequested);
    }

    [Fact]
    public void DebugConsoleShowsColouredMessagesFiltersAndClears()
    {
        SceneBuilder scene = TestScene.Start();
        DebugAndTest console = scene.Get<DebugAndTest>();
        // The same red message sent twice appears once, with the count 2 in front of it.
        Engine.Execute(() => DebugAndTest.AddMessage("red one", DebugAndTest.MessageType.Red));
        Engine.Execute(() => DebugAndTest.AddMessage("red one", DebugAndTest.MessageType.Red));
        Engine.Execute(() => DebugAndTest.AddMessage("green one", DebugAndTest.MessageType.Green));
        Engine.Run(0.1f);
        Assert.Contains("<color=#FF0000FF>2 red one</color>", console.DebugText.text);
        Assert.Contains("<color=#00FF00FF>green one</color>", console.DebugText.text);

        // The toggles are indexed by MessageType, so the cast picks the red filter.
        Toggle red = console.DebugBackground.GetComponentsInChildren<Toggle>()[(int)DebugAndTest.MessageType.Red];
        Engine.Execute(() => red.isOn = false);
        Engine.Run(0.1f);
        Assert.DoesNotContain("red one", console.DebugText.text);
        Assert.Contains("green one", console.DebugText.text);

        Engine.Execute(console.ClearAll);
        Engine.Run(0.1f);
        Assert.DoesNotContain("green one", console.DebugText.text);
    }

    [Fact]
    public void AnalyticsPageViewsAndEventsReachGoogleAnalytics()
    {
        SceneBuilder scene = Menu();
        ShowScreen(scene, MenuView.MenuScreenName.Settings);
        ShowScreen(scene, MenuView.MenuScreenName.Settings);
        Engine.Execute(scene.Get<MenuView>().CreateGameClicked);

        var hits = scene.Get<AnalyticsMaster>().GetComponent<GoogleAnalyticsV4>().Hits;
        // Only the last four screen views are compared.
        string[] screens = hits.Where(h => h.Type == "screenview").Select(h => h.ScreenName).ToArray();
        // Settings shown twice is sent once; Create game passes through the main menu.
        Assert.Equal(new[] { "MainMenu", "Settings", "MainMenu", "CreateGame" }, screens.Skip(screens.Length - 4));
        Assert.Contains(hits, h => h.Category == "Login" && h.Action == "UnityAppInitiated");
        AnalyticsHit create = hits.Last(h => h.Type == "event");
        Assert.Equal(new[] { "UI_Navigation", "CreateFromMenu" }, new[] { create.Category, create.Action });
        // A guest session sends NoLogin as the first custom dimension.
        Assert.Equal("NoLogin", create.CustomDimensions[0]);
    }

    [Fact]
    public void AnEntryRightAfterAnotherIsReadTitlesKeepTheirSpacesAndADestroyedLabelIsLeftOut()
    {
        SceneBuilder scene = Menu();
        // A copy of a translated label is made, destroyed and blanked, so any later write to it by
        // a translation pass would show.
        Text label = UnityEngine.Object.Instantiate(scene.Get<PopupView>().GuestPopupContentTranslate).GetComponent<Text>();
        UnityEngine.Object.Destroy(label.gameObject);
        Engine.Run(0.1f);
        label.text = string.Empty;

        TranslateUtil translations = scene.Get<TranslateUtil>();
        // Only German is loaded, from an inline XML with three entries.
        translations.TranslationXMLs = new[]
        {
            new TranslateUtil.LanguageNameObject
            {
                Language = TranslateUtil.LanguageName.German,
                File = new TextAsset("<translations><entry key=\"no\">Nein</entry><entry key=\"languagename\">Deutsch</entry><entry key=\"quitgame\">spiel  beenden </entry></translations>")
            }
        };
        Engine.Execute(translations.Init);
        Engine.Execute(() => translations.SetCurrentLanguage(TranslateUtil.LanguageName.German));
        // The destroyed label was left alone.
        Assert.Equal(string.Empty, label.text);
        ShowScreen(scene, MenuView.MenuScreenName.Settings);
        Assert.Equal("Deutsch", scene.Get<SettingsView>().LanguageText.text);

        ShowScreen(scene, MenuView.MenuScreenName.MainMenu);
        Escape();
        // The quit title keeps its double and trailing spaces while each word gets a capital
        // letter.
        Assert.Equal("Spiel  Beenden ", scene.Get<PopupView>().PopupTemplateTitle.text);
    }

    [Fact]
    public void DebugConsoleOfAReloadedSceneShowsMessagesAndFilters()
    {
        TestScene.Start();
        // A scene reload keeps the game's statics (DebugAndTest.Initialized).
        Engine.Reset();
        // The scene is built directly, without TestScene.Start, as a reload would do; one second
        // then lets it start up.
        SceneBuilder scene = SceneBuilder.Build();
        Engine.Run(1f);
        DebugAndTest console = scene.Get<DebugAndTest>();
        Engine.Execute(() => DebugAndTest.AddMessage("green one", DebugAndTest.MessageType.Green));
        Engine.Run(0.1f);
        Assert.Contains("<color=#00FF00FF>green one</color>", console.DebugText.text);
        Toggle green = console.DebugBackground.GetComponentsInChildren<Toggle>()[(int)DebugAndTest.MessageType.Green];
        Engine.Execute(() => green.isOn = false);
        Engine.Run(0.1f);
        Assert.DoesNotContain("green one", console.DebugText.text);
    }

    /// <summary>A fresh install logged in as a guest, on the main menu with the guest sign-up popup closed.</summary>
    private static SceneBuilder Menu(string folder = null)
    {
        SceneBuilder scene = TestScene.Start(folder);
        Engine.Execute(scene.Get<LoginView>().GuestLoginHandle);
        // Three seconds let the guest log-in finish; the latest popup at that point is the guest
        // sign-up popup.
        Engine.Run(3f);
        Engine.Execute(scene.Get<PopupView>().HideLatestPopup);
        return scene;
    }

    private static void ShowScreen(SceneBuilder scene, MenuView.MenuScreenName name)
    {
        Engine.Execute(() => scene.Get<MenuView>().SetCurrentScreen(name));
        // A short run after each change, before screens are read.
        Engine.Run(0.1f);
    }

    private static MenuView.MenuScreenName Shown(SceneBuilder scene)
    {
        // The first screen whose instance is active is taken as the one shown.
        return Array.Find(scene.Get<MenuView>().MenuScreens, s => s.ScreenInst.activeSelf).MenuScreenNameRef;
    }

    private static GameObject Popup(SceneBuilder scene, PopupView.PopupName name)
    {
        return Array.Find(scene.Get<PopupView>().Popups, p => p.PopupNameRef == name).GameObjectRef;
    }

    private static void Escape()
    {
        Input.PressKey(KeyCode.Escape);
        Engine.Run(0.1f);
    }

    /// <summary>The stars shown, 1 for a full one.</summary>
    private static string Stars(RateUsView rate)
    {
        // A star is full when its first child is active; for example, two full stars then three
        // empty ones give 11000.
        return string.Concat(rate.RateUsButtons.Select(b => b.transform.GetChild(0).gameObject.activeSelf ? "1" : "0"));
    }
}
