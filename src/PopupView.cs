/*
 * Manages a scene's modal popups by name. Init registers the single instance and creates the open
 * list, so it must run before any other call. ShowPopup first fills in text and rebinds buttons
 * for the requested name, where many names share one template panel. It then turns on every
 * matching object, either at once or after a delay, and appends it to the open list. HidePopup,
 * HideLatestPopup and the button handlers remove entries from that list, so its order decides
 * which popup the shared buttons close. The player's choices reach other code through the public
 * events and the confirm callback passed to ShowPopup.
 */
using System.Collections;
using System.Collections.Generic;
using Parse;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;
using System;

public class PopupView : MonoBehaviour
{
    public Canvas BackgroundBlocker;

    /// <summary>
    /// ShowPopup rewrites the text and listeners of the title, content and three buttons below for
    /// most popup names. Showing a second template popup therefore replaces the first one's
    /// content.
    /// </summary>
    public GameObject PopupTemplate;
    public Text PopupTemplateTitle;
    public Text PopupTemplateContent;
    public Button PopupTemplateMiddleButton;
    public Text PopupTemplateMiddleButtonText;
    public Button PopupTemplateRightButton;
    public Text PopupTemplateRightButtonText;
    public Button PopupTemplateLeftButton;
    public Text PopupTemplateLeftButtonText;

    /// <summary>
    /// These are used only by the LevelUp case and by Init, which relabels them depending on
    /// whether the game uses coins.
    /// </summary>
    public Text LevelUpText;
    public Text YouEarnedBonusCoinsText;
    public Button LevelUpButton;
    public TranslateText LevelUpButtonTranslate;

    /// <summary>
    /// SetCoinImagePosition uses these to place the coin image at the "[ci]" marker inside the
    /// bonus text.
    /// </summary>
    public Canvas SignUpBonusParentCanvas;
    public Text SignUpBonusTextComponent;
    public Image SignUpBonusCoinImage;

    /// <summary>
    /// The leave-game popup has its own yes button, which both leave-game cases rebind.
    /// </summary>
    public Button LeaveGameYesButton;
    public Text LeaveGamePopupContentText;

    public TranslateText GuestPopupContentTranslate;

    /// <summary>
    /// This table is edited in the inspector. A name may appear more than once, and ShowPopup turns
    /// on every match.
    /// </summary>
    public PopupNameGameObject[] Popups;

    /// <summary>
    /// Holds the objects now shown, oldest first, and HideLatestPopup closes the last one. A popup
    /// that is shown again is moved to the end instead of being added twice.
    /// </summary>
    private List<PopupNameGameObject> _openPopups;

    public enum PopupName
    {
        NetworkErrorInGame,
        DisconnectedAfter2UnplayedTurns,
        PaypalPurchaseSucceeded,
        PaypalPurchaseCancelled,
        PaypalPurchaseFailed,
        YouNeedMoreCoins,
        LevelUp,
        Purchasing,
        PurchaseFailedContactSupport,
        LogoutPrompt,
        LeaveGameBeforeParticipationFee,
        LeaveGameAfterParticipationFee,
        SignUpBonus,
        InviteFriends,
        GameAlreadyStarted,
        PaypalPopupBlocked,
        GuestSignUp,
        NetworkErrorInMenu,
        OfflinePopup,
        QuitGame
    }

    /// <summary>
    /// Serializable so that entries of the Popups table can be edited in the inspector.
    /// </summary>
    [Serializable]
    public class PopupNameGameObject
    {
        public PopupName PopupNameRef;
        public GameObject GameObjectRef;
    }

    /// <summary>
    /// Set by Init, not on load, so Instance returns null until Init has run.
    /// </summary>
    private static PopupView instance;

    public static PopupView Instance { get { return instance; } }

    /// <summary>
    /// These events are invoked directly, so each one needs a subscriber before the action that
    /// raises it can happen.
    /// </summary>
    public event Action EGotoStoreClicked;
    public event Action ELevelUpPopupClosed;
    public event Action ELoginEmailRequested;
    public event Action<LoginData> ELoginFacebookRequested;
    public event Action EOfflineConfirmed;

