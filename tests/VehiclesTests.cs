using System;
using System.IO;
using System.Linq;
using System.Reflection;
using UnityEngine;
using UnityEngine.Purchasing;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;

public class VehiclesTests : HostTest
{
    static int Pref(string key) => PlayerPrefs.GetInt(key, -1);
    static bool Line(string line) => Host.Show().Contains(line);
    static string Active => Assert.Single(UnityEngine.Object.FindObjectsOfType<nameScript>()).name;
    static Toggle ToggleNamed(string field) => Scenes.Field<Toggle>(Host.Find("LevelChanger"), field);

    [Fact]
    public void BrowsingShowsOneVehicleAtATimeAndPremiumOnesAreBoughtWithPoints()
    {
        Start("Vehicles", ("PlayerVehicleIndex", 10));
        Assert.True(Line("LicenceCodeText: Licence: Code 14 (EC)"));
        Run("key 1 down", "key 1 up", "key rightArrow down", "key rightArrow up");
        Assert.Equal("Motorbike", Active);
        Assert.True(Line("GearsN: Gears: 5") && Line("SpeedMx: Max Speed: 160 km/h") && Line("Weight: Weight: 180 kg") && Line("LicenceCodeText: Licence: Code 8 (B)") && Line("priceText: Price: 250pts"));
        Run("call LevelChanger HandleBuyVehicleButton");
        Assert.True(Line("noiceText: Not enough points."));
        Run("call LevelChanger HandleVehicleNextButton", "call LevelChanger HandleVehicleNextButton", "call LevelChanger HandleBuyVehicleButton");
        Assert.Equal("Sedan", Active);
        Assert.True(Line("noiceText: Unlocked!") && Line("scoreText: 50"));
        Run("key enter down", "key enter up", "wait 2");
        Assert.Equal(("Drive", 1, 50), (SceneManager.GetActiveScene().name, Pref("PlayerVehicleIndex"), Pref("score")));
    }

    [Fact]
    public void TheNamibianEditionShowsItsCodesAndTheLicenceServerFreezesAndQuitsIt()
    {
        Build(("LevelChanger.isNamibia", true));
        Start("Vehicles", ("PlayerVehicleIndex", 9));
        Assert.True(Line("vehicleName: Rigid Heavy Truck") && Line("LicenceCodeText: Licence: Code C"));
        Run("frames 1", "key 1 down", "key 1 up", "key rightArrow down", "key rightArrow up", "wait 4.9");
        Assert.Equal(("Rigid Heavy Truck", 0f, false), (Active, Time.timeScale, Application.QuitRequested));
        Run("wait 0.2");
        Assert.True(Application.QuitRequested);
    }

    [Fact]
    public void TheStoreBuildOpensItsStoreForYardTestsAndLocksPremiumVehiclesUnpaid()
    {
        File.WriteAllText(PlayerPrefs.FilePath, ""); // a new user's empty preferences file
        Build(("LevelChanger.isIAPEnabled", true));
        Start("Vehicles");
        var store = Scenes.Field<GameObject>(Host.Find("LevelChanger"), "storePanel");
        Assert.False(store.activeSelf);
        Run("key 2 down", "key 2 up", "call IAPManager BuyProduct life", "wait 1", "key 1 down", "key 1 up", "key rightArrow down", "key rightArrow up");
        Assert.True(store.activeSelf && Line("subdDiscription: Purchase unsuccessful.") && Line("priceText: Premium Access Required"));
    }

    [Fact]
    public void EnterDoesNotDriveALockedPremiumVehicle()
    {
        Start("Vehicles");
        Run("key 1 down", "key 1 up", "key leftArrow down", "key leftArrow up", "key enter down", "key enter up", "wait 2");
        Assert.Equal(("Vehicles", -1), (SceneManager.GetActiveScene().name, Pref("PlayerVehicleIndex")));
    }

