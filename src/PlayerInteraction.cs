/*
 * Finds what the player is looking at and lets the player use it. Each Update casts a ray from the
 * player camera. An active IInteractable on the hit object becomes the current target. A change of
 * target publishes a lost event for the old one and a detected event, with its prompt text, for
 * the new one; the interface uses these to show or hide the prompt. The input root's Interacted
 * event then calls Interact on the current target.
 */
using System;
using DrameLor.Framework.Core.Events;
using Unity.Cinemachine;
using UnityEngine;

public class PlayerInteraction : MonoBehaviour, IDisposable
{
    [Header("Settings")]
    [SerializeField] private float _interactionDistance = 2.5f;
    /// <summary>
    /// The default ~0 sets every bit, so the ray tests against all layers until the Inspector
    /// narrows it.
    /// </summary>
    [SerializeField] private LayerMask _interactionMask = ~0;

    private Player _root;
    private InputRoot _inputRoot;
    private IEventBus _eventsBus;
    private CinemachineCamera _playerCam => _root.PlayerCam;

    private IInteractable _currentInteractable;

    private bool _isDisposed;

    public void Initialize(Player root, InputRoot inputRoot, IEventBus eventBus)
    {
        _root = root;
        _inputRoot = inputRoot;
        _eventsBus = eventBus;
        SubscrivbeToEvents();
    }

    private void Update()
    {
        if (_isDisposed)
        {
            return;
        }

        if (!_root.IsActive)
        {
            // Clearing here publishes a lost event, so the prompt disappears as soon as the player
            // is deactivated.
            ClearInteraction();
            return;
        }

        FindInteractable();
    }

    private void FindInteractable()
    {
        IInteractable detectedInteractable = null;

        // The ray skips trigger colliders and reaches at most _interactionDistance (2.5 by
        // default) from the camera along its forward axis.
        if (Physics.Raycast(
                new Ray(
                    _playerCam.transform.position,
                    _playerCam.transform.forward),
                out var hit,
                _interactionDistance,
                _interactionMask,
                QueryTriggerInteraction.Ignore))
        {
            // The lookup runs only on the hit transform, not on its parents or children.
            if (hit.transform.TryGetComponent<IInteractable>(out var interactable))
            {
                // An interactable that reports itself inactive is treated like no hit, so objects
                // can stay in the world but be switched off as targets.
                if (!interactable.IsActive)
                {
                    interactable = null;
                }

                detectedInteractable = interactable;
            }
        }

        SetCurrentInteractable(detectedInteractable);
    }

    public void OnInteract()
    {
        if (!_root.IsActive)
        {
            return;
        }

        _currentInteractable?.Interact(_root);
    }

    private void SetCurrentInteractable(IInteractable interactable)
    {
        // Without this early return the same target would publish a detected event every frame
        // while the player keeps looking at it.
        if (ReferenceEquals(_currentInteractable, interactable))
        {
            return;
        }

        if (_currentInteractable != null)
        {
            // The old target is reported lost before the new one is announced, so listeners always
            // see lost followed by detected.
            OnInteractorLost();
        }

        _currentInteractable = interactable;

        if (_currentInteractable != null)
        {
            OnInteractorDetected(_currentInteractable);
        }
    }

    private void OnInteractorDetected(IInteractable interactable)
    {
        _eventsBus.Publish(
            new InteractiorDetectedEvent(
                _currentInteractable.InteractionText));
    }

    private void OnInteractorLost()
    {
        _eventsBus.Publish(new InteractorLostEvent());
    }

    private void ClearInteraction()
    {
        SetCurrentInteractable(null);
    }

    private void SubscrivbeToEvents()
    {
        _inputRoot.Interacted += OnInteract;
    }

    private void UnsubscribeToEvents()
    {
        _inputRoot.Interacted -= OnInteract;
    }

    public void Dispose()
    {
        if (_isDisposed)
        {
            return;
        }

        _isDisposed = true;

        // Disabling the component stops Update. The flag above also covers any frame still in
        // progress.
        enabled = false;

        // Clearing publishes a lost event if a target was set, so the prompt does not stay on
        // screen after disposal.
        ClearInteraction();

        UnsubscribeToEvents();
    }
}
