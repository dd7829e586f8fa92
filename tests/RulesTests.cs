using System.Collections.Generic;
using System.Linq;
using TrafficSimulation;
using UnityEngine;
using Xunit;

/// <summary>Road-test rules: the trigger zones along the route, reached while the car is driven by keys, and GameManager's verdict.</summary>
public class RulesTests : HostTest
{
    readonly List<string> faults = new();
    string seen;
    GameManager gm;

    /// <summary>Starts the game anew in the Drive scene (the road test unless a mode is given), closes the start panel, releases the parking brake
    /// (automatics start parked) and places the zones at the car; from then on every fault notice shown ("[x] ...") is recorded.</summary>
    void Drive(string zones, params (string, int)[] prefs)
    {
        Release();
        Engine.Reset();
        faults.Clear();
        Start("Drive", prefs.Length > 0 ? prefs : new[] { ("mode", 1) });
        gm = (GameManager)Host.Find("GameManager");
        gm.AIcars[0].SetActive(true); // one car out of the (hidden) traffic pool, for the zones that judge other road users
        Engine.FixedStep -= Record;
        Engine.FixedStep += Record;
        Run("wait 2", "call GameManager CloseStartPanelAndStartGame", "key space down", "key space up");
        Run(zones.Split(',', System.StringSplitOptions.RemoveEmptyEntries).Select(z => "spawn " + z.Trim()).ToArray());
    }

    void Record()
    {
        var text = gm.genNotices.enabled ? gm.genNotices.text : "";
        if (text != seen && text.StartsWith("[x] ")) faults.Add(text);
        seen = text;
    }

    /// <summary>Lets the queued notices show (3 s each), then counts the fault notices so far that contain the text.</summary>
    int Faults(string text)
    {
        for (int i = 0; i < 20 && gm.genNotices.enabled; i++) Run("wait 1");
        return faults.Count(f => f.Contains(text));
    }

    /// <summary>Lets go of every key the tests hold, as the keyboard outlives a scene.</summary>
    static void Release()
    {
        foreach (var key in new[] { "w", "s", "a", "d", "c", "f1", "r", "b" }) UnityEngine.InputSystem.InputSystem.SetKey(key, false);
    }

    static void MoveOff() => Run("key i down", "key i up", "key c down", "key f1 down", "wait 0.5", "key w down", "key c up", "wait 1", "key w up");
    static void Halt() => Run("key s down", "key c down", "wait 2", "key s up");
    static void Go() => Run("key w down", "key c up", "wait 1", "key w up");

    public override void Dispose()
    {
        Engine.FixedStep -= Record;
        Release();
        base.Dispose();
    }

    [Fact]
    public void StopLinesPassAFullStopBehindTheLineOnly()
    {
        Drive("stopCheck Zone, stopLine Line, laneCheck Lane, stopLineAI LineAI");
        MoveOff();
        const string pastTheLine = "You need to come to a full stop before the stop line!", noStop = "You did not stop or come to a full stop!";
        Run("enter Zone", "enter Line", "exit Line", "exit Zone");
        Assert.Equal((1, 1), (Faults(pastTheLine), Faults(noStop)));
        Run("enter Zone", "enter Line"); Halt(); Go(); Run("exit Line", "exit Zone");
        Assert.Equal((2, 1), (Faults(pastTheLine), Faults(noStop)));
        Run("enter Zone"); Halt(); Go(); Run("enter Line", "exit Line", "exit Zone");
        Assert.Equal((2, 1), (Faults(pastTheLine), Faults(noStop)));

        var ai = GameObject.FindGameObjectsWithTag("AutonomousVehicle")[0].GetComponent<VehicleAI>();
        Run("set Lane.priority true", "enter Lane AutonomousVehicle", "enter LineAI AutonomousVehicle");
        Assert.Equal("Lane", ai.lanecheck.name);
        var second = gm.AIcars[1].GetComponent<VehicleAI>(); // a second car on the line; the first leaves before it
        second.gameObject.SetActive(true);
        second.transform.position = GameObject.Find("LineAI").transform.position;
        Run("enter LineAI AutonomousVehicle", "exit LineAI AutonomousVehicle");
        Assert.True(ai.lanecheck == null && !ai.approchingListHandled && second.approchingListHandled);
        Run("exit LineAI AutonomousVehicle");
        Assert.True(second.lanecheck == null && !second.approchingListHandled);
        Assert.Empty(Engine.Errors);
    }

