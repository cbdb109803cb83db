/*
 * Lets the player pick a profile picture from preset male or female avatars or their Facebook
 * picture, and edit their name. Init loads the preset images, and UpdatePlayerData records which
 * container matches the player's saved image URL. OnEnable then moves the ChosenAvatar highlight
 * frame onto that container. Clicks update _chosenURL, and ApplyButton raises EPlayerInfoChanged
 * with the name and URL. Picking the Facebook avatar with no known Facebook URL raises
 * ELoginRequested instead.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using System;

public class AvatarView : MonoBehaviour
{
    public NonHumanPlayerInfoGenerator NonHumanPlayerInfoGeneratorRef;
    public LoginMaster LoginMasterRef;
    public Image ChosenAvatar;
    public Image[] MaleAvatarImages;
    public Image[] FemaleAvatarImages;
    public Image FacebookAvatarImage;
    public Image FacebookAvatarContainer;
    public InputField UsernameInput;

    /// <summary>
    /// SetParent keeps world position by default and rescales the child to compensate, so the scale
    /// is reset to 1 after each reparent.
    /// </summary>
    private Vector3 _normalScale = new Vector3(1, 1, 1);
    private string _chosenURL;
    /// <summary>
    /// The image the highlight attaches to on the next OnEnable; null hides the highlight.
    /// </summary>
    private Image _chosenContainer;
    /// <summary>
    /// Null unless logged in through Facebook; it decides whether the Facebook avatar selects or
    /// requests a login.
    /// </summary>
    private string _facebookImageURL;

    public Button LogoutButt;

    public delegate void PlayerInfoChangedDel(string fullName, string imageURL);
    public event PlayerInfoChangedDel EPlayerInfoChanged;
    public event Action<LoginData> ELoginRequested;

    public void Init()
    {
        LogoutButt.gameObject.SetActive(!GameSettings.Instance.IsFacebookBuild);

        // Image i is paired with URL i, so each URL list must be at least as long as its image
        // array.
        for (int i = 0; i < MaleAvatarImages.Length; i++)
        {
            ImageURLLoader.LoadImage(NonHumanPlayerInfoGeneratorRef.MaleAvatarURLs[i], MaleAvatarImages[i]);
        }
        for (int i = 0; i < FemaleAvatarImages.Length; i++)
        {
            ImageURLLoader.LoadImage(NonHumanPlayerInfoGeneratorRef.FemaleAvatarURLs[i], FemaleAvatarImages[i]);
        }
    }

    /// <summary>
    /// Reapplies the highlight every time the view is shown, because UpdatePlayerData only records
    /// the container and does not move the frame.
    /// </summary>
    public void OnEnable()
    {
        SetSelectedPosition(_chosenContainer);
    }

    /// <summary>
    /// Reads the clicked object from the EventSystem's current selection, so it only works when
    /// called from a UI click.
    /// </summary>
    public void ChooseAvatar(string url)
    {
        Transform clickedObject = EventSystem.current.currentSelectedGameObject.transform;
        _chosenURL = url;
        SetSelectedPosition(clickedObject.gameObject.GetComponent<Image>());
    }

    public void ChooseFacebookAvatar()
    {
        if (_facebookImageURL != null)
        {
            ChooseAvatar(_facebookImageURL);
            // Overrides the container SetSelectedPosition just stored, so the next OnEnable places
            // the frame on the Facebook container.
            _chosenContainer = FacebookAvatarContainer;
        }
        else
        {
            LoginData data = new LoginData();
            data.LoginType = LoginData.LoginTypes.Facebook;
            // With no Facebook picture known yet, asks subscribers to start a Facebook login
            // instead of selecting anything.
            ELoginRequested(data);
        }

        AnalyticsMaster.SendUINavigationEvent(AnalyticsMaster.UINavigationEventType.FacebookLoginAvatar);
    }

    /// <summary>
    /// Puts the frame first among the image's children so it draws behind them. The anchors reach
    /// 2% past each edge with zero offsets, so a 100-unit image gets a 104-unit frame.
    /// </summary>
    void SetSelectedPosition(Image clickedImage)
    {
        if (clickedImage == null)
        {
            ChosenAvatar.gameObject.SetActive(false);
            return;
        }

        _chosenContainer = clickedImage;

        ChosenAvatar.transform.SetParent(clickedImage.transform);
        ChosenAvatar.transform.localScale = _normalScale;
        ChosenAvatar.transform.SetAsFirstSibling();

        ChosenAvatar.rectTransform.anchorMin = new Vector2(-0.02f, -0.02f);
        ChosenAvatar.rectTransform.anchorMax = new Vector2(1.02f, 1.02f);
        ChosenAvatar.rectTransform.offsetMin = Vector2.zero;
        ChosenAvatar.rectTransform.offsetMax = Vector2.zero;

        ChosenAvatar.gameObject.SetActive(true);

    }

    /// <summary>
    /// Matching order is the Facebook picture, then male, then female avatars; no match leaves no
    /// container selected.
    /// </summary>
    internal void UpdatePlayerData(PlayerData player, bool isFacebookLogin)
    {
        UsernameInput.text = player.FullName;
        _chosenURL = player.ImageUrl;

        if (isFacebookLogin)
        {
            ImageURLLoader.LoadImage(player.FacebookImageURL, FacebookAvatarImage);
            _facebookImageURL = player.FacebookImageURL;

            if(player.ImageUrl == player.FacebookImageURL)
            {
                _chosenContainer = FacebookAvatarContainer;
                return;
            }
        }
        else
        {
            // When not logged in through Facebook, the slot shows the image stored under
            // FACEBOOK_IMAGE_KEY.
            ImageURLLoader.LoadImage(ImageURLLoader.FACEBOOK_IMAGE_KEY,FacebookAvatarImage);
            _facebookImageURL = null;
        }

        if (player.ImageUrl == null)
        {
            _chosenContainer = null;
            return;
        }

        for (int i = 0; i < MaleAvatarImages.Length; i++)
        {
            if (player.ImageUrl == NonHumanPlayerInfoGeneratorRef.MaleAvatarURLs[i])
            {
                // The highlight goes on the parent's Image, which is the container around the
                // avatar, not the avatar itself.
                _chosenContainer = MaleAvatarImages[i].transform.parent.GetComponent<Image>();
                return;
            }
        }
        for (int i = 0; i < FemaleAvatarImages.Length; i++)
        {
            if (player.ImageUrl == NonHumanPlayerInfoGeneratorRef.FemaleAvatarURLs[i])
            {
                _chosenContainer = FemaleAvatarImages[i].transform.parent.GetComponent<Image>();
                return;
            }
        }
        _chosenContainer = null;
    }

    public void LogoutButton()
    {
        // Logout runs only after the player confirms the prompt.
        PopupView.Instance.ShowPopup(PopupView.PopupName.LogoutPrompt, () => 
        {
            LoginMasterRef.Logout();
        }, null);
    }

    public void ApplyButton()
    {
        // Sends the current text and _chosenURL, which may be null if nothing was chosen.
        EPlayerInfoChanged(UsernameInput.text, _chosenURL);

        Debug.Log("_chosenURL = " + _chosenURL);
        Debug.Log("UsernameInput.text = " + UsernameInput.text);
    }
}
