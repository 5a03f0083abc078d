/*
 * Applies gamepad-driven actions to its own transform and loadout. Movement shifts it in x and z
 * by speed and frame time, and jumping is integrated by hand in Update rather than by physics.
 * Firing spawns from the shared object pool by the current prefab's name. Interact hands the
 * player to every Interactor whose collider its own Interactor finds.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The character the gamepad drives: moving, jumping, aiming, firing its loadout and interacting.
/// </summary>
[RequireComponent(typeof(Health), typeof(Interactor))]
public class Player : MonoBehaviour
{
    [SerializeField] private float _moveSpeed = 5f;
    [SerializeField] private float _jumpSpeed = 8f;
    [SerializeField] private float _gravity = 20f;
    [SerializeField] private float _fireInterval = 0.25f;
    [SerializeField] private List<GameObject> _loadout = new List<GameObject>();
    [SerializeField] private LayerMask _ignoreLayer;
    private Health _health;
    private Interactor _interactor;
    private int _currentProjectile;
    private bool _isAiming;
    /// <summary>
    /// Starts grounded, so Update leaves the height alone until a jump.
    /// </summary>
    private bool _isGrounded = true;
    private bool _isHoldingJump;
    private float _verticalSpeed;
    /// <summary>
    /// The height where the jump began; landing snaps back to it.
    /// </summary>
    private float _groundHeight;
    private float _holdTime;

    public Health Health { get => _health; }
    public bool IsAiming { get => _isAiming; }
    /// <summary>
    /// Null for an empty loadout, which Shoot treats as nothing to fire.
    /// </summary>
    public GameObject CurrentProjectile { get => _loadout.Count > 0 ? _loadout[_currentProjectile] : null; }

    void Awake()
    {
        _health = GetComponent<Health>();
        _interactor = GetComponent<Interactor>();
    }

    /// <summary>
    /// Gravity is halved while the jump button is held and the player still rises.
    /// </summary>
    void Update()
    {
        bool isHeld = _isHoldingJump && _verticalSpeed > 0f;
        // The hold flag lasts only until the next Update, so Jump(false) must be called every
        // frame the button stays down.
        _isHoldingJump = false;

        if (_isGrounded) { return; }

        // With jump speed 8 and gravity 20 at 1/60 s, speed drops 0.333 per frame and the rise
        // lasts 24 frames; when held it drops 0.167 and lasts 48.
        _verticalSpeed -= (isHeld ? _gravity / 2f : _gravity) * Time.deltaTime;
        Vector3 position = transform.position;
        position.y += _verticalSpeed * Time.deltaTime;

        if (position.y <= _groundHeight)
        {
            position.y = _groundHeight;
            _isGrounded = true;
        }

        transform.position = position;
    }

    public void Move(Vector2 input)
    {
        // Input (1, 0) moves 5/60 ≈ 0.083 units along x per frame; input is not normalized, so (1,
        // 1) moves √2 times as fast.
        transform.position += new Vector3(input.x, 0f, input.y) * (_moveSpeed * Time.deltaTime);
    }

    /// <summary>
    /// True when the button is pressed, false each frame it is held.
    /// </summary>
    public void Jump(bool isPressed)
    {
        if (!isPressed)
        {
            _isHoldingJump = true;
            return;
        }

        // A press in the air does nothing, so there is no second jump.
        if (_isGrounded)
        {
            _isGrounded = false;
            _verticalSpeed = _jumpSpeed;
            _groundHeight = transform.position.y;
        }
    }

    public void Aim(bool isAiming)
    {
        _isAiming = isAiming;
    }

    /// <summary>
    /// "Press" fires once, "Hold" fires again every _fireInterval, "Release" ends the hold.
    /// </summary>
    public void Fire(string mode)
    {
        if (mode == "Press")
        {
            _holdTime = 0f;
            Shoot();
        }
        else if (mode == "Hold")
        {
            _holdTime += Time.deltaTime;

            // At 1/60 s per frame, hold time reaches 0.25 after about 15 frames; while paused,
            // frame time is 0 and a hold never fires.
            if (_holdTime >= _fireInterval)
            {
                _holdTime = 0f;
                Shoot();
            }
        }
        else if (mode == "Release")
        {
            _holdTime = 0f;
        }
    }

    private void Shoot()
    {
        if (CurrentProjectile)
        {
            ObjectPooler.Singleton.SpawnFromPool(CurrentProjectile.name, transform.position, transform.rotation);
        }
    }

    /// <summary>
    /// "Switch" selects the next projectile, "Drop" removes the current one.
    /// </summary>
    public void ManageLoadout(string action)
    {
        if (_loadout.Count == 0) { return; }

        if (action == "Switch")
        {
            // Wraps around: with Bolt and Rocket, index 1 goes back to 0.
            _currentProjectile = (_currentProjectile + 1) % _loadout.Count;
        }
        else if (action == "Drop")
        {
            _loadout.RemoveAt(_currentProjectile);

            // Dropping the last item resets to the first, so dropping Rocket at index 1 leaves
            // Bolt selected; dropping the only item leaves the loadout empty.
            if (_currentProjectile >= _loadout.Count)
            {
                _currentProjectile = 0;
            }
        }
    }

    public void Interact()
    {
        _interactor.Emit(out Collider[] cols, _ignoreLayer, QueryTriggerInteraction.UseGlobal);

        foreach (Collider col in cols)
        {
            // The check skips empty or destroyed entries in the result array.
            if (col && col.TryGetComponent(out Interactor other))
            {
                other.Receive(gameObject);
            }
        }
    }
}
