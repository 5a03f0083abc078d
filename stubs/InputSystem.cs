// Stands in for Unity's Input System (UnityEngine.InputSystem): actions bound to gamepad controls, the
// touchscreen and the mouse. The host sets a control's value through InputSystem.SetControl.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace UnityEngine.InputSystem
{
    public class InputAction
    {
        internal static List<InputAction> enabledActions = new List<InputAction>();
        public string name;
        internal string binding;
        object _value;

        public event Action<CallbackContext> started;
        public event Action<CallbackContext> canceled;

        public InputAction(string name, string binding)
        {
            this.name = name;
            this.binding = binding;
        }

        public void Enable()
        {
            if (!enabledActions.Contains(this)) { enabledActions.Add(this); }
        }

        public T ReadValue<T>() => _value is T value ? value : default;

        internal void Set(object value)
        {
            bool wasZero = IsZero(_value);
            _value = value;
            if (wasZero && !IsZero(value)) { started?.Invoke(new CallbackContext()); }
            if (!wasZero && IsZero(value)) { canceled?.Invoke(new CallbackContext()); }
        }

        static bool IsZero(object value) => value == null || value.Equals(0f) || value.Equals(Vector2.zero);

        public struct CallbackContext { }
    }

    public static class InputSystem
    {
        /// <summary>Host side: sets a control, such as "&lt;Gamepad&gt;/buttonSouth" (a float) or
        /// "&lt;Gamepad&gt;/leftStick" (a Vector2), on every enabled action bound to it.</summary>
        public static void SetControl(string path, object value)
        {
            foreach (InputAction action in InputAction.enabledActions.ToArray())
            {
                if (action.binding == path) { action.Set(value); }
            }
        }
    }

    public class ButtonControl
    {
        public bool isPressed;
    }

    public class Vector2Control
    {
        public Vector2 value;
        public Vector2 ReadValue() => value;
    }

    public class TouchControl
    {
        public ButtonControl press = new ButtonControl();
        public Vector2Control position = new Vector2Control();
    }

    public class Touchscreen
    {
        public static Touchscreen current;
        public List<TouchControl> touches = new List<TouchControl>();
    }

    public class Mouse
    {
        public static Mouse current = new Mouse();
    }
}
