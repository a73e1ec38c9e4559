/*
 * Links a room's door view and keypad lock to the RoomRoot. It exposes the root's door code,
 * activates the keypad when a GameCompleteEvent arrives on the event bus, unlocks the view after a
 * correct code, and asks the root to load the next level when the view is used. Initialize must
 * run first, and Dispose ends the bus subscription.
 */
using System;
using DrameLor.Framework.Core.Events;
using UnityEngine;

public class RoomDoor : MonoBehaviour, IDisposable
{
    [SerializeField] private DoorView _view;
    [SerializeField] private DoorLock _lock;

    private RoomRoot _root;
    private IDisposable _gameCompleteSubscription;
    private IEventBus _eventBus;

    public string DoorCode => _root.DoorCode;

    public void Initialize(RoomRoot root, IEventBus eventBus)
    {
        _root = root;
        _eventBus = eventBus;
        _view.Initilize(this);
        _lock.Initialize(this);

        SubscribeToEvents();
    }

    public void OnCorrectCodeEntered()
    {
        _view.IsActive = true;
    }

    public void TryOpenDoor()
    {
        _root.TryLoadNextLevel();
    }

    private void SubscribeToEvents()
    {
        // The null check keeps repeated calls from subscribing twice.
        if (_gameCompleteSubscription == null)
        {
            _gameCompleteSubscription = _eventBus.Subscribe<GameCompleteEvent>(OnGameComplete);
        }
    }

    private void UnsubscribeToEvents()
    {
        _gameCompleteSubscription?.Dispose();
        _gameCompleteSubscription = null;
    }

    private void OnGameComplete(GameCompleteEvent eventData)
    {
        _lock.SetLockState(DoorLock.DoorLockState.Active);
    }

    public void Dispose()
    {
        UnsubscribeToEvents();
    }
}
