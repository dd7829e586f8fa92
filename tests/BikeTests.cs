using System.Linq;
using System.Reflection;
using UnityEngine;
using UnityEngine.InputSystem;
using Xunit;

public class BikeTests : HostTest
{
    /// <summary>The Drive scene on the motorbike, past the start panel.</summary>
    static MotorcycleController Ride(int vehicle = 11)
    {
        Start("Drive", ("PlayerVehicleIndex", vehicle), ("mode", 1));
        Run("wait 1.5", "call GameManager CloseStartPanelAndStartGame");
        return Object.FindObjectOfType<MotorcycleController>(true);
    }

    static T Field<T>(object target, string name) =>
        Scenes.Field<T>(target, name);

    static float Intensity(string lamp) => GameObject.Find(lamp).GetComponent<Light>().intensity;

    [Fact]
    public void RidingThrottleSteeringBrakeAndAutomaticGears()
    {
        var bike = Ride();
        Assert.True(bike.isActiveAndEnabled);
        Assert.False(Object.FindObjectOfType<GameManager>().playerVeh.gameObject.activeSelf);
        Run("key w down", "wait 5");
        Assert.True(bike.CurrentSpeed > 60 && bike.CurrentGear > 1);
        float yaw = bike.transform.eulerAngles.y;
        Run("key d down", "wait 1");
        Assert.True(bike.CurrentLeanAngle < -10 && bike.transform.eulerAngles.y > yaw + 5);
        Run("key d up", "key w up", "wait 1");
        yaw = bike.transform.eulerAngles.y;
        Run("key s down", "wait 1");
        Assert.Equal(yaw, bike.transform.eulerAngles.y, 1);
        Assert.True(bike.isBraking && bike.CurrentSpeed > 10);
        Run("wait 4");
        Assert.Equal(0, bike.CurrentSpeed, 1);
        Assert.Equal(1, bike.CurrentGear);
        Assert.Empty(Engine.Errors);
    }

    [Fact]
    public void BikeLightsBrakeLightAndBlinkingIndicators()
    {
        Ride();
        Run("key s down", "wait 0.5");
        Assert.True(Intensity("BrakeLight") > 0.9f);
        Run("key s up", "wait 0.5", "key q down", "key q up");
        var left = Enumerable.Range(0, 60).Select(_ => { Run("frames 1"); return Intensity("IndicatorLeft"); }).ToList();
        Assert.True(left.Max() > 0.9f && left.Min() < 0.1f && Intensity("IndicatorRight") == 0);
        Assert.True(Intensity("BrakeLight") < 0.1f);
        Run("key z down", "key z up", "wait 0.2");
        Assert.True(Intensity("IndicatorLeft") > 0.9f && Intensity("IndicatorRight") > 0.9f);
        Run("wait 0.5");
        Assert.True(Intensity("IndicatorLeft") < 0.1f && Intensity("IndicatorRight") < 0.1f);
    }

    [Fact]
    public void BikeCameraFollowsHeadingOrbitsAndResets()
    {
        var bike = Ride();
        var camera = Object.FindObjectOfType<MotorbikeCamera>();
        var wall = new GameObject("Wall");
        wall.transform.position = bike.transform.position + new Vector3(0, 2, -4.3f);
        wall.AddComponent<BoxCollider>().size = new Vector3(4, 4, 0.2f);
        Run("wait 1");
        Assert.True(camera.transform.position.z > wall.transform.position.z);
        Run("key w down", "key d down", "wait 3", "key d up", "wait 1");
        var behind = bike.transform.InverseTransformPoint(camera.transform.position);
        Assert.True(bike.transform.eulerAngles.y > 45 && behind.z < -3 && Mathf.Abs(behind.x) < 1);
        Assert.True(camera.GetComponent<Camera>().fieldOfView > 65);
        Run("key numpad6 down", "wait 1", "key numpad6 up");
        Assert.True(Mathf.Abs(bike.transform.InverseTransformPoint(camera.transform.position).x) > 2);
        Run("key x down", "key x up", "wait 1");
        Assert.True(Mathf.Abs(bike.transform.InverseTransformPoint(camera.transform.position).x) < 0.5f);
    }

    [Fact]
    public void BikeCameraZoomsInOnAHardHit()
    {
        Ride();
        var camera = Object.FindObjectOfType<MotorbikeCamera>().GetComponent<Camera>();
        Run("key w down", "wait 8", "spawn poleHit Pole", "hit Pole");
        Assert.True(camera.fieldOfView < 65);
    }

    [Fact]
    public void BikeTunerSlidersChangeSettingsAndShowValues()
    {
        var bike = Ride();
        Assert.True(Shown("MaxSteerAngleValueText: 30.0"));
        Run("set BikeTunerUI.maxSteerAngleSlider 20", "set BikeTunerUI.autoBalanceSlider 350.4", "set BikeTunerUI.disableLeanToggle true");
        Assert.Equal(20, bike.Settings.MaxSteerAngle);
        Assert.True(Shown("MaxSteerAngleValueText: 20.0") && Shown("AutoBalanceValueText: 350") && bike.Settings.DisableLeanAndCoM);
        Run("key w down", "key d down", "wait 2");
        Assert.Equal(0, bike.CurrentLeanAngle);
    }

