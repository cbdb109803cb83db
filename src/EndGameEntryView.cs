/*
 * Fills one row of the end-game results table. Coin support decides which text of each
 * regular/premium pair is shown. The row background is set faint or transparent, and the rank 0
 * row gets gold text, larger text and a coin icon. Both branches set every style, so a reused row
 * never keeps the previous rank's look.
 */
using UnityEngine;
using UnityEngine.UI;

public class EndGameEntryView : MonoBehaviour
{
    public Text RankText;
    public Text PlayerNameText;
    public Text GamePointsEarnedText;
    public Text PremiumGamePointsEarnedText;
    public Text XPPointsEarnedText;
    public Text PremiumXPPointsEarnedText;
    public Text CoinsEarnedText;
    public Image CoinIcon;
    public CanvasGroup EntryCanvasGroup;
    public Color GOLDEN_COLOR;
    public Text[] TextComponentsToColor;
    public Text[] TextComponentsToGrow;


    public void Fill(int rank, string playerName, int gamePointsEarned, int xpPointsEarned, int coinsEarned, bool grayedBackground)
    {
        GamePointsEarnedText.gameObject.SetActive(GameSettings.Instance.ImplementsCoins);
        PremiumGamePointsEarnedText.gameObject.SetActive(!GameSettings.Instance.ImplementsCoins);
        XPPointsEarnedText.gameObject.SetActive(GameSettings.Instance.ImplementsCoins);
        PremiumXPPointsEarnedText.gameObject.SetActive(!GameSettings.Instance.ImplementsCoins);

        // Rank is zero-based but shown one-based, so rank 0 displays "1".
        RankText.text = (rank + 1).ToString();
        PlayerNameText.text = playerName;
        // "#,##0" keeps zero visible: 0 shows "0" and 1234 shows "1,234".
        string gamePoints = gamePointsEarned.ToString("#,##0");
        GamePointsEarnedText.text = gamePoints;
        PremiumGamePointsEarnedText.text = gamePoints;
        string xpPoints = xpPointsEarned.ToString("#,##0");
        XPPointsEarnedText.text = xpPoints;
        PremiumXPPointsEarnedText.text = xpPoints;
        // Coins use "#,###", so zero coins display as an empty string.
        CoinsEarnedText.text = coinsEarned.ToString("#,###");

        if (grayedBackground)
        {
            // White at 20% alpha when grayed; otherwise fully transparent.
            base.gameObject.GetComponent<Image>().color = new Color(1, 1, 1, 0.2f);
        }
        else
        {
            base.gameObject.GetComponent<Image>().color = new Color(1, 1, 1, 0f);
        }

        if(rank == 0)
        {
            for(int i = 0 ; i < TextComponentsToColor.Length ; i++)
            {
                TextComponentsToColor[i].color = GOLDEN_COLOR;
            }
            for(int i = 0 ; i < TextComponentsToGrow.Length ; i++)
            {
                // resizeTextMaxSize caps the best-fit font size: 85 for the winner, 60 for every
                // other row.
                TextComponentsToGrow[i].resizeTextMaxSize = 85;
            }
            CoinIcon.gameObject.SetActive(true);

        }
        else
        {
            for (int i = 0; i < TextComponentsToColor.Length; i++)
            {
                TextComponentsToColor[i].color = Color.white;
            }
            for (int i = 0; i < TextComponentsToGrow.Length; i++)
            {
                TextComponentsToGrow[i].resizeTextMaxSize = 60;
            }
            CoinIcon.gameObject.SetActive(false);
        }
    }
}
