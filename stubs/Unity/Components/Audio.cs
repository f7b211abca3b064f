// Stands in for UnityEngine.AudioClip and AudioSource, and UnityEngine.Audio's AudioMixer,
// AudioMixerSnapshot and AudioMixerGroup. No sound is made: a source plays its clip on the frame clock
// (unscaled, as audio ignores timeScale) and they hold their settings; a mixer logs the values and snapshots set on it.
using System.Collections.Generic;
using UnityEngine.Audio;

namespace UnityEngine
{
    public sealed class AudioClip : Object
    {
        public int samples { get; private set; }
        public int channels { get; private set; } = 1;
        public int frequency { get; private set; } = 44100;
        internal bool m_Loaded = true;

        public float length => frequency > 0 ? (float)samples / frequency : 0f;

        public static AudioClip Create(string name, int lengthSamples, int channels, int frequency, bool stream)
        {
            return new AudioClip { name = name, samples = lengthSamples, channels = channels, frequency = frequency };
        }

        public bool LoadAudioData()
        {
            m_Loaded = true;
            return true;
        }

        public bool UnloadAudioData()
        {
            m_Loaded = false;
            return true;
        }
    }

    public class AudioSource : Behaviour
    {
        public AudioClip clip;
        public float volume = 1f;
        public float pitch = 1f;
        public bool loop;
        public bool mute;
        public bool playOnAwake = true;
        public AudioMixerGroup outputAudioMixerGroup;

        private bool m_Playing;
        private bool m_Paused;
        private float m_Start;        // unscaled time the clip (re)started from position 0
        private float m_PausedAt;     // clip position when paused

        private static float Now => Time.unscaledTime;

        private float Position => (Now - m_Start) * Mathf.Abs(pitch);

        public bool isPlaying
        {
            get
            {
                if (!m_Playing || m_Paused || clip == null) return false;
                if (!loop && Position >= clip.length) return false;
                return isActiveAndEnabled;
            }
        }

        public float time
        {
            get
            {
                if (clip == null || !m_Playing) return 0f;
                float pos = m_Paused ? m_PausedAt : Position;
                if (clip.length <= 0f) return 0f;
                return loop ? pos % clip.length : Mathf.Min(pos, clip.length);
            }
            set
            {
                float p = Mathf.Max(0f, value);
                m_Start = Now - p / Mathf.Max(Mathf.Abs(pitch), 0.0001f);
                m_PausedAt = p;
            }
        }

        public void Play()
        {
            if (clip == null) return;
            clip.LoadAudioData();
            m_Playing = true;
            m_Paused = false;
            m_Start = Now;
        }

        public void Stop()
        {
            m_Playing = false;
            m_Paused = false;
        }

        public void Pause()
        {
            if (!m_Playing || m_Paused) return;
            m_PausedAt = Position;
            m_Paused = true;
        }

        public void UnPause()
        {
            if (!m_Paused) return;
            m_Paused = false;
            m_Start = Now - m_PausedAt / Mathf.Max(Mathf.Abs(pitch), 0.0001f);
        }

        // A one-shot does not change what the source itself is playing.
        public void PlayOneShot(AudioClip clip) => PlayOneShot(clip, 1f);

        public void PlayOneShot(AudioClip clip, float volumeScale)
        {
            clip?.LoadAudioData();
        }

        internal override void OnStandInAdded()
        {
            m_Playing = false;
            m_Paused = false;
            if (playOnAwake && clip != null && enabled && gameObject != null && gameObject.activeInHierarchy) Play();
        }
    }
}

namespace UnityEngine.Audio
{
    public class AudioMixerGroup : Object
    {
        public AudioMixer audioMixer { get; internal set; }
    }

    public class AudioMixerSnapshot : Object
    {
        public AudioMixer audioMixer { get; internal set; }

        public void TransitionTo(float timeToReach)
        {
            audioMixer?.TransitionToSnapshots(new[] { this }, new[] { 1f }, timeToReach);
        }
    }

    public class AudioMixer : Object
    {
        private readonly Dictionary<string, float> m_Floats = new Dictionary<string, float>();
        private readonly List<AudioMixerSnapshot> m_Snapshots = new List<AudioMixerSnapshot>();

        /// <summary>The snapshot the mixer last transitioned to (the one with the largest weight).</summary>
        public AudioMixerSnapshot CurrentSnapshot { get; private set; }

        /// <summary>Stand-in builder: adds a named snapshot to the mixer (a Unity mixer asset holds them).</summary>
        public AudioMixerSnapshot AddSnapshot(string name)
        {
            var s = new AudioMixerSnapshot { name = name, audioMixer = this };
            m_Snapshots.Add(s);
            if (CurrentSnapshot == null) CurrentSnapshot = s;
            return s;
        }

        public AudioMixerSnapshot FindSnapshot(string name)
        {
            foreach (var s in m_Snapshots)
            {
                if (s.name == name) return s;
            }
            return null;
        }

        public void TransitionToSnapshots(AudioMixerSnapshot[] snapshots, float[] weights, float timeToReach)
        {
            if (snapshots == null) return;
            float best = float.NegativeInfinity;
            for (int i = 0; i < snapshots.Length; i++)
            {
                float w = weights != null && i < weights.Length ? weights[i] : 0f;
                if (snapshots[i] != null && w > best)
                {
                    best = w;
                    CurrentSnapshot = snapshots[i];
                }
            }
            if (CurrentSnapshot != null) Debug.Log($"Audio mixer {name}: snapshot {CurrentSnapshot.name}");
        }

        public bool SetFloat(string name, float value)
        {
            m_Floats[name] = value;
            Debug.Log($"Audio mixer {this.name}: {name} = {value:0.0}");
            return true;
        }

        public bool GetFloat(string name, out float value) => m_Floats.TryGetValue(name, out value);
    }
}
