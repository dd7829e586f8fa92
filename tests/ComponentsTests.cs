using System.Linq;
using System.Reflection;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.Purchasing;
using UnityEngine.UI;
using Xunit;

/// <summary>Drive-scene components: car tweaker, clutch lesson, key remapping, trailer, mirrors and the small parts.</summary>
public class ComponentsTests : HostTest
{
    static T Get<T>(object o, string field) => Scenes.Field<T>(o, field);
    static T Find<T>() where T : Component => (T)Host.Find(typeof(T).Name);
    static RCC_CarControllerV3 Player => Find<GameManager>().playerVeh;

    public override void Dispose()
    {
        Scenes.Inspector.Clear();
        base.Dispose();
    }

    [Fact]
    public void TweakerSlidersTuneThePlayerCarAndRestorePutsBackItsOwnValues()
    {
        Start("Drive", ("PlayerVehicleIndex", 1));
        Run("set CarTweakerUI.massSlider 2000", "set CarTweakerUI.maxEngineTorqueSlider 400", "set CarTweakerUI.finalDriveSlider 4.5", "set CarTweakerUI.cameraHeightSlider 3");
        Assert.Equal((2000f, 400f, 4.5f, 3f), (Player.Rigid.mass, Player.maxEngineTorque, Player.finalRatio, Find<RCC_Camera>().TPSHeight));
        Assert.True(Shown("massValueText: 2000") && Shown("maxEngineTorqueValueText: 400") && Shown("finalDriveValueText: 4.50"));
        Run("call CarTweakerUI RestoreDefaults");
        Assert.Equal((1300f, 250f, 3.9f, 2f), (Player.Rigid.mass, Player.maxEngineTorque, Player.finalRatio, Find<RCC_Camera>().TPSHeight));
        Assert.True(Shown("massValueText: 1300"));
    }

    [Fact]
    public void TweakerRestoreKeepsTheHeavyTruckAtItsOwnMass()
    {
        Start("Drive", ("PlayerVehicleIndex", 10), ("isCode14Enabled", 1));
        Run("set CarTweakerUI.massSlider 10000", "click CarTweakerUI.restoreDefaultsButton");
        Assert.Equal(36000f, Player.Rigid.mass);
    }

    [Fact]
    public void ACarsOwnCameraHeightKeepsTheDefaultDistanceWhenItsDistanceIsZero()
    {
        Build(("forTheCar.customCameraHeight", 3f));
        Start("Drive");
        Assert.Equal((3f, 6f), (Find<RCC_Camera>().TPSHeight, Find<RCC_Camera>().TPSDistance));
    }

    /// <summary>Free users drive with the automatic clutch, so the manual clutch needs a subscriber: this test's own purchase.</summary>
    [Fact]
    public void ClutchLessonCountsAnArmedLapParkedWithTheManualClutchOnly()
    {
        foreach (var (added, laps) in new[] { ("0 Lap added", 0), ("1 Lap added", 1) })
        {
            if (laps == 1)
            {
                Start("Vehicles");
                StoreController.PayForTests = true;
                try { Run("call IAPManager BuyProduct com.mycompany.mygame.my_vip_pass_subscription", "wait 1"); }
                finally { StoreController.PayForTests = false; }
            }
            Start("Drive", ("mode", 2), ("test", 99), ("code", 8), ("auto", 0), ("automaticclutchy", 0));
            Run("wait 1", "call CcManager ClosepanelBgnnrAndStartGame", "spawn arrivedSC", "enter arrivedSC", "key n down", "key n up", "key space down", "key space up", "wait 5");
            Assert.True(Shown("subText: " + added) && Shown($"lapsText: Laps: {laps}/20") && Player.UseAutomaticClutch == (laps == 0));
            Assert.Equal((laps, laps == 0, true), (PlayerPrefs.GetInt("CurrentLapsCount"), Get<GameObject>(Find<CcManager>(), "subText2").activeSelf, Get<GameObject>(Find<GameManager>(), "arrivedPanelClutchC").activeSelf));
        }
        Assert.Empty(Engine.Errors);
    }