    [Fact]
    public void YieldAndFourWayStopsJudgeWhoGoesFirst()
    {
        Drive("YieldcrossTrigger Cross, yieldManager Yield, yieldScript Approach, FWcrossTrigger FourWay");
        MoveOff();
        Run("enter Approach AutonomousVehicle", "enter Yield", "exit Approach AutonomousVehicle", "enter Cross", "exit Cross", "exit Yield");
        Run("enter Yield AutonomousVehicle", "enter Yield", "enter Cross", "exit Cross", "exit Yield", "exit Yield AutonomousVehicle");
        Run("enter Yield"); Halt(); Go(); Run("enter Cross", "exit Cross", "exit Yield");
        Assert.Equal(1, Faults("You did not yield to traffic already near or in the intersection!"));
        Assert.Equal(1, Faults("You do not have to stop at yield signs if there are no other road users"));

        Run("set GameManager.playerInFourWaysStop true", "wait 10", "spawn laneCheck Road", "enter Road", "enter intersectionSC AutonomousVehicle",
            "enter intersectionSC", "enter FourWay", "exit FourWay", "exit intersectionSC AutonomousVehicle", "enter FourWay", "exit FourWay", "exit intersectionSC");
        Assert.Equal(1, Faults("wait your turn in a four ways stop intersection - you were number 2"));
        Assert.Equal(1, Faults("four ways stop"));
        Assert.False(gm.inIntersection || gm.intersectionSC);
        Assert.Empty(Engine.Errors);
    }

    [Fact]
    public void AStopAtAYieldSignEndsOnLeavingIt()
    {
        Drive("YieldcrossTrigger Cross, yieldManager Yield, stopCheck Zone, stopLine Line");
        MoveOff();
        const string yieldStop = "You do not have to stop at yield signs", noStop = "You did not stop or come to a full stop!";
        Run("enter Yield"); Halt(); Go(); Run("exit Yield");
        Assert.Equal(1, Faults(yieldStop));
        Run("enter Yield", "wait 0.1", "exit Yield", "enter Zone", "enter Line", "exit Line", "exit Zone");
        Assert.Equal((1, 1), (Faults(yieldStop), Faults(noStop)));
    }

    [Fact]
    public void TrafficLightsFaultRedAndLateAmberOnly()
    {
        Drive("RedLightStatus Light, redLightCheck Check");
        Run("set Light.lightGroupId 2");
        MoveOff();
        Run("enter Check", "exit Check", "set Light.lightGroupId 1", "wait 1", "enter Check", "exit Check");
        Run("wait 3", "enter Check", "exit Check", "wait 4", "enter Check", "exit Check");
        Faults("");
        Assert.Equal(new[] { "[x] Yellow light crossing is only allowed if stopping was unsafe - which was not the case now! (FAIL!)",
            "[x] You crossed while the light was red! (FAIL!)" }, faults.Where(f => f.Contains("light")));
    }