    /// <summary>
    /// Call this once before any other member: it registers the instance and builds the open list.
    /// </summary>
    public void Init()
    {
        instance = this;

        // The list is created before HideAllPopups runs, because that method clears it.
        _openPopups = new List<PopupNameGameObject>();

        // Children are switched off first, so activating this object shows none of them.
        HideAllPopups();

        gameObject.SetActive(true);

        // Without coins, the guest and level-up wording drops its coin text and the bonus-coins
        // line is hidden. The else branch restores all of these, so a later Init with the other
        // setting switches back.
        if (!GameSettings.Instance.ImplementsCoins)
        {
            GuestPopupContentTranslate.TranslationKey = "ifyoucareaboutyourgamepremium";
            YouEarnedBonusCoinsText.gameObject.SetActive(false);

            LevelUpButtonTranslate.TranslationKey = "continue";
        }
        else
        {
            GuestPopupContentTranslate.TranslationKey = "ifyoucareaboutyourgame";
            YouEarnedBonusCoinsText.gameObject.SetActive(true);

            LevelUpButtonTranslate.TranslationKey = "collect";
        }
    }

    /// <summary>
    /// replacers fill placeholders for the names that pass them to Translate, and LevelUp needs at
    /// least one. The two-button and leave-game names use confirmButtonAction.
    /// </summary>
    public void ShowPopup(PopupName popupName, UnityAction confirmButtonAction = null, params string[] replacers)
    {
        // The template buttons serve many names, so old listeners are dropped first. Without this,
        // a click would also run handlers left over from earlier popups.
        PopupTemplateLeftButton.onClick.RemoveAllListeners();
        PopupTemplateRightButton.onClick.RemoveAllListeners();
        PopupTemplateMiddleButton.onClick.RemoveAllListeners();

        // Only SignUpBonus changes this. A positive value postpones activation in the loop below.
        float delay = 0;

        switch (popupName)
        {
            case PopupName.DisconnectedAfter2UnplayedTurns:
                // The popup closes itself after 6 seconds. If the player has already closed it,
                // HidePopup finds no entry and does nothing.
                LeanTween.delayedCall(6, delegate { HidePopup(popupName); });

                PopupTemplateMiddleButtonText.text = TranslateUtil.Translate("ok", TranslateUtil.TextStyleName.Regular);
                PopupTemplateLeftButton.gameObject.SetActive(false);
                PopupTemplateRightButton.gameObject.SetActive(false);
                PopupTemplateMiddleButton.gameObject.SetActive(true);
                PopupTemplateMiddleButton.onClick.AddListener(HideLatestPopup);
                PopupTemplateTitle.text = TranslateUtil.Translate("gamedisconnected", TranslateUtil.TextStyleName.Title);
                PopupTemplateContent.text = TranslateUtil.Translate("disconnectedafter2turns", TranslateUtil.TextStyleName.Regular);

                break;
            case PopupName.PaypalPurchaseSucceeded:
                PopupTemplateMiddleButtonText.text = TranslateUtil.Translate("ok", TranslateUtil.TextStyleName.Regular);
                PopupTemplateLeftButton.gameObject.SetActive(false);
                PopupTemplateRightButton.gameObject.SetActive(false);
                PopupTemplateMiddleButton.gameObject.SetActive(true);
                PopupTemplateMiddleButton.onClick.AddListener(HideLatestPopup);
                PopupTemplateTitle.text = TranslateUtil.Translate("purchasesuccessful", TranslateUtil.TextStyleName.Regular);
                PopupTemplateContent.text = TranslateUtil.Translate("thankyou", TranslateUtil.TextStyleName.Regular) + "\n" +
                                            TranslateUtil.Translate("pelveriocoinsweresuccessfullyaddedtoyouraccount", TranslateUtil.TextStyleName.Regular, replacers);
                break;
            case PopupName.PaypalPopupBlocked:
                PopupTemplateMiddleButtonText.text = TranslateUtil.Translate("ok", TranslateUtil.TextStyleName.Regular);
                PopupTemplateLeftButton.gameObject.SetActive(false);
                PopupTemplateRightButton.gameObject.SetActive(false);
                PopupTemplateMiddleButton.gameObject.SetActive(true);
                PopupTemplateMiddleButton.onClick.AddListener(HideLatestPopup);
                PopupTemplateTitle.text = TranslateUtil.Translate("popupblocker", TranslateUtil.TextStyleName.Regular);
                PopupTemplateContent.text = TranslateUtil.Translate("yourbrowserispreventingpopup", TranslateUtil.TextStyleName.Regular);
                break;
            case PopupName.PaypalPurchaseCancelled:
                PopupTemplateMiddleButtonText.text = TranslateUtil.Translate("ok", TranslateUtil.TextStyleName.Regular);
                PopupTemplateLeftButton.gameObject.SetActive(false);
                PopupTemplateRightButton.gameObject.SetActive(false);
                PopupTemplateMiddleButton.gameObject.SetActive(true);
                PopupTemplateMiddleButton.onClick.AddListener(HideLatestPopup);
                PopupTemplateTitle.text = TranslateUtil.Translate("purchasecanceled", TranslateUtil.TextStyleName.Regular);
                PopupTemplateContent.text = TranslateUtil.Translate("yourequestedtocancelthepaymentprocess", TranslateUtil.TextStyleName.Regular);
                break;
            case PopupName.PaypalPurchaseFailed:
                PopupTemplateMiddleButtonText.text = TranslateUtil.Translate("ok", TranslateUtil.TextStyleName.Regular);
                PopupTemplateLeftButton.gameObject.SetActive(false);
                PopupTemplateRightButton.gameObject.SetActive(false);
                PopupTemplateMiddleButton.gameObject.SetActive(true);
                PopupTemplateMiddleButton.onClick.AddListener(HideLatestPopup);
                PopupTemplateTitle.text = TranslateUtil.Translate("purchasefailed", TranslateUtil.TextStyleName.Regular);
                PopupTemplateContent.text = TranslateUtil.Translate("sorryanerroroccurredduringthepaymentprocess", TranslateUtil.TextStyleName.Regular);
                break;
            case PopupName.NetworkErrorInGame:
                PopupTemplateMiddleButtonText.text = TranslateUtil.Translate("leavegame", TranslateUtil.TextStyleName.Regular);
                PopupTemplateMiddleButton.onClick.AddListener(delegate { EOfflineConfirmed.Invoke(); }) ;
                PopupTemplateLeftButton.gameObject.SetActive(false);
                PopupTemplateRightButton.gameObject.SetActive(false);
                PopupTemplateMiddleButton.gameObject.SetActive(true);
                PopupTemplateTitle.text = TranslateUtil.Translate("nointernet", TranslateUtil.TextStyleName.Regular);
                PopupTemplateContent.text = TranslateUtil.Translate("nointernetconnectionavailable", TranslateUtil.TextStyleName.Regular);
                break;
            case PopupName.NetworkErrorInMenu:
                PopupTemplateMiddleButtonText.text = TranslateUtil.Translate("ok", TranslateUtil.TextStyleName.Regular);
                PopupTemplateMiddleButton.onClick.AddListener(delegate { EOfflineConfirmed.Invoke(); });
                PopupTemplateLeftButton.gameObject.SetActive(false);
                PopupTemplateRightButton.gameObject.SetActive(false);
                PopupTemplateMiddleButton.gameObject.SetActive(true);
                PopupTemplateTitle.text = TranslateUtil.Translate("nointernet", TranslateUtil.TextStyleName.Regular);
                PopupTemplateContent.text = TranslateUtil.Translate("nointernetconnectionavailable", TranslateUtil.TextStyleName.Regular, null, null, " ") +
                                            TranslateUtil.Translate("ifyouwishtoplayofflinepleaseselectsingleplay", TranslateUtil.TextStyleName.Regular);
                break;


            case PopupName.YouNeedMoreCoins:
                // UnityEvent runs listeners in the order they were added. HideLatestPopup is added
                // before confirmButtonAction, so the popup is already closed when the action runs.
                PopupTemplateLeftButton.onClick.AddListener(HideLatestPopup);
                PopupTemplateLeftButton.gameObject.SetActive(true);
                PopupTemplateLeftButtonText.text = TranslateUtil.Translate("buynow", TranslateUtil.TextStyleName.Regular);
                PopupTemplateLeftButton.onClick.AddListener(confirmButtonAction);
                PopupTemplateRightButton.gameObject.SetActive(true);
                PopupTemplateRightButtonText.text = TranslateUtil.Translate("backtomenu", TranslateUtil.TextStyleName.Regular);
                PopupTemplateRightButton.onClick.AddListener(HideLatestPopup);
                PopupTemplateMiddleButton.gameObject.SetActive(false);
                PopupTemplateTitle.text = TranslateUtil.Translate("youneedmorecoinstitle", TranslateUtil.TextStyleName.Regular);
                PopupTemplateContent.text = TranslateUtil.Translate("youneedmorecoinstext", TranslateUtil.TextStyleName.Regular, replacers);
                break;
            case PopupName.PurchaseFailedContactSupport:
                PopupTemplateLeftButton.onClick.AddListener(HideLatestPopup);
                PopupTemplateLeftButton.gameObject.SetActive(true);
                PopupTemplateLeftButtonText.text = TranslateUtil.Translate("support", TranslateUtil.TextStyleName.Regular);
                PopupTemplateLeftButton.onClick.AddListener(confirmButtonAction);
                PopupTemplateRightButton.gameObject.SetActive(true);
                PopupTemplateRightButtonText.text = TranslateUtil.Translate("backtomenu", TranslateUtil.TextStyleName.Regular);
                PopupTemplateRightButton.onClick.AddListener(HideLatestPopup);
                PopupTemplateMiddleButton.gameObject.SetActive(false);
                PopupTemplateTitle.text = "Purchase failed!";
                PopupTemplateContent.text = "Something went wrong with the purchase.\nPlease contact support.";
                break;
            // No button is shown, so this stays open until other code hides it by name or as the
            // latest popup.
            case PopupName.Purchasing:
                PopupTemplateLeftButton.gameObject.SetActive(false);
                PopupTemplateRightButton.gameObject.SetActive(false);
                PopupTemplateMiddleButton.gameObject.SetActive(false);
                PopupTemplateTitle.text = TranslateUtil.Translate("purchasing", TranslateUtil.TextStyleName.Regular);
                PopupTemplateContent.text = TranslateUtil.Translate("processingpurchase", TranslateUtil.TextStyleName.Regular);
                break;
            case PopupName.LogoutPrompt:
                PopupTemplateLeftButton.onClick.AddListener(HideLatestPopup);
                PopupTemplateLeftButton.gameObject.SetActive(true);
                PopupTemplateLeftButtonText.text = TranslateUtil.Translate("yes", TranslateUtil.TextStyleName.Regular);
                PopupTemplateLeftButton.onClick.AddListener(confirmButtonAction);
                PopupTemplateRightButton.gameObject.SetActive(true);
                PopupTemplateRightButtonText.text = TranslateUtil.Translate("no", TranslateUtil.TextStyleName.Regular);
                PopupTemplateRightButton.onClick.AddListener(HideLatestPopup);
                PopupTemplateMiddleButton.gameObject.SetActive(false);
                PopupTemplateTitle.text = TranslateUtil.Translate("logout", TranslateUtil.TextStyleName.Regular);
                PopupTemplateContent.text = TranslateUtil.Translate("areyousure", TranslateUtil.TextStyleName.Regular);
                break;
            case PopupName.LeaveGameBeforeParticipationFee:
                LeaveGameYesButton.onClick.RemoveAllListeners();
                // The delegate invokes confirmButtonAction on click, so the caller must supply one
                // here. It runs before HideLatestPopup.
                LeaveGameYesButton.onClick.AddListener(delegate { confirmButtonAction.Invoke(); });
                LeaveGameYesButton.onClick.AddListener(HideLatestPopup);
                LeaveGamePopupContentText.text = TranslateUtil.Translate("areyousureyouwanttoleavethisgame", TranslateUtil.TextStyleName.Regular);
                break;
            case PopupName.LeaveGameAfterParticipationFee:
                LeaveGameYesButton.onClick.RemoveAllListeners();
                LeaveGameYesButton.onClick.AddListener(delegate { confirmButtonAction.Invoke(); });
                LeaveGameYesButton.onClick.AddListener(HideLatestPopup);
                LeaveGamePopupContentText.text = TranslateUtil.Translate("ifyouleavenowyouwillloseyourparticipationfee", TranslateUtil.TextStyleName.Regular) + ". " +
                                                 TranslateUtil.Translate("areyousureyouwanttoleavethisgame", TranslateUtil.TextStyleName.Regular);
                break;
            case PopupName.LevelUp:
                // The level label is taken from replacers[0] as is.
                LevelUpText.text = replacers[0];
                // The reward is grouped with commas; for example, 1500 becomes "1,500".
                YouEarnedBonusCoinsText.text = TranslateUtil.Translate("youearned0bonuscoins", TranslateUtil.TextStyleName.Regular,
                    new string[] { GameSettings.Instance.LevelUpReward.ToString("#,###") });
                // Rebound on every showing. A click first hides LevelUp, then CloseLevelUpPopup
                // raises ELevelUpPopupClosed.
                LevelUpButton.onClick.RemoveAllListeners();
                LevelUpButton.onClick.AddListener(delegate { HidePopup(PopupName.LevelUp); });
                LevelUpButton.onClick.AddListener(CloseLevelUpPopup);
                SoundMaster.PlaySound(SoundMaster.SoundName.LevelUp);
                break;
            case PopupName.SignUpBonus:
                // Placing the coin and activating the popup in the loop below are both scheduled 3
                // seconds ahead, so they fire together.
                delay = 3.0f;
                LeanTween.delayedCall(delay, delegate { StartCoroutine(SetCoinImagePosition()); });
                break;
            case PopupName.GameAlreadyStarted:
                PopupTemplateMiddleButtonText.text = TranslateUtil.Translate("ok", TranslateUtil.TextStyleName.Regular);
                PopupTemplateLeftButton.gameObject.SetActive(false);
                PopupTemplateRightButton.gameObject.SetActive(false);
                PopupTemplateMiddleButton.gameObject.SetActive(true);
                PopupTemplateMiddleButton.onClick.AddListener(HideLatestPopup);
                PopupTemplateTitle.text = TranslateUtil.Translate("tryagain", TranslateUtil.TextStyleName.Title);
                PopupTemplateContent.text = TranslateUtil.Translate("gamealreadyinprogress", TranslateUtil.TextStyleName.Regular, null, null, "\n") + TranslateUtil.Translate("pleasetryagain", TranslateUtil.TextStyleName.Regular);
                break;
            case PopupName.OfflinePopup:
                // Disappears on its own after 5 seconds, through HidePopup.
                LeanTween.delayedCall(5, delegate { HidePopup(popupName); });
                break;
            case PopupName.QuitGame:
                PopupTemplateLeftButton.onClick.AddListener(HideLatestPopup);
                PopupTemplateLeftButton.gameObject.SetActive(true);
                PopupTemplateLeftButtonText.text = TranslateUtil.Translate("yes", TranslateUtil.TextStyleName.Regular);
                PopupTemplateLeftButton.onClick.AddListener(confirmButtonAction);
                PopupTemplateRightButton.gameObject.SetActive(true);
                PopupTemplateRightButtonText.text = TranslateUtil.Translate("no", TranslateUtil.TextStyleName.Regular);
                PopupTemplateRightButton.onClick.AddListener(HideLatestPopup);
                PopupTemplateMiddleButton.gameObject.SetActive(false);
                PopupTemplateTitle.text = TranslateUtil.Translate("quitgame", TranslateUtil.TextStyleName.Title);
                PopupTemplateContent.text = TranslateUtil.Translate("areyousure", TranslateUtil.TextStyleName.Regular);
                break;
        }

        // Turns on every table entry with this name, not just the first. Names without a case
        // above only get activated here.
        for (int i = 0; i < Popups.Length; i++)
        {
            if (Popups[i].PopupNameRef == popupName)
            {
                if (delay <= 0)
                {
                    Popups[i].GameObjectRef.SetActive(true);

                    // A popup that is already open is moved to the end so it becomes the latest.
                    // For example, with [A, B] open, showing A gives [B, A].
                    if (!_openPopups.Contains(Popups[i]))
                    {
                        _openPopups.Add(Popups[i]);
                    }
                    else
                    {
                        _openPopups.Remove(Popups[i]);
                        _openPopups.Add(Popups[i]);
                    }
                }
                else
                {
                    // Copied to a local so the delayed callback keeps this entry. Capturing i
                    // instead would read its value after the loop has ended.
                    PopupNameGameObject popup = Popups[i];
                    LeanTween.delayedCall(delay, delegate
                    {
                        popup.GameObjectRef.SetActive(true);

                        if (!_openPopups.Contains(popup))
                        {
                            _openPopups.Add(popup);
                        }
                        else
                        {
                            _openPopups.Remove(popup);
                            _openPopups.Add(popup);
                        }
                    });
                }
            }
        }
    }
    
