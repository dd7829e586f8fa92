using System;
using System.Collections.Generic;
using System.Linq;
using TrafficSimulation;
using UnityEngine;
using UnityEngine.EventSystems;

public static partial class Scenes
{
    /// <summary>The player's vehicles by index, as LevelChanger and GameManager number them: 6 is the Code 10 truck,
    /// 10 the Code 14 truck with its trailer, 11 the motorbike.</summary>
    static readonly (string name, float mass, int gears)[] driveVehicles =
    {
        ("Hatchback", 1100, 5), ("Sedan", 1300, 5), ("Hatchback Sport", 1200, 6), ("Bakkie", 1600, 5), ("SUV", 1900, 6),
        ("Minibus", 2200, 5), ("Truck", 7500, 6), ("Bus", 11000, 6), ("Tipper", 12000, 6), ("Rigid Truck", 14000, 6),
        ("Articulated Truck", 16000, 6), ("Motorbike", 200, 6),
    };

    static void BuildDrive()
    {
        new GameObject("EventSystem").AddComponent<EventSystem>();
        var camera = new GameObject("RCC_Camera") { tag = "MainCamera" };
        camera.AddComponent<Camera>();
        camera.AddComponent<RCC_Camera>();
        RCC_SceneManager.Instance.activePlayerCamera = camera.GetComponent<RCC_Camera>();

        var holder = new GameObject("GameManager");
        holder.AddComponent<AudioSource>();
        var gm = holder.AddComponent<GameManager>();
        var levelChanger = holder.AddComponent<LevelChanger>();
        var scripts = new List<Component> { gm, levelChanger, holder.AddComponent<TrialManager>(), holder.AddComponent<TTSWrapper>(),
            holder.AddComponent<TrailerManager>(), holder.AddComponent<RCC_InputManager>(),
            Make<CarTweakerUI>(), Make<CcManager>(), Make<DraggableShifter>(), Make<InclineStart>(), Make<MiniMapComponent>(),
            Make<SwipeDetector>(), Make<TutorialHandController>(), Make<stopIncline>(), Make<movingOffEnd>(), Make<laneCheck>() };
        WireFader(levelChanger);

        var cars = driveVehicles.Select((v, i) => i == 11 ? Motorbike(v.name) : Car(v.name, v.mass, v.gears)).ToList();
        scripts.AddRange(cars.Select(c => c.GetComponent<forTheCar>()).Where(c => c));
        SetField(gm, "Cars", cars);
        var player = cars[PlayerIndex()];
        if (player.GetComponent<RCC_CarControllerV3>() == null) player = cars[0];
        SetField(gm, "playerVeh", player.GetComponent<RCC_CarControllerV3>());
        SetField(gm, "playerTransform", player.transform);
        RCC_SceneManager.Instance.activePlayerVehicle = player.GetComponent<RCC_CarControllerV3>();
        SetField(gm, "bikeController", cars[11].GetComponent<MotorcycleController>());
        SetField(gm, "bike1", cars[11]);

        SetField(gm, "testSPspot", Spot("Test Start", 0, 0));
        SetField(gm, "startposi", new List<Transform> { Spot("Start 1", 0, 0), Spot("Start 2", 40, 0), Spot("Start 3", 80, 0) });
        SetField(gm, "startposi2", new List<Transform> { Spot("Truck Start 1", 0, 20), Spot("Truck Start 2", 40, 20) });
        SetField(gm, "arriveSpots", new List<Transform> { Spot("Arrival 1", 0, 400), Spot("Arrival 2", 200, 400), Spot("Arrival 3", 400, 400) });
        SetField(gm, "truckSpot", Spot("Truck Spot", 0, 20));

        SetField(gm, "prefabCars", new List<GameObject> { TrafficCar("AI Car", 1200), TrafficCar("AI Van", 1800) });
        SetField(gm, "prefabsHeavyMotor", new List<GameObject> { TrafficCar("AI Truck", 9000) });
        SetField(gm, "pedestrianPrefabs", new List<GameObject> { Pedestrian() });

        Filler.Fill(scripts.ToArray());
        Yard(gm);
    }

    /// <summary>The vehicle GameManager switches on: PlayerVehicleIndex, or by licence code in yard mode.</summary>
    static int PlayerIndex()
    {
        if (PlayerPrefs.GetInt("mode") == 2) return PlayerPrefs.GetInt("code", 0) switch { 10 => 6, 14 => 10, _ => 0 };
        int index = PlayerPrefs.GetInt("PlayerVehicleIndex", 0);
        return index is >= 0 and < 12 ? index : 0;
    }

