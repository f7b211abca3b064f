// Stands in for UnityEngine.AudioClip and AudioSource, and UnityEngine.Audio's AudioMixer and
// AudioMixerSnapshot. No sound is made: a source holds its settings; a mixer logs the values and snapshots set on it.
using System.Collections.Generic;

namespace UnityEngine
{
    public sealed class AudioClip : Object
    {
        // The host's clips are blank: no samples.
        public float length => 0f;

        public bool UnloadAudioData() => true;
    }

    public class AudioSource : Behaviour
    {
        public AudioClip clip;
        public float volume = 1f;

        public void Play() { }

        public void Stop() { }
    }
}

namespace UnityEngine.Audio
{
    public class AudioMixerSnapshot : Object
    {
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
            var s = new AudioMixerSnapshot { name = name };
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
