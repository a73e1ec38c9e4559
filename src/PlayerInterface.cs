/*
 * On-screen overlay for the player. It shows or hides the main panel, shows an interaction prompt
 * driven by event-bus messages, and opens an optional game-over panel. Initialize starts the
 * prompt hidden and subscribes to the detected and lost events published by the interaction
 * component. Dispose ends both subscriptions and disposes the game-over panel. The game-over panel
 * may be left unassigned; every use of it is null-checked.
 */
using System;
using DrameLor.Framework.Core.Events;
using UnityEngine;

public class PlayerInterface : MonoBehaviour, IDisposable
{
    [SerializeField] private GameObject _panel;
    [SerializeField] private InteractionInfoPanel _interactionInfo;
    [SerializeField] private GameOverPanel _gameOverPanel;

    private PlayerRoot _root;
    private IEventBus _eventBus;

    private IDisposable _interactorDetectedSubscription;
    private IDisposable _interactorLostSubscription;

    public void Initialize(
        PlayerRoot root,
        RoomRoot roomRoot,
        IEventBus eventBus)
    {
        _root = root;
        _eventBus = eventBus;

        if (_gameOverPanel != null)
        {
            // The game-over panel gets the room root from here, not from this component.
            _gameOverPanel.Initialize(roomRoot);
        }

        // The prompt starts hidden until the first detected event arrives.
        ToggleInteractionInfo(false);
        SubscribeToEvents();
    }

    public void ToggleVisibility(bool value)
    {
        _panel.gameObject.SetActive(value);
        // Showing or hiding the panel also hides the prompt. A new detected event is needed to
        // bring it back.
        ToggleInteractionInfo(false);
    }

    public void ToggleInteractionInfo(bool value, string info = "")
    {
        _interactionInfo.ToggleVisibility(value, info);
    }

    public void OnGameOver()
    {
        if (_gameOverPanel != null)
        {
            _gameOverPanel.Open();
        }
    }

    private void SubscribeToEvents()
    {
        // With ??=, calling SubscribeToEvents again keeps the existing subscriptions instead of
        // adding a second handler for each event.
        _interactorDetectedSubscription ??= _eventBus.Subscribe<InteractiorDetectedEvent>(
            OnInteractorDetected);

        _interactorLostSubscription ??= _eventBus.Subscribe<InteractorLostEvent>(
            OnInteractorLost);
    }

    private void UnsubscribeFromEvents()
    {
        // Disposing a subscription token ends it, and the field is reset to null so a later
        // SubscribeToEvents can subscribe again.
        _interactorDetectedSubscription?.Dispose();
        _interactorDetectedSubscription = null;

        _interactorLostSubscription?.Dispose();
        _interactorLostSubscription = null;
    }

    private void OnInteractorDetected(
        InteractiorDetectedEvent eventData)
    {
        // The prompt text comes from the interactable's InteractionText, carried in the event.
        ToggleInteractionInfo(
            true,
            eventData.InteractorInfo);
    }

    private void OnInteractorLost(
        InteractorLostEvent eventData)
    {
        ToggleInteractionInfo(false);
    }

    public void Dispose()
    {
        UnsubscribeFromEvents();

        if (_gameOverPanel != null)
        {
            _gameOverPanel.Dispose();
        }
    }
}
