using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public static partial class Scenes
{
    /// <summary>
    /// The selectable vehicles in LevelChanger's order: 0 hatchback (Code 8), 6 truck (Code 10), 10 truck-tractor with
    /// semi-trailer (Code 14), 11 motorbike. One free vehicle per licence class, the others premium.
    /// </summary>
    static readonly (string name, int price, int gears, int speed, int weight, K53LicenceCode code, NamibiaLicenceCode namibiaCode, bool trailer, bool huge, bool premium)[] vehicles =
    {
        ("Hatchback", 0, 5, 170, 1050, K53LicenceCode.B, NamibiaLicenceCode.B, false, false, false),
        ("Sedan", 150, 5, 190, 1300, K53LicenceCode.B, NamibiaLicenceCode.B, false, false, true),
        ("Compact SUV", 250, 6, 185, 1550, K53LicenceCode.B, NamibiaLicenceCode.B, false, false, true),
        ("Bakkie", 300, 5, 165, 1750, K53LicenceCode.B, NamibiaLicenceCode.B, false, false, true),
        ("Sports Coupe", 400, 6, 240, 1400, K53LicenceCode.B, NamibiaLicenceCode.B, false, false, true),
        ("Minibus", 350, 5, 150, 2300, K53LicenceCode.B, NamibiaLicenceCode.B, false, false, true),
        ("Truck", 0, 6, 110, 8000, K53LicenceCode.C1, NamibiaLicenceCode.C1, false, true, false),
        ("Tipper Truck", 450, 6, 100, 12000, K53LicenceCode.C1, NamibiaLicenceCode.C1, false, true, true),
        ("Truck and Drawbar Trailer", 500, 6, 95, 15000, K53LicenceCode.EC1, NamibiaLicenceCode.C1, false, true, true),
        ("Rigid Heavy Truck", 550, 8, 100, 24000, K53LicenceCode.C, NamibiaLicenceCode.C, false, true, true),
        ("Truck-Tractor and Semi-Trailer", 0, 10, 90, 36000, K53LicenceCode.EC, NamibiaLicenceCode.CE, true, true, false),
        ("Motorbike", 250, 5, 160, 180, K53LicenceCode.B, NamibiaLicenceCode.B, false, false, true),
    };

    static readonly string[] yardTests = { "Alley Docking", "Parallel Parking", "Three-Point Turn", "Incline Start", "Reverse in a Straight Line", "Pre-Trip Inspection", "Moving Off", "Start Procedure" };

    static void BuildVehicles()
    {
        new GameObject("EventSystem").AddComponent<EventSystem>();
        var levelChanger = Make<LevelChanger>();
        var scripts = new Component[] { levelChanger, Make<IAPManager>(), Make<LicenseManager>() };
        WireFader(levelChanger);
        Filler.Fill(scripts);
        ApplyInspector(scripts);
        SetField(levelChanger, "canShowModes", true);
        Panel(levelChanger, "storePanel");
        Panel(levelChanger, "storePanelDummy");
        Button(Get<GameObject>("storePanelDummy").transform, "Full Version", levelChanger.downloadFullVers);
        Panel(scripts[2], "accessDeniedPanel");
        T Get<T>(string field) => Field<T>(levelChanger, field);
        SetField(levelChanger, "DriveBtn", levelChanger.vehicleSceneDriveNowButton.gameObject);
        Get<Dropdown>("ddown").AddOptions(yardTests.ToList());

        // The Inspector's onClick and onValueChanged wiring.
        levelChanger.vehicleSceneNextVehicleButton.onClick.AddListener(levelChanger.HandleVehicleNextButton);
        levelChanger.vehicleScenePreviousVehicleButton.onClick.AddListener(levelChanger.HandleVehiclePreviousButton);
        levelChanger.vehicleSceneDriveNowButton.onClick.AddListener(levelChanger.HandleVehicleDriveNowButton);
        levelChanger.vehicleSceneMode1Button.onClick.AddListener(levelChanger.HandleVehicleMode1Button);
        levelChanger.vehicleSceneMode2Button.onClick.AddListener(levelChanger.HandleVehicleMode2Button);
        levelChanger.vehicleSceneModePanelBackButton.onClick.AddListener(levelChanger.HandleVehicleModePanelBackButton);
        Get<GameObject>("buyVehBtn").AddComponent<Button>().onClick.AddListener(levelChanger.HandleBuyVehicleButton);
        Get<Toggle>("Code8").onValueChanged.AddListener(_ => levelChanger.OnCode8ToggleChanged());
        Get<Toggle>("Code10").onValueChanged.AddListener(_ => levelChanger.OnCode10ToggleChanged());
        Get<Toggle>("Code14").onValueChanged.AddListener(_ => levelChanger.OnCode14ToggleChanged());
        Get<Toggle>("YardTimerToggle").onValueChanged.AddListener(_ => levelChanger.ToggleUseYardTimer());
        Get<Toggle>("mainConToggler").onValueChanged.AddListener(_ => levelChanger.ToggleMainController());
        levelChanger.trailerNeededToggle.onValueChanged.AddListener(_ => levelChanger.trailerToggleOnValueChange());
        levelChanger.hatchbackToggle.onValueChanged.AddListener(_ => levelChanger.OnHatchbackSelected());
        levelChanger.truckToggle.onValueChanged.AddListener(_ => levelChanger.OnTruckSelected());

        // The vehicles, each with its nameScript; only the first is active, LevelChanger switches them.
        var cars = new List<GameObject>();
        foreach (var v in vehicles)
        {
            var car = new GameObject(v.name);
            car.SetActive(cars.Count == 0);
            var data = car.AddComponent<nameScript>();
            SetField(data, "levelChanger", levelChanger);
            (data.myPrice, data.numGears, data.licenceCode, data.namibiaLicenceCode, data.hasTrailer, data.isHuge, data.premium) = (v.price, v.gears, v.code, v.namibiaCode, v.trailer, v.huge, v.premium);
            SetField(data, "myspeed", $"Max Speed: {v.speed} km/h");
            SetField(data, "mygears", $"Gears: {v.gears} Manual");
            SetField(data, "myweight", $"Weight: {v.weight} kg");
            cars.Add(car);
        }
        SetField(levelChanger, "Cars", cars);
    }
}
