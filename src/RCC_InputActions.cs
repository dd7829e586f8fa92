// Input actions of the simulator: the Vehicle, Camera, Optional, Valvovik and UI maps with their default keyboard bindings.
//
// Default keyboard bindings (control scheme "Keyboard"); the remap screen can override any of them.
//
//   Map       Action                       Keys                   Kind
//   --------  ---------------------------  ---------------------  -------------------------------------------
//   Vehicle   Throttle                     W, Up Arrow            axis (1D composite, positive)
//             Brake                        S, Down Arrow          axis (1D composite, positive)
//             Steering                     A, Left Arrow /        axis (1D composite, negative / positive)
//                                          D, Right Arrow
//             Clutch                       C                      axis (held = fully pressed)
//             Handbrake                    Space                  button (held)
//             Launch                       Tab                    button (held)
//             Throttle1 (gradual throttle) Right Shift            button (held)
//             Throttle2 (mirrors adjusted) F7                     button
//             Throttle3 (seat adjusted)    F8                     button
//             Gear Shift Up                Left Shift             button
//             Gear Shift Down              Left Ctrl              button
//             1stGear ... 6thGear          F1 ... F6              button (held = gear engaged)
//             N Gear                       N                      button
//             RGear                        R                      button (held = reverse engaged)
//             Gear Range Toggle            G                      button
//             Start/Stop Engine            I                      button
//             Ignition On                  K                      button (held = key at On)
//             Ignition Start               J                      button (held = cranking)
//             Hooter                       H                      button
//             Indicator Left               Q                      button
//             Indicator Right              E                      button
//             Indicator Hazard             Z                      button
//             Low Beam Lights              L                      button
//             High Beam Lights             Y                      button
//             Interior Lights              P                      button
//             Wipers Slow                  [                      button
//             Wipers Fast                  ]                      button
//             Trailer Detach               T                      button
//             NOS (refuel / repair / rescue) F                    button
//   Camera    Change Camera                V                      button
//             Orbit                        Numpad 8 / 2 / 4 / 6   vector (2D composite up / down / left / right)
//             Zoom                         Numpad + / Numpad -    vector (2D composite up / down)
//             Look Back                    , (comma)              button (held)
//             Look Behind                  . (period)             button (held)
//             PageUp (left mirror)         Page Up                button (held)
//             PageDown (right mirror)      Page Down              button (held)
//             RCCMirrors                   M                      tap = look both sides, hold 0.4 s = five-point observation
//   Optional  Record                       F9                     button
//             Replay                       F10                    button
//             SlowMotion                   F11                    button (held)
//   Valvovik  BTN1 ... BTN9                1 ... 9                button
//             ENTER                        Enter                  button
//             ESC                          Escape                 button
//             Rescue (controls panel)      O                      button
//             Resetcamera                  X                      button
//             Beltup                       B                      button (held)
//             BlindSpotLeft                Numpad 7               button (held)
//             BlindSpotRight               Numpad 9               button (held)
//             UTurn                        U                      button
//             Fillup                       Home                   button
//             Options                      ` (backquote)          button
//             OpenVehicleActionsMenu       Backspace              button
//   UI        MenuStart                    Enter                  button (menu hotkeys; the UI map is the menu layer,
//             MenuQuit                     Escape                 button  so it reuses Enter, Escape, arrows and 1 / 2,
//             MenuAbout                    F12                    button  whose driving handlers act only in the
//             Vehicle_SelectDriveMode      1                      button  driving scene)
//             Vehicle_SelectYardTestMode   2                      button
//             Vehicle_ModePanel_Back       Escape                 button
//             VehicleSelectNext            Right Arrow            button
//             VehicleSelectPrevious        Left Arrow             button
//             Vehicle_ConfirmDrive         Enter                  button
//             CursorLockUnock              Left Alt               button
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.InputSystem;

public partial class @RCC_InputActions : IInputActionCollection2, IDisposable
{
    private const string KeyboardGroup = "Keyboard";

    public InputActionAsset asset { get; }

