// Stand-in for the Unity engine: audio clips, sources and the listener, with only the members the
// game's scripts call. Clips keep their samples; nothing is heard.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public sealed class AudioClip : Object
    {
        private float[] data;

        public int samples { get; private set; }
        public int frequency { get; private set; }

        public static AudioClip Create(string name, int lengthSamples, int channels, int frequency, bool stream)
        {
            return new AudioClip { name = name, data = new float[lengthSamples * channels], samples = lengthSamples, frequency = frequency };
        }

        public void SetData(float[] data, int offsetSamples)
        {
            Array.Copy(data, 0, this.data, offsetSamples, Math.Min(data.Length, this.data.Length - offsetSamples));
        }

        public void GetData(float[] data, int offsetSamples)
        {
            Array.Copy(this.data, offsetSamples, data, 0, Math.Min(data.Length, this.data.Length - offsetSamples));
        }
    }

    public sealed class AudioSource : Behaviour
    {
        /// <summary>
        /// Every one-shot played, with the source's pitch and pan at that moment.
        /// </summary>
        internal static readonly List<(AudioClip clip, float pitch, float panStereo)> OneShots = new List<(AudioClip, float, float)>();

        public AudioClip clip;
        public bool playOnAwake;
        public bool loop;
        public float volume;
        public float spatialBlend;
        public float dopplerLevel;
        public float pitch = 1f;
        public float panStereo;
        public int priority;

        public bool isPlaying { get; private set; }

        public void Play() => isPlaying = clip != null;
        public void Stop() => isPlaying = false;
        public void PlayOneShot(AudioClip clip) => OneShots.Add((clip, pitch, panStereo));
    }

    public sealed class AudioListener : Behaviour
    {
    }
}
