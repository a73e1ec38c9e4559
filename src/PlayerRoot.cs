/*
 * Connects the player character, its on-screen interface and the screen fade to input, room, event
 * bus and audio. Compose hands the dependencies to the player and interface. Run subscribes to the
 * bus, activates the player, shows the interface and starts a fade out. Bus events then toggle
 * them: terminal open freezes the player and hides the interface, close restores both, being
 * caught freezes the player and plays the game over sound, and the final event only freezes the
 * player.
 */
using System;
using DrameLor.Framework.Audio;
using DrameLor.Framework.Core.Events;
using DrameLor.Framework.Core.Lifecycle;
using UnityEngine;

[DependsOn(typeof(InputRoot))]
[DependsOn(typeof(EventBusRoot))]
[DependsOn(typeof(AudioRoot))]
public class PlayerRoot : FrameworkRoot, IComposable, IRunnable, IShutdownable
{
    [SerializeField] private Player _player;
    [SerializeField] private PlayerInterface _interface;
    
    [Header("Ui")]
    [SerializeField] private ScreenFade _fade;
    
    [Header("Sounds")]
    [SerializeField] private AudioClip _gameOverSound;

    private InputRoot _inputRoot;
    private RoomRoot _roomRoot;
    private IEventBus _eventBus;
    private IAudioService _audioService;
    
    private IDisposable _openTerminalSubscription;
    private IDisposable _closeTerminalSubscription;
    private IDisposable _gameOverSubscription;
    private IDisposable _gameFinalSubscription;

    public void Compose()
    {
        _inputRoot = Context.GetRoot<InputRoot>();
        _roomRoot = Context.GetRoot<RoomRoot>();
        _eventBus = Context.GetService<IEventBus>();
        _audioService = Context.GetService<IAudioService>();

        _player.Initialize(this, _inputRoot, _eventBus);
        _interface.Initialize(this, _roomRoot, _eventBus);
        _fade.Initialize();
    }

    public void Run()
    {
        SubscribeToEvents();
        _player.ToggleActivation(true);
        _interface.ToggleVisibility(true);
        // The fade is started last, after the player and interface are already enabled.
        _fade.FadeOut(5f);
    }

    public void TogglePlayerActivation(bool value)
    {
        _player.ToggleActivation(value);
    }
    
    private void ToggleInterfaceVisual(bool value)
    {
        _interface.ToggleVisibility(value);
    }
    
    private void SubscribeToEvents()
    {
        // The ??= assignments keep a repeated call from registering a second handler for the same
        // event.
        _openTerminalSubscription ??= _eventBus.Subscribe<TerminalOpenEvent>(OnTerminalOpend);
        _closeTerminalSubscription ??= _eventBus.Subscribe<TerminalCloseEvent>(OnTerminalClosed);
        _gameOverSubscription ??= _eventBus.Subscribe<PlayerCaughtEvent>(OnGameOver);
        _gameFinalSubscription ??= _eventBus.Subscribe<GameFinalEvent>(OnGameFinal);
    }

    private void UnSubscribeToEvents()
    {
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
        TogglePlayerActivation(false);
        ToggleInterfaceVisual(false);
    }
    
    private void OnTerminalClosed(TerminalCloseEvent eventData)
    {
        TogglePlayerActivation(true);
        ToggleInterfaceVisual(true);
    }

    private void OnGameOver(PlayerCaughtEvent eventData)
    {
        // The interface's own game over handling and the sound follow the freeze, and the
        // interface stays visible, unlike in terminal mode.
        TogglePlayerActivation(false);
        _interface.OnGameOver();
        _audioService.PlaySfx(_gameOverSound);
    }

    private void OnGameFinal(GameFinalEvent eventData)
    {
        // Unlike game over, no sound plays and the interface is left as it is.
        TogglePlayerActivation(false);
    }

    public void Shutdown()
    {
        // Bus handlers are removed before the player and interface are disposed, so no later event
        // reaches a disposed object.
        UnSubscribeToEvents();
        _player.Dispose();
        _interface.Dispose();
    }
}
