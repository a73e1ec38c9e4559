/*
 * Links the scene's one MiniGame object to a terminal root. It passes start and pause requests on
 * to the game, relays its sound requests to the terminal, and turns the game's Completed event
 * into its own one-time Completed event. Two flags guard the order: a game starts at most once,
 * and after completing it cannot be started again. Dispose pauses a game still running and drops
 * all subscribers.
 */
using System;
using UnityEngine;

public sealed class MiniGamesService : IDisposable
{
    private readonly MiniGame _currentGame;
    private TerminalRoot _root;

    private bool _started;
    private bool _completed;
    private bool _disposed;

    public bool IsCompleted => _completed;

    public event Action Completed;

    public MiniGamesService(TerminalRoot root)
    {
        // Takes whichever MiniGame instance Unity finds first in the loaded scenes. The call below
        // assumes one exists.
        _currentGame = UnityEngine.Object.FindAnyObjectByType<MiniGame>();
        _root = root;
        _currentGame.Initialize(this);
        SubscribeToEvents();
    }

    public void StartGame()
    {
        // Starting after Dispose throws. Pausing or other late calls return quietly instead.
        ThrowIfDisposed();
        if (_started || _completed)
        {
            return;
        }

        _started = true;

        _currentGame.StartGame();
    }

    public void PauseGame()
    {
        // Pausing means something only while a game is running: it must be started, not yet
        // completed, and not disposed.
        if (_disposed || !_started || _completed)
        {
            return;
        }

        _currentGame.PauseGame();
    }

    private void ThrowIfDisposed()
    {
        if (_disposed)
        {
            throw new ObjectDisposedException(nameof(MiniGamesService));
        }
    }

    public void PlayIncorrectSound()
    {
        _root.PlayIncorrectSound();
    }
    
    public void PlayFlipCardSound()
    {
        _root.PlayFlipCardSound();
    }

    private void SubscribeToEvents()
    {
        _currentGame.Completed += OnGameCompleted;
    }

    private void UnsubscribeToEvents()
    {
        _currentGame.Completed -= OnGameCompleted;
    }

    private void OnGameCompleted()
    {
        // Guards against the game reporting completion twice or after disposal, so subscribers are
        // notified once at most.
        if (_disposed || _completed)
        {
            return;
        }

        _completed = true;
        _started = false;
        Completed?.Invoke();
    }

    public void Dispose()
    {
        if (_disposed)
        {
            return;
        }

        // A game left mid-run is paused before the service lets go of it. One that was never
        // started or is already finished is left untouched.
        if (_started && !_completed && _currentGame != null)
        {
            _currentGame.PauseGame();
        }

        UnsubscribeToEvents();
        // Setting the event to null drops every external handler at once, so no late completion
        // can reach old subscribers.
        Completed = null;

        _disposed = true;
    }
}
