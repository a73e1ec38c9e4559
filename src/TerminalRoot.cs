/*
 * Runs the in-game computer terminal: opening and closing it, its camera, its views, the mini game
 * and its sounds. Compose resolves the input and room roots, creates and registers the mini game
 * service, subscribes to player-caught events, and initialises the terminal and views. Run shows
 * the start view and hooks the input exit event and the mini game completion. OpenTerminal and
 * CloseTerminal publish terminal events that the input, player, camera and monster roots react to,
 * and the _isOpened flag keeps each from running twice in a row.
 */
using System;
using DrameLor.Framework.Audio;
using DrameLor.Framework.Core.Events;
using DrameLor.Framework.Core.Lifecycle;
using Unity.Cinemachine;
using UnityEngine;

[DependsOn(typeof(InputRoot))]
[DependsOn(typeof(RoomRoot))]
[DependsOn(typeof(EventBusRoot))]
[DependsOn(typeof(AudioRoot))]
public class TerminalRoot : FrameworkRoot, IComposable, IRunnable, IShutdownable
{
    [Header("Terminal")]
    [SerializeField] private ComputerTerminal _terminal;
    [SerializeField] private CinemachineCamera _terminalCam;
    
    [SerializeField] private TerminalStartView _startView;
    [SerializeField] private MiniGameVictoryView _victoryView;
    [SerializeField] private TerminalCameraView _cameraView;
    
    [Header("Sounds")]
    [SerializeField] private AudioClip _openTerminalSound;
    [SerializeField] private AudioClip _terminalButtonSound;
    [SerializeField] private AudioClip _winGameSound;
    [SerializeField] private AudioClip _incorrectSound;
    [SerializeField] private AudioClip _flipCardSound;
    
    private InputRoot _inputRoot;
    private RoomRoot _roomRoot;
    private IEventBus _eventBus;
    private IAudioService _audioService;
    private MiniGamesService _miniGamesService;
    private IDisposable _playerCaughtSubscription;
    
    /// <summary>
    /// _miniGameStarted only ever becomes true, so the mini game starts once per scene and the
    /// start view is not shown again after that.
    /// </summary>
    private bool _isOpened;
    private bool _miniGameStarted;
    
    public bool IsOpened => _isOpened;
    public string DoorCode => _roomRoot.DoorCode;

    public void Compose()
    {   
        _inputRoot = Context.GetRoot<InputRoot>();
        _roomRoot = Context.GetRoot<RoomRoot>();

        _miniGamesService = new MiniGamesService(this);
        Context.RegisterService(_miniGamesService, true);
        
        _eventBus = Context.GetService<IEventBus>();
        _audioService = Context.GetService<IAudioService>();
        // Subscribed here, ahead of the other roots' Run, so a catch closes the terminal before the
        // input and player roots free the cursor and freeze the player.
        _playerCaughtSubscription = _eventBus.Subscribe<PlayerCaughtEvent>(OnPlayerCaught);

        _terminal.Initialize(this);
        
        _startView.Initialize(this);
        _victoryView.Initialize(this);
        _cameraView.Initialize(this);
    }

    public void Run()
    { 
        _startView.Open();
        SubscribeToEvents();
    }

    public void OpenTerminal()
    {
        if (_isOpened)
        {
            return;
        }
        
        _isOpened = true;

        // Priority 20 lets Cinemachine make the terminal camera live over lower-priority cameras,
        // and 0 hands control back.
        ToggleTerminalCam(true);
        PlayOpenTerminalSound();
        
        // Subscribers switch input to terminal mode, freeze the player and hide its interface,
        // activate CCTV and start the monster.
        _eventBus.Publish(new TerminalOpenEvent());

        if (!_miniGameStarted)
        {
            _startView.Open();
        }
    }

    public void CloseTerminal()
    {
        if (!_isOpened)
        {
            return;
        }
        
        _isOpened = false;
        ToggleTerminalCam(false);
        _cameraView.Close();
        
        // Triggers the reverse: player mode input, the player and interface restored, CCTV off and
        // the monster stopped.
        _eventBus.Publish(new TerminalCloseEvent());
    }

    private void ToggleTerminalCam(bool value)
    {
        _terminalCam.Priority = value ? 20 : 0;
    }
    
    public void TryStartMiniGame()
    {
        if (_miniGameStarted)
        {
            return;
        }

        _miniGameStarted = true;
        
        _startView.Close();
        _miniGamesService.StartGame();
    }

    public void OnContinueClicked()
    {
        CloseTerminal();
    }

    private void OnGameCompleted()
    {
        _victoryView.Open();
        
        PlayWinGameSound();

        _eventBus.Publish(new GameCompleteEvent());
    }

    public void PlayOpenTerminalSound()
    {
        _audioService.PlaySfx(_openTerminalSound);
    }
    
    public void PlayTerminalButtonSound()
    {
        _audioService.PlaySfx(_terminalButtonSound);
    }
    
    private void PlayWinGameSound()
    {
        _audioService.PlaySfx(_winGameSound);
    }

    public void PlayIncorrectSound()
    {
        _audioService.PlaySfx(_incorrectSound);
    }

    /// <summary>
    /// Only this sound checks for a missing clip; the others pass their clip straight to the audio
    /// service.
    /// </summary>
    public void PlayFlipCardSound()
    {
        if (_flipCardSound == null)
        {
            return;
        }
        
        _audioService.PlaySfx(_flipCardSound);
    }
    
    private void SubscribeToEvents()
    {
        // Exit comes from the terminal action map, so this path closes the terminal only while
        // input is in terminal mode.
        _inputRoot.TerminalExited += CloseTerminal;
        _miniGamesService.Completed += OnGameCompleted;
    }

    private void UnsubscribeToEvents()
    {
        if (_inputRoot != null)
        {
            _inputRoot.TerminalExited -= CloseTerminal;
        }

        _miniGamesService.Completed -= OnGameCompleted;
        _playerCaughtSubscription?.Dispose();
    }

    private void OnPlayerCaught(PlayerCaughtEvent eventData)
    {
        CloseTerminal();
    }

    public void Shutdown()
    {
        UnsubscribeToEvents();
        
        ToggleTerminalCam(false);
        // The flag is reset directly without publishing a close event, so subscribers are not told
        // that the terminal closed.
        _isOpened = false;

        _victoryView.Dispose();
        _miniGamesService.Dispose();
        _startView.Dispose();
        _cameraView.Dispose();
    }
}