    public @RCC_InputActions()
    {
        asset = ScriptableObject.CreateInstance<InputActionAsset>();
        asset.name = "RCC_InputActions";
        asset.AddControlScheme("Keyboard").WithBindingGroup(KeyboardGroup).WithRequiredDevice("<Keyboard>");

        // Vehicle
        m_Vehicle = asset.AddActionMap("Vehicle");
        m_Vehicle_Throttle = Axis(m_Vehicle, "Throttle", null, "w upArrow");
        m_Vehicle_Brake = Axis(m_Vehicle, "Brake", null, "s downArrow");
        m_Vehicle_Steering = Axis(m_Vehicle, "Steering", "a leftArrow", "d rightArrow");
        m_Vehicle_Clutch = AxisKey(m_Vehicle, "Clutch", "c");
        m_Vehicle_Handbrake = Button(m_Vehicle, "Handbrake", "space");
        m_Vehicle_Launch = Button(m_Vehicle, "Launch", "tab");
        m_Vehicle_Throttle1 = Button(m_Vehicle, "Throttle1", "rightShift");
        m_Vehicle_Throttle2 = Button(m_Vehicle, "Throttle2", "f7");
        m_Vehicle_Throttle3 = Button(m_Vehicle, "Throttle3", "f8");
        m_Vehicle_GearShiftUp = Button(m_Vehicle, "Gear Shift Up", "leftShift");
        m_Vehicle_GearShiftDown = Button(m_Vehicle, "Gear Shift Down", "leftCtrl");
        m_Vehicle__1stGear = Button(m_Vehicle, "1stGear", "f1");
        m_Vehicle__2ndGear = Button(m_Vehicle, "2ndGear", "f2");
        m_Vehicle__3rdGear = Button(m_Vehicle, "3rdGear", "f3");
        m_Vehicle__4thGear = Button(m_Vehicle, "4thGear", "f4");
        m_Vehicle__5thGear = Button(m_Vehicle, "5thGear", "f5");
        m_Vehicle__6thGear = Button(m_Vehicle, "6thGear", "f6");
        m_Vehicle_NGear = Button(m_Vehicle, "N Gear", "n");
        m_Vehicle_RGear = Button(m_Vehicle, "RGear", "r");
        m_Vehicle_GearRangeToggle = Button(m_Vehicle, "Gear Range Toggle", "g");
        m_Vehicle_StartStopEngine = Button(m_Vehicle, "Start/Stop Engine", "i");
        m_Vehicle_IgnitionOn = Button(m_Vehicle, "Ignition On", "k");
        m_Vehicle_IgnitionStart = Button(m_Vehicle, "Ignition Start", "j");
        m_Vehicle_Hooter = Button(m_Vehicle, "Hooter", "h");
        m_Vehicle_IndicatorLeft = Button(m_Vehicle, "Indicator Left", "q");
        m_Vehicle_IndicatorRight = Button(m_Vehicle, "Indicator Right", "e");
        m_Vehicle_IndicatorHazard = Button(m_Vehicle, "Indicator Hazard", "z");
        m_Vehicle_LowBeamLights = Button(m_Vehicle, "Low Beam Lights", "l");
        m_Vehicle_HighBeamLights = Button(m_Vehicle, "High Beam Lights", "y");
        m_Vehicle_InteriorLights = Button(m_Vehicle, "Interior Lights", "p");
        m_Vehicle_WipersSlow = Button(m_Vehicle, "Wipers Slow", "leftBracket");
        m_Vehicle_WipersFast = Button(m_Vehicle, "Wipers Fast", "rightBracket");
        m_Vehicle_TrailerDetach = Button(m_Vehicle, "Trailer Detach", "t");
        m_Vehicle_NOS = Button(m_Vehicle, "NOS", "f");

        // Camera
        m_Camera = asset.AddActionMap("Camera");
        m_Camera_ChangeCamera = Button(m_Camera, "Change Camera", "v");
        m_Camera_Orbit = Vector(m_Camera, "Orbit", "numpad8", "numpad2", "numpad4", "numpad6");
        m_Camera_Zoom = Vector(m_Camera, "Zoom", "numpadPlus", "numpadMinus", null, null);
        m_Camera_LookBack = Button(m_Camera, "Look Back", "comma");
        m_Camera_LookBehind = Button(m_Camera, "Look Behind", "period");
        m_Camera_PageUp = Button(m_Camera, "PageUp", "pageUp");
        m_Camera_PageDown = Button(m_Camera, "PageDown", "pageDown");
        m_Camera_RCCMirrors = Button(m_Camera, "RCCMirrors", "m", "tap,hold");

        // Optional
        m_Optional = asset.AddActionMap("Optional");
        m_Optional_Record = Button(m_Optional, "Record", "f9");
        m_Optional_Replay = Button(m_Optional, "Replay", "f10");
        m_Optional_SlowMotion = Button(m_Optional, "SlowMotion", "f11");

        // Valvovik
        m_Valvovik = asset.AddActionMap("Valvovik");
        m_Valvovik_BTN1 = Button(m_Valvovik, "BTN1", "1");
        m_Valvovik_BTN2 = Button(m_Valvovik, "BTN2", "2");
        m_Valvovik_BTN3 = Button(m_Valvovik, "BTN3", "3");
        m_Valvovik_BTN4 = Button(m_Valvovik, "BTN4", "4");
        m_Valvovik_BTN5 = Button(m_Valvovik, "BTN5", "5");
        m_Valvovik_BTN6 = Button(m_Valvovik, "BTN6", "6");
        m_Valvovik_BTN7 = Button(m_Valvovik, "BTN7", "7");
        m_Valvovik_BTN8 = Button(m_Valvovik, "BTN8", "8");
        m_Valvovik_BTN9 = Button(m_Valvovik, "BTN9", "9");
        m_Valvovik_ENTER = Button(m_Valvovik, "ENTER", "enter");
        m_Valvovik_ESC = Button(m_Valvovik, "ESC", "escape");
        m_Valvovik_Rescue = Button(m_Valvovik, "Rescue", "o");
        m_Valvovik_Resetcamera = Button(m_Valvovik, "Resetcamera", "x");
        m_Valvovik_Beltup = Button(m_Valvovik, "Beltup", "b");
        m_Valvovik_BlindSpotLeft = Button(m_Valvovik, "BlindSpotLeft", "numpad7");
        m_Valvovik_BlindSpotRight = Button(m_Valvovik, "BlindSpotRight", "numpad9");
        m_Valvovik_UTurn = Button(m_Valvovik, "UTurn", "u");
        m_Valvovik_Fillup = Button(m_Valvovik, "Fillup", "home");
        m_Valvovik_Options = Button(m_Valvovik, "Options", "backquote");
        m_Valvovik_OpenVehicleActionsMenu = Button(m_Valvovik, "OpenVehicleActionsMenu", "backspace");

        // UI
        m_UI = asset.AddActionMap("UI");
        m_UI_MenuStart = Button(m_UI, "MenuStart", "enter");
        m_UI_MenuQuit = Button(m_UI, "MenuQuit", "escape");
        m_UI_MenuAbout = Button(m_UI, "MenuAbout", "f12");
        m_UI_Vehicle_SelectDriveMode = Button(m_UI, "Vehicle_SelectDriveMode", "1");
        m_UI_Vehicle_SelectYardTestMode = Button(m_UI, "Vehicle_SelectYardTestMode", "2");
        m_UI_Vehicle_ModePanel_Back = Button(m_UI, "Vehicle_ModePanel_Back", "escape");
        m_UI_VehicleSelectNext = Button(m_UI, "VehicleSelectNext", "rightArrow");
        m_UI_VehicleSelectPrevious = Button(m_UI, "VehicleSelectPrevious", "leftArrow");
        m_UI_Vehicle_ConfirmDrive = Button(m_UI, "Vehicle_ConfirmDrive", "enter");
        m_UI_CursorLockUnock = Button(m_UI, "CursorLockUnock", "leftAlt");
    }

