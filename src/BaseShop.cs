/*
 * Abstract base for store back ends. BuyOneProduct remembers the product and shows the Purchasing
 * popup. A subclass then reports the outcome through one of the protected result methods, and each
 * of them hides that popup and raises the matching event. A successful purchase is also logged
 * through DatabaseMasterRef, with the player's gold before and after. ShopMasterRef and
 * DatabaseMasterRef must be assigned before a purchase completes.
 */
using UnityEngine;

public abstract class BaseShop : MonoBehaviour 
{
	internal ShopMaster ShopMasterRef;//DI
	internal DatabaseMaster DatabaseMasterRef;//DI
	public delegate void DPurchaseSucceeded (int addedGoldCoins);
	public event DPurchaseSucceeded EPurchaseSucceeded;
	public event System.Action<string, string> EPurchaseFailed;
	public event System.Action<string> EPurchaseCancelled;
	public abstract void Initialize (System.Collections.Generic.List<ProductDesc> products);
	/// <summary>
	/// Set by BuyOneProduct and read by PurchaseSucceeded, so an override of BuyOneProduct has to
	/// call the base version first.
	/// </summary>
	private ProductDesc _currentProduct;

	public virtual void BuyOneProduct(ProductDesc product)
	{
		_currentProduct = product;
		PopupView.Instance.ShowPopup(PopupView.PopupName.Purchasing, null, null);
	}

	protected void PurchaseSucceeded(int goldValue)
	{
		PopupView.Instance.HidePopup(PopupView.PopupName.Purchasing);
		// The cost and currency are joined with no separator, so a cost of 5 in USD is logged as
		// "5USD". The new balance is not read back from the player but computed here: 100 coins
		// plus a goldValue of 500 logs 100 and 600.
		DatabaseMasterRef.SaveShopEvent(_currentProduct.ProductID, _currentProduct.Cost.ToString() + _currentProduct.Currency, 0,
			DatabaseMasterRef.Player.GoldCoins, DatabaseMasterRef.Player.GoldCoins + goldValue, 
			SystemInfo.deviceModel, null, Application.version, ShopMasterRef.ShopName);

		EPurchaseSucceeded(goldValue);
	}

	protected void PurchaseFailed(string reason, string productID)
	{
		PopupView.Instance.HidePopup(PopupView.PopupName.Purchasing);
		EPurchaseFailed(reason, productID);
	}

	protected void PurchaseCancelled(string productID)
	{
		PopupView.Instance.HidePopup(PopupView.PopupName.Purchasing);
		EPurchaseCancelled(productID);
	}
}
