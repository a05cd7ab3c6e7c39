// Stand-in for UnityEngine.AudioSource, AudioClip and UnityEngine.Audio's AudioMixer and
// AudioMixerGroup: no sound; sources keep isPlaying and count their plays, mixers keep their floats.
// Own code, no Unity source.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public class AudioClip : Object
    {
        AudioClip()
        {
        }

        public AudioClip(string name) // host hook
        {
            this.name = name;
        }
    }

    /// <summary>Play starts it and it plays until Stop: nothing ends a clip here.</summary>
    public class AudioSource : Behaviour
    {
        [NonSerialized] bool playing;

        public AudioClip clip { get; set; } // host hook (set)

        /// <summary>How often Play was called. // host hook</summary>
        [field: NonSerialized] public int PlayCount { get; private set; } // host hook

        /// <summary>How often PlayOneShot was called. // host hook</summary>
        [field: NonSerialized] public int OneShotCount { get; private set; } // host hook

        public bool isPlaying
        {
            get { return playing; }
        }

        public void Play()
        {
            playing = true;
            PlayCount++;
        }

        public void Stop()
        {
            playing = false;
        }

        /// <summary>Counted only: a one-shot does not change isPlaying.</summary>
        public void PlayOneShot(AudioClip clip)
        {
            OneShotCount++;
        }
    }
}

namespace UnityEngine.Audio
{
    public class AudioMixer : Object
    {
        Dictionary<string, float> floats = new Dictionary<string, float>();

        public AudioMixer() // host hook
        {
        }

        /// <summary>Keeps the value of the exposed parameter.</summary>
        public bool SetFloat(string name, float value)
        {
            floats[name] = value;
            return true;
        }

        /// <summary>False while the parameter was never set.</summary>
        public bool GetFloat(string name, out float value) // host hook
        {
            return floats.TryGetValue(name, out value);
        }
    }

    public class AudioMixerGroup : Object
    {
        AudioMixer mixer;

        AudioMixerGroup()
        {
        }

        public AudioMixerGroup(AudioMixer mixer) // host hook
        {
            this.mixer = mixer;
        }

        public AudioMixer audioMixer
        {
            get { return mixer; }
        }
    }
}
