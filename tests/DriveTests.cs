using System.Diagnostics;
using System.IO;
using UnityEngine;
using UnityEngine.Purchasing;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;

public class DriveTests : HostTest
{
    static GameManager Game => Object.FindObjectOfType<GameManager>();
    static RCC_CarControllerV3 Car => Game.playerVeh;
    static T Field<T>(object owner, string name) => Scenes.Field<T>(owner, name);
    static bool Active(string panel) => Field<GameObject>(Game, panel).activeSelf;
    static void Press(string key, float hold = 0) => Run($"key {key} down", "wait " + hold.ToString(System.Globalization.CultureInfo.InvariantCulture), $"key {key} up");

    /// <summary>A subscriber: this test's own purchase in the vehicle selection pays the store, once.</summary>
    static void Subscribe()
    {
        Start("Vehicles");
        StoreController.PayForTests = true;
        try { Run("call IAPManager BuyProduct com.mycompany.mygame.my_vip_pass_subscription", "wait 1"); }
        finally { StoreController.PayForTests = false; }
        Assert.Equal(1, PlayerPrefs.GetInt("subd"));
    }

    [Fact]
    public void EachSessionStartsWithTheCarAtItsStartSpot()
    {
        Start("Vehicles");
        Run("key 1 down", "key 1 up", "key enter down", "key enter up", "wait 3");
        Assert.True(SceneManager.GetActiveScene().name == "Drive" && Game.mode == 1 && Car.gameObject.activeSelf);

        Start("Drive", ("mode", 1), ("dif", 0));
        Run("wait 1.5");
        Assert.True(Active("StartPanel"));
        Assert.Equal(Game.currentStartSpot.position, Game.playerTransform.position);
        Assert.Contains(Game.currentStartSpot, Field<System.Collections.Generic.List<Transform>>(Game, "startposi"));

        Subscribe();
        Start("Drive", ("mode", 1), ("dif", 1));
        Run("wait 1.5");
        Assert.False(Active("StartPanel"));
        Assert.Equal(1, Game.Difficulty.value);

        Start("Drive", ("mode", 2), ("test", 2));
        Run("wait 5");
        Assert.True(Shown("YardTestName: Turning In Road") && Shown("Task: Use the 3 point turn"));

        Start("Drive", ("mode", 2), ("test", 99));
        Run("wait 1.5");
        Assert.True(Shown("YardTestName: Tutorial Mode") && Game.clutchcontrol);
        Assert.Equal(Field<Transform>(Game, "CcStartSpot").position, Game.playerTransform.position);
        Assert.Empty(Engine.Errors);
    }

    [Fact]
    public void AFirstStartStraightIntoDriveIsTheRoadTest()
    {
        Start("Drive");
        Run("wait 1.5");
        Assert.True(Game.mode == 1 && Game.playerTransform.position == Game.currentStartSpot.position);
    }

    [Fact]
    public void TheStartNoticeTellsTheControlsPanelKey()
    {
        Start("Drive", ("mode", 1), ("dif", 0));
        Run("wait 1");
        Assert.True(Shown("genNotices: Press key O for the controls panel"));
    }

    [Fact]
    public void TheCarIsDrivenFromTheKeyboard()
    {
        Start("Drive", ("mode", 1), ("dif", 0));
        Run("wait 1.5", "call GameManager CloseStartPanelAndStartGame");
        Assert.True(Car.AutomaticGear && Car.pbrakeon && !Car.engineRunning);
        Press("i");
        Press("f1");
        Press("space");
        Run("key w down", "key d down", "wait 4", "key d up");
        Assert.True(Car.speed > 20 && Car.engineRPM > 1000 && Car.transform.eulerAngles.y > 10);
        Assert.True(Shown("KMHLabel: " + Car.speed.ToString("0")) && Shown("RPMLabel: ") && Shown("GearLabel: "));
        Run("key w up", "key s down", "wait 4", "key s up");
        Assert.Equal(0, Car.speed);
        Press("r", 0.5f);
        Assert.True(Car.direction == -1 && Shown("GearLabel: R"));
        Press("n");
        Assert.True(Car.NGear && Shown("GearLabel: N"));
        Assert.Empty(Engine.Errors);
    }

