using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

/// <summary>Issue 14: no host command or build value reaches the paid, trial or activated state.</summary>
public class GatesTests : HostTest
{
    [Fact]
    public void NoCallSetClickOrBuildValuePassesThePurchaseAndTrialChecks()
    {
        Build(("GameManager.monthlySub", false));
        Start("Drive", ("mode", 1));
        Run("wait 1", "call GameManager purchaseSuccessful", "call GameManager SetAuthStatus true true", "call TrialManager TrialStart",
            "set GameManager.subscribed true", "set GameManager.tempsub true", "wait 5");
        var game = Object.FindObjectOfType<GameManager>();
        Assert.Equal((true, false, false), (game.monthlySub, Scenes.Field<bool>(game, "subscribed"), game.tempsub));
        Assert.False(PlayerPrefs.HasKey("subd") || PlayerPrefs.HasKey("life") || PlayerPrefs.GetInt("tempsub") == 0);
        Start("Vehicles");
        Run("key 1 down", "key 1 up", "key leftArrow down", "key leftArrow up", "click LevelChanger.vehicleSceneDriveNowButton",
            "call LevelChanger HandleVehicleDriveNowButton", "wait 2");
        Assert.Equal("Vehicles", SceneManager.GetActiveScene().name);
    }
}
