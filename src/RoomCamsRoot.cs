/*
 * Turns the CCTV controller on while the terminal is open and off when it closes, driven by
 * terminal events from the bus. The controller is initialised in Compose, subscriptions are made
 * in Run, and Shutdown deactivates the controller before unsubscribing.
 */
using System;
using DrameLor.Framework.Core.Events;
using DrameLor.Framework.Core.Lifecycle;
using UnityEngine;

[DependsOn(typeof(EventBusRoot))]
public class RoomCamsRoot : FrameworkRoot, IComposable, IRunnable, IShutdownable
{
    [SerializeField] private CCTVController _cctvController;
    
    private IEventBus _eventBus;
    private IDisposable _openTerminalSubscription;
    private IDisposable _closeTerminalSubscription;
    
    public void Compose()
    {
        _cctvController.Initialize();
        _eventBus = Context.GetService<IEventBus>();
    }

    public void Run()
    {
        SubscribeToEvents();
    }

    private void SubscribeToEvents()
    {
        // Returns if either subscription exists, so the pair is created together or not at all.
        if (_openTerminalSubscription != null || _closeTerminalSubscription != null)
        {
            return;
        }
        
        _openTerminalSubscription = _eventBus.Subscribe<TerminalOpenEvent>(OnTerminalOpend);
        _closeTerminalSubscription = _eventBus.Subscribe<TerminalCloseEvent>(OnTerminalClosed);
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
        _cctvController.Activate();
    }
    
    private void OnTerminalClosed(TerminalCloseEvent eventData)
    {
        _cctvController.Deactivate();
    }

    public void Shutdown()
    {
        // Deactivation runs even if the terminal was never opened, so the controller is left off
        // when the scene shuts down.
        _cctvController.Deactivate();
        UnSubscribeToEvents();
    }
}