    [Fact]
    public void TheKeyStartGoesThroughTheIgnitionPanel()
    {
        Start("Drive", ("mode", 1), ("dif", 0), ("k53start", 1));
        Run("wait 1.5", "call GameManager CloseStartPanelAndStartGame");
        Press("2");
        Assert.Equal(GameManager.IgnitionState.LockState, Game.ignitionState);
        Run("call GameManager startEngine");
        Press("2");
        Assert.Equal(GameManager.IgnitionState.ACState, Game.ignitionState);
        Press("3");
        Press("4");
        Assert.True(Car.engineRunning && Game.ignitionState == GameManager.IgnitionState.OnState);
        Run("wait 2.5");
        Assert.False(Active("ignitionPanel"));
    }

    [Fact]
    public void ManualGearsFollowTheKeysAndTheEngineStallsOnlyWithStallingOn()
    {
        Subscribe();
        Start("Drive", ("mode", 1), ("dif", 0), ("auto", 0), ("automaticclutchy", 0));
        Run("wait 1.5", "call GameManager CloseStartPanelAndStartGame");
        Assert.False(Car.AutomaticGear || Car.UseAutomaticClutch || Game.canStall);
        Press("i");
        Run("key c down");
        Press("f3", 0.5f);
        Assert.Equal(2, Car.currentGear);
        Press("leftCtrl", 0.5f);
        Press("leftCtrl", 0.5f);
        Press("leftShift", 0.5f);
        Assert.Equal(1, Car.currentGear);
        Press("f1", 0.5f);
        Run("key c up", "wait 2");
        Assert.True(Car.engineRunning && Car.speed > 1);

        Run("key s down", "key c down", "wait 5", "key escape down", "key escape up", "set GameManager.StallToggle true",
            "key escape down", "key escape up", "key s up", "key c up", "wait 2");
        Assert.True(Game.canStall && !Car.engineRunning && Shown("RPMLabel: 0"));
        Assert.Empty(Engine.Errors);
    }

    [Fact]
    public void AnOverRevvedTakeOffIsJudgedOnce()
    {
        Subscribe();
        Start("Drive", ("mode", 1), ("dif", 1), ("auto", 0), ("automaticclutchy", 0));
        Run("wait 1.5", "call GameManager CloseStartPanelAndStartGame");
        Press("i");
        Run("key c down");
        Press("f1", 0.5f);
        Run("key w down", "wait 1", "key c up", "wait 0.5", "key w up", "wait 8");
        Assert.Equal(1, Field<int>(Game, "accCount"));
    }

    [Fact]
    public void SignalsAndCabinControlsAnswerTheirKeys()
    {
        Start("Drive", ("mode", 1), ("dif", 0));
        Run("wait 1.5", "call GameManager CloseStartPanelAndStartGame");
        var dashboard = Object.FindObjectOfType<RCC_UIDashboardDisplay>();
        Press("q");
        Assert.True(dashboard.leftIndicator.enabled && !dashboard.rightIndicator.enabled);
        Press("e");
        Assert.True(!dashboard.leftIndicator.enabled && dashboard.rightIndicator.enabled);
        Press("z");
        Assert.True(dashboard.leftIndicator.enabled && dashboard.rightIndicator.enabled);
        Press("z");
        Assert.Equal(RCC_CarControllerV3.IndicatorsOn.Off, Car.indicatorsOn);
        Press("l");
        Assert.True(dashboard.Headlights.enabled);
        Press("b");
        Run("wait 5");
        Assert.True(Game.beltChecked);

        Run("set GameManager.mirrorsToggler true", "key pageUp down");
        Assert.True(Game.leftMirrorCameraObject.activeSelf);
        Run("key pageUp up");
        Press("pageDown");
        Assert.Equal(new[] { "CheckedLeftMirror", "CheckedRightMirror" }, Field<System.Collections.Generic.List<string>>(Game, "mirrorsCheckSequenceList"));
        Run("key m down", "wait 0.5");
        Assert.True(Field<bool>(Game, "isAutoObserving") && Object.FindObjectOfType<RCC_Camera>().lookBack);
        Run("wait 5", "key m up");
        Assert.False(Field<bool>(Game, "isAutoObserving"));
        Press("v");
        Assert.Equal(RCC_Camera.CameraMode.FPS, Object.FindObjectOfType<RCC_Camera>().cameraMode);
        Run("call GameManager lookBothSides", "wait 6", "call GameManager TriggerLookBack true");
        Assert.True(Field<bool>(Game, "checkedLeft") && Field<bool>(Game, "checkedRight"));
        Assert.True(Field<bool>(Game, "rightBlindSpotChecked") && !Field<bool>(Game, "leftBlindSpotChecked") && Shown("Right Blind Spot Checked!"));

        Run("wait 10", "enter laneCheck");
        Press("h");
        Assert.True(Shown("[x] You should only use the hooter to warn of immediate danger"));
        Assert.Empty(Engine.Errors);
    }

