/*
 * Runs the game's final stage once the framework has resolved the audio, event bus and player
 * roots listed in the attributes. Compose must come first: it fetches the room root and services
 * from Context and hands this root to the glasses podium and the final view. Run then prepares the
 * looping final clip at zero volume. The podium calls OnGlassesPutOn, which opens the final view
 * and publishes GameFinalEvent. StartChangeSound cross-fades from the music service to the final
 * clip, and BackToMainMenu asks the room root to load the next level.
 */
using DG.Tweening;
using DG.Tweening.Core.Easing;
using DG.Tweening.Plugins;
using DrameLor.Framework.Audio;
using DrameLor.Framework.Core.Events;
using DrameLor.Framework.Core.Lifecycle;
using UnityEngine;

[DependsOn(typeof(AudioRoot))]
[DependsOn(typeof(EventBusRoot))]
[DependsOn(typeof(PlayerRoot))]
public class GameFinalRoot : FrameworkRoot, IComposable, IRunnable, IShutdownable
{
    [SerializeField]
    private float _duration = 5f;
    [SerializeField] private GlassesPodium _glasses;
    [SerializeField] private FinalGameView _finalGameView;

    [Header("Fianl sound")]
    [SerializeField] private AudioSource _finalSource;
    [SerializeField] private AudioClip _happySound;

    private RoomRoot _roomRoot;
    private IEventBus _eventBus;
    private IAudioService _audioService;

    private Sequence _transition;

    public void Compose()
    {
        _roomRoot = Context.GetRoot<RoomRoot>();
        _eventBus = Context.GetService<IEventBus>();
        _audioService = Context.GetService<IAudioService>();

        // Both receivers get this root, so they can call back into OnGlassesPutOn,
        // StartChangeSound or BackToMainMenu.
        _glasses.Initialize(this);
        _finalGameView.Initialzie(this);
    }

    public void Run()
    {
        PrepareHappySound();
    }

    public void OnGlassesPutOn()
    {
        _finalGameView.Open();
        _eventBus.Publish(new GameFinalEvent());
    }

    public void BackToMainMenu()
    {
        _roomRoot.TryLoadNextLevel();
    }

    public void Shutdown()
    {
        // Kills a cross-fade that is still running, so its tweens stop touching the music volume
        // and its OnComplete never fires after shutdown.
        _transition?.Kill();
        _finalGameView.Dispose();
    }

    public void StartChangeSound()
    {
        // Calling again restarts the cross-fade from the current music volume rather than stacking
        // two sequences on the same values.
        _transition?.Kill();
        
        float startMusicVolume = _audioService.MusicVolume;
        // Playback starts silent so the fade below is the only thing that raises the volume.
        _finalSource.volume = 0f;
        _finalSource.Play();

        _transition = DOTween.Sequence();
        
        // Join puts both tweens at the start of the sequence, so they run in parallel. With the
        // default 5 s, music falls to 0 while the final clip rises to 0.5 over the same 5 s, both
        // with an InQuad curve that starts slowly.
        _transition.Join(
            DOTween.To(
                    () => _audioService.MusicVolume,
                    value => _audioService.SetMusicVolume(value),
                    0f,
                    _duration)
                .SetEase(Ease.InQuad));

        _transition.Join(
            _finalSource.DOFade(0.5f, _duration)
                .SetEase(Ease.InQuad));
        
        // The music volume is already 0 at this point. Stopping the music afterwards ends playback
        // without an audible cut.
        _transition.OnComplete(() =>
        {
            _audioService.StopMusic();
        });
    }

    private void PrepareHappySound()
    {
        // Looping with zero volume leaves the source ready for StartChangeSound, which calls Play
        // and fades it in.
        _finalSource.clip = _happySound;
        _finalSource.playOnAwake = false;
        _finalSource.loop = true;
        _finalSource.volume = 0f;
    }
}
