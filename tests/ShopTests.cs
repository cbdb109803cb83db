/*
 * Tests the shop: the currency fallback, the product rows, and buying as a guest through the
 * Facebook canvas answer, which is set to paid or unpaid for the test. GuestInShop logs in as a
 * guest, lets 3 s pass, closes the popup that follows and opens the shop. Buy presses one
 * product's buy button. The first press as a guest shows the sign-up popup, and only a second
 * press after closing it starts a purchase. Saved shop events are read back with a Parse query.
 */
using System.Linq;
using System.Threading.Tasks;
using Facebook.Unity;
using Parse;
using UnityEngine;
using Xunit;

public class ShopTests
{
    [Fact]
    public void CurrencyFallsBackToTheDefaultWithItsSymbol()
    {
        TestScene.Start();
        Assert.Equal(ShopMaster.DEFAULT_CURRENCY, CurrencyHelper.CurrencyCode);
        Assert.Equal("$", CurrencyHelper.CurrencySymbol);
    }

    [Fact]
    public void ShopViewShowsOneRowPerProductWithPriceCoinsAndRibbon()
    {
        SceneBuilder scene = TestScene.Start();
        // Exactly four products are priced in USD.
        Assert.Equal(4, scene.Get<ShopMaster>().Products.Count(p => p.Currency == "USD"));
        // The true argument also counts inactive rows; index 1 is the row whose texts are checked
        // next.
        ProductView row = scene.Get<ShopView>().GetComponentsInChildren<ProductView>(true)[1];
        Assert.Equal(new[] { "3,000", "4.99$", "20%", "BONUS" }, new[] { row.TitleFld.text, row.CostFld.text, row.TopText.text, row.BottomText.text });
        Assert.Equal(4, scene.Get<ShopView>().GetComponentsInChildren<ProductView>(true).Length);
    }

    [Fact]
    public async Task GuestSeesTheSignUpPopupOnceThenAnUnpaidAnswerEndsInTheFailurePopup()
    {
        SceneBuilder scene = GuestInShop();
        Buy(scene);
        Assert.True(Shown(scene, PopupView.PopupName.GuestSignUp));
        Engine.Execute(() => scene.Get<PopupView>().HideLatestPopup());
        Buy(scene);
        Assert.True(Shown(scene, PopupView.PopupName.Purchasing));
        Engine.Run(1f);
        Assert.False(Shown(scene, PopupView.PopupName.Purchasing));
        Assert.True(Shown(scene, PopupView.PopupName.PaypalPurchaseFailed));
        // No shop event is saved when the answer is unpaid.
        Assert.Empty(await new ParseQuery<PelveRioShopEvent>().FindAsync());
    }

    [Fact]
    public async Task PaidAnswerReachesTheFlowAndSavesTheShopEvent()
    {
        SceneBuilder scene = GuestInShop();
        FB.Canvas.AnswerPaidForTests(true);
        try
        {
            Buy(scene);
            Engine.Execute(() => scene.Get<PopupView>().HideLatestPopup());
            // Clears exceptions raised before the second press, so the check below covers only the
            // purchase itself.
            Engine.Exceptions.Clear();
            Buy(scene);
            Engine.Run(1f);
        }
        finally
        {
            // Restores the unpaid answer even if a step throws, so other tests still see it.
            FB.Canvas.AnswerPaidForTests(false);
        }
        Assert.Empty(Engine.Exceptions); // EPurchaseSuccessful throws unless FlowMaster listens
        Assert.True(Shown(scene, PopupView.PopupName.PaypalPurchaseSucceeded));
        PelveRioShopEvent saved = (await new ParseQuery<PelveRioShopEvent>().FindAsync()).Single();
        // The product adds 3000 coins: 1000 before the buy becomes 4000 after.
        Assert.Equal(new object[] { "coins_3000", 1000, 4000, "FacebookCanvas" }, new object[] { saved.Description, saved.CoinsPreBuy, saved.CoinsPostBuy, saved.Store });
    }

    private static SceneBuilder GuestInShop()
    {
        SceneBuilder scene = TestScene.Start();
        Engine.Execute(() => scene.Get<LoginView>().GuestLoginHandle());
        Engine.Run(3f);
        Engine.Execute(() => scene.Get<PopupView>().HideLatestPopup());
        Engine.Execute(() => scene.Get<ProfileStrip>().ShopCartClicked());
        return scene;
    }

    private static void Buy(SceneBuilder scene)
    {
        Engine.Execute(() => scene.Get<ShopView>().GetComponentsInChildren<ProductView>()[1].BuyClicked());
    }

    private static bool Shown(SceneBuilder scene, PopupView.PopupName name)
    {
        // First throws if no popup has this name, so a misnamed popup fails the test rather than
        // reading false.
        return scene.Get<PopupView>().Popups.First(p => p.PopupNameRef == name).GameObjectRef.activeSelf;
    }
}