    [Fact]
    public void FaultsAreCountedAndFailTheTestPastTheLimit()
    {
        Start("Drive", ("mode", 1), ("dif", 0), ("usewarn", 1));
        Run("wait 1.5", "call GameManager CloseStartPanelAndStartGame", "wait 10", "enter laneCheck");
        for (int i = 0; i < 6; i++) Press("h");
        Run("wait 16");
        Assert.True(Shown("accCountText: 6/7") && !Active("gameOverPanel"));
        Press("h");
        Run("wait 2.3");
        Assert.True(Active("gameOverPanel") && Shown("You have exceeded the warnings threshhold of 7"));
        foreach (var spot in Field<System.Collections.Generic.List<Transform>>(Game, "arriveSpots")) spot.position = new Vector3(40, 0, 100); // all within the minimum distance of every start spot
        Press("enter");
        Run("wait 3.5");
        Assert.True(!Active("gameOverPanel") && !Game.gameEnded && Shown("accCountText: 0/7"));
        Assert.True(Vector3.Distance(Field<Transform>(Game, "arriveTrans").position, Game.currentStartSpot.position) < 200); // the nearest spots are taken
        Assert.True(Shown("genNotices: Task: Defensively drive")); // not blanked by the notice loop the retest stopped
        Assert.Empty(Engine.Errors);
    }

    [Fact]
    public void ParkingAtTheArrivalSpotShowsTheResultsAndTheMenuIsReached()
    {
        Start("Drive", ("mode", 1), ("dif", 0));
        Run("wait 1.5", "call GameManager CloseStartPanelAndStartGame", "spawn arrivedSC", "enter arrivedSC");
        Press("n");
        Run("wait 5");
        Assert.True(Active("arrivedPanel") && Shown("bonusText:  + 50 'no penalty' bonus!"));
        Assert.Equal(200 + (int)(Field<float>(Game, "distToDest") / 3) + 50, PlayerPrefs.GetInt("score"));
        Press("enter");
        Run("wait 2");
        Assert.True(Active("StartPanel") && !Game.gameEnded);
        Run("wait 1", "call GameManager CloseStartPanelAndStartGame", "key escape down", "key escape up", "call LevelChanger FadeToNextLevelDDD", "wait 2");
        Assert.Equal("Menu", SceneManager.GetActiveScene().name);
        Assert.Empty(Engine.Errors);
    }

    [Fact]
    public void AnEmptyTankIsRescuedToTheFuelSpotForTheFee()
    {
        Random.InitState(1); // the same draws of heading on every run
        Start("Drive", ("mode", 1), ("dif", 0), ("FuelConsumptionPref", 1), ("gasLevel", 0));
        Field<Transform>(Game, "gasSpotRescue").rotation = Quaternion.Euler(0, 90, 0);
        Run("wait 1.5", "call GameManager CloseStartPanelAndStartGame");
        for (int i = 1; i <= 12; i++)
        {
            Run("key f down", "key f up", "key enter down", "key enter up", "wait 2");
            Assert.True(Game.score == 200 - 50 * i && Car.rigid.position == Field<Transform>(Game, "gasSpotRescue").position);
            Assert.Contains((int)System.Math.Round(Car.rigid.rotation.eulerAngles.y) % 360, new[] { 90, 0 }); // the spot's heading, or a quarter turn from it
        }
    }

