using DrameLor.Framework.Core.Lifecycle;
using UnityEngine;

namespace DrameLor.Framework.Audio
{
    /// <summary>
    /// Registers the scene's audio service over its music and effects sources.
    /// </summary>
    public sealed class AudioRoot : FrameworkRoot, IComposable
    {
        [SerializeField] private AudioSource _musicSource;
        [SerializeField] private AudioSource _sfxSource;

        public void Compose()
        {
            Context.RegisterService<IAudioService>(new AudioService(_musicSource, _sfxSource), false);
        }
    }
}