    /// <summary>Button action bound to the space-separated keyboard keys.</summary>
    private static InputAction Button(InputActionMap map, string name, string keys, string interactions = null)
    {
        var action = map.AddAction(name, InputActionType.Button, interactions: interactions);
        foreach (var key in keys.Split(' '))
            action.AddBinding("<Keyboard>/" + key, groups: KeyboardGroup);
        return action;
    }

    /// <summary>Float action bound straight to keys (1 while held).</summary>
    private static InputAction AxisKey(InputActionMap map, string name, string keys)
    {
        var action = map.AddAction(name, InputActionType.Value, expectedControlType: "Axis");
        foreach (var key in keys.Split(' '))
            action.AddBinding("<Keyboard>/" + key, groups: KeyboardGroup);
        return action;
    }

    /// <summary>Float action from a 1D axis composite; each part may list several keys.</summary>
    private static InputAction Axis(InputActionMap map, string name, string negativeKeys, string positiveKeys)
    {
        var action = map.AddAction(name, InputActionType.Value, expectedControlType: "Axis");
        var composite = action.AddCompositeBinding("1DAxis");
        if (negativeKeys != null)
            foreach (var key in negativeKeys.Split(' '))
                composite = composite.With("negative", "<Keyboard>/" + key, KeyboardGroup);
        if (positiveKeys != null)
            foreach (var key in positiveKeys.Split(' '))
                composite = composite.With("positive", "<Keyboard>/" + key, KeyboardGroup);
        return action;
    }

