/*
 * Wraps two audio sources behind IAudioService. PlayMusic replaces the music source's clip and
 * loop flag and restarts it. The music volume is clamped to the 0 to 1 range before it is set, so
 * 1.4 becomes 1. Effects go through PlayOneShot on the other source, so they overlap instead of
 * cutting each other off.
 */
using UnityEngine;

namespace DrameLor.Framework.Audio
{
    /// <summary>
    /// Music plays on one source, one-shot effects on the other.
    /// </summary>
    public sealed class AudioService : IAudioService
    {
        private readonly AudioSource _musicSource;
        private readonly AudioSource _sfxSource;

        public AudioService(AudioSource musicSource, AudioSource sfxSource)
        {
            _musicSource = musicSource;
            _sfxSource = sfxSource;
        }

        public float MusicVolume => _musicSource.volume;

        public void SetMusicVolume(float volume)
        {
            _musicSource.volume = Mathf.Clamp01(volume);
        }

        public void PlayMusic(AudioClip clip, bool loop)
        {
            _musicSource.clip = clip;
            _musicSource.loop = loop;
            _musicSource.Play();
        }

        public void StopMusic()
        {
            _musicSource.Stop();
        }

        public void PlaySfx(AudioClip clip)
        {
            _sfxSource.PlayOneShot(clip);
        }
    }
}
