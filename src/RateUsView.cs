/*
 * Drives a five-star rating widget: on enable it animates the stars filling from none to five,
 * with each new rating playing its sound, until the animation ends or a star is chosen.
 * ChooseRating, HoverHandler and MouseExit share _rating and _clicked to decide which stars stay
 * lit; index 0 means one star and -1 means none. RateButton turns the zero-based rating into a
 * count of one to five, reports it, and then opens a store page for four or five stars or a
 * feedback page otherwise.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

public class RateUsView : MonoBehaviour
{
    private bool _clicked;
    private bool _rateButtClicked;
    private int _rating = -1;
    private LTDescr _animationTween;
    public string SupportEmail;
    public Button[] RateUsButtons;

    /// <summary>
    /// Only a changed value plays its star sound, so the fill animation's repeated frames play each
    /// sound once.
    /// </summary>
    private int Rating
    {
        get { return _rating; }
        set
        {
            if (_rating == value) return;
            _rating = value;
            PlayRateSound(_rating);
        }
    }

    private void OnEnable()
    {
        _clicked = false;
        // Clears every star and cancels any fill tween left from an earlier enable before a new
        // one starts.
        ChooseRating(-1);
        FillAnimation();
    }

    private void FillAnimation()
    {
        float animTime = 1f;
        // Tweens from -1 to 4 over one second, and flooring lights stars one at a time; for
        // example, x = 2.7 lights three.
        _animationTween = LeanTween.value(gameObject, x =>
        {
            HoverHandler(Mathf.FloorToInt(x));
            Rating = Mathf.FloorToInt(x);
        }, -1, 4, animTime)
            .setOnComplete(() =>
            {
                // ChooseRating also cancels the tween, so a click ends the fill early; otherwise
                // the fill settles on five stars.
                ChooseRating(4);
            });
    }

    public void HoverHandler(int index)
    {
        SetAllEmpty();

        // Lights buttons 0 through index inclusive, so -1 lights none; index must stay below
        // RateUsButtons.Length.
        for (int i = 0; i <= index; i++)
        {
            RateUsButtons[i].transform.GetChild(0).gameObject.SetActive(true);
        }
    }

    private void SetAllEmpty()
    {
        for (int i = 0; i < RateUsButtons.Length; i++)
        {
            RateUsButtons[i].transform.GetChild(0).gameObject.SetActive(false);
        }
    }

    public void MouseExit()
    {
        if (!_clicked)
            SetAllEmpty();
        else
            HoverHandler(_rating);
    }

    public void ChooseRating(int index)
    {
        Rating = index;
        HoverHandler(index);
        _clicked = true;

        if (_animationTween != null)
            LeanTween.cancel(_animationTween.id);
    }

    private void PlayRateSound(int index)
    {
        switch (index)
        {
            case 0:
                SoundMaster.PlaySound(SoundMaster.SoundName.RateOneStars, false);
                break;
            case 1:
                SoundMaster.PlaySound(SoundMaster.SoundName.RateTwoStars, false);
                break;
            case 2:
                SoundMaster.PlaySound(SoundMaster.SoundName.RateThreeStars, false);
                break;
            case 3:
                SoundMaster.PlaySound(SoundMaster.SoundName.RateFourStars, false);
                break;
            case 4:
                SoundMaster.PlaySound(SoundMaster.SoundName.RateFiveStars, false);
                break;
            default:
                break;
        }
    }

    public DatabaseMaster DatabaseMasterRef;
    public LocalStorage LocalStorageRef;

    private string GetRateBody(int rating)
    {
        var supportInfo = SupportData.GetSupportData(
            GameSettings.Instance.GamePlatform.ToString(),
            GameSettings.Instance.IsFacebookBuild,
            DatabaseMasterRef.Player.FullName,
            DatabaseMasterRef.Player.DatabaseID,
            LocalStorageRef.SavedLoginData == null ? "not logged in" : LocalStorageRef.SavedLoginData.LoginType.ToString(),
            string.Format("User rated: {0} {1}", rating, rating == 1 ? "star" : "stars"));

        supportInfo.ExtraData = string.Format("User rated: {0} {1}", rating, rating == 1 ? "star" : "stars");

        // Escaped so the text can sit inside a URL query string.
        return Uri.EscapeDataString(supportInfo.ToString());
    }

    public void RateButtPointerEnter()
    {
    }

    public void RateButtPointerExit()
    {
    }

    public void RateButtPointerDown()
    {
    }

    public void RateButtPointerUp()
    {
    }

    public void RateButton()
    {
        // Rating is zero-based, so no choice (-1) gives 0 and returns below, while the third star
        // (2) gives 3.
        int rating = Rating + 1;
        Debug.Log(rating);
        AnalyticsMaster.SendRateEvent(rating);
        var data = GetRateBody(rating);

        if (rating <= 0) return;

        // Four or five stars open this bundle's store page, and the build flag picks the URL
        // scheme.
        if (rating >= 4)
        {
            if (GameSettings.Instance.IsAmazonBuild)
            {
                Application.OpenURL(string.Format("amzn://apps/android?p={0}", Application.bundleIdentifier));
            }
            else
            {
                Application.OpenURL(string.Format("market://details?id={0}", Application.bundleIdentifier));
            }
        }
        else
        {
            // Lower ratings send the escaped support data and the rating as query parameters.
            Application.OpenURL(string.Format("http://lorsatra-apps.com/rateus/?{0}&r={1}", data, rating.ToString()));
        }
    }
}