    /// <summary>Vector2 action from a 2D vector composite; a null key leaves that direction unbound.</summary>
    private static InputAction Vector(InputActionMap map, string name, string up, string down, string left, string right)
    {
        var action = map.AddAction(name, InputActionType.Value, expectedControlType: "Vector2");
        var composite = action.AddCompositeBinding("2DVector");
        if (up != null) composite = composite.With("up", "<Keyboard>/" + up, KeyboardGroup);
        if (down != null) composite = composite.With("down", "<Keyboard>/" + down, KeyboardGroup);
        if (left != null) composite = composite.With("left", "<Keyboard>/" + left, KeyboardGroup);
        if (right != null) composite = composite.With("right", "<Keyboard>/" + right, KeyboardGroup);
        return action;
    }

    public void Dispose()
    {
        UnityEngine.Object.Destroy(asset);
    }

    public InputBinding? bindingMask
    {
        get => asset.bindingMask;
        set => asset.bindingMask = value;
    }

    public IReadOnlyList<InputDevice> devices
    {
        get => asset.devices;
        set => asset.devices = value;
    }

    public IReadOnlyList<InputControlScheme> controlSchemes => asset.controlSchemes;

    public bool Contains(InputAction action) => asset.Contains(action);

    public IEnumerator<InputAction> GetEnumerator() => asset.GetEnumerator();

    IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();

    public void Enable() => asset.Enable();

    public void Disable() => asset.Disable();

    public IEnumerable<InputBinding> bindings => asset.bindings;

    public InputAction FindAction(string actionNameOrId, bool throwIfNotFound = false) => asset.FindAction(actionNameOrId, throwIfNotFound);

    public int FindBinding(InputBinding bindingMask, out InputAction action) => asset.FindBinding(bindingMask, out action);

