/*
 * Holds room-level settings and services: the door and its code, background music, and loading of
 * the current or next scene. Compose fetches the bus and, if registered, the scene transition and
 * audio services, then initialises the door. Run starts the music. TerminalRoot reads DoorCode
 * through this root.
 */
using System.Threading.Tasks;
using DrameLor.Framework.Audio;
using DrameLor.Framework.Core.Events;
using DrameLor.Framework.Core.Lifecycle;
using DrameLor.Framework.Core.SceneManagement;
using UnityEngine;

[DependsOn(typeof(EventBusRoot))]
[DependsOn(typeof(AudioRoot))]
public class RoomRoot : FrameworkRoot, IComposable, IRunnable, IShutdownable
{
    [SerializeField] private RoomDoor _door;
    /// <summary>
    /// This is a default that can be overridden in the inspector, and it is exposed read-only
    /// through DoorCode.
    /// </summary>
    [SerializeField] private string _doorCode = "4826";
    
    [Header("Next Level")]
    [SerializeField] private string _currentSceneName;
    [SerializeField] private string _nextLevelSceneName;
    
    [Header("Sounds")]
    [SerializeField] private AudioClip _backgroundSound;

    private IEventBus _eventBus;
    private IAudioService _audioService;
    private SceneTransitionService _sceneTransitionService;

    public string DoorCode => _doorCode;
    
    public void Compose()
    {
        _eventBus = Context.GetService<IEventBus>();
        
        if (Context.TryGetService(out SceneTransitionService sceneTransitionService))
        {
            _sceneTransitionService = sceneTransitionService;
        }
        if (Context.TryGetService(out IAudioService audioService))
        {
            _audioService = audioService;
        }
        
        if (_door != null)
        {
            _door.Initialize(this, _eventBus);
        }
    }

    public void Run()
    {
        // Audio is optional here; without the service no music starts and no error is raised.
        if (_audioService != null)
        {
            // The volume is set before the clip starts, so playback begins at 0.5.
            _audioService.SetMusicVolume(0.5f);
            _audioService.PlayMusic(_backgroundSound, true);
        }
    }
    
    public async Task TryLoadNextLevel()
    {
        await LoadScene(_nextLevelSceneName);
    }

    /// <summary>
    /// Reloads the scene named in the inspector field, which must match the scene's own name for a
    /// restart to work.
    /// </summary>
    public async Task RestartLevel()
    {
        await LoadScene(_currentSceneName);
    }

    /// <summary>
    /// A missing transition service makes this return silently; a failed load is logged, not
    /// thrown.
    /// </summary>
    public async Task LoadScene(string name)
    {
        if (_sceneTransitionService == null)
        {
            return;
        }
        SceneTransitionResult result = await _sceneTransitionService.LoadSceneAsync(name);
        if (!result.Success)
        {
            Debug.LogError($"Failed to load scene: {result.Error}");
        }
    }
    
    public void Shutdown()
    {
        if (_door != null)
        {
            _door.Dispose();
        }
    }
}
