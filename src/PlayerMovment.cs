/*
 * First-person movement driven by the input root each frame while the player is active. The
 * controller and camera are read through the Player root. Movement turns 2D input into a
 * horizontal vector relative to the body's facing, adds a simple gravity integration, and moves
 * the CharacterController. Looking turns the whole body for yaw and tilts only the camera for
 * clamped pitch.
 */
using Unity.Cinemachine;
using UnityEngine;

public class PlayerMovment : MonoBehaviour
{
    [Header("Movement")]
    [SerializeField] private float _moveSpeed = 3.5f;
    [SerializeField] private float _gravity = -9.81f;

    [Header("Look")]
    [SerializeField] private float _mouseSensitivity = 0.12f;
    [SerializeField] private float _maxLookAngle = 80f;

    private Player _root;
    private InputRoot _inputRoot;

    private float _verticalVelocity;
    /// <summary>
    /// Pitch is accumulated here rather than read back from the camera's Euler angles, so the clamp
    /// works on a continuous value in degrees.
    /// </summary>
    private float _cameraPitch;

    private CharacterController _controller => _root.Controller;
    private CinemachineCamera _playerCamera => _root.PlayerCam;

    public void Initialize(Player root, InputRoot inputRoot)
    {
        _root = root;
        _inputRoot = inputRoot;
    }

    private void Update()
    {
        if (!_root.IsActive)
        {
            return;
        }

        HandleMovement();
        HandleLook();
    }

    private void HandleMovement()
    {
        Vector2 input = _inputRoot.Move;

        Vector3 move = _root.transform.right * input.x + _root.transform.forward * input.y;
        // Keeps diagonal input from moving faster. For example, input (1, 1) gives a length of
        // about 1.41, which is clamped to 1.
        move = Vector3.ClampMagnitude(move, 1f);

        if (_controller.isGrounded && _verticalVelocity < 0f)
        {
            // On the ground, falling speed resets to a small downward value instead of growing
            // without limit. That value keeps the controller pressed into the ground, so
            // isGrounded stays true on the next frame.
            _verticalVelocity = -2f;
        }

        // Gravity adds up each frame. With the default -9.81 and a frame of 0.02 s, speed falls by
        // about 0.196 per frame.
        _verticalVelocity += _gravity * Time.deltaTime;

        Vector3 velocity = move * _moveSpeed + Vector3.up * _verticalVelocity;

        _controller.Move(velocity * Time.deltaTime);
    }

    private void HandleLook()
    {
        Vector2 look = _inputRoot.Look * _mouseSensitivity;

        // Yaw turns the whole body, so the movement axes on the next frame follow the view.
        _root.transform.Rotate(Vector3.up * look.x);

        // Subtracting look.y makes upward input tilt the view upward, since a negative pitch about
        // X points a Unity transform up. The range is ±_maxLookAngle (80° by default).
        _cameraPitch = Mathf.Clamp(_cameraPitch - look.y, -_maxLookAngle, _maxLookAngle);

        _playerCamera.transform.localRotation = Quaternion.Euler(_cameraPitch, 0f, 0f);
    }
}