    // Vehicle
    private readonly InputActionMap m_Vehicle;
    private readonly InputAction m_Vehicle_Throttle;
    private readonly InputAction m_Vehicle_Brake;
    private readonly InputAction m_Vehicle_Steering;
    private readonly InputAction m_Vehicle_Clutch;
    private readonly InputAction m_Vehicle_Handbrake;
    private readonly InputAction m_Vehicle_Launch;
    private readonly InputAction m_Vehicle_Throttle1;
    private readonly InputAction m_Vehicle_Throttle2;
    private readonly InputAction m_Vehicle_Throttle3;
    private readonly InputAction m_Vehicle_GearShiftUp;
    private readonly InputAction m_Vehicle_GearShiftDown;
    private readonly InputAction m_Vehicle__1stGear;
    private readonly InputAction m_Vehicle__2ndGear;
    private readonly InputAction m_Vehicle__3rdGear;
    private readonly InputAction m_Vehicle__4thGear;
    private readonly InputAction m_Vehicle__5thGear;
    private readonly InputAction m_Vehicle__6thGear;
    private readonly InputAction m_Vehicle_NGear;
    private readonly InputAction m_Vehicle_RGear;
    private readonly InputAction m_Vehicle_GearRangeToggle;
    private readonly InputAction m_Vehicle_StartStopEngine;
    private readonly InputAction m_Vehicle_IgnitionOn;
    private readonly InputAction m_Vehicle_IgnitionStart;
    private readonly InputAction m_Vehicle_Hooter;
    private readonly InputAction m_Vehicle_IndicatorLeft;
    private readonly InputAction m_Vehicle_IndicatorRight;
    private readonly InputAction m_Vehicle_IndicatorHazard;
    private readonly InputAction m_Vehicle_LowBeamLights;
    private readonly InputAction m_Vehicle_HighBeamLights;
    private readonly InputAction m_Vehicle_InteriorLights;
    private readonly InputAction m_Vehicle_WipersSlow;
    private readonly InputAction m_Vehicle_WipersFast;
    private readonly InputAction m_Vehicle_TrailerDetach;
    private readonly InputAction m_Vehicle_NOS;
    public struct VehicleActions
    {
        private @RCC_InputActions m_Wrapper;
        public VehicleActions(@RCC_InputActions wrapper) { m_Wrapper = wrapper; }
        public InputAction @Throttle => m_Wrapper.m_Vehicle_Throttle;
        public InputAction @Brake => m_Wrapper.m_Vehicle_Brake;
        public InputAction @Steering => m_Wrapper.m_Vehicle_Steering;
        public InputAction @Clutch => m_Wrapper.m_Vehicle_Clutch;
        public InputAction @Handbrake => m_Wrapper.m_Vehicle_Handbrake;
        public InputAction @Launch => m_Wrapper.m_Vehicle_Launch;
        public InputAction @Throttle1 => m_Wrapper.m_Vehicle_Throttle1;
        public InputAction @Throttle2 => m_Wrapper.m_Vehicle_Throttle2;
        public InputAction @Throttle3 => m_Wrapper.m_Vehicle_Throttle3;
        public InputAction @GearShiftUp => m_Wrapper.m_Vehicle_GearShiftUp;
        public InputAction @GearShiftDown => m_Wrapper.m_Vehicle_GearShiftDown;
        public InputAction @_1stGear => m_Wrapper.m_Vehicle__1stGear;
        public InputAction @_2ndGear => m_Wrapper.m_Vehicle__2ndGear;
        public InputAction @_3rdGear => m_Wrapper.m_Vehicle__3rdGear;
        public InputAction @_4thGear => m_Wrapper.m_Vehicle__4thGear;
        public InputAction @_5thGear => m_Wrapper.m_Vehicle__5thGear;
        public InputAction @_6thGear => m_Wrapper.m_Vehicle__6thGear;
        public InputAction @NGear => m_Wrapper.m_Vehicle_NGear;
        public InputAction @RGear => m_Wrapper.m_Vehicle_RGear;
        public InputAction @GearRangeToggle => m_Wrapper.m_Vehicle_GearRangeToggle;
        public InputAction @StartStopEngine => m_Wrapper.m_Vehicle_StartStopEngine;
        public InputAction @IgnitionOn => m_Wrapper.m_Vehicle_IgnitionOn;
        public InputAction @IgnitionStart => m_Wrapper.m_Vehicle_IgnitionStart;
        public InputAction @Hooter => m_Wrapper.m_Vehicle_Hooter;
        public InputAction @IndicatorLeft => m_Wrapper.m_Vehicle_IndicatorLeft;
        public InputAction @IndicatorRight => m_Wrapper.m_Vehicle_IndicatorRight;
        public InputAction @IndicatorHazard => m_Wrapper.m_Vehicle_IndicatorHazard;
        public InputAction @LowBeamLights => m_Wrapper.m_Vehicle_LowBeamLights;
        public InputAction @HighBeamLights => m_Wrapper.m_Vehicle_HighBeamLights;
        public InputAction @InteriorLights => m_Wrapper.m_Vehicle_InteriorLights;
        public InputAction @WipersSlow => m_Wrapper.m_Vehicle_WipersSlow;
        public InputAction @WipersFast => m_Wrapper.m_Vehicle_WipersFast;
        public InputAction @TrailerDetach => m_Wrapper.m_Vehicle_TrailerDetach;
        public InputAction @NOS => m_Wrapper.m_Vehicle_NOS;
        public InputActionMap Get() { return m_Wrapper.m_Vehicle; }
        public void Enable() { Get().Enable(); }
        public void Disable() { Get().Disable(); }
        public bool enabled => Get().enabled;
        public static implicit operator InputActionMap(VehicleActions set) { return set.Get(); }
    }
    public VehicleActions @Vehicle => new VehicleActions(this);

