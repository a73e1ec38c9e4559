/*
 * The player character's root component. It holds the active flag, the camera and the
 * CharacterController, and the movement and interaction components read these back through it.
 * Initialize wires the input root and event bus into both children and must run before their first
 * Update, since both dereference this root every frame. ToggleActivation switches movement,
 * looking and interaction on or off together.
 */
using System;
using DrameLor.Framework.Core.Events;
using Unity.Cinemachine;
using UnityEngine;

[RequireComponent(typeof(CharacterController))]
public class Player : MonoBehaviour, IDisposable
{
    [Header("Components")]
    [SerializeField] private PlayerMovment _movment;
    [SerializeField] private PlayerInteraction _interaction;

    [Header("Other")]
    [SerializeField] private CinemachineCamera _playerCam;

    private PlayerRoot _root;
    private InputRoot _inputRoot;

    private IEventBus _eventBus;

    private bool _isActive;

    public bool IsActive => _isActive;
    public CinemachineCamera PlayerCam => _playerCam;

    private CharacterController _controller;
    public CharacterController Controller => _controller;

    public void Initialize(PlayerRoot root, InputRoot inputRoot, IEventBus eventBus)
    {
        _root = root;
        _inputRoot = inputRoot;
        _eventBus = eventBus;
        // The component is guaranteed by RequireComponent. Movement reads it through the
        // Controller property.
        _controller = GetComponent<CharacterController>();
        _movment.Initialize(this, _inputRoot);
        _interaction.Initialize(this, _inputRoot, _eventBus);
    }

    public void ToggleActivation(bool value)
    {
        // Movement and interaction check this flag every frame. When it is false, movement stops
        // and any current interaction target is cleared.
        _isActive = value;
    }

    public void Dispose()
    {
        // Only interaction holds an input subscription and bus state to release. Movement has
        // none.
        _interaction.Dispose();
    }
}
