/*
 * Drives the main menu by showing one screen at a time from MenuScreens, toggling the surrounding
 * decorations for each screen, sending analytics page views and swapping between the online and
 * offline button sets. Setting OfflineMode passes the flag to ProfileStripRef and refreshes the
 * buttons, and entering MainMenu refreshes them again so the Facebook login state is read afresh.
 * PlayMenuAnimation hides the fading objects, starts the profile strip's own animation, then runs
 * a coroutine that tweens this view's objects in with staggered delays. Button handlers raise the
 * menu events, and the back button walks a fixed screen hierarchy back toward MainMenu, where it
 * offers a quit popup.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using System.Collections.Generic;

public class MenuView : BaseView, IBackButtonResponder
{
	public AvatarView AvatarViewRef;
    public InviteFriendsView InviteFriendsViewRef;
    public Text FacebookHintText;

    /// <summary>
    /// Each entry pairs a screen name with its root object. SetCurrentScreen activates every entry
    /// whose name matches, so two entries with the same name would both show.
    /// </summary>
    public MenuScreenGameObject[] MenuScreens;
    public ProfileStrip ProfileStripRef;
    public Image PelverioFace;
    public Canvas BackgroundCanvas;
    public Button InviteFriendsButton;
    public Button OfflineInviteFriendsButton;


    public CanvasGroup[] FadeInObjects;
    public RectTransform[] ScaleUpObjects;
    public RectTransform[] FlyFromBottomObjects;
    public RectTransform[] FlyFromTopObjects;

    public HorizontalLayoutGroup MainMenuBottomHorizontalLayoutGroup;
    public Button[] OnlineButtons;
    public Button[] OfflineButtons;

    public delegate void DMenuEvent();
    public event DMenuEvent EPlayNow;
    public event DMenuEvent EGoToLobby;
    public event DMenuEvent ESinglePlay;
    public event DMenuEvent EGotoCreate;

    public enum MenuScreenName
    {
        MainMenu,
        Settings,
        Shop,
        Avatar,
        About,
        Splash,
        RateUs,
        GameRules,
        CreateGame
    }

    /// <summary>
    /// The last screen passed to SetCurrentScreen, which BackButtonClicked uses to pick where back
    /// goes. Until a screen is set it holds MainMenu, the first enum value.
    /// </summary>
    private MenuScreenName _currentScreen;
    /// <summary>
    /// Set when back on MainMenu opens the quit popup, and cleared when back closes it again.
    /// </summary>
    private bool _quitPopupActive = false;

    [System.Serializable]
    public class MenuScreenGameObject
    {
        public MenuScreenName MenuScreenNameRef;
        public GameObject ScreenInst;
    }

    public FacebookMaster FacebookMasterRef;

    public void Init()
    {		
        // Each call adds one more subscription, so FriendsReceived runs once per Init call for
        // each friends result.
        FacebookMasterRef.EFriendsComplete += FriendsReceived;
    }

    public override bool Activate()
    {
        // The page view is sent only when the base class reports that the view actually activated.
        bool activated = base.Activate();

        if (activated)
        {
            AnalyticsMaster.SendPageView(AnalyticsMaster.PageViewType.MainMenu);
        }

        return activated;
    }

    private bool _offlineMode;
    public bool OfflineMode
    {
        get
        {
            return _offlineMode;
        }

        set
        {
            _offlineMode = value;
            // The profile strip keeps its own online and offline widgets, so the flag is forwarded
            // to it before this view's buttons are refreshed.
            ProfileStripRef.OfflineMode = value;
			
            SetOnlineButtons();
        }
    }

	public void SetCurrentScreen(MenuScreenName screenName)
	{
        // Activates matching entries and deactivates all others; a name with no entry leaves every
        // screen hidden.
        for (int i = 0; i < MenuScreens.Length; i++)
        {
            MenuScreens[i].ScreenInst.SetActive(MenuScreens[i].MenuScreenNameRef == screenName);
        }

	    // Splash hides the face and the profile strip; Shop keeps the strip but hides the
	    // background canvas; About and RateUs hide only the strip; every other screen shows all
	    // three.
	    switch (screenName)
	    {
            case MenuScreenName.Splash:
                PelverioFace.gameObject.SetActive(false);
                ProfileStripRef.gameObject.SetActive(false);
                BackgroundCanvas.gameObject.SetActive(true);
                break;
            case MenuScreenName.Shop:
                PelverioFace.gameObject.SetActive(false);
                ProfileStripRef.gameObject.SetActive(true);
                BackgroundCanvas.gameObject.SetActive(false);
                break;
            case MenuScreenName.About:
            case MenuScreenName.RateUs:
                PelverioFace.gameObject.SetActive(true);
                ProfileStripRef.gameObject.SetActive(false);
                BackgroundCanvas.gameObject.SetActive(true);
                break;
            default:
                PelverioFace.gameObject.SetActive(true);
                ProfileStripRef.gameObject.SetActive(true);
                BackgroundCanvas.gameObject.SetActive(true);
                break;
	    }

        // Invite button visibility depends on the Facebook state, which can change while another
        // screen is shown, so it is re-evaluated each time MainMenu is entered.
        if (screenName == MenuScreenName.MainMenu)
        {
            SetOnlineButtons();
        }

        // Every enum value has its own case here, so each screen change sends exactly one page
        // view.
        switch (screenName)
        {
            case MenuScreenName.Splash:
                AnalyticsMaster.SendPageView(AnalyticsMaster.PageViewType.Splash);
                break;
            case MenuScreenName.MainMenu:
                AnalyticsMaster.SendPageView(AnalyticsMaster.PageViewType.MainMenu);
                break;
            case MenuScreenName.Settings:
                AnalyticsMaster.SendPageView(AnalyticsMaster.PageViewType.Settings);
                break;
            case MenuScreenName.Shop:
                AnalyticsMaster.SendPageView(AnalyticsMaster.PageViewType.Shop);
                break;
            case MenuScreenName.Avatar:
                AnalyticsMaster.SendPageView(AnalyticsMaster.PageViewType.Avatar);
                break;
            case MenuScreenName.About:
                AnalyticsMaster.SendPageView(AnalyticsMaster.PageViewType.About);
                break;
            case MenuScreenName.RateUs:
                AnalyticsMaster.SendPageView(AnalyticsMaster.PageViewType.RateUs);
                break;
            case MenuScreenName.GameRules:
                AnalyticsMaster.SendPageView(AnalyticsMaster.PageViewType.Rules);
                break;
            case MenuScreenName.CreateGame:
                AnalyticsMaster.SendPageView(AnalyticsMaster.PageViewType.CreateGame);
                break;
        }

        _currentScreen = screenName;
    }

    /// <summary>
    /// Lets a UI event pass the screen object itself. A match calls the name overload, and an
    /// object not found in MenuScreens changes nothing.
    /// </summary>
    public void SetCurrentScreen(GameObject screenInst)
    {
        for (int i = 0; i < MenuScreens.Length; i++)
        {
            if (screenInst == MenuScreens[i].ScreenInst)
            {
                SetCurrentScreen(MenuScreens[i].MenuScreenNameRef);
            }
        }
    }

    private void SetOnlineButtons()
    {
        for (int i = 0; i < OnlineButtons.Length; i++)
        {
            OnlineButtons[i].gameObject.SetActive(!_offlineMode);
        }

        for (int i = 0; i < OfflineButtons.Length; i++)
        {
            OfflineButtons[i].gameObject.SetActive(_offlineMode);
        }

        // Each invite button needs sharing to be allowed and a logged-in Facebook session, and
        // offline mode picks which one of the two can show.
        InviteFriendsButton.gameObject.SetActive(GameSettings.Instance.AllowSharing && FacebookMasterRef.State == FacebookMaster.ConnectionState.LoggedIn && !_offlineMode);
        OfflineInviteFriendsButton.gameObject.SetActive(GameSettings.Instance.AllowSharing && FacebookMasterRef.State == FacebookMaster.ConnectionState.LoggedIn && _offlineMode);
    }

    private void CreateFadeTween(CanvasGroup toFade, float duration, float delay)
    {
        // Alpha goes from 0 to 1, and callers zero it beforehand so the object stays invisible
        // during the delay.
        LeanTween.value(this.gameObject, x =>
        {
            toFade.alpha = x;
        }, 0, 1, duration).setDelay(delay);
    }

    private void CreateScaleTween(RectTransform toScale, Vector3 fromScale, float duration, float delay)
    {
        LeanTween.value(this.gameObject, x =>
        {
            // The scale always ends at one, whatever the object's scale was before the animation.
            toScale.transform.localScale = x;
        }, fromScale, Vector3.one, duration).setDelay(delay);
    }

    /// <summary>
    /// Returns the tween descriptor so that callers can attach start and complete callbacks.
    /// </summary>
    private LTDescr CreateFlyTween(RectTransform toFly, Vector2 fromPosition, Vector2 toPosition, float duration, float delay)
    {
        return LeanTween.value(this.gameObject, x =>
        {
            toFly.anchoredPosition = x;
        }, fromPosition, toPosition, duration).setDelay(delay);
    }

    private IEnumerator PlayMenuAnimationCoroutine(float duration)
    {
        // Waits one frame before starting, so the positions and scales read below are taken after
        // that frame.
        yield return null;

        SoundMaster.PlaySound(SoundMaster.SoundName.MenuLoad, false);

        // Fade objects index this table by their own position, while the scale, bottom and top
        // objects share delayCounter, which keeps counting across all three loops. For example,
        // with two scale objects and two bottom objects, the scale delays are 0.2 and 0.3, the
        // bottom delays are 0.3 and 0.4, and the first top object gets 0.4.
        float[] delayList = { 
                0.2f, 0.3f, 0.3f, 0.4f, 0.4f, 0.5f, 0.5f, 0.6f, 0.7f, 0.7f,0.7f
                };

        int delayCounter = 0;

        for (int i = 0; i < FadeInObjects.Length; i++)
        {
            // Fades start 0.1 s after their table entry, so the first one starts at 0.3 s.
            CreateFadeTween(FadeInObjects[i], duration, delayList[i] + .1f);
        }

        for (int i = 0; i < ScaleUpObjects.Length; i++)
        {
            // Shrinks x and y by 0.4 and applies that at once, so the object sits small during its
            // delay; a scale of 1 starts at 0.6. Z is kept unchanged.
            Vector3 fromScale = new Vector3(ScaleUpObjects[i].transform.localScale.x-.4f, ScaleUpObjects[i].transform.localScale.y-.4f, ScaleUpObjects[i].transform.localScale.z);
            ScaleUpObjects[i].transform.localScale = fromScale;
            CreateScaleTween(ScaleUpObjects[i], fromScale, duration, delayList[delayCounter]);
            delayCounter++;
        }

        for (int i = 0; i < FlyFromBottomObjects.Length; i++)
        {
            int tmpi = i; // to create local variable inside closure
            Vector2 p = FlyFromBottomObjects[tmpi].anchoredPosition;
            // The object starts 150 units below its current position and flies back up to it.
            Vector2 fromPosition = new Vector2(p.x, p.y - 150);

            LTDescr tween = CreateFlyTween(FlyFromBottomObjects[tmpi], fromPosition, p, duration, delayList[delayCounter]);

            // A horizontal layout group positions its children, so it would fight the tween. The
            // first bottom tween disables the group when it starts, and the last one re-enables it
            // when it completes.
            if (tmpi == 0)
            {
                tween.setOnStart(() =>
                {
                    MainMenuBottomHorizontalLayoutGroup.enabled = false;
                    // The jump to the start point happens only when the tween starts, so the
                    // object stays at its final place during its delay.
                    FlyFromBottomObjects[tmpi].anchoredPosition = fromPosition;
                });
            }
            else
            {
                tween.setOnStart(() => FlyFromBottomObjects[tmpi].anchoredPosition = fromPosition);
            }


            // The delays never decrease along the table, so the last bottom object finishes last
            // among them and can safely restore the layout.
            if (tmpi == FlyFromBottomObjects.Length -1)
            {
                tween.setOnComplete(() => MainMenuBottomHorizontalLayoutGroup.enabled = true);
            }
            

            delayCounter++;
        }

        for (int i = 0; i < FlyFromTopObjects.Length; i++)
        {
            int tmpi = i; // to create local variable inside closure
            Vector2 p = FlyFromTopObjects[tmpi].anchoredPosition;
            // Top objects start 150 units above their position and drop into place.
            Vector2 fromPosition = new Vector2(p.x, p.y +150);
            LTDescr tween = CreateFlyTween(FlyFromTopObjects[tmpi], fromPosition, p, duration, delayList[delayCounter]);

            tween.setOnStart(() => FlyFromTopObjects[tmpi].anchoredPosition = fromPosition);


            delayCounter++;
        }
    }

    internal void PlayMenuAnimation()
    {
        // Alphas are zeroed now, before the coroutine waits a frame, so the fading objects don't
        // show for that frame.
        for (int i = 0; i < FadeInObjects.Length; i++)
        {
            FadeInObjects[i].alpha = 0;
        }

        // Every tween here and in the profile strip runs for this same 0.5 s; only their delays
        // differ.
        float duration = 0.5f;

        ProfileStripRef.PlayMenuAnimation(duration);

        StartCoroutine(PlayMenuAnimationCoroutine(duration));
    }

    internal void UpdatePlayerData(PlayerData player, bool isFacebookLogin)
    {
        ProfileStripRef.UpdatePlayerData(player);
        AvatarViewRef.UpdatePlayerData(player, isFacebookLogin);
    }

    internal void PlayAddedAnimations(int profileXPAddition, int profileCoinsAddition)
    {
        ProfileStripRef.PlayAddedAnimations(profileXPAddition, profileCoinsAddition);
    }

    /// <summary>
    /// The click handlers only raise events; whoever listens decides where to navigate.
    /// </summary>
    public void PlayNowClicked()
    {
        EPlayNow();
    }

    public void JoinGameClicked()
    {
        EGoToLobby();
    }

    public void SinglePlayClicked()
    {
        ESinglePlay();
    }

    public void CreateGameClicked()
    {
        // The analytics event is sent before navigation is triggered.
        AnalyticsMaster.SendUINavigationEvent(AnalyticsMaster.UINavigationEventType.CreateFromMenu);
        EGotoCreate();
    }

    public void ShareClicked()
    {
        // Does nothing unless Facebook is logged in.
        if (FacebookMasterRef.State == FacebookMaster.ConnectionState.LoggedIn)
        {
            FacebookMasterRef.InviteFriendsToApp();
        }
    }

    /// <summary>
    /// Registered on FacebookMasterRef.EFriendsComplete in Init, and fills the invite list with the
    /// friends it receives.
    /// </summary>
    private void FriendsReceived(List<object> friends)
    {
        InviteFriendsViewRef.Fill(friends);
    }

    public void InviteSelectedFriends()
    {
        // Sends invites to whichever friends are selected, then closes the invite popup.
        FacebookMasterRef.InviteSelected(InviteFriendsViewRef.GetSelectedFriends());
        PopupView.Instance.HidePopup(PopupView.PopupName.InviteFriends);
    }

    internal void SetFacebookHint(bool isVisible)
    {
        FacebookHintText.gameObject.SetActive(isVisible);
    }

    public void OfflineModeButtonHandler()
    {
        PopupView.Instance.ShowPopup(PopupView.PopupName.OfflinePopup);
    }

    #region IBackButtonResponder implementation

    /// <summary>
    /// While the quit popup is open, back closes it instead of moving between screens; its own Yes and
    /// No buttons close it too, so the flag alone is not enough.
    /// </summary>
    public void BackButtonClicked()
    {
        if (_quitPopupActive && System.Array.Exists(PopupView.Instance.Popups, p => p.PopupNameRef == PopupView.PopupName.QuitGame && p.GameObjectRef.activeSelf))
        {
            PopupView.Instance.HideLatestPopup();
            _quitPopupActive = false;
            return;
        }

      

        // Back moves one level up: Settings, Shop, Avatar and CreateGame go to MainMenu; About and
        // GameRules go to Settings; RateUs goes to About; Splash ignores back.
        switch (_currentScreen)
        {
            case MenuScreenName.Splash:
                // do nothing
                break;
            case MenuScreenName.MainMenu:
                // Confirming the popup quits the application, and the flag lets the next back
                // press close the popup instead.
                PopupView.Instance.ShowPopup(PopupView.PopupName.QuitGame, () => Application.Quit());
                _quitPopupActive = true;
                break;
            case MenuScreenName.Settings:
            case MenuScreenName.Shop:
            case MenuScreenName.Avatar:
            case MenuScreenName.CreateGame:
                SetCurrentScreen(MenuScreenName.MainMenu);
                break;
            case MenuScreenName.About:
            case MenuScreenName.GameRules:
                SetCurrentScreen(MenuScreenName.Settings);
                break;
            case MenuScreenName.RateUs:
                SetCurrentScreen(MenuScreenName.About);
                break;
            default:
                break;
        }

    }

    #endregion


}