    static Transform Spot(string name, float x, float z)
    {
        var t = new GameObject(name).transform;
        t.position = new Vector3(x, 0, z);
        return t;
    }

    static Transform Child(GameObject parent, string name, Vector3 localPosition)
    {
        var t = new GameObject(name).transform;
        t.SetParent(parent.transform, false);
        t.localPosition = localPosition;
        return t;
    }

    /// <summary>A player's car: body collider, rigidbody, the car controller and the per-car data GameManager reads.</summary>
    static GameObject Car(string name, float mass, int gears)
    {
        var go = new GameObject(name) { tag = "Player" };
        go.SetActive(false);
        go.AddComponent<Rigidbody>().mass = mass;
        var body = go.AddComponent<BoxCollider>();
        body.size = mass > 5000 ? new Vector3(2.5f, 3.2f, 9f) : new Vector3(1.8f, 1.5f, 4.2f);
        go.AddComponent<RCC_CarControllerV3>().totalGears = gears;
        go.AddComponent<BCG_EnterExitVehicle>();
        var data = go.AddComponent<forTheCar>();
        data.carMainCollider = body;
        data.getInPos = Child(go, "GetInPos", new Vector3(-1.2f, 0, 0));
        data.carFrontTip = Child(go, "FrontTip", new Vector3(0, 0, body.size.z / 2));
        data.mirrors = Cameras(go, "Mirrors", "Left", "Right", "Rear");
        data.carMirrors = Cameras(go, "CarMirrors", "LeftMirror", "RightMirror", "LeftSideView", "RightSideView");
        return go;
    }

    /// <summary>A child holding one camera per name, in that order (GameManager reads mirrors by child index).</summary>
    static GameObject Cameras(GameObject parent, string name, params string[] names)
    {
        var holder = Child(parent, name, Vector3.zero);
        foreach (var n in names) Child(holder.gameObject, n, Vector3.zero).gameObject.AddComponent<Camera>();
        return holder.gameObject;
    }

    static GameObject Motorbike(string name)
    {
        var go = new GameObject(name) { tag = "Player" };
        go.SetActive(false);
        go.AddComponent<Rigidbody>().mass = 200;
        go.AddComponent<BoxCollider>().size = new Vector3(0.8f, 1.2f, 2.1f);
        var bike = go.AddComponent<MotorcycleController>();
        var body = Child(go, "MainBody", Vector3.zero);
        bike.WheelConfig.AxleFront = Child(body.gameObject, "AxleFront", new Vector3(0, 0.3f, 0.7f));
        bike.WheelConfig.AxleBack = Child(body.gameObject, "AxleBack", new Vector3(0, 0.3f, -0.7f));
        bike.WheelConfig.WheelFront = Child(bike.WheelConfig.AxleFront.gameObject, "WheelFront", Vector3.zero);
        bike.WheelConfig.WheelBack = Child(bike.WheelConfig.AxleBack.gameObject, "WheelBack", Vector3.zero);
        bike.Settings.CenterOfMassTarget = Child(go, "CenterOfMass", new Vector3(0, 0.4f, 0));
        return go;
    }

    /// <summary>A traffic car prefab: the traffic asset's AI driving its wheels, with a body collider.</summary>
    static GameObject TrafficCar(string name, float mass)
    {
        var go = Engine.Prefab(new GameObject(name) { tag = "AutonomousVehicle" });
        go.AddComponent<Rigidbody>().mass = mass;
        go.AddComponent<BoxCollider>().size = mass > 5000 ? new Vector3(2.5f, 3.2f, 9f) : new Vector3(1.8f, 1.5f, 4.2f);
        go.AddComponent<WheelDrive>();
        go.AddComponent<VehicleAI>();
        return go;
    }

    static GameObject Pedestrian()
    {
        var go = Engine.Prefab(new GameObject("Pedestrian") { tag = "Pedestrian" });
        go.AddComponent<Rigidbody>().mass = 70;
        go.AddComponent<BoxCollider>().size = new Vector3(0.5f, 1.8f, 0.5f);
        go.AddComponent<MalbersAnimations.Controller.AI.MAnimalAIControl>();
        var ped = go.AddComponent<pedScript>();
        Filler.Fill(ped);
        return go;
    }
}
