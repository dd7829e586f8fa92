using System.Linq;
using TrafficSimulation;
using UnityEngine;
using UnityEngine.Purchasing;
using Xunit;

public class TrafficTests : HostTest
{
    static GameManager Gm => Object.FindObjectOfType<GameManager>();
    static VehicleAI Car(string zone) => Object.FindObjectsOfType<VehicleAI>()
        .OrderBy(c => (c.transform.position - GameObject.Find(zone).transform.position).sqrMagnitude).First();

    /// <summary>A subscriber (paid in the store) who has had the trial, on the road test from the test spot, the
    /// start panel closed.</summary>
    static void StartDrive(params (string, int)[] prefs)
    {
        StoreController.PayForTests = true;
        Start("Vehicles");
        Run("call IAPManager BuyProduct com.mycompany.mygame.my_vip_pass_subscription");
        StoreController.PayForTests = false;
        Start("Drive", prefs.Concat(new[] { ("mode", 1), ("RandomStartSpot", 0), ("HasAttemptedAutoTrial", 1), ("K53TrialActivated", 1) }).ToArray());
        Run("wait 2", "call GameManager CloseStartPanelAndStartGame");
    }

    /// <summary>Starts the engine, releases the parking brake and drives north.</summary>
    static void DriveOn(float seconds) => Run("key i down", "key i up", "key space down", "key space up",
        "key c down", "key f1 down", "wait 1", "key c up", "key w down", $"wait {seconds}", "key w up", "key f1 up");

    [Fact]
    public void TrafficComesFromThePoolsAndFollowsTheSettings()
    {
        StartDrive();
        Assert.Equal(20, Gm.AIcars.Count);
        Assert.Equal(10, Gm.HeavyAIcarsList.Count);
        Run("set GameManager.trafficToggle true");
        Assert.True(Gm.spawnedAICars.Distinct().Count() >= 10);
        Assert.Equal(Gm.spawnedAICars.Count, Gm.spawnedAICars.Distinct().Count());
        Run("set GameManager.trafficToggle false");
        Assert.All(Gm.spawnedAICars, c => Assert.False(c.activeSelf));
        Run("set GameManager.trafficToggle true", "set GameManager.numberOfAIcarsSlider 13", "wait 25");
        Assert.Equal(13, Gm.spawnedAICars.Count);
        Assert.All(Gm.spawnedAICars, c => Assert.True(c.activeSelf));
        Assert.Contains(Engine.Log, l => l.Contains("DSP spawning"));
        Assert.Empty(Engine.Errors);
    }

    [Fact]
    public void SavedTrafficSettingSpawnsTheFirstCarsAtStart()
    {
        StartDrive(("traf", 1));
        Assert.True(Gm.spawnedAICars.Count >= 10);
    }

    [Fact]
    public void SpawnerPlacesDistinctCarsFromThePoolNearThePlayer()
    {
        StartDrive();
        Run("set GameManager.trafficToggle true");
        int pool = Gm.AIcars.Count;
        Run("enter TrafficSpawner");
        var placed = Gm.spawnedAICars.Skip(Gm.spawnedAICars.Count - 2).ToList();
        Assert.Equal(2, placed.Distinct().Count());
        Assert.Equal(pool - 2, Gm.AIcars.Count);
        Assert.All(placed, c => Assert.DoesNotContain(c, Gm.AIcars));
        Assert.Empty(Engine.Errors);
    }

    [Fact]
    public void CarsAreHeldNearThePlayerAndTakenBackWhenFar()
    {
        StartDrive();
        Run("set GameManager.trafficToggle true", "enter TrafficSpawner", "enter HideZone AutonomousVehicle");
        var held = Car("HideZone");
        var second = Gm.spawnedAICars.First(c => c != held.gameObject).GetComponent<VehicleAI>();
        second.transform.position = GameObject.Find("HideZone").transform.position;
        Run("enter HideZone AutonomousVehicle", "wait 2");
        Assert.Equal((Status.STOP, Status.STOP), (held.vehicleStatus, second.vehicleStatus));
        DriveOn(4);
        Assert.True(held.transform.position.z > 400);
        Run("wait 1");
        Assert.Equal((Status.GO, Status.STOP), (held.vehicleStatus, second.vehicleStatus));
        Run("exit HideZone AutonomousVehicle", "wait 8"); // the first car has left, taken back; the second goes after the cool-off
        Assert.True(second.transform.position.z > 400);
        Assert.Equal(Status.GO, second.vehicleStatus);
    }

    [Fact]
    public void BrokenDownCarIsRepairedOnceThePlayerIsFar()
    {
        StartDrive();
        Run("set GameManager.trafficToggle true", "enter TrafficSpawner", "enter NorthLane AutonomousVehicle");
        for (int i = 0; i < 200 && !Gm.AIbroken; i++) Run("enter NorthLane", "exit NorthLane");
        var broken = Gm.AIToBreak;
        Run("wait 2");
        Assert.True(broken.broken);
        Assert.Equal(0f, broken.speed);
        DriveOn(8);
        Assert.False(Gm.AIbroken);
        Assert.False(broken.broken);
        Assert.True(broken.speed > 0);
    }