    [Fact]
    public void LanesAndTurnsFaultUnsignalledMovesKerbsAndMissedLooks()
    {
        Drive("sharpTurn Sharp, leftPublicRoadTrigger Exit, checkBothSides Crossing, MissTrigger Miss, pauseLaneCheckIntersection Junction");
        Run("wait 10", "set laneCheck.miniCircleEnterLane true");
        MoveOff();
        Run("spawn laneCheck A", "set A.oneOfMultiple true", "enter A", "key d down", "wait 0.5", "key d up",
            "spawn laneCheck B", "set B.oneOfMultiple true", "enter B", "exit A");
        Run("call GameManager rightIndicate", "key e down", "key e up", "spawn laneCheck C", "set C.oneOfMultiple true", "enter C", "exit B",
            "exit C");
        Assert.Equal(1, Faults("You did not indicate your intention to change lanes!"));
        Run("enter laneCheck", "exit laneCheck", "enter Miss", "exit Miss", "call GameManager rightIndicate", "enter Sharp", "exit Sharp");
        Assert.Equal(1, Faults("You do not have to indicate when approaching sharp turns"));
        Run("call GameManager leftIndicate", "enter Exit", "exit Exit", "call GameManager cancelSignal", "enter Exit", "exit Exit");
        Assert.Equal(1, Faults("You did not indicate your intention to turn! (FAIL!)"));
        Run("enter Junction", "spawn laneCheck D", "enter D", "key a down", "wait 1.5", "exit D", "exit Junction",
            "spawn laneCheck E", "enter E", "wait 1", "key a up", "exit E");
        Assert.Equal(1, Faults("You are not to drive on or even touch the kerb!"));
        Run("call GameManager TriggerLookBothSides", "enter Crossing", "exit Crossing", "enter Crossing", "exit Crossing");
        Assert.Equal(1, Faults("You need to look both directions and listen before crossing!"));
        Assert.Equal(0, Faults("mini circle"));

        Drive("", ("mode", 2), ("test", 6));
        Run("key b down", "wait 5", "call GameManager ShiftManualGear 0", "key w down", "wait 1.5", "call GameManager ShiftManualGear 1", "wait 1",
            "key w up", "enter movingOffEnd");
        Assert.Equal("Moving off steps completed successfully!", gm.subTextPanel.text);
        Drive("", ("mode", 2), ("test", 6));
        Run("call GameManager ShiftManualGear 0", "key w down", "wait 1.5", "call GameManager ShiftManualGear 1", "wait 1", "enter movingOffEnd");
        Assert.Equal("You did not put on your safety belf!", gm.subTextPanel.text);
        Drive("", ("mode", 2), ("test", 6), ("k53start", 1));
        Run("set GameManager.wLightOn true", "call GameManager startEngine", "key 1 down", "key 1 up", "wait 3");
        Assert.True(gm.subTextPanel.text == "Great, you took notice of the lit dashboard warning light" && !Scenes.Field<GameObject>(gm, "gameOverPanel").activeSelf);
        Assert.Empty(Engine.Errors);
    }

    [Fact]
    public void IndicatorAtTheStartBeltAndTheLanesSpeedLimitAreJudged()
    {
        Drive("startScript Start, inCheck In, indiCheckStart Side, checkBelt Belt, laneCheck Road");
        Run("set Start.isStart true", "set Road.speedLimit 60", "enter In", "enter Start", "enter Side", "call GameManager TriggerLookBothSides");
        MoveOff();
        Run("exit Start", "exit Side", "enter Belt", "exit Belt", "key b down", "wait 5", "enter Belt", "exit Belt", "wait 10", "enter Road",
            "key w down", "wait 2", "key w up");
        Assert.InRange(gm.playerVeh.speed, 30, 60);
        Assert.Equal(1, Faults("You did not indicate your intention to enter the public road!"));
        Assert.Equal(1, Faults("seatbelt"));
        Assert.Equal(0, Faults("speed limit"));
        Run("key w down", "wait 3", "key w up");
        Assert.True(gm.playerVeh.speed > 60);
        Assert.Equal(1, Faults("You exceeded the urban speed limit of 60KPH!"));

        Drive("startScript Start, inCheck In, indiCheckStart Side");
        Run("set Start.isStart true", "enter In", "enter Start", "enter Side", "call GameManager TriggerLookBothSides", "call GameManager rightIndicate");
        MoveOff();
        Run("exit Start", "exit Side");
        Assert.Equal(0, Faults("public road"));
        Assert.Empty(Engine.Errors);
    }

