using Parse;
using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Finds the player's currency (from Facebook, else the shop's default) and its symbol from the
/// backend's CurrencySymbols table. CurrencySymbol stays null until both are known; FlowMaster
/// waits for it, so every path ends with a symbol set.
/// </summary>
public class CurrencyHelper : MonoBehaviour
{
    public FacebookMaster FacebookMasterRef;

    /// <summary>
    /// Upper-case ISO code, e.g. "USD"; compared with the products' currencies.
    /// </summary>
    public static string CurrencyCode;
    public static string CurrencySymbol;

    private bool _waitingForFacebook;

    public void Init()
    {
        CurrencyCode = null;
        CurrencySymbol = null;

        if (FacebookMasterRef == null)
        {
            SetCurrencyCode(ShopMaster.DEFAULT_CURRENCY);
            return;
        }

        _waitingForFacebook = true;
        FacebookMasterRef.ECurrencyComplete += FacebookCurrencyReceived;
        // A Facebook answer that never comes would stall FlowMaster's online init, so the default
        // currency is taken after the Facebook timeout.
        Invoke("FacebookCurrencyTimeout", GameSettings.Instance.FacebookTimeout);

        try
        {
            FacebookMasterRef.GetMyCurrency();
        }
        catch (Exception e)
        {
            DebugAndTest.AddMessage("Currency request failed: " + e.Message, DebugAndTest.MessageType.Yellow);
            FacebookCurrencyReceived(false);
        }
    }

    /// <summary>
    /// The Facebook currency object carries the code as "user_currency"; a failure or a missing
    /// code gives the default currency. Only the first answer counts.
    /// </summary>
    private void FacebookCurrencyReceived(bool success)
    {
        if (!_waitingForFacebook)
        {
            return;
        }

        _waitingForFacebook = false;
        FacebookMasterRef.ECurrencyComplete -= FacebookCurrencyReceived;
        CancelInvoke("FacebookCurrencyTimeout");

        object code = null;
        if (success && FacebookMasterRef.CurrencyData != null)
        {
            FacebookMasterRef.CurrencyData.TryGetValue("user_currency", out code);
        }

        if (code is string && !string.IsNullOrEmpty((string)code))
        {
            SetCurrencyCode((string)code);
        }
        else
        {
            SetCurrencyCode(ShopMaster.DEFAULT_CURRENCY);
        }
    }

    private void FacebookCurrencyTimeout()
    {
        FacebookCurrencyReceived(false);
    }

    /// <summary>
    /// Looks the symbol up by code; with no row, or a failed query, the code itself is the symbol.
    /// </summary>
    private void SetCurrencyCode(string code)
    {
        CurrencyCode = code.ToUpper();
        string currencyCode = CurrencyCode;

        try
        {
            new ParseQuery<CurrencySymbols>().WhereEqualTo("CurrencyCode", currencyCode).FindAsync().ContinueWith(t =>
            {
                string symbol = null;

                if (!t.IsFaulted && !t.IsCanceled)
                {
                    foreach (CurrencySymbols row in t.Result)
                    {
                        if (!string.IsNullOrEmpty(row.CurrencySymbol))
                        {
                            symbol = row.CurrencySymbol;
                            break;
                        }
                    }
                }

                CurrencySymbol = symbol != null ? symbol : currencyCode;
            });
        }
        catch (Exception e)
        {
            DebugAndTest.AddMessage("Currency symbol query failed: " + e.Message, DebugAndTest.MessageType.Yellow);
            CurrencySymbol = currencyCode;
        }
    }
}
