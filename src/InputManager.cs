/*
 * Routes player input to the game: it owns the generated Controls actions, keeps one live
 * instance, turns button events into Player calls and polls held buttons and sticks every frame.
 * Awake creates and enables the actions. StartMe, called from outside once GameManager has its
 * player, subscribes the handlers, and OnDisableMe removes the same set. LateUpdateMe recomputes
 * _inputEnabled from the player's death and the pause state, and most handlers do nothing while it
 * is false. It also switches the Cinemachine look axes off while no touch lies to the right of a
 * strip on the left of the screen.
 */
using UnityEngine;
using UnityEngine.InputSystem;
using Unity.Cinemachine;
using System;

public class InputManager : MonoBehaviour
{
    /// <summary>
    /// Static so other code can reach the actions; each Awake assigns a new Controls instance.
    /// </summary>
    public static Controls _controls;
    [SerializeField] CinemachineInputAxisController _axisController;

    private bool _inputBlocked = false;
    private bool _inputEnabled;
    /// <summary>
    /// Fraction of screen width, measured from the left edge, in which touches do not drive the
    /// camera; 0.3 on a 1920-pixel screen puts the boundary at 576 pixels.
    /// </summary>
    [Range(0f, 1f)]
    public float blockLeftScreenPercent = 0.3f; // Block from 30% on from left

    Player _player;
    GameManager _game;

    System.Action _onPause;

    public Action OnPause { get => _onPause; set => _onPause = value; }

    private static InputManager _singleton;
    public static InputManager Singleton
    {
        get
        {
            // Logs when no instance exists yet but still returns null.
            if (_singleton == null)
            {
                Debug.Log("Missing Input Manager in scene!");
            }
            return _singleton;
        }
        private set => _singleton = value;
    }

    public void Awake()
    {
        _controls = new Controls();
        _controls.Enable();

        // A later duplicate destroys itself, leaving the first instance as the singleton.
        if (_singleton != null && _singleton != this)
        {
            Destroy(gameObject);
            return;
        }

        _singleton = this;
    }

    /// <summary>
    /// Must remove exactly what StartMe added, handler for handler.
    /// </summary>
    public void OnDisableMe()
    {
        _controls.Player.Aim.started -= StartLTrigger;
        _controls.Player.Aim.canceled -= CancelLTrigger;

        _controls.Player.Cancel.started -= StartEast;

        _controls.Player.Fire.started -= StartRTrigger;
        _controls.Player.Fire.canceled -= CancelRTrigger;

        _controls.Player.Interact.started -= StartWest;

        _controls.Player.Jump.started -= StartSouth;

        _controls.Player.Pause.started -= StartStart;

        _controls.Player.Restart.started -= StartSelect;

        _controls.Player.Switch.started -= StartNorth;
    }

    public void StartMe()
    {
        // GameManager.Singleton.Player must already exist, since the cached player is used by
        // every handler.
        _player = GameManager.Singleton.Player;
        _game = GameManager.Singleton;

        _controls.Player.Aim.started += StartLTrigger;
        _controls.Player.Aim.canceled += CancelLTrigger;

        _controls.Player.Cancel.started += StartEast;

        _controls.Player.Fire.started += StartRTrigger;
        _controls.Player.Fire.canceled += CancelRTrigger;

        _controls.Player.Interact.started += StartWest;

        _controls.Player.Jump.started += StartSouth;

        _controls.Player.Pause.started += StartStart;

        _controls.Player.Restart.started += StartSelect;

        _controls.Player.Switch.started += StartNorth;
    }

    public void LateUpdateMe()
    {
        if (!Application.isMobilePlatform)
        {
            Cursor.lockState = CursorLockMode.Locked;
            Cursor.visible = false;
        }

        // Recomputed before polling so the held-input checks see this frame's state; event
        // callbacks between frames use the last computed value.
        _inputEnabled = !_player.Health.IsDead && !_game.IsPaused;

        // Held actions are polled every frame, so Aim, Fire("Hold") and Jump(false) repeat while
        // held, in addition to the started callbacks.
        HoldLTrigger();
        HoldRTrigger();
        HoldSouth();

        MoveLStick();
        MoveRStick();

        BlockPointer();

        // The latched aim from Toggle re-sends Aim(true) each frame while input is enabled.
        if (_isOn && _inputEnabled)
        {
            _player.Aim(true);
        }
    }

