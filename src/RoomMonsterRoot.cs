/*
 * Lets the monster move only while the terminal is open: terminal open starts it, close stops it,
 * and Shutdown resets it. The monster reference is optional, and every call to it is guarded by a
 * null check. The monster is given this root during Compose. OnPlayerCaught turns a catch into a
 * bus event instead of calling the other roots directly.
 */
using System;
using DrameLor.Framework.Core.Events;
using DrameLor.Framework.Core.Lifecycle;
using UnityEngine;

[DependsOn(typeof(EventBusRoot))]
public class RoomMonsterRoot : FrameworkRoot, IComposable, IRunnable, IShutdownable
{
    [SerializeField] private MonsterController _monster;
    
    private IEventBus _eventBus;
    private IDisposable _openTerminalSubscription;
    private IDisposable _closeTerminalSubscription;
    
    public void Compose()
    {
        // With no monster assigned, the root still subscribes to the bus, but every handler
        // becomes a no-op.
        if (_monster != null)
        {
            _monster.Initialize(this);
        }
        
        _eventBus = Context.GetService<IEventBus>();
    }

    public void Run()
    {
        SubscribeToEvents();
    }

    /// <summary>
    /// Raised as PlayerCaughtEvent, so the terminal, input and player roots react through the bus.
    /// </summary>
    public void OnPlayerCaught()
    {
        _eventBus.Publish(new PlayerCaughtEvent());
    }

    private void SubscribeToEvents()
    {
        // The ??= assignments keep a repeated Run from adding duplicate handlers.
        _openTerminalSubscription ??= _eventBus.Subscribe<TerminalOpenEvent>(OnTerminalOpend);
        _closeTerminalSubscription ??= _eventBus.Subscribe<TerminalCloseEvent>(OnTerminalClosed);
    }

    private void UnSubscribeToEvents()
    {
        _openTerminalSubscription?.Dispose();
        _openTerminalSubscription = null;
        
        _closeTerminalSubscription?.Dispose();
        _closeTerminalSubscription = null;
    }

    private void OnTerminalOpend(TerminalOpenEvent eventData)
    {
        if (_monster != null)
        {
            _monster.StartMoving();
        }
    }
    
    private void OnTerminalClosed(TerminalCloseEvent eventData)
    {
        if (_monster != null)
        {
            _monster.StopMoving();
        }
    }

    public void Shutdown()
    {
        if (_monster != null)
        {
            _monster.ResetMonster();
        }
        
        UnSubscribeToEvents();
    }
}