    [Fact]
    public void AlternativeBikeOnLegacyInputAndTorqueAnalyzer()
    {
        Ride(0);
        Assert.True(Logged("Peak Torque RPM: 2925"));
        var alternative = Object.FindObjectOfType<PolishedBikeControll>();
        Run("key w down", "wait 1");
        Assert.Equal(0, Field<float>(alternative, "speedKPH"));
        Run("set PolishedBikeControll.activeControl true", "wait 2");
        Assert.True(Field<float>(alternative, "speedKPH") > 15);
        Run("key w up", "key r down", "key r up", "wait 1");
        Assert.Equal(new Vector3(-10, 0, -20), alternative.transform.position);
        Assert.Equal(PolishedBikeControll.VehicleState.Driving, Field<PolishedBikeControll.VehicleState>(alternative, "currentState"));
    }

    [Fact]
    public void RidersHandsAndFeetFollowTheirTargets()
    {
        var bike = Ride();
        var riders = new MonoBehaviour[] { bike.GetComponentInChildren<IKControl>(), Object.FindObjectOfType<IKControlb>() };
        Run("set PolishedBikeControll.activeControl true", "key w down", "key d down", "wait 2");
        foreach (var rider in riders)
        {
            var animator = rider.GetComponent<Animator>();
            foreach (var (goal, target) in new[] { (AvatarIKGoal.LeftHand, "leftHandObj"), (AvatarIKGoal.RightHand, "rightHandObj"), (AvatarIKGoal.LeftFoot, "leftFootObj"), (AvatarIKGoal.RightFoot, "rightFootObj") })
            {
                Assert.Equal(Field<Transform>(rider, target).position, animator.GetIKPosition(goal));
                Assert.Equal(1, animator.GetIKPositionWeight(goal));
            }
        }
        Assert.Equal(bike.Settings.BikeSteer.Find("RightGrip").position, riders[0].GetComponent<Animator>().GetIKPosition(AvatarIKGoal.RightHand));
        ((IKControl)riders[0]).ikActive = false;
        Run("frames 1");
        Assert.Equal(0, riders[0].GetComponent<Animator>().GetIKPositionWeight(AvatarIKGoal.RightHand));
    }

    [Fact]
    public void ManualGearsStepThroughNeutralToReverseAndBack()
    {
        var bike = Ride();
        bike.Settings.AutomaticGear = false;
        bike.enabled = false;
        bike.enabled = true;
        Run("key leftCtrl down", "key leftCtrl up", "wait 0.2");
        Assert.True(bike.CurrentGear == 0 && bike.IsInNeutral);
        Run("key w down", "wait 1");
        Assert.Equal(0, bike.CurrentSpeed, 1);
        Run("key leftCtrl down", "key leftCtrl up", "wait 4");
        Assert.True(bike.CurrentGear == 0 && !bike.IsInNeutral && bike.CurrentSpeed < 26);
        Assert.True(Vector3.Dot(bike._rigidbody.linearVelocity, bike.transform.forward) < -5);
        Run("key leftShift down", "key leftShift up", "wait 1.1", "key leftShift down", "key leftShift up", "wait 2");
        Assert.True(bike.CurrentGear == 1 && Vector3.Dot(bike._rigidbody.linearVelocity, bike.transform.forward) > 0);
    }

    [Fact]
    public void AlternativeBikeStaysUpInTurnsReversesAndWheelsSpinOnce()
    {
        Ride();
        var alternative = Object.FindObjectOfType<PolishedBikeControll>();
        Run("set PolishedBikeControll.activeControl true", "key w down", "wait 3");
        var wheel = alternative.bikeWheels.wheelFrontTransform;
        var up = wheel.up;
        Run("frames 1");
        Assert.Equal(alternative.bikeWheels.wheelFront.rpm * 6 * Time.deltaTime, Vector3.SignedAngle(up, wheel.up, alternative.transform.right), 0);
        Run("key d down", "wait 3", "key d up");
        Assert.Equal(PolishedBikeControll.VehicleState.Driving, Field<PolishedBikeControll.VehicleState>(alternative, "currentState"));
        Run("key w up", "key s down", "wait 6");
        Assert.True(Field<int>(alternative, "currentGear") == 0 && Field<float>(alternative, "speedKPH") > 10);
    }

    [Fact]
    public void AlternativeBikeThrottleBrakesItOutOfReverse()
    {
        Ride();
        var alternative = Object.FindObjectOfType<PolishedBikeControll>();
        Run("set PolishedBikeControll.activeControl true", "key s down", "wait 3", "key s up", "key w down", "wait 0.6");
        Assert.True(Field<int>(alternative, "currentGear") == 1 && Field<float>(alternative, "speedKPH") < 5);
    }
}
