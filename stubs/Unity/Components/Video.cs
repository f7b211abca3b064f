// Stands in for UnityEngine.Video.VideoPlayer and VideoClip: no picture, but the player prepares on a
// later frame (raising prepareCompleted), plays its clip on the frame clock, and raises loopPointReached
// once the clip's length has elapsed. With playOnAwake it prepares and plays by itself, as in Unity.
using System.Collections.Generic;
using UnityEngine.StandIn;

namespace UnityEngine.Video
{
    public sealed class VideoClip : Object
    {
        public double length { get; private set; }

        public VideoClip() { }

        public VideoClip(string name, double length)
        {
            this.name = name;
            this.length = length;
        }
    }

    public sealed class VideoPlayer : Behaviour
    {
        public delegate void EventHandler(VideoPlayer source);

        public event EventHandler prepareCompleted;
        public event EventHandler loopPointReached;

        public VideoClip clip;
        public bool playOnAwake = true;
        public bool isLooping;

        private static readonly List<VideoPlayer> s_Players = new List<VideoPlayer>();
        private static bool s_Hooked;

        private bool m_Preparing;
        private bool m_Prepared;
        private bool m_PlayRequested;
        private bool m_Playing;
        private int m_PrepareFrame;
        private double m_Time;

        public double length => clip != null ? clip.length : 0.0;

        public void Prepare()
        {
            if (m_Prepared || m_Preparing) return;
            m_Preparing = true;
            m_PrepareFrame = Time.frameCount;
        }

        // Starts preparing if needed; playback begins once prepared.
        public void Play()
        {
            if (m_Playing) return;
            if (m_Prepared)
            {
                StartPlaying();
                return;
            }
            m_PlayRequested = true;
            Prepare();
        }

        private void StartPlaying()
        {
            m_PlayRequested = false;
            m_Playing = true;
        }

        private void Tick(float dt)
        {
            if (m_Preparing)
            {
                if (Time.frameCount <= m_PrepareFrame) return;
                m_Preparing = false;
                m_Prepared = true;
                if (m_PlayRequested) StartPlaying();
                prepareCompleted?.Invoke(this);
                return;
            }
            if (!m_Playing) return;

            m_Time += dt;
            if (m_Time + 1e-6 < length) return;

            if (isLooping) m_Time = length > 0.0 ? m_Time % length : 0.0;
            else
            {
                m_Time = length;
                m_Playing = false;
            }
            loopPointReached?.Invoke(this);
        }

        private static void TickAll(float dt)
        {
            foreach (var p in s_Players.ToArray())
            {
                if (p == null || !p.isActiveAndEnabled) continue;
                try { p.Tick(dt); }
                catch (System.Exception e) { Debug.LogException(e); }
            }
        }

        internal override void OnStandInAdded()
        {
            m_Preparing = m_Prepared = m_PlayRequested = m_Playing = false;
            m_Time = 0.0;
            s_Players.Add(this);
            if (!s_Hooked)
            {
                s_Hooked = true;
                Engine.UpdateHooks += TickAll;
            }
            if (playOnAwake) Play();
        }

        internal override void OnStandInDestroyed()
        {
            for (int i = 0; i < s_Players.Count; i++)
            {
                if (ReferenceEquals(s_Players[i], this)) { s_Players.RemoveAt(i); return; }
            }
        }
    }
}
