/*
 * Checks that a fresh start leaves the game in the Photon lobby with the default currency and
 * loaded products, showing the login view's main screen while the menu stays hidden.
 */
using UnityEngine;
using Xunit;

public class StartupTests
{
    [Fact]
    public void GameStartsOnlineAndReachesTheLoginScreen()
    {
        // Start resets the game's statics, uses a new temporary data folder and runs the engine
        // for three seconds before these checks.
        SceneBuilder scene = TestScene.Start();

        Assert.True(PhotonNetwork.insideLobby);
        Assert.Equal(ShopMaster.DEFAULT_CURRENCY, CurrencyHelper.CurrencyCode);
        Assert.Equal("$", CurrencyHelper.CurrencySymbol);
        Assert.NotEmpty(scene.Get<ShopMaster>().Products);
        Assert.True(scene.Get<LoginView>().gameObject.activeInHierarchy);
        Assert.True(scene.Get<LoginView>().LoginScreens[(int)LoginView.LoginScreenName.Main].ScreenInst.activeSelf);
        Assert.False(scene.Get<MenuView>().gameObject.activeSelf);
    }
}
