using System.Reflection;
using UnityEngine;

public static partial class Scenes
{
    /// <summary>
    /// The yard as the Drive scene file lays it out (mode 2): each exercise's ground object starts hidden until GameManager
    /// shows it, and holds the zones its scripts run on. Starts and bays face +z. The alley is one line: the centre bay
    /// 7 m behind the start, the right-end block 6 m ahead of the start, the left-end block 14.5 m behind it. The
    /// side-park bay lies 6.5 m back and 3.8 m to the right of its start, with a pole behind it. The turn in the road is
    /// on a street climbing 6° toward +z; its first point faces the far kerb (+x), the second and third show once the
    /// first is passed. The incline climbs 8° from 5 m ahead of its start; the rest of the yard is flat.
    /// </summary>
    static void Yard(GameManager gm)
    {
        // The clutch-control lesson (test 99) has its own manager, whose intro panel takes the driving keys.
        YardObject<CcManager>(gm, "ccManager").gameObject.SetActive(PlayerPrefs.GetInt("test") == 99);
        // The panels an exercise ends on show only then.
        YardObject<GameObject>(gm, "arrivedYardPanel").SetActive(false);
        YardObject<GameObject>(gm, "gameOverPanel").SetActive(false);
        // A reset sets the game speed from this slider.
        YardObject<UnityEngine.UI.Slider>(gm, "wholeGameTimeScaleSlider").value = 1;

        var alley = YardObject<GameObject>(gm, "alleyDockObj");
        alley.SetActive(false);
        YardObject<Transform>(gm, "alleyRightStart").position = new Vector3(100, 0, 0);
        AlleyBay(gm, "leftTrigger", 1, alley, -14.5f);
        AlleyBay(gm, "centerTrigger", 2, alley, -7);
        AlleyBay(gm, "rightTrigger", 3, alley, 6);

        var parking = YardObject<GameObject>(gm, "parallelParkObj");
        parking.SetActive(false);
        YardObject<Transform>(gm, "sideParkSpot1").position = new Vector3(200, 0, 0);
        var bay = Zone<arrivedSC>("SideParkBay", parking, new Vector3(203.8f, 0, -6.5f));
        SetField(bay, "isYardTestSidePark", true);
        var pole = Zone<poleHit>("SideParkPole", parking, new Vector3(203.8f, 0, -10));
        pole.GetComponent<Collider>().isTrigger = false;

        var turn = YardObject<GameObject>(gm, "turnInRoadObj");
        turn.SetActive(false);
        YardObject<Transform>(gm, "turnInRoadSpot").position = new Vector3(300, 0, 0);
        Slope.Make("TurnInRoadStreet", turn, new Vector3(300, 0, 0), 6, new Vector2(40, 40));
        var laterPoints = new GameObject("TurnPoints2and3");
        laterPoints.transform.SetParent(turn.transform);
        laterPoints.SetActive(false);
        var points = new[]
        {
            Zone<ThreePointTurn>("TurnPoint1", turn, new Vector3(304, 0, 4)),
            Zone<ThreePointTurn>("TurnPoint2", laterPoints, new Vector3(298, 0, 4)),
            Zone<ThreePointTurn>("TurnPoint3", laterPoints, new Vector3(300, 0, 8)),
        };
        points[0].transform.rotation = Quaternion.Euler(0, 90, 0);
        for (int i = 0; i < points.Length; i++)
        {
            SetField(points[i], "myNumber", i + 1f);
            SetField(points[i], "trigger1", points[0].gameObject);
            SetField(points[i], "trigger2", laterPoints);
        }
        Filler.Fill(bay, pole, points[0], points[1], points[2]);

        var incline = YardObject<GameObject>(gm, "inclineObj");
        YardObject<Transform>(gm, "inclineStartSpot").position = new Vector3(400, 0, 0);
        Slope.Make("Incline", incline, new Vector3(400, 0, 25), 8, new Vector2(8, 40));
    }

    /// <summary>An alley docking bay on the collider GameManager switches per mission, with its own heading as the one to park in.</summary>
    static void AlleyBay(GameManager gm, string field, int parkingSpotID, GameObject alley, float z)
    {
        var collider = YardObject<Collider>(gm, field);
        collider.isTrigger = true;
        collider.transform.SetParent(alley.transform);
        collider.transform.position = new Vector3(100, 0, z);
        var bay = collider.gameObject.AddComponent<alleyDocking>();
        SetField(bay, "parkingSpotID", parkingSpotID);
        SetField(bay, "spot", collider.transform);
        Filler.Fill(bay);
    }

    /// <summary>A trigger zone carrying the script, under the exercise's ground object (its references are filled once set).</summary>
    static T Zone<T>(string name, GameObject parent, Vector3 position) where T : Component
    {
        var zone = new GameObject(name);
        zone.transform.SetParent(parent.transform);
        zone.transform.position = position;
        zone.AddComponent<BoxCollider>().isTrigger = true;
        return zone.AddComponent<T>();
    }

    static T YardObject<T>(GameManager gm, string field) where T : Object => Field<T>(gm, field);
}

/// <summary>
/// The engine's ground where it slopes: a car on the area (size across and along, centred on the object) sits in the
/// plane that climbs by the given degrees toward the object's +z, and is level again once it leaves the area.
/// </summary>
public class Slope : MonoBehaviour
{
    public Vector2 size;
    bool carrying;

    public static Slope Make(string name, GameObject parent, Vector3 centre, float degrees, Vector2 size)
    {
        var ground = new GameObject(name).AddComponent<Slope>();
        ground.transform.SetParent(parent.transform);
        ground.transform.SetPositionAndRotation(centre, Quaternion.Euler(-degrees, 0, 0));
        ground.size = size;
        return ground;
    }

    void FixedUpdate()
    {
        var car = RCC_SceneManager.Instance.activePlayerVehicle;
        if (!car) return;
        var local = transform.InverseTransformPoint(car.transform.position);
        bool on = Mathf.Abs(local.x) < size.x / 2 && Mathf.Abs(local.z) < size.y / 2;
        if (!on && !carrying) return;
        carrying = on;
        var up = on ? transform.up : Vector3.up;
        var heading = car.transform.forward;
        heading.y = 0;
        car.transform.rotation = Quaternion.LookRotation(heading - up * Vector3.Dot(heading, up), up);
    }
}
