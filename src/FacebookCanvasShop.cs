/*
 * Handles purchases through the Facebook canvas. BuyOneProduct starts FB.Canvas.Pay with an item
 * page URL built from the product's coin value. The callback parses the raw JSON result and passes
 * the outcome to the base class as success, cancellation or failure.
 */
using Facebook.Unity;
using System.Collections.Generic;
using UnityEngine;

public class FacebookCanvasShop : BaseShop
{
	private ProductDesc _currentProduct;
	const string FACEBOOK_PRODUCTS_BASE_URL = "http://shop.example/web/products/";

	public override void Initialize (List<ProductDesc> products)
	{
		//Do nothing
	}

	public override void BuyOneProduct(ProductDesc product)
	{
		base.BuyOneProduct(product);
		// The callback uses this class's own copy of the product, while the base call above stores
		// the copy that PurchaseSucceeded logs.
		_currentProduct = product;
		// With a CoinValue of 500 the item URL ends in "Coins500.html", and the quantity is 1.
		FB.Canvas.Pay(FACEBOOK_PRODUCTS_BASE_URL + "Coins" + product.CoinValue + ".html", "purchaseitem", 1, null, null, null, null, null, FBProductCallback);
	}

	void FBProductCallback (IPayResult result)
	{
		FBPayResult fresult = JsonUtility.FromJson<FBPayResult>(result.RawResult); 
		// With no error code, only the status "completed" counts as success, crediting the
		// product's coin value; any other status raises no event.
		if (string.IsNullOrEmpty(fresult.error_code))
		{
			if (fresult.status == "completed")
			{
				PurchaseSucceeded(_currentProduct.CoinValue);
			}
		}
		else
		{
			if (fresult.error_code == "1383010") //User Cancelled
			{
				PurchaseCancelled(_currentProduct.ProductID);
			}
			else
			{
				PurchaseFailed(result.Error, _currentProduct.ProductID);
			}
		}
	}

	/// <summary>
	/// Field names match the JSON keys, because JsonUtility fills public fields by name.
	/// </summary>
	class FBPayResult
	{
		public string status;
		public string error_code;
	}

}
