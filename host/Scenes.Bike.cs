using UnityEngine;
using UnityEngine.UI;

public static partial class Scenes
{
    /// <summary>The motorbike's own parts on its body: handlebar with grips, footpegs, brake light and indicators, and the
    /// rider whose IK holds the grips and pegs.</summary>
    static void BikeParts(MotorcycleController bike, Transform body)
    {
        bike.Settings.MainBody = body;
        bike.Settings.BikeSteer = Child(body.gameObject, "Handlebar", new Vector3(0, 0.95f, 0.55f));
        BikeLight(body, "BrakeLight", new Vector3(0, 0.8f, -1f), Motorbike_Light.LightType.BrakeLight, Motorbike_Light.IndicatorSide.Left, Color.red);
        BikeLight(body, "IndicatorLeft", new Vector3(-0.25f, 0.8f, 0.75f), Motorbike_Light.LightType.Indicator, Motorbike_Light.IndicatorSide.Left, new Color(1f, 0.5f, 0f));
        BikeLight(body, "IndicatorRight", new Vector3(0.25f, 0.8f, 0.75f), Motorbike_Light.LightType.Indicator, Motorbike_Light.IndicatorSide.Right, new Color(1f, 0.5f, 0f));
        var rider = Child(body.gameObject, "Rider", new Vector3(0, 0.9f, -0.15f)).gameObject;
        rider.AddComponent<Animator>();
        var ik = rider.AddComponent<IKControl>();
        ik.ikActive = true;
        ik.lookObj = Child(bike.gameObject, "LookAhead", new Vector3(0, 1.3f, 10f));
        ik.leftHandObj = Child(bike.Settings.BikeSteer.gameObject, "LeftGrip", new Vector3(-0.35f, 0, 0));
        ik.rightHandObj = Child(bike.Settings.BikeSteer.gameObject, "RightGrip", new Vector3(0.35f, 0, 0));
        ik.leftFootObj = Child(body.gameObject, "LeftFootpeg", new Vector3(-0.2f, 0.35f, -0.05f));
        ik.rightFootObj = Child(body.gameObject, "RightFootpeg", new Vector3(0.2f, 0.35f, -0.05f));
    }

    /// <summary>A lamp: the light, a lens whose material glows, and Motorbike_Light switching both.</summary>
    static void BikeLight(Transform body, string name, Vector3 at, Motorbike_Light.LightType type, Motorbike_Light.IndicatorSide side, Color color)
    {
        var go = Child(body.gameObject, name, at).gameObject;
        go.AddComponent<Light>().color = color;
        var lens = go.AddComponent<MeshRenderer>();
        lens.sharedMaterial = new Material(Shader.Find("Universal Render Pipeline/Lit"));
        var lamp = go.AddComponent<Motorbike_Light>();
        lamp.lightType = type;
        lamp.emissionColor = color;
        lamp.emissiveRenderers = new Renderer[] { lens };
        SetField(lamp, "indicatorSide", side);
    }

    /// <summary>The bike's scene parts outside the bike: the chase camera GameManager switches on for the bike, the
    /// tuning panel, the alternative bike parked beside the start, and the torque read-out on the player's RCC car.</summary>
    static void BikeScene(GameManager gm, MotorcycleController bike, GameObject playerCar)
    {
        var camera = new GameObject("BikeCamera");
        camera.SetActive(false);
        camera.AddComponent<Camera>();
        var follow = camera.AddComponent<MotorbikeCamera>();
        SetField(follow, "target", bike.transform);
        SetField(follow, "vehicle", bike);
        SetField(gm, "bikeCamera", camera);

        var tuner = Make<BikeTunerUI>();
        tuner.bikeController = bike;
        tuner.autoBalanceSlider = TunerSlider("AutoBalance", 0, 1000, out tuner.autoBalanceValueText);
        tuner.comShiftSlider = TunerSlider("CoMShift", -1, 1, out tuner.comShiftValueText);
        tuner.maxSteerAngleSlider = TunerSlider("MaxSteerAngle", 0, 60, out tuner.maxSteerAngleValueText);
        tuner.maxLeanAngleSlider = TunerSlider("MaxLeanAngle", 0, 60, out tuner.maxLeanAngleValueText);
        tuner.leanSpeedSlider = TunerSlider("LeanSpeed", 0, 20, out tuner.leanSpeedValueText);
        tuner.steeringSensitivitySlider = TunerSlider("SteeringSensitivity", 0, 10, out tuner.steeringSensitivityValueText);
        tuner.steeringReturnSlider = TunerSlider("SteeringReturn", 0, 10, out tuner.steeringReturnValueText);
        tuner.disableLeanToggle = new GameObject("DisableLean", typeof(RectTransform)).AddComponent<Toggle>();

        AlternativeBike();
        playerCar.AddComponent<TorqueAnalyzer>();
    }

