using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// The shop screen: one ProductView per ShopMaster product, filled with its price, coins and
/// ribbon. Clicks go from ProductView straight to ShopMaster.
/// </summary>
public class ShopView : BaseView
{
    public ShopMaster ShopMasterRef;
    public ProductView ProductViewPrefab;
    public RectTransform ProductsContainer;
    /// <summary>
    /// Coin pictures from the smallest product up; products past the end get the last one.
    /// </summary>
    public Sprite[] CoinSprites;

    private List<ProductView> _productViews = new List<ProductView>();

    /// <summary>
    /// Runs after ShopMaster has its products; calling it again rebuilds the list.
    /// </summary>
    public void Init()
    {
        for (int i = 0; i < _productViews.Count; i++)
        {
            Destroy(_productViews[i].gameObject);
        }
        _productViews.Clear();

        if (ShopMasterRef.Products == null)
        {
            return;
        }

        // Shown from the fewest coins to the most.
        List<ProductDesc> products = new List<ProductDesc>(ShopMasterRef.Products);
        products.Sort(delegate (ProductDesc a, ProductDesc b)
        {
            return a.CoinValue.CompareTo(b.CoinValue);
        });

        for (int i = 0; i < products.Count; i++)
        {
            ProductView newProduct = Instantiate(ProductViewPrefab);
            newProduct.transform.SetParent(ProductsContainer);
            newProduct.transform.localScale = Vector3.one;

            Sprite coinSprite = null;
            if (CoinSprites != null && CoinSprites.Length > 0)
            {
                coinSprite = CoinSprites[System.Math.Min(i, CoinSprites.Length - 1)];
            }

            newProduct.Fill(products[i], coinSprite);
            _productViews.Add(newProduct);
        }
    }
}