    [Fact]
    public void RemapButtonRebindsOnTheNextKeyForTheLiveInputUntilReset()
    {
        Start("Drive");
        var throttle = RCC_InputManager.Instance.GetInputActionsInstance().Vehicle.Throttle;
        Run("click CompleteRemapControls.throttleButton", "key t down", "key t up", "frames 10", "click CompleteRemapControls.brakeButton", "key escape down", "key escape up", "key t down");
        Assert.True(Shown("throttleBindingText: T") && Shown("brakeBindingText: S") && Shown("contextualActionBindingText: BACKSPACE"));
        Assert.Equal(1f, throttle.ReadValue<float>());
        Assert.Contains("<Keyboard>/t", PlayerPrefs.GetString("RCC_Rebinds"));
        Run("key t up");
        Start("Drive");
        throttle = RCC_InputManager.Instance.GetInputActionsInstance().Vehicle.Throttle;
        Assert.True(Shown("throttleBindingText: T"));
        Run("call CompleteRemapControls ResetBindingsToDefault", "key w down");
        Assert.True(Shown("throttleBindingText: W") && throttle.ReadValue<float>() == 1f && !PlayerPrefs.HasKey("RCC_Rebinds"));
        Assert.Empty(Engine.Errors);
    }

    [Fact]
    public void TrailerStandsBehindTheTruckAttachesWhenReversedIntoAndDetachesOnT()
    {
        Start("Drive", ("mode", 1), ("PlayerVehicleIndex", 10), ("isCode14Enabled", 1), ("needTrailer", 1), ("auto", 0));
        var trailer = Object.FindObjectOfType<RCC_TruckTrailer>(true);
        Run("wait 2", "call GameManager CloseStartPanelAndStartGame", "key s down", "key c down", "key i down", "key i up", "wait 1", "key s up", "key c up");
        Assert.Equal((Player.transform.position - 5 * Player.transform.forward, false), (trailer.transform.position, (bool)Player.attachedTrailer));
        Run("key r down", "key w down", "wait 9", "key w up", "key r up", "key s down", "wait 2", "key s up");
        Assert.Equal(trailer, Player.attachedTrailer);
        Run("key leftShift down", "key leftShift up", "key w down", "wait 8", "key w up");
        Assert.Equal(4f, Vector3.Distance(Player.transform.position, trailer.transform.position), 1);
        var left = trailer.transform.position;
        Run("key t down", "key t up", "key w down", "wait 5");
        Assert.Equal((null, left), (Player.attachedTrailer, trailer.transform.position));
        Assert.True(Vector3.Distance(Player.transform.position, left) > 5);
    }

    [Fact]
    public void MirrorCamerasFollowGameManagerFlipWhenRenderedAndCountWhenLookedAt()
    {
        Start("Drive", ("mode", 2), ("test", 6));
        var glass = new GameObject("LeftMirror");
        glass.SetActive(false);
        glass.AddComponent<URP_MirrorCamera>();
        var registrar = glass.AddComponent<disableMirror>();
        Filler.Fill(registrar);
        Scenes.SetField(registrar, "mirror1", glass.GetComponent<Camera>());
        glass.SetActive(true);
        Run("set GameManager.carMirrorsToggle true");
        Assert.Equal(3, Find<GameManager>().allMirrors.Count(c => c.enabled));
        Run("set GameManager.carMirrorsToggle false");
        Assert.Equal((0, 1), (Find<GameManager>().allMirrors.Count(c => c.enabled), glass.GetComponent<Camera>().renderCount));
        Assert.True(glass.GetComponent<Camera>().projectionMatrix.m00 < 0);

        Run("set RCC_Camera.cameraMode FPS");
        foreach (var z in new[] { 10, 12, -10, 14 })
        {
            var mirror = Host.Spawn("k53mirror", "Mirror " + z);
            mirror.gameObject.AddComponent<MeshRenderer>();
            mirror.transform.position = Get<Camera>(mirror, "mainCamera").transform.position + new Vector3(0, 0, z);
            Run("frames 1");
        }
        Assert.Equal((3, true), (Find<GameManager>().mirrorCount, Find<GameManager>().checkedMirrors));

        var display = (RenderTextureDisplay)Host.Spawn("RenderTextureDisplay", "Display");
        Run("frames 1");
        Assert.Equal(display.displayRenderTexture, display.targetRawImage.texture);
        Assert.Empty(Engine.Errors);
    }

