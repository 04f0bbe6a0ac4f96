// Stand-in for the Unity engine's audio: AudioClip (a name and a length), AudioSource (plays its
// clip silently: isPlaying for the clip's length, or until Stop when looping, with time advancing
// in real time times pitch) and the AudioMixer with its exposed values, groups and snapshots.
using System.Collections.Generic;
using UnityEngine.Audio;

namespace UnityEngine
{
    public enum AudioRolloffMode
    {
        Logarithmic = 0,
        Linear = 1,
    }

    // Made by the host with EngineHost.Clip(name, length).
    public sealed class AudioClip : Object
    {
        internal AudioClip(string name, float length)
        {
            this.name = name;
            this.length = length;
        }

        public float length { get; }
    }

    public sealed class AudioSource : Behaviour
    {
        private bool playing;
        private float playTime;

        public AudioClip clip;
        public float volume = 1f;
        public float pitch = 1f;
        public bool loop;
        public bool playOnAwake = true;
        public AudioMixerGroup outputAudioMixerGroup;
        public float spatialBlend;
        public AudioRolloffMode rolloffMode = AudioRolloffMode.Logarithmic;
        public float minDistance = 1f;
        public float maxDistance = 500f;
        public float dopplerLevel = 1f;
        public bool bypassReverbZones;

        public bool isPlaying
        {
            get { return playing && enabledState; }
        }

        // Seconds into the clip; may be set before Play to start part-way.
        public float time
        {
            get { return playTime; }
            set { playTime = value < 0f ? 0f : value; }
        }

        // Starts the clip; a source that is already playing starts over.
        public void Play()
        {
            if (clip is null)
            {
                return;
            }
            if (playing || playTime >= clip.length)
            {
                playTime = 0f;
            }
            playing = true;
        }

        public void Stop()
        {
            playing = false;
            playTime = 0f;
        }

        internal override void Tick()
        {
            if (!playing || clip is null)
            {
                return;
            }
            // Audio runs in real time: timeScale does not slow it, pitch does.
            playTime += Time.unscaledDeltaTime * Mathf.Abs(pitch);
            if (playTime >= clip.length)
            {
                if (loop && clip.length > 0f)
                {
                    playTime %= clip.length;
                }
                else
                {
                    Stop();
                }
            }
        }

        internal override void OnEnabled()
        {
            if (playOnAwake)
            {
                Play();
            }
        }

        internal override void OnDisabled()
        {
            Stop();
        }

        internal override void CopyFrom(Component source, Cloner cloner)
        {
            base.CopyFrom(source, cloner);
            AudioSource s = (AudioSource)source;
            clip = s.clip;
            volume = s.volume;
            pitch = s.pitch;
            loop = s.loop;
            playOnAwake = s.playOnAwake;
            outputAudioMixerGroup = s.outputAudioMixerGroup;
            spatialBlend = s.spatialBlend;
            rolloffMode = s.rolloffMode;
            minDistance = s.minDistance;
            maxDistance = s.maxDistance;
            dopplerLevel = s.dopplerLevel;
            bypassReverbZones = s.bypassReverbZones;
        }
    }
}

namespace UnityEngine.Audio
{
    // The host makes mixers with new AudioMixer(name) and their groups and snapshots likewise.
    public sealed class AudioMixer : Object
    {
        private readonly Dictionary<string, float> values = new Dictionary<string, float>();

        // Set by AudioMixerSnapshot.TransitionTo; read by EngineHost.CurrentSnapshot.
        internal AudioMixerSnapshot current;

        public AudioMixer(string name)
        {
            this.name = name;
        }

        // Every name counts as an exposed parameter here.
        public bool SetFloat(string name, float value)
        {
            values[name] = value;
            return true;
        }

        public bool GetFloat(string name, out float value)
        {
            return values.TryGetValue(name, out value);
        }
    }

    public sealed class AudioMixerGroup : Object
    {
        public AudioMixerGroup(AudioMixer mixer, string name)
        {
            this.name = name;
        }
    }

    public sealed class AudioMixerSnapshot : Object
    {
        public AudioMixerSnapshot(AudioMixer mixer, string name)
        {
            audioMixer = mixer;
            this.name = name;
        }

        public AudioMixer audioMixer { get; }

        // Becomes the mixer's current snapshot at once (no blending here).
        public void TransitionTo(float timeToReach)
        {
            audioMixer.current = this;
        }
    }
}
