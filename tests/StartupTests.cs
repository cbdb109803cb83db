using UnityEngine;
using Xunit;

public class StartupTests
{
    [Fact]
    public void GameStartsAndReachesTheLoginScreen()
    {
        SceneBuilder scene = TestScene.Start();
        Assert.True(scene.Get<LoginView>().gameObject.activeSelf);
    }
}