    [Fact]
    public void SettingsAreSavedAndReadBackOnTheNextStart()
    {
        Subscribe();
        Start("Drive", ("mode", 1), ("dif", 0), ("auto", 0));
        Run("wait 1.5", "call GameManager CloseStartPanelAndStartGame", "key escape down", "key escape up");
        Assert.True(Active("PauseMenuPanel") && Time.timeScale == 0);
        Run("set GameManager.Difficulty 2", "set GameManager.trafficToggle true", "set GameManager.numberOfAIcarsSlider 4",
            "set GameManager.pedToggle true", "set GameManager.mirrorsToggler true", "set GameManager.carMirrorsToggle true",
            "set GameManager.observationCheckToggle false", "set GameManager.useWarningToggle true", "set GameManager.enableTTSToggle false",
            "set GameManager.AutomaticClutchToggle false", "set GameManager.StallToggle true", "set GameManager.StartInCarToggle false",
            "set GameManager.wholeGameTimeScaleSlider 1.5");
        Assert.Equal(0, Time.timeScale);
        Run("key escape down", "key escape up");
        Assert.Equal(1.5f, Time.timeScale);
        Run("call LevelChanger Restart", "wait 2");
        Assert.True(Game.Difficulty.value == 2 && Game.trafficToggle.isOn && Game.pedToggle.isOn && Game.minNumberOfAICars == 4);
        Assert.True(Game.mirrorsToggler.isOn && !Game.observationCheckToggle.isOn && Field<bool>(Game, "useWarning") && !Game.enableTTS);
        Assert.True(!Game.AutomaticClutchToggle.isOn && !Car.UseAutomaticClutch && !Game.startInCar && Field<Toggle>(Game, "carMirrorsToggle").isOn);

        Run("call GameManager ClearAllPlayerPrefs", "wait 2");
        Assert.True(Game.minNumberOfAICars == 10 && Game.enableTTS && Game.Difficulty.value == 0);
        Assert.Empty(Engine.Errors);
    }

    [Fact]
    public void PremiumSettingsStayLockedForAnUnpaidDriver()
    {
        Start("Drive", ("mode", 1), ("dif", 2), ("traf", 1), ("auto", 0));
        Run("wait 1.5", "call GameManager CloseStartPanelAndStartGame", "key escape down", "key escape up",
            "set GameManager.Difficulty 2", "set GameManager.trafficToggle true");
        Assert.True(Game.Difficulty.value == 0 && !Game.trafficToggle.isOn && !Game.Difficulty.interactable);
        Assert.True(PlayerPrefs.GetInt("dif") == 0 && PlayerPrefs.GetInt("auto") == 1 && PlayerPrefs.GetInt("traf") == 0);
    }

    [Fact]
    public void NoticesAreSpokenOnlyWithTheVoiceOnAndStopLeavesTheSpeakerRunning()
    {
        var prefs = Path.GetTempFileName();
        File.WriteAllText(prefs, "{\"mode\":[\"i\",\"1\"],\"dif\":[\"i\",\"0\"]}");
        var start = new ProcessStartInfo("dotnet", $"\"{typeof(Host).Assembly.Location}\" Drive") { RedirectStandardInput = true, RedirectStandardOutput = true };
        start.Environment["PLAYERPREFS_PATH"] = prefs;
        using var host = Process.Start(start);
        host.StandardInput.Write("wait 1.5\ncall GameManager CloseStartPanelAndStartGame\nwait 4\ncall GameManager StopAllSpeech\n" +
            "set GameManager.enableTTSToggle false\nkey f7 down\nkey f7 up\nwait 4\nset GameManager.enableTTSToggle true\nkey f8 down\nkey f8 up\nwait 4\nquit\n");
        host.StandardInput.Close();
        var output = host.StandardOutput.ReadToEnd();
        Assert.True(host.WaitForExit(30000));
        File.Delete(prefs);
        Assert.Contains("[speech] Task: Defensively drive to and park at the blue marker spot on the map", output);
        Assert.Equal(2, output.Split("[speech] Feature disabed - enable it under settings").Length);
        Assert.DoesNotContain("STOP_IMMEDIATELY", output);
    }
}