    /// <summary>
    /// Called only from Init: it switches off every table object and empties the open list.
    /// </summary>
    private void HideAllPopups()
    {
        for (int i = 0; i < Popups.Length; i++)
        {
            Popups[i].GameObjectRef.SetActive(false);
        }

        _openPopups.Clear();
    }

    /// <summary>
    /// This hides open entries with the given name. It does nothing if none are open. It walks
    /// backwards because RemoveAt shifts the following entries down.
    /// </summary>
    public void HidePopup(PopupName popupName)
    {
        for (int i = _openPopups.Count - 1; i >= 0; i--)
        {
            if (_openPopups[i].PopupNameRef == popupName)
            {
                _openPopups[i].GameObjectRef.SetActive(false);
                _openPopups.RemoveAt(i);
            }
        }
    }

    /// <summary>
    /// Treats the open list as a stack: it closes and removes its last entry, and does nothing when
    /// the list is empty.
    /// </summary>
    public void HideLatestPopup()
    {
        if (_openPopups.Count > 0)
        {
            _openPopups[_openPopups.Count - 1].GameObjectRef.SetActive(false);
            _openPopups.RemoveAt(_openPopups.Count - 1);
        }
    }

    /// <summary>
    /// Hides the newest popup before raising EGotoStoreClicked, so handlers run with that popup
    /// already closed.
    /// </summary>
    public void GotoStore()
    {
        HideLatestPopup();

        EGotoStoreClicked();
    }

