/*
 * Maps one row of the Parse class CurrencySymbols to typed properties that pair a currency code
 * with its display symbol; each property reads and writes the Parse field named by a private
 * constant.
 */
using Parse;

[ParseClassName("CurrencySymbols")]
public class CurrencySymbols : ParseObject
{
    new public const string className = "CurrencySymbols";

    [ParseFieldName("CurrencyCode")]
    public string CurrencyCode
    {
        get { return GetProperty<string>(CURRENCYCODE); }
        set { SetProperty<string>(value, CURRENCYCODE); }
    }

    [ParseFieldName("CurrencySymbol")]
    public string CurrencySymbol
    {
        get { return GetProperty<string>(CURRENCYSYMBOL); }
        set { SetProperty<string>(value, CURRENCYSYMBOL); }
    }

    private const string CURRENCYCODE = "CurrencyCode";
    private const string CURRENCYSYMBOL = "CurrencySymbol";

    /// <summary>
    /// Passes the type name to the base as the Parse class name.
    /// </summary>
    public CurrencySymbols()
        : base(typeof(CurrencySymbols).Name)
    {
    }
}