    [Fact]
    public void OvertakingWindowOpensBehindASameWayCarAndReversingMustStayBackward()
    {
        Drive("laneCheck Road, overTakeSC Sensor");
        Run("wait 10", "enter Road", "wait 0.1");
        var ai = GameObject.FindGameObjectsWithTag("AutonomousVehicle")[0].transform;
        ai.SetPositionAndRotation(gm.playerTransform.position + gm.playerTransform.forward * 8, Quaternion.LookRotation(-gm.playerTransform.forward));
        Run("enter Sensor AutonomousVehicle");
        Assert.False(gm.canOverTake);
        Run("exit Sensor AutonomousVehicle");
        ai.rotation = gm.playerTransform.rotation;
        Run("enter Sensor AutonomousVehicle");
        Assert.True(gm.canOverTake && gm.canOverTakeImg.enabled && gm.canHooter);
        Run("exit Sensor AutonomousVehicle");
        Assert.False(gm.canOverTake || gm.canOverTakeImg.enabled);

        // An oncoming car passes through the sensor while the window is open on the car ahead: the window stays on
        // that car, and once it has been overtaken it is credited
        var oncoming = gm.AIcars[1].transform;
        oncoming.gameObject.SetActive(true);
        oncoming.SetPositionAndRotation(gm.playerTransform.position + gm.playerTransform.forward * 4, Quaternion.LookRotation(-gm.playerTransform.forward));
        Run("enter Sensor AutonomousVehicle");
        ai.SetPositionAndRotation(gm.playerTransform.position + gm.playerTransform.forward * 2, gm.playerTransform.rotation);
        Run("enter Sensor AutonomousVehicle", "exit Sensor AutonomousVehicle");
        Assert.True(gm.canOverTake && gm.AIToOvertake == ai);
        ai.position = gm.playerTransform.position + gm.playerTransform.forward * 8;
        Run("enter Sensor AutonomousVehicle", "set GameManager.overTakeAttempted true");
        ai.SetPositionAndRotation(gm.playerTransform.position - gm.playerTransform.forward * 8, gm.playerTransform.rotation);
        Run("exit Sensor AutonomousVehicle");
        Assert.True(gm.overtook && !gm.canOverTake);

        Drive("", ("mode", 2), ("test", 4));
        Run("key r down", "key w down", "wait 1.5", "key w up", "key s down", "wait 2", "key s up", "spawn reverseInStraight Block", "enter Block",
            "key space down", "key space up", "key i down", "key i up", "key r up", "key n down", "key n up", "wait 1");
        Assert.Equal("Reversing in a straight line completed successfully!", gm.subTextPanel.text);
        Drive("", ("mode", 2), ("test", 4));
        Run("call GameManager ShiftManualGear 0", "key w down", "wait 1");
        Assert.Equal("Forward driving not permitted when doing the Straight Line Reversing", gm.subTextPanel.text);
        Assert.True(gm.gameEnded);
        Assert.Empty(Engine.Errors);
    }

    [Fact]
    public void StartFuelDepotUTurnAndArrivalPointsRunTheirChecks()
    {
        Drive("startScript Start, inCheck In, startScript Gas, startScript Gas2");
        Run("set Start.isStart true", "set Gas.isGas true", "set Gas2.isGas true", "enter In", "enter Start");
        MoveOff();
        Run("exit Start", "wait 10", "enter Gas", "wait 0.1", "exit Gas", "call GameManager leftIndicate", "enter Gas2", "wait 0.1", "exit Gas2");
        Assert.Equal(1, Faults("You need to check cross traffic before entering the public road! (FAIL!)"));
        Assert.Equal(1, Faults("You did not indicate your intention to turn!"));
        Run("spawn AtDepotTrigger Depot", "enter Depot", "spawn laneCheck Bay", "enter Bay", "key a down", "wait 1.5", "key a up", "exit Bay");
        Assert.Equal(0, Faults("kerb"));
        Halt();
        Run("call GameManager MenuAction_CallUTurnTime", "spawn startScript UTurn", "set UTurn.isUturn true");
        Assert.True(gm.uturnTime && gm.uTurnIcon.enabled);
        Run("enter UTurn", "exit UTurn");
        Assert.False(gm.uturnTime || gm.uTurnIcon.enabled || GameObject.Find("UTurn"));

        Run("spawn arrivedSC Spot", "enter Spot", "wait 4");
        Assert.True(gm.atTheSpot && !gm.gameEnded);
        Run("call GameManager cancelSignal", "key space down", "key space up", "key n down", "key n up", "key i down", "key i up", "wait 3");
        Assert.True(gm.gameEnded);
        Assert.Empty(Engine.Errors);
    }