    /// <summary>
    /// Runs 3 seconds after SignUpBonus is requested. Waiting one frame lets the bonus text be laid
    /// out before its character positions are read.
    /// </summary>
    private IEnumerator SetCoinImagePosition()
    {
        yield return null;

        SignUpBonusCoinImage.gameObject.SetActive(true);

        // The coin goes at the first character of "[ci]". That character's position in the cached
        // layout is divided by the canvas scale factor to turn pixels into anchored units; for
        // example, x 240 at scale 2 gives 120.
        int index = SignUpBonusTextComponent.text.IndexOf("[ci]");
        SignUpBonusCoinImage.rectTransform.anchoredPosition = SignUpBonusTextComponent.cachedTextGenerator.characters[index].cursorPos / SignUpBonusParentCanvas.scaleFactor;

        SoundMaster.PlaySound(SoundMaster.SoundName.InitialBonus);
    }

    /// <summary>
    /// This is the second listener on LevelUpButton. It clears both listeners after raising the
    /// event, so the next LevelUp starts with fresh bindings.
    /// </summary>
    private void CloseLevelUpPopup()
    {
        ELevelUpPopupClosed();
        LevelUpButton.onClick.RemoveAllListeners();
    }

    /// <summary>
    /// Closes the guest sign-up popup, then requests a Facebook login with a new LoginData and logs
    /// the navigation.
    /// </summary>
    public void FacebookLoginFromGuestPopup()
    {
        HidePopup(PopupName.GuestSignUp);
        LoginData login = new LoginData();
        login.LoginType = LoginData.LoginTypes.Facebook;
        ELoginFacebookRequested(login);
        AnalyticsMaster.SendUINavigationEvent(AnalyticsMaster.UINavigationEventType.FacebookLoginGuestPopup);
    }

    /// <summary>
    /// This is the email counterpart: it hides the guest popup, raises ELoginEmailRequested and
    /// logs the navigation.
    /// </summary>
    public void EmailLoginFromGuestPopup()
    {
        HidePopup(PopupName.GuestSignUp);
        ELoginEmailRequested();
        AnalyticsMaster.SendUINavigationEvent(AnalyticsMaster.UINavigationEventType.EmailLoginGuestPopup);
    }
}