    static Slider TunerSlider(string name, float min, float max, out Text label)
    {
        var slider = new GameObject(name + "Slider", typeof(RectTransform)).AddComponent<Slider>();
        slider.minValue = min;
        slider.maxValue = max;
        label = new GameObject(name + "ValueText", typeof(RectTransform)).AddComponent<Text>();
        return slider;
    }

    /// <summary>The second bike, driven by PolishedBikeControll from the legacy Input axes once its activeControl is set;
    /// its rider's hands follow the handlebar through IKControlb.</summary>
    static void AlternativeBike()
    {
        var go = new GameObject("Alternative Bike");
        go.SetActive(false);
        go.transform.position = new Vector3(-10, 0, -20);
        go.AddComponent<Rigidbody>().mass = 180;
        go.AddComponent<BoxCollider>().size = new Vector3(0.8f, 1.2f, 2.1f);
        var body = Child(go, "MainBody", Vector3.zero);
        var wheels = new PolishedBikeControll.BikeWheels
        {
            wheelFront = BikeWheel(go, "WheelFrontCollider", 0.7f), wheelBack = BikeWheel(go, "WheelBackCollider", -0.7f),
            wheelFrontTransform = Child(body.gameObject, "WheelFront", new Vector3(0, 0.3f, 0.7f)),
            wheelBackTransform = Child(body.gameObject, "WheelBack", new Vector3(0, 0.3f, -0.7f)),
        };
        var setting = new PolishedBikeControll.BikeSetting
        {
            MainBody = body, bikeSteer = Child(body.gameObject, "Handlebar", new Vector3(0, 0.95f, 0.55f)),
            centerOfMassObject = Child(go, "CenterOfMass", new Vector3(0, 0.4f, 0)),
        };
        var brakeLight = Child(body.gameObject, "BrakeLight", new Vector3(0, 0.8f, -1f)).gameObject.AddComponent<Light>();
        brakeLight.enabled = false;
        var rider = Child(body.gameObject, "Rider", new Vector3(0, 0.9f, -0.15f)).gameObject;
        rider.AddComponent<Animator>();
        var ik = rider.AddComponent<IKControlb>();
        ik.ikActive = true;
        ik.steeringWheel = setting.bikeSteer;
        ik.wheelRadius = 0.4f;
        ik.leftHandObj = Child(setting.bikeSteer.gameObject, "LeftGrip", Vector3.zero);
        ik.rightHandObj = Child(setting.bikeSteer.gameObject, "RightGrip", Vector3.zero);
        ik.leftFootObj = Child(body.gameObject, "LeftFootpeg", new Vector3(-0.2f, 0.35f, -0.05f));
        ik.rightFootObj = Child(body.gameObject, "RightFootpeg", new Vector3(0.2f, 0.35f, -0.05f));

        var control = go.AddComponent<PolishedBikeControll>();
        control.activeControl = false;
        control.bikeWheels = wheels;
        control.bikeSetting = setting;
        SetField(control, "brakeLight", brakeLight);
        SetField(control, "resetPositionMarker", Spot("Alternative Bike Reset", -10, -20));
        go.SetActive(true);
    }

    static WheelCollider BikeWheel(GameObject bike, string name, float z)
    {
        var wheel = Child(bike, name, new Vector3(0, 0.3f, z)).gameObject.AddComponent<WheelCollider>();
        wheel.radius = 0.3f;
        return wheel;
    }
}
