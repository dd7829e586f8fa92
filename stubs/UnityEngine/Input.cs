// Stand-in for the engine's legacy input class (UnityEngine.Input). It reads the same keyboard state as the
// Input System stand-in (fed by InputSystem.SetKey); axes are raw -1/0/1 from the arrow keys and WASD.
using System;
using UnityEngine.InputSystem;
using UnityEngine.InputSystem.Controls;

namespace UnityEngine
{
    public static class Input
    {
        public static bool GetKey(KeyCode key) => Control(key)?.isPressed ?? false;
        public static bool GetKeyDown(KeyCode key) => Control(key)?.wasPressedThisFrame ?? false;

        public static float GetAxis(string axisName) => GetAxisRaw(axisName);

        /// <summary>"Horizontal": D/Right minus A/Left; "Vertical": W/Up minus S/Down; the mouse axes stay 0.</summary>
        public static float GetAxisRaw(string axisName)
        {
            switch (axisName)
            {
                case "Horizontal": return Held("d", "rightArrow") - Held("a", "leftArrow");
                case "Vertical": return Held("w", "upArrow") - Held("s", "downArrow");
                case "Mouse X": case "Mouse Y": case "Mouse ScrollWheel": return 0f;
                default: throw new ArgumentException($"Input Axis {axisName} is not setup.");
            }
        }

        static float Held(string a, string b) => Keyboard.current[a].isPressed || Keyboard.current[b].isPressed ? 1f : 0f;

        static ButtonControl Control(KeyCode key)
        {
            switch (key)
            {
                case KeyCode.Mouse0: return Mouse.current.leftButton;
                case KeyCode.Mouse1: return Mouse.current.rightButton;
                case KeyCode.Mouse2: return Mouse.current.middleButton;
            }
            return Keyboard.current[KeyName(key)];
        }

        /// <summary>KeyCode member name to Input System key name: Alpha1 to "1", Keypad1 to "numpad1", Return to "enter", LeftControl to "leftCtrl".</summary>
        static string KeyName(KeyCode key)
        {
            string n = key.ToString();
            switch (n)
            {
                case "Return": return "enter";
                case "KeypadEnter": return "numpadEnter";
                case "KeypadPeriod": return "numpadPeriod";
                case "KeypadDivide": return "numpadDivide";
                case "KeypadMultiply": return "numpadMultiply";
                case "KeypadMinus": return "numpadMinus";
                case "KeypadPlus": return "numpadPlus";
                case "KeypadEquals": return "numpadEquals";
                case "LeftControl": return "leftCtrl";
                case "RightControl": return "rightCtrl";
                case "AltGr": return "rightAlt";
                case "Numlock": return "numLock";
                case "Print": return "printScreen";
                case "Menu": return "contextMenu";
                case "BackQuote": return "backquote";
                case "LeftCommand": case "LeftApple": case "LeftWindows": case "LeftMeta": return "leftMeta";
                case "RightCommand": case "RightApple": case "RightWindows": case "RightMeta": return "rightMeta";
            }
            if (n.StartsWith("Alpha") && n.Length == 6) return n.Substring(5);
            if (n.StartsWith("Keypad") && n.Length == 7) return "numpad" + n.Substring(6);
            return char.ToLowerInvariant(n[0]) + n.Substring(1);
        }
    }
}