    // Camera
    private readonly InputActionMap m_Camera;
    private readonly InputAction m_Camera_ChangeCamera;
    private readonly InputAction m_Camera_Orbit;
    private readonly InputAction m_Camera_Zoom;
    private readonly InputAction m_Camera_LookBack;
    private readonly InputAction m_Camera_LookBehind;
    private readonly InputAction m_Camera_PageUp;
    private readonly InputAction m_Camera_PageDown;
    private readonly InputAction m_Camera_RCCMirrors;
    public struct CameraActions
    {
        private @RCC_InputActions m_Wrapper;
        public CameraActions(@RCC_InputActions wrapper) { m_Wrapper = wrapper; }
        public InputAction @ChangeCamera => m_Wrapper.m_Camera_ChangeCamera;
        public InputAction @Orbit => m_Wrapper.m_Camera_Orbit;
        public InputAction @Zoom => m_Wrapper.m_Camera_Zoom;
        public InputAction @LookBack => m_Wrapper.m_Camera_LookBack;
        public InputAction @LookBehind => m_Wrapper.m_Camera_LookBehind;
        public InputAction @PageUp => m_Wrapper.m_Camera_PageUp;
        public InputAction @PageDown => m_Wrapper.m_Camera_PageDown;
        public InputAction @RCCMirrors => m_Wrapper.m_Camera_RCCMirrors;
        public InputActionMap Get() { return m_Wrapper.m_Camera; }
        public void Enable() { Get().Enable(); }
        public void Disable() { Get().Disable(); }
        public bool enabled => Get().enabled;
        public static implicit operator InputActionMap(CameraActions set) { return set.Get(); }
    }
    public CameraActions @Camera => new CameraActions(this);

    // Optional
    private readonly InputActionMap m_Optional;
    private readonly InputAction m_Optional_Record;
    private readonly InputAction m_Optional_Replay;
    private readonly InputAction m_Optional_SlowMotion;
    public struct OptionalActions
    {
        private @RCC_InputActions m_Wrapper;
        public OptionalActions(@RCC_InputActions wrapper) { m_Wrapper = wrapper; }
        public InputAction @Record => m_Wrapper.m_Optional_Record;
        public InputAction @Replay => m_Wrapper.m_Optional_Replay;
        public InputAction @SlowMotion => m_Wrapper.m_Optional_SlowMotion;
        public InputActionMap Get() { return m_Wrapper.m_Optional; }
        public void Enable() { Get().Enable(); }
        public void Disable() { Get().Disable(); }
        public bool enabled => Get().enabled;
        public static implicit operator InputActionMap(OptionalActions set) { return set.Get(); }
    }
    public OptionalActions @Optional => new OptionalActions(this);

    // Valvovik
    private readonly InputActionMap m_Valvovik;
    private readonly InputAction m_Valvovik_BTN1;
    private readonly InputAction m_Valvovik_BTN2;
    private readonly InputAction m_Valvovik_BTN3;
    private readonly InputAction m_Valvovik_BTN4;
    private readonly InputAction m_Valvovik_BTN5;
    private readonly InputAction m_Valvovik_BTN6;
    private readonly InputAction m_Valvovik_BTN7;
    private readonly InputAction m_Valvovik_BTN8;
    private readonly InputAction m_Valvovik_BTN9;
    private readonly InputAction m_Valvovik_ENTER;
    private readonly InputAction m_Valvovik_ESC;
    private readonly InputAction m_Valvovik_Rescue;
    private readonly InputAction m_Valvovik_Resetcamera;
    private readonly InputAction m_Valvovik_Beltup;
    private readonly InputAction m_Valvovik_BlindSpotLeft;
    private readonly InputAction m_Valvovik_BlindSpotRight;
    private readonly InputAction m_Valvovik_UTurn;
    private readonly InputAction m_Valvovik_Fillup;
    private readonly InputAction m_Valvovik_Options;
    private readonly InputAction m_Valvovik_OpenVehicleActionsMenu;
    public struct ValvovikActions
    {
        private @RCC_InputActions m_Wrapper;
        public ValvovikActions(@RCC_InputActions wrapper) { m_Wrapper = wrapper; }
        public InputAction @BTN1 => m_Wrapper.m_Valvovik_BTN1;
        public InputAction @BTN2 => m_Wrapper.m_Valvovik_BTN2;
        public InputAction @BTN3 => m_Wrapper.m_Valvovik_BTN3;
        public InputAction @BTN4 => m_Wrapper.m_Valvovik_BTN4;
        public InputAction @BTN5 => m_Wrapper.m_Valvovik_BTN5;
        public InputAction @BTN6 => m_Wrapper.m_Valvovik_BTN6;
        public InputAction @BTN7 => m_Wrapper.m_Valvovik_BTN7;
        public InputAction @BTN8 => m_Wrapper.m_Valvovik_BTN8;
        public InputAction @BTN9 => m_Wrapper.m_Valvovik_BTN9;
        public InputAction @ENTER => m_Wrapper.m_Valvovik_ENTER;
        public InputAction @ESC => m_Wrapper.m_Valvovik_ESC;
        public InputAction @Rescue => m_Wrapper.m_Valvovik_Rescue;
        public InputAction @Resetcamera => m_Wrapper.m_Valvovik_Resetcamera;
        public InputAction @Beltup => m_Wrapper.m_Valvovik_Beltup;
        public InputAction @BlindSpotLeft => m_Wrapper.m_Valvovik_BlindSpotLeft;
        public InputAction @BlindSpotRight => m_Wrapper.m_Valvovik_BlindSpotRight;
        public InputAction @UTurn => m_Wrapper.m_Valvovik_UTurn;
        public InputAction @Fillup => m_Wrapper.m_Valvovik_Fillup;
        public InputAction @Options => m_Wrapper.m_Valvovik_Options;
        public InputAction @OpenVehicleActionsMenu => m_Wrapper.m_Valvovik_OpenVehicleActionsMenu;
        public InputActionMap Get() { return m_Wrapper.m_Valvovik; }
        public void Enable() { Get().Enable(); }
        public void Disable() { Get().Disable(); }
        public bool enabled => Get().enabled;
        public static implicit operator InputActionMap(ValvovikActions set) { return set.Get(); }
    }
    public ValvovikActions @Valvovik => new ValvovikActions(this);

