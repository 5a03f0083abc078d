using UnityEngine;

/// <summary>
/// Turns the third-person camera from the look input: yaw by x, pitch by y within limits.
/// </summary>
public class CameraController : MonoBehaviour
{
    [SerializeField] private float _lookSpeed = 120f;
    [SerializeField] private float _minPitch = -40f;
    [SerializeField] private float _maxPitch = 70f;
    private Vector2 _lookInput;
    private float _yaw;
    private float _pitch;

    public Vector2 LookInput { get => _lookInput; set => _lookInput = value; }

    void LateUpdate()
    {
        _yaw += _lookInput.x * _lookSpeed * Time.deltaTime;
        _pitch = Mathf.Clamp(_pitch + _lookInput.y * _lookSpeed * Time.deltaTime, _minPitch, _maxPitch);
        transform.rotation = Quaternion.Euler(_pitch, _yaw, 0f);
    }
}
