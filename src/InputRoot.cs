/*
 * Keeps a private copy of the input action asset and switches between two action maps, player and
 * terminal, while also locking or freeing the mouse cursor. Compose clones the asset and resolves
 * the maps and actions. Run subscribes and enters player mode. Shutdown disables both maps, frees
 * the cursor, destroys the copy and drops the subscriptions. Terminal open and close events from
 * the bus drive the mode, and button presses are re-raised as plain C# events for other roots.
 */
using System;
using DrameLor.Framework.Core.Events;
using DrameLor.Framework.Core.Lifecycle;
using UnityEngine;
using UnityEngine.InputSystem;

[DependsOn(typeof(EventBusRoot))]
public class InputRoot : FrameworkRoot, IComposable, IRunnable, IShutdownable
{
    /// <summary>
    /// Player enables only the player map, Terminal only the terminal map, and Disabled neither;
    /// only Player keeps the cursor locked.
    /// </summary>
    public enum InputMode
    {
        Player,
        Terminal,
        Disabled
    }
    
    [Header("Input")]
    [SerializeField] private InputActionAsset _inputActions;

    private InputActionMap _playerMap;
    private InputActionMap _terminalMap;
    private InputAction _moveAction;
    private InputAction _lookAction;
    private InputAction _interactAction;
    private InputAction _sprintAction;
    private InputAction _exitAction;
    
    private IEventBus _eventBus;
    private IDisposable _openTerminalSubscription;
    private IDisposable _closeTerminalSubscription;
    private IDisposable _gameOverSubscription;
    private IDisposable _gameFinalSubscription;
    
    public InputMode CurrentMode { get; private set; }
    /// <summary>
    /// Reads return zero outside player mode, so callers can poll every frame without checking the
    /// mode themselves.
    /// </summary>
    public Vector2 Move => CurrentMode == InputMode.Player ? _moveAction.ReadValue<Vector2>() : Vector2.zero;
    public Vector2 Look => CurrentMode == InputMode.Player ? _lookAction.ReadValue<Vector2>() : Vector2.zero;

    public event Action Interacted;
    public event Action TerminalExited;
    
    public event Action NextCamera;
    public event Action PreviousCamera;

    public void Compose()
    {
        _eventBus = Context.GetService<IEventBus>();
        
        // Cloning the serialized asset means that enabling maps and hooking callbacks act on this
        // root's copy, which Shutdown destroys, rather than on the shared asset.
        _inputActions = Instantiate(_inputActions);

        // Passing true makes a missing map or action throw here during composition instead of
        // yielding null later.
        _playerMap = _inputActions.FindActionMap("Player", true);
        _terminalMap = _inputActions.FindActionMap("Terminal", true);

        _moveAction = _playerMap.FindAction("Move", true);
        _lookAction = _playerMap.FindAction("Look", true);
        _interactAction = _playerMap.FindAction("Interact", true);

        _exitAction = _terminalMap.FindAction("Exit", true);
    }

    public void Run()
    {
        SubscribeToEvents();
        
        // Starts from Disabled with a hidden, locked cursor, and SetMode then moves to player mode
        // when the player map was found.
        CurrentMode = InputMode.Disabled;
        ToggleCursor(false);
        
        if (_playerMap != null)
        {
            SetMode(InputMode.Player);
        }
    }

    public void SetMode(InputMode mode)
    {
        // Both maps are switched off first so that only the chosen one is live afterwards; for
        // Disabled nothing is re-enabled.
        _playerMap.Disable();
        _terminalMap.Disable();
        
        CurrentMode = mode;

        switch (mode)
        {
            case InputMode.Player:
                _playerMap.Enable();
                break;
            case InputMode.Terminal:
                _terminalMap.Enable();
                break;
        }

        // Example: Terminal gives true, so the cursor is unlocked and shown; Player gives false,
        // so it is locked and hidden.
        bool unlockCursor = mode != InputMode.Player;
        ToggleCursor(unlockCursor);
    }

    private void OnInteract(InputAction.CallbackContext context)
    {
        Interacted?.Invoke();
    }

    private void OnExit(InputAction.CallbackContext context)
    {
        TerminalExited?.Invoke();
    }

    private void ToggleCursor(bool value)
    {
        // True means a free, visible cursor and false a locked, hidden one.
        Cursor.lockState = value ? CursorLockMode.None : CursorLockMode.Locked;
        Cursor.visible = value;
    }

    private void SubscribeToEvents()
    {
        // Interact sits in the player map and Exit in the terminal map, so each fires only while
        // SetMode has its map enabled.
        _interactAction.performed += OnInteract;
        _exitAction.performed += OnExit;

        _openTerminalSubscription ??= _eventBus.Subscribe<TerminalOpenEvent>(OnTerminalOpend);
        _closeTerminalSubscription ??= _eventBus.Subscribe<TerminalCloseEvent>(OnTerminalClosed);
        _gameOverSubscription ??= _eventBus.Subscribe<PlayerCaughtEvent>(OnGameOver);
        _gameFinalSubscription ??= _eventBus.Subscribe<GameFinalEvent>(OnGameFinal);
    }

    private void UnsubscribeToEvents()
    {
        _interactAction.performed -= OnInteract;
        _exitAction.performed -= OnExit;

        _openTerminalSubscription?.Dispose();
        _openTerminalSubscription = null;
        
        _closeTerminalSubscription?.Dispose();
        _closeTerminalSubscription = null;
        
        _gameOverSubscription?.Dispose();
        _gameOverSubscription = null;
        
        _gameFinalSubscription?.Dispose();
        _gameFinalSubscription = null;
    }
    
    private void OnTerminalOpend(TerminalOpenEvent eventData)
    {
        SetMode(InputMode.Terminal);
    }
    
    private void OnTerminalClosed(TerminalCloseEvent eventData)
    {
        SetMode(InputMode.Player);
    }

    /// <summary>
    /// Only the cursor is freed on game over and on the final event; the current action map stays
    /// enabled.
    /// </summary>
    private void OnGameOver(PlayerCaughtEvent eventData)
    {
        ToggleCursor(true);
    }

    private void OnGameFinal(GameFinalEvent eventData)
    {
        ToggleCursor(true);
    }

    public void Shutdown()
    {
        _playerMap?.Disable();
        _terminalMap?.Disable();
        ToggleCursor(true);
        
        Destroy(_inputActions);
        
        UnsubscribeToEvents();
    }
}
