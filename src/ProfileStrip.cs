/*
 * Shows the player's name, avatar, coins, XP and level in two parallel widget sets, one online and
 * one offline, and writes every value to both. The OfflineMode setter only swaps which buttons are
 * visible, and the coin and shop buttons also need coin support in GameSettings.
 * PlayAddedAnimations counts coins and XP up to their current totals over 1.5 s by driving the
 * same property setters. PlayMenuAnimation fades its objects in and drops them into place after
 * the menu's earlier items, and the avatar, cart and coin clicks raise events for the menu to
 * handle.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.UI;

public class ProfileStrip : BaseView
{
    public Text NameText;
    public Text OfflineNameText;
    public Text XPText;
    public Text OfflineXPText;
    public Text LevelText;
    public Text OfflineLevelText;
    public Text CoinsText;
    public Text OfflineCoinsText;
    public Image AvatarImage;
    public Image ProgressBar;
    public Image OfflineProgressBar;
    public Button PlayerNameAndImageButton;
    public Button OfflinePlayerNameAndImageButton;
    public Button CoinsButton;
    public Button OfflineCoinsButton;
    public Button ShopButton;
    public Button OfflineShopButton;

    public CanvasGroup[] FadeInObjects;
    public RectTransform[] FlyFromTopObjects;

    public event MenuView.DMenuEvent EAvatarClicked;
    public event MenuView.DMenuEvent EShopClicked;

    private int _goldCoins;
    private int _xp;
    /// <summary>
    /// A scratch vector that the XP setter reuses for both anchorMax and offsetMax.
    /// </summary>
    private Vector2 _tempVector2 = new Vector2();

    /// <summary>
    /// This property is write-only. Setting it to true shows the offline set.
    /// </summary>
    internal bool OfflineMode
    {
        set
        {
            SetOnlineButtons(!value);
        }
    }

    public void Init()
    {
        // Applies only coin support; the choice between online and offline is made when
        // OfflineMode is set.
        ShopButton.gameObject.SetActive(GameSettings.Instance.ImplementsCoins);
        CoinsButton.gameObject.SetActive(GameSettings.Instance.ImplementsCoins);
    }

	internal void UpdatePlayerData(PlayerData player)
	{
        NameText.text = player.FullName;
        OfflineNameText.text = player.FullName;
        // Goes through the setters, so the texts and progress bars update along with the stored
        // values.
        GoldCoinsVal = player.GoldCoins;
        XPVal = player.XP;
        ImageURLLoader.LoadImage(player.ImageUrl, AvatarImage);
    }

    public int GoldCoinsVal
    {
        get
        {
            return _goldCoins;
        }
        set
        {
            // With "#,##0", zero shows as 0 and thousands are grouped, so 12345 becomes 12,345 in
            // an English culture.
            CoinsText.text = value.ToString("#,##0");
            OfflineCoinsText.text = value.ToString("#,##0");
            _goldCoins = value;
        }
    }

    public int XPVal
    {
        get
        {
            return _xp;
        }
        set
        {
            // The level arrives as a fractional number: the integer part is the level shown, and
            // the fraction is the progress toward the next level.
            float currentLevelDetailed = XPToLevelConverter.GetLevelFromXP(value);
            float fract = currentLevelDetailed - Mathf.Floor(currentLevelDetailed);

            // Unlike the coin format, "#,###" renders a value of 0 as an empty string.
            XPText.text = value.ToString("#,###");
            OfflineXPText.text = value.ToString("#,###");

            LevelText.text = Mathf.FloorToInt(currentLevelDetailed).ToString();
            OfflineLevelText.text = Mathf.FloorToInt(currentLevelDetailed).ToString();

            // The bar's right anchor runs from 15% of the parent width at the start of a level
            // toward 100% near the next level. A fraction of 0.4 gives 0.15 + 0.34 = 0.49.
            _tempVector2.x = .15f + fract * .85f;
            _tempVector2.y = 1;
            ProgressBar.rectTransform.anchorMax = _tempVector2;
            OfflineProgressBar.rectTransform.anchorMax = _tempVector2;

            _tempVector2.x = 0;
            _tempVector2.y = 0;
            // With a zero offset, the bar's right edge sits exactly on the anchor set above.
            ProgressBar.rectTransform.offsetMax = _tempVector2;
            OfflineProgressBar.rectTransform.offsetMax = _tempVector2;

            _xp = value;
        }
    }



    internal void PlayAddedAnimations(int profileXPAddition, int profileCoinsAddition)
    {
        // The current values are the end points, and the start points come from subtracting the
        // additions, so the stored data must already include them. For example, 500 coins with an
        // addition of 100 counts from 400 to 500.
        int goldEnd = GoldCoinsVal;
        int xpEnd = XPVal;

        int goldStart = GoldCoinsVal - profileCoinsAddition;
        int xpStart = XPVal - profileXPAddition;

        LeanTween.value(this.gameObject, (float x)=>
        {
            // Each step is floored, and at x = 1 the values land exactly on the totals.
            GoldCoinsVal = Mathf.FloorToInt(goldStart + (goldEnd - goldStart) * x);
            XPVal = Mathf.FloorToInt(xpStart + (xpEnd - xpStart) * x);

        }, 0, 1, 1.5f);
    }

	public void AvatarClicked()
	{
		EAvatarClicked();
	}

    public void ShopCartClicked()
    {
        EShopClicked();
        AnalyticsMaster.SendUINavigationEvent(AnalyticsMaster.UINavigationEventType.ShopCart);
    }

    public void MoneyClicked()
    {
        EShopClicked();
        AnalyticsMaster.SendUINavigationEvent(AnalyticsMaster.UINavigationEventType.ShopMoney);
    }

	internal void PlayMenuAnimation(float duration)
	{
        for (int i = 0; i < FadeInObjects.Length; i++)
        {
            FadeInObjects[i].alpha = 0;
        }
        StartCoroutine(PlayMenuAnimationCoroutine(duration));
	}

    private void CreateFadeTween(CanvasGroup toFade, float duration, float delay)
    {
        LeanTween.value(this.gameObject, x =>
        {
            toFade.alpha = x;
        }, 0, 1, duration).setDelay(delay);
    }

    private LTDescr CreateFlyTween(RectTransform toFly, Vector2 fromPosition, Vector2 toPosition, float duration, float delay)
    {
        return LeanTween.value(this.gameObject, x =>
        {
            toFly.anchoredPosition = x;
        }, fromPosition, toPosition, duration).setDelay(delay);
    }

    private IEnumerator PlayMenuAnimationCoroutine(float duration)
    {
        yield return null;

        // Every object here waits 0.7 s, so the strip arrives together with the menu's later
        // items; fades add another 0.1 s.
        float[] delayList = { 
                0.7f, 0.7f, 0.7f, 0.7f, 0.7f, 0.7f
                };

        for (int i = 0; i < FadeInObjects.Length; i++)
        {
            CreateFadeTween(FadeInObjects[i], duration, delayList[i] + .1f);
        }
        
        for (int i = 0; i < FlyFromTopObjects.Length; i++)
        {
            int tmpi = i; // to create local variable inside closure
            Vector2 p = FlyFromTopObjects[tmpi].anchoredPosition;
            Vector2 fromPosition = new Vector2(p.x, p.y + 150);
            // Each top object starts 150 units above its position and is moved there only when its
            // tween starts.
            var tween = CreateFlyTween(FlyFromTopObjects[tmpi], fromPosition, p, duration, delayList[tmpi]);

            tween.setOnStart(()=>FlyFromTopObjects[tmpi].anchoredPosition = fromPosition);
        }
		
	}

    /// <summary>
    /// A value of true shows the online widgets, and false shows the offline ones.
    /// </summary>
    private void SetOnlineButtons(bool value)
    {
        PlayerNameAndImageButton.gameObject.SetActive(value);
        OfflinePlayerNameAndImageButton.gameObject.SetActive(!value);
        
        CoinsButton.gameObject.SetActive(GameSettings.Instance.ImplementsCoins && value);
        OfflineCoinsButton.gameObject.SetActive(GameSettings.Instance.ImplementsCoins && !value);
        
        ShopButton.gameObject.SetActive(GameSettings.Instance.ImplementsCoins && value);
        OfflineShopButton.gameObject.SetActive(GameSettings.Instance.ImplementsCoins && !value);
    }
}
