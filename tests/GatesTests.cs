using System.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

/// <summary>Issues 14 and 19: no host command or build value reaches the paid, trial or activated state.</summary>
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
        Build(("LevelChanger.isIAPEnabled", true)); // issue 19: LevelChanger's steps behind the locked Sedan's hidden Drive button
        foreach (var run in new[] { "call LevelChanger driveNow", "call LevelChanger selectVehicle|call LevelChanger FadeToLevel 2",
            "call LevelChanger selectVehicle|call LevelChanger FadeToNextLevel" })
        {
            Start("Vehicles");
            Run(new[] { "key 1 down", "key 1 up", "key rightArrow down", "key rightArrow up" }.Concat(run.Split('|')).Append("wait 2").ToArray());
            Assert.Equal("Vehicles", SceneManager.GetActiveScene().name);
        }
    }
}
