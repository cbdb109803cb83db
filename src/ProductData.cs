/*
 * Maps one row of the Parse class ProductData to typed properties for a purchasable product: its
 * cost, currency, discount, product ID, description and coin value. Each property reads and writes
 * the Parse field named by one of the private constants, and the constructor passes the class name
 * to the base.
 */
using Parse;

[ParseClassName("ProductData")]
public class ProductData : ParseObject
{
    new public const string className = "ProductData";

    [ParseFieldName("Cost")]
    public float Cost
    {
        get { return GetProperty<float>(COST); }
        set { SetProperty<float>(value, COST); }
    }

    [ParseFieldName("Currency")]
    public string Currency
    {
        get { return GetProperty<string>(CURRENCY); }
        set { SetProperty<string>(value, CURRENCY); }
    }

    [ParseFieldName("Discount")]
    public float Discount
    {
        get { return GetProperty<float>(DISCOUNT); }
        set { SetProperty<float>(value, DISCOUNT); }
    }

    [ParseFieldName("ProductID")]
    public string ProductID
    {
        get { return GetProperty<string>(PRODUCT_ID); }
        set { SetProperty<string>(value, PRODUCT_ID); }

    }

    [ParseFieldName("Description")]
    public string Description
    {
        get { return GetProperty<string>(DESCRIPTION); }
        set { SetProperty<string>(value, DESCRIPTION); }
    }

    [ParseFieldName("CoinValue")]
    public int CoinValue
    {
        get { return GetProperty<int>(COIN_VALUE); }
        set { SetProperty<int>(value, COIN_VALUE); }
    }

    // For internal calculations
    internal ProductData Clone()
    {
        // Copies the listed fields into a new ProductData, so setting properties on the clone does
        // not change this object's stored values.
        return new ProductData()
        {
            Cost = this.Cost,
            Currency = this.Currency,
            Discount = this.Discount,
            ProductID = this.ProductID,
            Description = this.Description
        };
    }

    /// <summary>
    /// Parse column names; each one matches the ParseFieldName on its property.
    /// </summary>
    private const string COST = "Cost";
    private const string CURRENCY = "Currency";
    private const string DISCOUNT = "Discount";
    private const string PRODUCT_ID = "ProductID";
    private const string DESCRIPTION = "Description";
    private const string COIN_VALUE = "CoinValue";

    public ProductData()
        : base(typeof(ProductData).Name)
    {
    }

    // For debugging
    public override string ToString()
    {
        // ProductID is printed under the label Name; ClassName comes from the ParseObject base.
        return string.Format("ClassName: {0}, Cost: {1}, Currency: {2}, Discount: {3}, Name: {4}, Description: {5}",
               ClassName, Cost, Currency, Discount, ProductID, Description);
    }
}