    /// <summary>
    /// Example: on a 1000-pixel-wide screen with the 0.3 default, one touch at x 200 blocks the
    /// look axes, but adding a second touch at x 600 re-enables them.
    /// </summary>
    private void BlockPointer()
    {
        // Check all active touches
        bool anyTouchOnValidArea = false;
        bool anyTouchDetected = false;

        if (Touchscreen.current != null)
        {
            foreach (var touch in Touchscreen.current.touches)
            {
                if (touch.press.isPressed)
                {
                    anyTouchDetected = true;
                    Vector2 pos = touch.position.ReadValue();

                    if (IsTouchInValidArea(pos))
                    {
                        anyTouchOnValidArea = true;
                        break;
                    }
                }
            }
        }

        // With no touch pressed, a present mouse counts as valid input; with neither a touch nor a
        // mouse the axes stay blocked.
        if (!anyTouchDetected && Mouse.current != null)
        {
            anyTouchOnValidArea = true; // Assume mouse always valid unless it's on forbidden UI
        }

        // The controller is switched only when the state changes, not on every frame.
        if (anyTouchOnValidArea && _inputBlocked)
        {
            _axisController.enabled = true;

           _inputBlocked = false;
        }
        else if (!anyTouchOnValidArea && !_inputBlocked)
        {
            _axisController.enabled = false;
    
            _inputBlocked = true;
        }
    }

    private bool IsTouchInValidArea(Vector2 screenPos)
    {
        // Calculate the pixel boundary based on percentage
        float leftBoundary = Screen.width * blockLeftScreenPercent;

        // Return false if touch is BEFORE the boundary (too far left)
        return screenPos.x > leftBoundary;
    }

    private void CancelLTrigger(InputAction.CallbackContext context)
    {
        if (_inputEnabled)
        {
            _player.Aim(false);
        }
    }

    private void CancelRTrigger(InputAction.CallbackContext context)
    {
        if (_inputEnabled)
        {
            _player.Fire("Release");
        }
    }

    private void HoldLTrigger()
    {
        if (_inputEnabled)
        {
            float readVal = _controls.Player.Aim.ReadValue<float>();

            // Any nonzero value counts as pressed, so a partly pulled trigger still triggers.
            if (Convert.ToBoolean(readVal))
            {
                _player.Aim(true);
            }
        }
    }

    private void HoldRTrigger()
    {
        if (_inputEnabled)
        {
            float readVal = _controls.Player.Fire.ReadValue<float>();

            if (Convert.ToBoolean(readVal))
            {
                _player.Fire("Hold");
            }
        }
    }

    private void HoldSouth()
    {
        if (_inputEnabled)
        {
            float readVal = _controls.Player.Jump.ReadValue<float>();

            if (Convert.ToBoolean(readVal))
            {
                _player.Jump(false);
            }
        }
    }

    private void MoveLStick()
    {
        if (_inputEnabled)
        {
            var read = _controls.Player.Move.ReadValue<Vector2>();
            // The stick's X is negated before it reaches the player.
            float x = -read.x; // Flip X
            float y = read.y;
            Vector2 inputVec = new Vector2(x, y);
            _player.Move(inputVec);
        }
        else
        {
            // A zero vector while input is disabled makes the player's movement input stop.
            _player.Move(Vector2.zero);
        }
    }

    private void MoveRStick()
    {
        if (_inputEnabled)
        {
            GameManager.Singleton.Cam.LookInput = _controls.Player.Look.ReadValue<Vector2>();
        }
        else
        {
            GameManager.Singleton.Cam.LookInput = Vector2.zero;
        }
    }

    private void StartEast(InputAction.CallbackContext context)
    {
        if (_inputEnabled)
        {
            _player.ManageLoadout("Drop");
        }
    }

    private void StartLTrigger(InputAction.CallbackContext context)
    {
        if (_inputEnabled)
        {
            _player.Aim(true);
        }
    }

    private void StartNorth(InputAction.CallbackContext context)
    {
        if (_inputEnabled)
        {
            _player.ManageLoadout("Switch");
        }
    }

    private void StartRTrigger(InputAction.CallbackContext context)
    {
        if (_inputEnabled)
        {
            _player.Fire("Press"); 
        }
    }

    private void StartSelect(InputAction.CallbackContext context)
    {
        // Restart is not gated by _inputEnabled, so it works while paused or dead.
        GameManager.Singleton.RestartGame();
    }

    private void StartSouth(InputAction.CallbackContext context)
    {
        if (_inputEnabled)
        {
            _player.Jump(true);
        }
        // Runs on every jump press, even while input is disabled.
        Director.Singleton.SkipCurrentCutscene();
    }

    private void StartStart(InputAction.CallbackContext context)
    {
        // Not gated, so the same button can also leave the pause.
        OnPause?.Invoke();
    }

    private void StartWest(InputAction.CallbackContext context)
    {
        if (_inputEnabled)
        {
            _player.Interact();
        }
    }

    private bool _isOn;

    /// <summary>
    /// Flips the latched aim; turning it off sends Aim(false) so the player stops aiming.
    /// </summary>
    public void Toggle()
    {
        _isOn = !_isOn;

        if (_isOn)
        {
            if (_inputEnabled)
            {
                _player.Aim(true);
            }
        }
        else
        {
            if (_inputEnabled)
            {
                _player.Aim(false);
            }
        }
    }
}