    [Fact]
    public void PedestriansCrossFillTheKerbsAndComeBackAfterRelease()
    {
        StartDrive(("pedest", 1));
        Run("enter PedestrianCrossing", "wait 9");
        Assert.True((Gm.spawnedPed.transform.root.position - new Vector3(4.5f, 0, 50)).magnitude < 0.1f);
        Run("wait 35");
        Assert.Empty(Gm.hiddenPeds);
        DriveOn(14);
        Run("key s down", "wait 6", "key s up", "wait 30");
        var shown = Object.FindObjectsOfType<pedScript>();
        Assert.Equal(5, shown.Length + Gm.hiddenPeds.Count);
        Assert.True(shown.Length > 1);
        Assert.All(shown, p => Assert.True((p.transform.position - Gm.playerTransform.position).magnitude < 200));
    }

    [Fact]
    public void PedestriansSwitchedOnMidDriveComeAtTheKerbsAndSwitchedOffLeaveTheRoad()
    {
        StartDrive();
        Run("wait 11", "set GameManager.pedToggle true", "wait 10");
        Assert.All(Object.FindObjectsOfType<pedScript>(), p => Assert.Equal(-5, p.transform.position.x)); // the kerb spawn points, not the pool at the origin
        Run("set GameManager.pedToggle false");
        Assert.True(Object.FindObjectsOfType<pedScript>().Length == 0 && Gm.hiddenPeds.Count == 5);
    }

    [Fact]
    public void PedestriansAtALightCrossingWalkOnlyOnRed()
    {
        StartDrive(("pedest", 1));
        Run("wait 10", "spawn RedLightStatus Light", "spawn pedTLcross Walk", "set Light.lightGroupId 1", "wait 9");
        var walk = GameObject.Find("Walk").transform;
        walk.GetComponent<pedTLcross>().AIobj = null; // the pedestrian's AI object is looked up, not set in the scene
        var peds = Object.FindObjectsOfType<pedScript>().Take(2).ToArray();
        foreach (var ped in peds) // two pedestrians waiting at the crossing step into it one after the other
        {
            ped.AIobj.SetActive(false);
            ped.transform.SetPositionAndRotation(walk.position, walk.rotation);
            Run("enter Walk Animal");
            ped.transform.position += walk.right * 2;
        }
        Assert.All(peds, p => Assert.True(p.AIobj.activeSelf && p.inTrafficLights));
        Run("set Light.lightGroupId 2", "wait 0.1");
        Assert.All(peds, p => Assert.False(p.AIobj.activeSelf || p.inTrafficLights));
    }

    [Fact]
    public void HootingIsFaultedUnlessAPedestrianIsThere()
    {
        StartDrive(("pedest", 1));
        Run("wait 10", "enter NorthLane", "key h down", "key h up");
        Assert.True(Shown("You should only use the hooter to warn of immediate danger"));
        var ped = Object.FindObjectOfType<pedScript>();
        Run("wait 4", $"enter {ped.name}", "key h down", "key h up");
        Assert.False(Shown("hooter"));
        Assert.False(ped.AIobj.activeSelf);
        Run($"exit {ped.name}");
        Assert.True(ped.AIobj.activeSelf);
    }

    [Fact]
    public void TrainWaitsForThePlayerRunsAndStopsAndCarsQueueBehindIt()
    {
        StartDrive();
        var train = GameObject.Find("Train").transform;
        Run("set GameManager.trafficToggle true", "wait 35");
        Assert.Equal(-40, train.position.z);
        Run("enter CrossingApproach", "wait 35");
        Assert.True(train.position.z < -40);
        Run("enter LevelCrossing train", "enter CrossingQueue AutonomousVehicle", "wait 4");
        var car = Object.FindObjectOfType<AIlevelCross>().vehiclesQueue.Single();
        Assert.Equal(Status.STOP, car.vehicleStatus);
        Run("exit LevelCrossing train", "wait 1");
        Assert.Equal(Status.GO, car.vehicleStatus);
        Run("wait 15");
        Assert.True(Gm.leftEnd);
        Assert.Empty(Engine.Errors);
    }

    [Fact]
    public void CarOnTheCrossingStopsForTheTrainAndGoesAfterIt()
    {
        StartDrive();
        Run("set GameManager.trafficToggle true", "enter CrossingQueue AutonomousVehicle", "wait 2.5");
        var car = Object.FindObjectOfType<AIlevelCross>().vehiclesQueue.Single();
        Assert.Equal(Status.GO, car.vehicleStatus);
        Run("enter LevelCrossing train", "wait 1");
        Assert.Equal(Status.STOP, car.vehicleStatus);
        Run("exit LevelCrossing train", "wait 1");
        Assert.Equal(Status.GO, car.vehicleStatus);
    }

    [Fact]
    public void KeyboardDrivesTheTrafficAssetCar()
    {
        Start("Drive");
        var car = GameObject.Find("KeyboardCar").transform;
        Run("key w down", "wait 3", "key d down", "wait 0.3", "key w up", "key d up");
        Assert.True(car.position.z > 15);
        Assert.True(car.forward.x > 0.2f);
        Run("key space down", "wait 3", "key space up");
        Assert.Equal(0f, car.GetComponent<WheelDrive>().speed);
        Assert.Empty(Engine.Errors);
    }
}
