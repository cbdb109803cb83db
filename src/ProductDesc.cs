/// <summary>
/// One shop product as offered to the player, built from the backend's ProductData.
/// </summary>
public class ProductDesc
{
    public string ProductID;
    public float Cost;
    public string Currency;
    public string Description;
    /// <summary>
    /// 0 means no ribbon, -1 "best value", -2 "most popular"; any other value is a percent bonus.
    /// </summary>
    public float Discount;
    public int CoinValue;
}
