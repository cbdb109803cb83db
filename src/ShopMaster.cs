/*
 * Connects the store UI to a purchase back end. Init subscribes to product data and creates the
 * FacebookCanvasShop component before requesting products, then listens for buy clicks. Arriving
 * product data is indexed by ID and passed to the shop. The shop's result events become popups,
 * and success is re-raised as EPurchaseSuccessful with the coins added.
 */
using System.Collections.Generic;
using UnityEngine;

public class ShopMaster : MonoBehaviour 
{

	public const string DEFAULT_CURRENCY = "USD";
	public DatabaseMaster DatabaseMasterRef;
	public ParseManager ParseManagerRef;
	public GameSettings GameSettingsRef;
	public LoginMaster LoginMasterRef;
	public PopupView PopupViewRef;

	public List<ProductDesc> Products;
	/// <summary>
	/// Rebuilt on each product delivery, and Dictionary.Add throws if two products share a
	/// ProductID.
	/// </summary>
	public Dictionary<string, ProductDesc> ProductsByIDs;
	/// <summary>
	/// Becomes true after the first product list has been indexed.
	/// </summary>
	internal bool initialized = false;
	private BaseShop _shop;
	internal string ShopName;

	public event System.Action<int> EPurchaseSuccessful;

	public void Init()
	{
		ParseManagerRef.EProductDatasReceived += ProductDatasReceived;
		CreateShop();
		RetrieveProductDatas();
		ProductView.EBuyClicked += BuyClickedHandle;
	}

	void BuyClickedHandle (ProductDesc product)
	{
		// For a device-only login, the first buy click shows the guest sign-up popup instead of
		// buying and sets the flag. Once the flag is set, later clicks go to the shop.
		if ((LoginMasterRef.LoginData.LoginType == LoginData.LoginTypes.ThisDeviceOnly) && (!GameSettingsRef.GuestPopupStoreFlag))
		{
			GameSettingsRef.GuestPopupStoreFlag = true;
			PopupViewRef.ShowPopup(PopupView.PopupName.GuestSignUp, null, null);
			AnalyticsMaster.SendPageView(AnalyticsMaster.PageViewType.GuestPopupStore);
		}
		else
		{
			_shop.BuyOneProduct(product);
		}
	}

	void RetrieveProductDatas()
	{
		StartCoroutine(ParseManagerRef.RetrieveProductDatas(false));
	}

	void ProductDatasReceived(List<ProductDesc> products)
	{
		Products = products;
		ProductsByIDs = new Dictionary<string, ProductDesc>();
		for (int i =0;i<Products.Count; i++)
		{
			ProductsByIDs.Add(Products[i].ProductID, Products[i]);
		}
		if (_shop != null)
		{
			_shop.Initialize(Products);
		}
		initialized = true;
	}

	/// <summary>
	/// The shop is given its references and event handlers right after it is created, because
	/// PurchaseSucceeded reads both references when it logs the purchase.
	/// </summary>
	void CreateShop()
	{
		_shop = gameObject.AddComponent<FacebookCanvasShop>();
		ShopName = "FacebookCanvas";
		if (_shop != null)
		{
			_shop.ShopMasterRef = this;
			_shop.DatabaseMasterRef = DatabaseMasterRef;
			_shop.EPurchaseSucceeded += PurchaseSucceededHandle;
			_shop.EPurchaseFailed += PurchaseFailedHandle;
			_shop.EPurchaseCancelled += PurchaseCancelledHandle;
		}
	}

	void PurchaseFailedHandle (string reason, string productID)
	{
		PopupView.Instance.ShowPopup(PopupView.PopupName.PaypalPurchaseFailed, null, null);
		DebugAndTest.AddMessage(reason, DebugAndTest.MessageType.Yellow);
	}

	void PurchaseSucceededHandle (int addedGoldCoins)
	{
		// The "#,###" format groups thousands, as in 12,500 for 12500, and a value of 0 formats as
		// an empty string.
		PopupView.Instance.ShowPopup(PopupView.PopupName.PaypalPurchaseSucceeded, null, new string[] { addedGoldCoins.ToString("#,###") });
		EPurchaseSuccessful(addedGoldCoins);
		SoundMaster.PlaySound(SoundMaster.SoundName.ShopMoney, false);
	}

	void PurchaseCancelledHandle(string productID)
	{
		PopupView.Instance.ShowPopup(PopupView.PopupName.PaypalPurchaseCancelled, null, null);
	}

}