    [Fact]
    public void SmallComponentsDoWhatTheirCodeSays()
    {
        Start("Drive");
        var hand = Find<TutorialHandController>();
        Run("call TutorialHandController StartTutorialSequence", "wait 1");
        Assert.True(hand.gameObject.activeSelf && Vector3.Distance(hand.transform.position, hand.ignitionTarget.position + hand.offset) <= hand.bobAmount);
        Run("wait 23");
        Assert.False(hand.gameObject.activeSelf);

        var lever = (LeverSwitch)Host.Spawn("LeverSwitch", "Lever");
        var image = Get<Image>(lever, "theSwitch");
        image.sprite = Get<Sprite>(lever, "leftSprite");
        foreach (var y in new[] { 0, -15, -30, 0, 15 })
        {
            var drag = new PointerEventData(EventSystem.current) { position = new Vector2(400, 300 + y) };
            if (y == 0) lever.OnBeginDrag(drag); else lever.OnDrag(drag);
            if (y == -30) lever.OnEndDrag(drag);
        }
        Assert.Equal(Get<Sprite>(lever, "middleSprite"), image.sprite);

        var monitor = (MeshMonitor)Host.Spawn("MeshMonitor", "Building");
        var combiner = Host.Spawn("CombineMeshes", "Fence");
        foreach (var parent in new Component[] { monitor, combiner, combiner })
        {
            var part = new GameObject("Part");
            part.transform.SetParent(parent.transform, false);
            part.AddComponent<MeshFilter>().sharedMesh = new Mesh { vertices = new Vector3[4], triangles = new[] { 0, 1, 2, 0, 2, 3 } };
            part.AddComponent<MeshRenderer>();
        }
        Host.Spawn("meshMonitors", "Monitors");
        Host.Spawn("InputArbiter", "Arbiter");
        Run("frames 1");
        Assert.Single(monitor.renders);
        Assert.Equal((8, true, false), (combiner.GetComponent<MeshFilter>().sharedMesh.vertexCount, combiner.gameObject.activeSelf, combiner.transform.GetChild(0).gameObject.activeSelf));

        var traffic = new[] { new GameObject("AI 1") { tag = "AutonomousVehicle" }, new GameObject("AI 2") { tag = "AutonomousVehicle" } };
        Host.Spawn("TrafficSystem", "Traffic");
        Host.Spawn("Deactivate", "TrafficSwitch");
        Run("frames 1", "key space down", "key space up");
        Assert.DoesNotContain(traffic, t => t.activeSelf);
        Run("key space down", "key space up");
        Assert.All(traffic, t => Assert.True(t.activeSelf));

        var tester = (ImageTester)Host.Spawn("ImageTester", "Tester");
        Host.Spawn("DropdownSample", "Sample");
        Run("call DropdownSample OnButtonClick");
        Assert.Equal(tester.mySprite, tester.targetImage.sprite);
        Assert.True(Shown("text: Selected values:\n0 - 0"));
        Assert.Empty(Engine.Errors);

        var readme = ScriptableObject.CreateInstance<Readme>();
        JsonUtility.FromJsonOverwrite("{\"title\":\"Driving test\",\"sections\":[{\"heading\":\"Controls\",\"url\":\"https://example.com\"}]}", readme);
        Assert.Equal(("Driving test", "Controls"), (readme.title, readme.sections.Single().heading));
        Assert.Equal(2, JsonUtility.FromJson<QuestionList>("{\"questions\":[{},{}]}").questions.Count);
    }
}
