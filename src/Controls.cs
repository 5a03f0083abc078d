/*
 * Holds one Player map of ten input actions, each bound to a single gamepad control path, such as
 * Jump to the south face button. An action takes values only once it is enabled, and Enable on
 * Controls passes this on to every action of the map.
 */
using UnityEngine.InputSystem;

/// <summary>
/// The class the Input System generates from the game's actions asset: the Player map and its
/// gamepad bindings.
/// </summary>
public class Controls
{
    public PlayerActions Player { get; } = new PlayerActions();

    public void Enable()
    {
        Player.Enable();
    }

    public class PlayerActions
    {
        public InputAction Move { get; } = new InputAction("Move", "<Gamepad>/leftStick");
        public InputAction Look { get; } = new InputAction("Look", "<Gamepad>/rightStick");
        public InputAction Jump { get; } = new InputAction("Jump", "<Gamepad>/buttonSouth");
        public InputAction Interact { get; } = new InputAction("Interact", "<Gamepad>/buttonWest");
        public InputAction Cancel { get; } = new InputAction("Cancel", "<Gamepad>/buttonEast");
        public InputAction Switch { get; } = new InputAction("Switch", "<Gamepad>/buttonNorth");
        public InputAction Aim { get; } = new InputAction("Aim", "<Gamepad>/leftTrigger");
        public InputAction Fire { get; } = new InputAction("Fire", "<Gamepad>/rightTrigger");
        public InputAction Pause { get; } = new InputAction("Pause", "<Gamepad>/start");
        public InputAction Restart { get; } = new InputAction("Restart", "<Gamepad>/select");

        public void Enable()
        {
            // Only the actions listed here get enabled, so a new action property must also be
            // added to this array.
            foreach (InputAction action in new[] { Move, Look, Jump, Interact, Cancel, Switch, Aim, Fire, Pause, Restart })
            {
                action.Enable();
            }
        }
    }
}
