/*
 * Audio operations: looping music with its own volume, kept apart from one-shot effects.
 */
using UnityEngine;

namespace DrameLor.Framework.Audio
{
    public interface IAudioService
    {
        float MusicVolume { get; }

        void SetMusicVolume(float volume);
        void PlayMusic(AudioClip clip, bool loop);
        void StopMusic();
        void PlaySfx(AudioClip clip);
    }
}
