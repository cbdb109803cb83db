/*
 * Fills one store entry's labels, coin image and ribbon from a product description. When its buy
 * button is clicked, it raises a shared static event with that product.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

public class ProductView : MonoBehaviour {
	/// <summary>
	/// The event is static, so one subscription covers every product view.
	/// </summary>
	public static event Action<ProductDesc> EBuyClicked;

	public Text TitleFld;
	public Text CostFld;
	public Text DescriptionFld;
	public Button BuyButton;

	public Image CenterCoinImage;

	public Image FrontRibbon;
	public Text TopText;
	public Text BottomText;
	public Color RedColor;

	private ProductDesc _product;

	public void Fill(ProductDesc product, Sprite sprite = null) {
		_product = product;
		// Cost is shown with two decimal places followed by the currency symbol; for example, 4.99
		// becomes "4.99" plus the symbol.
		CostFld.text = product.Cost.ToString("#.#0") + CurrencyHelper.CurrencySymbol;
		TitleFld.text = product.CoinValue.ToString("#,###");
		DescriptionFld.text = "Get yourself some gold!";
		CenterCoinImage.sprite = sprite;

		// A discount of 0 hides the ribbon, and -1 and -2 select the white "BEST VALUE" and "MOST
		// POPULAR" ribbons. Any other value shows a red bonus ribbon; for example, 20 gives "20%"
		// over "BONUS".
		if (product.Discount == 0) {
			FrontRibbon.gameObject.SetActive (false);
		} else if (product.Discount == -1) {
			FrontRibbon.color = Color.white;
			TopText.color = RedColor;
			BottomText.color = RedColor;
			TopText.text = "BEST";
			BottomText.text = "VALUE";
		} else if (product.Discount == -2) {
			FrontRibbon.color = Color.white;
			TopText.color = RedColor;
			BottomText.color = RedColor;
			TopText.text = "MOST";
			BottomText.text = "POPULAR";
		} else {
			FrontRibbon.color = RedColor;
			TopText.color = Color.white;
			BottomText.color = Color.white;
			TopText.text = string.Format ("{0}%", product.Discount.ToString ());
			BottomText.text = "BONUS";
		}
	}

	public void BuyClicked() {
		// Sends the product stored by the last Fill call.
		EBuyClicked (_product);
	}
}
