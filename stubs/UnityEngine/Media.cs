// Stand-ins for Unity's cameras, textures, sprites and audio. Nothing is drawn or heard: art and
// sound are blank named placeholders, and the speaker writes a line naming each clip it starts.
using System;

namespace UnityEngine
{
    public class Camera : Behaviour
    {
        [field: SerializeField] public RenderTexture targetTexture { get; set; }
    }

    public class Texture : Object
    {
    }

    public class RenderTexture : Texture
    {
        public RenderTexture(int width, int height, int depth)
        {
        }
    }

    public class Sprite : Object
    {
    }

    public class AudioClip : Object
    {
    }

    public class AudioSource : Behaviour
    {
        [field: SerializeField] public AudioClip clip { get; set; }
        [field: SerializeField] public float volume { get; set; } = 1f;
        [field: SerializeField] public bool loop { get; set; }
        [field: SerializeField] public bool playOnAwake { get; set; } = true;

        public bool isPlaying { get; private set; }

        public void Play()
        {
            if (clip is null) return;
            isPlaying = true;
            Announce(clip, loop ? "looping" : "once");
        }

        public void Stop() => isPlaying = false;

        public void PlayOneShot(AudioClip clip)
        {
            if (clip is null)
            {
                Debug.LogError("PlayOneShot was called with a null AudioClip.");
                return;
            }
            Announce(clip, "once");
        }

        private void Announce(AudioClip played, string how) =>
            Console.WriteLine($"sound: {played.name} ({name}, {how}, volume {volume:0.00})");
    }
}
