using System.Collections.Generic;
using System.Linq;
using TrafficSimulation;
using UnityEngine;

public static partial class Scenes
{
    /// <summary>
    /// The Drive scene's road network, as plain as the traffic scripts need it: a one-way loop of four segments
    /// (north along x = 0 from the start, east along z = 500, south along x = 200, west along z = -100); the spawn
    /// spots GameManager reads (its traffic toggles and AI-car count slider are the HUD's); the spawn zones, a lane and
    /// a pedestrian crossing near the start (pedestrians further than 200 m from the player are hidden); the train on
    /// a railway along x = 100 with its level crossing on the west road; and a car driven by the keyboard through the
    /// traffic asset. Returns the scripts to fill.
    /// </summary>
    static List<Component> BuildTraffic(GameManager gm)
    {
        var system = new GameObject("Traffic System").AddComponent<TrafficSystem>();
        Road(system, "North Road", (0, -100), (0, 100), (0, 300), (0, 500));
        Road(system, "East Road", (100, 500), (200, 500));
        Road(system, "South Road", (200, 300), (200, 100), (200, -100));
        Road(system, "West Road", (100, -100), (0, -100));
        for (int i = 0; i < 4; i++) system.segments[i].nextSegments.Add(system.segments[(i + 1) % 4]);

        SetField(gm, "AIspawnSpots", new List<Transform> { RoadSpot("AI Spot 1", 0, 150, 0), RoadSpot("AI Spot 2", 0, 300, 0),
            RoadSpot("AI Spot 3", 0, 450, 0), RoadSpot("AI Spot 4", 60, 500, 90), RoadSpot("AI Spot 5", 140, 500, 90),
            RoadSpot("AI Spot 6", 200, 400, 180), RoadSpot("AI Spot 7", 200, 200, 180), RoadSpot("AI Spot 8", 200, 0, 180),
            RoadSpot("AI Spot 9", 150, -100, 270), RoadSpot("AI Spot 10", 50, -100, 270) });
        var heavySpot = Zone<checkAIcar>("HeavySpot", 200, 250, 180);
        heavySpot.tag = "heavyLane";
        gm.nearestSPlist = new List<Transform> { RoadSpot("Top-up Spot", 0, 250, 0), heavySpot.transform };
        gm.nearestSpawnSpot = gm.nearestSPlist[0];
        SetField(gm, "pedsSpawnPoints", Enumerable.Range(0, 10).Select(i => RoadSpot("Kerb " + (i + 1), -5, 20 + 50 * i, 90)).ToList());

        var hide = Zone<hideAI>("HideZone", 0, -20, 0);
        SetField(hide, "spotRot", RoadSpot("Hide Return Spot", 200, 450, 180));
        var spawner = Zone<AISpawner>("TrafficSpawner", 0, 10, 0);
        spawner.mySPs = new List<Transform> { RoadSpot("Spawner Spot 1", 0, 40, 0), RoadSpot("Spawner Spot 2", 0, 60, 0) };
        var lane = Zone<laneCheck>("NorthLane", 0, 50, 0);
        lane.GetComponent<BoxCollider>().size = new Vector3(8, 3, 100);
        var dsp = Zone<dspSpawnAI>("DistanceSpawner", 0, 130, 0);
        SetField(dsp, "spot", dsp.transform);
        SetField(dsp, "sgSpot1", system.segments[0]);
        SetField(dsp, "myLane", system.segments[0].gameObject);
        SetField(gm, "dspSpawnAIscripts", new List<dspSpawnAI> { dsp });
        var carZone = Zone<spawnAI>("CarSpawnZone", 0, 150, 0);
        SetField(carZone, "spot", RoadSpot("Car Spawn Spot", 0, 220, 0));
        SetField(carZone, "forVehicle", true);
        var pedZone = Zone<spawnAI>("PedestrianSpawnZone", 0, 80, 0);
        SetField(pedZone, "spot", RoadSpot("Pedestrian Spawn Spot", -5, 110, 90));
        var crossing = Zone<AISpawner>("PedestrianCrossing", 0, 20, 0);
        crossing.mySPs = new List<Transform> { RoadSpot("Crossing Kerb", -5, 50, 90) };
        SetField(crossing, "AIcar", false);
        SetField(crossing, "mySpot", RoadSpot("Crossing Far Kerb", 5, 50, 90));
        var scripts = new List<Component> { heavySpot, hide, spawner, lane, dsp, carZone, pedZone, crossing };

        var train = new GameObject("Train") { tag = "train" };
        train.SetActive(false);
        train.transform.position = new Vector3(100, 0, -40);
        train.AddComponent<Rigidbody>().isKinematic = true;
        train.AddComponent<BoxCollider>().size = new Vector3(3, 4, 40);
        train.AddComponent<AudioSource>();
        var mover = train.AddComponent<moveTrain>();
        SetField(mover, "rb", train.GetComponent<Rigidbody>());
        SetField(mover, "maxPos", -40f);
        SetField(mover, "minPos", -160f);
        SetField(gm, "trainObj", train);
        gm.trainWaiting = true;
        var levelCross = Zone<AIlevelCross>("LevelCrossing", 100, -100, 270);
        scripts.AddRange(new Component[] { mover, levelCross, Zone<carTrigger>("CrossingQueue", 112, -100, 270),
            Zone<trainTrigger>("CrossingApproach", 125, -100, 270) });

        var keyboardCar = new GameObject("KeyboardCar");
        keyboardCar.transform.position = new Vector3(-30, 0, 0);
        keyboardCar.AddComponent<Rigidbody>().mass = 1200;
        keyboardCar.AddComponent<BoxCollider>().size = new Vector3(1.8f, 1.5f, 4.2f);
        keyboardCar.AddComponent<WheelDrive>();
        keyboardCar.AddComponent<VehicleController>();
        return scripts;
    }

    /// <summary>A segment of the traffic system with its waypoints as children, in driving order.</summary>
    static Segment Road(TrafficSystem system, string name, params (float x, float z)[] points)
    {
        var segment = new GameObject(name).AddComponent<Segment>();
        segment.transform.SetParent(system.transform, false);
        segment.id = system.segments.Count;
        foreach (var (x, z) in points) Child(segment.gameObject, "Waypoint " + segment.transform.childCount, new Vector3(x, 0, z));
        system.segments.Add(segment);
        return segment;
    }

    /// <summary>A spot on the ground facing the given heading (degrees from north, clockwise).</summary>
    static Transform RoadSpot(string name, float x, float z, float heading)
    {
        var spot = Spot(name, x, z);
        spot.rotation = Quaternion.Euler(0, heading, 0);
        return spot;
    }

    /// <summary>A trigger zone on the road carrying the script.</summary>
    static T Zone<T>(string name, float x, float z, float heading) where T : Component
    {
        var zone = RoadSpot(name, x, z, heading).gameObject;
        var box = zone.AddComponent<BoxCollider>();
        box.isTrigger = true;
        box.size = new Vector3(8, 3, 8);
        return zone.AddComponent<T>();
    }
}