    [Fact]
    public void LicenceCodeTogglesKeepOneOnAndSaveTheirVehicle()
    {
        Start("Vehicles");
        Run("key 2 down", "key 2 up", "set LevelChanger.Code10 true");
        Assert.Equal((10, 6, 6, 1), (Pref("code"), Pref("PlayerVehicleIndex"), Pref("numgears"), Pref("size")));
        Assert.Equal("Truck", Active);
        Run("set LevelChanger.Code14 true", "set LevelChanger.YardTimerToggle true", "set LevelChanger.trailerNeededToggle true");
        Assert.Equal((14, 10, 10, 1, 1, 1), (Pref("code"), Pref("PlayerVehicleIndex"), Pref("numgears"), Pref("size"), Pref("useyardtime"), Pref("needTrailer")));
        Assert.Equal(new[] { false, false, true }, new[] { "Code8", "Code10", "Code14" }.Select(t => ToggleNamed(t).isOn));
        Assert.Equal("Truck-Tractor and Semi-Trailer", Active);
    }

    [Fact]
    public void ModesSaveModeAndTestAndLoadDriveAndBackReturnsToTheMenu()
    {
        foreach (var (start, commands, scene, mode, test) in new[]
        {
            ("Vehicles", "key 1 down|key 1 up|call LevelChanger HandleVehicleDriveNowButton", "Drive", 1, -1),
            ("Vehicles", "key 2 down|key 2 up|set LevelChanger.ddown 3|call LevelChanger HandleVehicleDriveNowButton", "Drive", 2, 3),
            ("Menu", "call LevelChanger Beginner", "Drive", 2, 99),
            ("Vehicles", "call LevelChanger HandleVehicleModePanelBackButton", "Menu", 2, 99),
            ("Menu", "call LevelChanger FadeToNextLevelDrive", "Drive", 1, 0), // the quick drive
        })
        {
            Start(start);
            Run(commands.Split('|').Append("wait 2").ToArray());
            Assert.Equal((scene, mode, test), (SceneManager.GetActiveScene().name, Pref("mode"), Pref("test")));
        }
    }

    [Fact]
    public void AnUnsubscribedUserIsLockedToOneClassForSevenDays()
    {
        PlayerPrefs.SetString("WeeklyClassDate", DateTime.Now.AddDays(-6).ToString());
        Start("Vehicles", ("WeeklyClassID", 1), ("PlayerVehicleIndex", 6));
        Run("key 1 down", "key 1 up", "call LevelChanger HandleVehicleDriveNowButton", "wait 1");
        Assert.Equal("Vehicles", SceneManager.GetActiveScene().name);
        Assert.Contains("restrictionMessageText: Trial Limitation: You are locked to Code 8 (Light Vehicles) for 1 more days.", string.Join("\n", Host.Show()));
        PlayerPrefs.SetString("WeeklyClassDate", DateTime.Now.AddDays(-7).ToString());
        Run("call LevelChanger HandleVehicleDriveNowButton", "wait 2");
        Assert.Equal(("Drive", 2), (SceneManager.GetActiveScene().name, Pref("WeeklyClassID")));
    }

    [Fact]
    public void StoreShowsPricesAndAnUnpaidPurchaseUnlocksNothing()
    {
        Start("Vehicles");
        Assert.True(Line("storePriceText: $4.99"));
        Run("call IAPManager BuyProduct com.mycompany.mygame.my_vip_pass_subscription", "wait 2");
        Assert.True(Line("subdDiscription: Purchase unsuccessful."));
        Assert.Equal((-1, -1, false), (Pref("subd"), Pref("life"), ((LevelChanger)Host.Find("LevelChanger")).isSubscribed));
    }

    [Fact]
    public void APaidPurchaseSavesTheSubscriptionOnASecondVisitToo()
    {
        Start("Vehicles");
        Run("call LevelChanger HandleVehicleModePanelBackButton", "wait 2", "call LevelChanger HandleMenuStartButton", "wait 2");
        StoreController.PayForTests = true;
        try { Run("call IAPManager BuyProduct com.mycompany.mygame.my_vip_pass_subscription"); }
        finally { StoreController.PayForTests = false; }
        Assert.Empty(Engine.Errors);
        Assert.True(Line("subdDiscription: Premium unlocked.") && Pref("subd") == 1);
    }
}