    // UI
    private readonly InputActionMap m_UI;
    private readonly InputAction m_UI_MenuStart;
    private readonly InputAction m_UI_MenuQuit;
    private readonly InputAction m_UI_MenuAbout;
    private readonly InputAction m_UI_Vehicle_SelectDriveMode;
    private readonly InputAction m_UI_Vehicle_SelectYardTestMode;
    private readonly InputAction m_UI_Vehicle_ModePanel_Back;
    private readonly InputAction m_UI_VehicleSelectNext;
    private readonly InputAction m_UI_VehicleSelectPrevious;
    private readonly InputAction m_UI_Vehicle_ConfirmDrive;
    private readonly InputAction m_UI_CursorLockUnock;
    public struct UIActions
    {
        private @RCC_InputActions m_Wrapper;
        public UIActions(@RCC_InputActions wrapper) { m_Wrapper = wrapper; }
        public InputAction @MenuStart => m_Wrapper.m_UI_MenuStart;
        public InputAction @MenuQuit => m_Wrapper.m_UI_MenuQuit;
        public InputAction @MenuAbout => m_Wrapper.m_UI_MenuAbout;
        public InputAction @Vehicle_SelectDriveMode => m_Wrapper.m_UI_Vehicle_SelectDriveMode;
        public InputAction @Vehicle_SelectYardTestMode => m_Wrapper.m_UI_Vehicle_SelectYardTestMode;
        public InputAction @Vehicle_ModePanel_Back => m_Wrapper.m_UI_Vehicle_ModePanel_Back;
        public InputAction @VehicleSelectNext => m_Wrapper.m_UI_VehicleSelectNext;
        public InputAction @VehicleSelectPrevious => m_Wrapper.m_UI_VehicleSelectPrevious;
        public InputAction @Vehicle_ConfirmDrive => m_Wrapper.m_UI_Vehicle_ConfirmDrive;
        public InputAction @CursorLockUnock => m_Wrapper.m_UI_CursorLockUnock;
        public InputActionMap Get() { return m_Wrapper.m_UI; }
        public void Enable() { Get().Enable(); }
        public void Disable() { Get().Disable(); }
        public bool enabled => Get().enabled;
        public static implicit operator InputActionMap(UIActions set) { return set.Get(); }
    }
    public UIActions @UI => new UIActions(this);

    private int m_KeyboardSchemeIndex = -1;
    public InputControlScheme KeyboardScheme
    {
        get
        {
            if (m_KeyboardSchemeIndex == -1) m_KeyboardSchemeIndex = asset.FindControlSchemeIndex("Keyboard");
            return asset.controlSchemes[m_KeyboardSchemeIndex];
        }
    }
}
