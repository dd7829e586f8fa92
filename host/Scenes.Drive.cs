using System;
using System.Collections.Generic;
using System.Linq;
using TrafficSimulation;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public static partial class Scenes
{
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
        var scripts = new List<Component> { gm, levelChanger, Make<TrialManager>(), Make<TTSWrapper>(),
            holder.AddComponent<TrailerManager>(), holder.AddComponent<RCC_InputManager>(),
            Make<CarTweakerUI>(), Make<CcManager>(), Make<DraggableShifter>(), Make<InclineStart>(), Make<MiniMapComponent>(),
            Make<SwipeDetector>(), Make<TutorialHandController>(ui: true), Make<stopIncline>(), Make<movingOffEnd>(), Make<laneCheck>() };
        var store = Make<IAPManager>();
        scripts.AddRange(new Component[] { store, Make<LicenseManager>() });
        var lockedSign = new GameObject("lockedSign"); // the inactive sign GameManager copies over each road sign for free users
        lockedSign.SetActive(false);
        lockedSign.AddComponent<BoxCollider>().isTrigger = true;
        scripts.Add(lockedSign.AddComponent<lockedSign>());
        SetField(gm, "lockedSign", lockedSign);
        SetField(gm, "signObjs", new List<GameObject> { new GameObject("Road Sign") });
        foreach (var name in new[] { "highWayBlock1", "highWayBlock2", "tempTurnRightNo", "canceSubPanel" }) // shown only once premium is locked
        {
            var hidden = new GameObject(name);
            hidden.SetActive(false);
            SetField(gm, name, hidden);
        }
        WireFader(levelChanger);

        var cars = vehicles.Select((v, i) => i == 11 ? Motorbike(v.name) : Car(v.name, v.weight, v.gears)).ToList(); // as in Vehicles
        scripts.AddRange(cars.Select(c => c.GetComponent<forTheCar>()).Where(c => c));
        SetField(gm, "Cars", cars);
        var player = cars[PlayerIndex()];
        if (player.GetComponent<RCC_CarControllerV3>() == null) player = cars[0];
        SetField(gm, "playerVeh", player.GetComponent<RCC_CarControllerV3>());
        SetField(gm, "playerTransform", player.transform);
        RCC_SceneManager.Instance.activePlayerVehicle = player.GetComponent<RCC_CarControllerV3>();
        SetField(gm, "bikeController", cars[11].GetComponent<MotorcycleController>());
        SetField(gm, "bike1", cars[11]);
        BikeScene(gm, cars[11].GetComponent<MotorcycleController>(), player);

        SetField(gm, "testSPspot", Spot("Test Start", 0, 0));
        SetField(gm, "startposi", new List<Transform> { Spot("Start 1", 0, 0), Spot("Start 2", 40, 0), Spot("Start 3", 80, 0) });
        SetField(gm, "startposi2", new List<Transform> { Spot("Truck Start 1", 0, 20), Spot("Truck Start 2", 40, 20) });
        SetField(gm, "arriveSpots", new List<Transform> { Spot("Arrival 1", 0, 400), Spot("Arrival 2", 200, 400), Spot("Arrival 3", 400, 400) });
        SetField(gm, "truckSpot", Spot("Truck Spot", 0, 20));

        SetField(gm, "prefabCars", new List<GameObject> { TrafficCar("AI Car", 1200), TrafficCar("AI Van", 1800) });
        SetField(gm, "prefabsHeavyMotor", new List<GameObject> { TrafficCar("AI Truck", 9000) });
        SetField(gm, "pedestrianPrefabs", new List<GameObject> { Pedestrian(player.transform) });
        scripts.AddRange(BuildTraffic(gm));

        Filler.Fill(scripts.ToArray());
        SetField(store, "levelChanger", null); // in Drive the store reports to GameManager, whose store panel this is
        DriveHud(gm, levelChanger);
        Yard(gm);
        BuildDriveParts(gm, cars);
        ApplyInspector(scripts);
    }

    /// <summary>
    /// The driving HUD as the scene file holds it: the panels the code opens start hidden (the pause menu with its
    /// buttons), the dropdowns have their options and the sliders their ranges, the settings controls call their
    /// handlers, the gear-knob spots lie on an H pattern, and the dashboard shows
    /// the active car's speed, rpm and gear.
    /// </summary>
    static void DriveHud(GameManager gm, LevelChanger levelChanger)
    {
        foreach (var panel in new[] { "StartPanel", "optionsPanel", "ignitionPanel", "gameOverPanel", "arrivedPanel", "arrivedYardPanel",
            "arrivedPanelClutchC", "PCcontrolsPanel" })
            Panel(gm, panel);
        Panel(gm, "PauseMenuPanel");
        var pause = ((GameObject)Field(gm, "PauseMenuPanel")).transform;
        Button(pause, "Resume", gm.togglePause);
        Button(pause, "Restart", levelChanger.Restart);
        Button(pause, "Main Menu", levelChanger.FadeToNextLevelDDD);
        ((Button)Field(gm, "retestGameOverBtn")).onClick.AddListener(gm.resetAfterGameOver);
        ((Button)Field(gm, "retestGameOverBtn")).transform.SetParent(((GameObject)Field(gm, "gameOverPanel")).transform);
        Button(((GameObject)Field(gm, "arrivedPanel")).transform, "Drive Again", levelChanger.Restart);

        ((Dropdown)Field(gm, "Difficulty")).AddOptions(new List<string> { "Beginner", "Intermediate", "Advanced" });
        foreach (var dropdown in new[] { "mddown", "controller" })
            ((Dropdown)Field(gm, dropdown)).AddOptions(new List<string> { "Buttons", "Steering wheel", "Slider" });
        var aiCars = (Slider)Field(gm, "numberOfAIcarsSlider");
        aiCars.wholeNumbers = true;
        aiCars.maxValue = 20;
        var speed = (Slider)Field(gm, "wholeGameTimeScaleSlider");
        speed.minValue = 0.25f;
        speed.maxValue = 2f;
        speed.value = 1f;
        ((Slider)Field(gm, "beltSlider")).maxValue = 50f; // the belt slides in from 43.4 (retractValue)

        ((Dropdown)Field(gm, "Difficulty")).onValueChanged.AddListener(_ => gm.DifficultyChange());
        aiCars.onValueChanged.AddListener(_ => gm.adjustNumberOfAIcars());
        speed.onValueChanged.AddListener(_ => gm.WholeGameTimeScale());
        foreach (var (toggle, handler) in new (string, Action)[] { ("trafficToggle", gm.toggleTraffic), ("pedToggle", gm.togglePedestrians),
            ("mirrorsToggler", gm.mirrorsToggle), ("carMirrorsToggle", gm.toogleRenderMirrors), ("observationCheckToggle", gm.ToggleObservationCheck),
            ("useWarningToggle", gm.toggleAccCount), ("enableTTSToggle", gm.ToggleTTS), ("AutomaticClutchToggle", gm.toggleClutchType),
            ("StallToggle", gm.toggleEngineStall), ("StartInCarToggle", gm.startInCarToggle) })
            ((Toggle)Field(gm, toggle)).onValueChanged.AddListener(_ => handler());

        string[] gears = { "gNSprite", "g1Sprite", "g2Sprite", "g3Sprite", "g4Sprite", "g5Sprite", "g6Sprite", "gRSprite" };
        for (int i = 0; i < gears.Length; i++)
            ((Image)Field(gm, gears[i])).transform.position = i == 0 ? Vector3.zero : new Vector3(((i - 1) / 2 - 1) * 40, i % 2 == 1 ? 60 : -60, 0);
        SetField(gm, "laneTrans", null); // the lane the car is in: set by the lane triggers
        gm.lookSpeed = 50; // a side glance slows by 5°/s²: from 50°/s it reaches lookMax (100°) in about 2 s

        var dashboard = new GameObject("Dashboard").AddComponent<RCC_UIDashboardDisplay>();
        dashboard.KMHLabel = Make<Text>("KMHLabel");
        dashboard.RPMLabel = Make<Text>("RPMLabel");
        dashboard.GearLabel = Make<Text>("GearLabel");
        dashboard.leftIndicator = Make<Image>("leftIndicator");
        dashboard.rightIndicator = Make<Image>("rightIndicator");
        dashboard.Headlights = Make<Image>("Headlights");
    }

    static void Button(Transform parent, string name, UnityEngine.Events.UnityAction click)
    {
        var button = new GameObject(name, typeof(RectTransform)).AddComponent<Button>();
        button.transform.SetParent(parent);
        button.onClick.AddListener(click);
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
        var controller = go.AddComponent<RCC_CarControllerV3>();
        controller.totalGears = gears;
        controller.runEngineAtAwake = false; // the learner starts the engine (key or start button)
        go.AddComponent<BCG_EnterExitVehicle>();
        var data = go.AddComponent<forTheCar>();
        data.carMainCollider = body;
        SetField(data, "canBlindSpot", mass < 5000); // heavy vehicles are observed through their mirrors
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
        BikeParts(bike, body);
        return go;
    }

    /// <summary>A traffic car prefab: the traffic asset's AI driving its wheels, with a body collider.</summary>
    static GameObject TrafficCar(string name, float mass)
    {
        var go = Engine.Prefab(new GameObject(name) { tag = "AutonomousVehicle" });
        go.SetActive(false);
        go.AddComponent<Rigidbody>().mass = mass;
        go.AddComponent<BoxCollider>().size = mass > 5000 ? new Vector3(2.5f, 3.2f, 9f) : new Vector3(1.8f, 1.5f, 4.2f);
        go.AddComponent<WheelDrive>();
        var hazardLights = Child(go, "Hazard Lights", Vector3.zero).gameObject;
        hazardLights.SetActive(false);
        go.AddComponent<VehicleAI>().sfx = hazardLights;
        return go;
    }

    /// <summary>A pooled pedestrian: the body (tagged Animal, with its trigger and pedScript), under it the AI mount and
    /// the AI walking the body toward its target.</summary>
    static GameObject Pedestrian(Transform player)
    {
        var go = Engine.Prefab(new GameObject("Pedestrian") { tag = "Animal" });
        go.SetActive(false);
        var body = go.AddComponent<Rigidbody>();
        body.mass = 70;
        var zone = go.AddComponent<BoxCollider>();
        zone.isTrigger = true;
        zone.size = new Vector3(3, 1.8f, 3);
        var ai = Child(Child(go, "AI Mount", Vector3.zero).gameObject, "AI", Vector3.zero).gameObject;
        var ped = go.AddComponent<pedScript>();
        ped.AIobj = ai;
        ped.canHide = true;
        ped.playerPos = player;
        SetField(ped, "meRB", body);
        SetField(ped, "pedSC", ai.AddComponent<MalbersAnimations.Controller.AI.MAnimalAIControl>());
        Filler.Fill(ped);
        return go;
    }
}