    [Fact]
    public void TheHooterIsFreeOnlyWhileAPedestrianIsNear()
    {
        Drive("pedScript Ped");
        Run("wait 10", "enter laneCheck", "enter Ped", "key h down", "key h up", "exit Ped", "key h down", "key h up");
        Assert.Equal(1, Faults("You should only use the hooter to warn of immediate danger"));
    }

    [Fact]
    public void HittingAPoleFailsOnceAndBumperSensorsTellWhichEndMetACar()
    {
        Drive("poleHit Pole, colDetectSc Front, colDetectSc Rear");
        Run("set Front.isFront true");
        MoveOff();
        Run("enter Rear AutonomousVehicle");
        Assert.False(gm.isFront);
        Run("enter Front AutonomousVehicle", "hit Pole AutonomousVehicle");
        Assert.True(gm.isFront && !gm.gameEnded);
        Run("hit Pole", "wait 1.5", "hit Pole");
        Assert.True(gm.gameEnded);
        Assert.Equal("You hit a pole", gm.subTextPanel.text);
        Assert.Equal(1, Faults("You hit a pole"));
        Assert.Empty(Engine.Errors);
    }

    [Fact]
    public void ConesAndCarsTheDriverRunsIntoFailTheTest()
    {
        Drive("colDetectSc Front");
        Run("set Front.isFront true", "wait 20", "enter Front AutonomousVehicle", "hit Hatchback AutonomousVehicle", "wait 3");
        Assert.False(gm.gameEnded);
        MoveOff();
        Run("key w down", "hit Hatchback AutonomousVehicle", "key w up", "wait 3");
        Assert.True(gm.gameEnded);
        Assert.Equal(1, Faults("You have collided with another vehicle!"));
        Drive("");
        Run("wait 20", "hit Hatchback cone", "wait 2");
        Assert.True(gm.gameEnded);
        Assert.Equal("You have hit a cone", gm.subTextPanel.text);
        Assert.Empty(Engine.Errors);
    }

    [Fact]
    public void ThrottleWithTheParkingBrakeOnFailsTheTest()
    {
        Drive("");
        Run("key space down", "key space up");
        MoveOff();
        Assert.Equal(1, Faults("You forgot to release the parking brake!"));
        Assert.True(gm.gameEnded);
    }

    [Fact]
    public void SideParkingJudgesTheIndicatorWithoutBlamingTheKerbSideOfADriverWhoIndicated()
    {
        Drive("", ("mode", 2), ("test", 1));
        Run("key r down", "key w down", "wait 1", "key w up");
        Assert.Equal(1, Faults("You did not indicate your intention to turn"));
        Drive("", ("mode", 2), ("test", 1));
        Run("call GameManager leftIndicate", "key r down", "key w down", "wait 1", "key w up");
        Assert.Equal(0, Faults("kerb"));
    }

    [Fact]
    public void TheIndicatorKeysSignalAndSwitchOffAsTheStalkDoes()
    {
        Drive("", ("mode", 2), ("test", 1));
        Run("key e down", "key e up");
        Assert.True(gm.indicated);
        Run("key e down", "key e up");
        Assert.False(gm.indicated);
        Run("key q down", "key q up", "key r down", "key w down", "wait 1", "key w up");
        Assert.Equal(0, Faults("You did not indicate your intention to turn"));
    }
}
