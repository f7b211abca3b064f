// Stands in for UnityEngine.ParticleSystem: no particles, but it plays and stops on the frame clock
// (a non-looping system stops after duration + startLifetime) and holds its main and emission settings.
namespace UnityEngine
{
    public enum ParticleSystemStopBehavior { StopEmittingAndClear = 0, StopEmitting = 1 }

    public class ParticleSystem : Component
    {
        // Settings (the modules below read and write them, as Unity's module structs do).
        internal bool m_Loop = true;
        internal float m_Duration = 5f;
        internal float m_StartLifetime = 5f;
        internal bool m_PlayOnAwake = true;
        internal float m_SimulationSpeed = 1f;
        internal bool m_EmissionEnabled = true;   // (held only: no particles are made)

        private bool m_Playing;
        private float m_StartTime;
        private float m_StopTime = -1f;   // when emission was stopped (-1 = still emitting)

        public struct MainModule
        {
            private readonly ParticleSystem m_System;
            internal MainModule(ParticleSystem system) { m_System = system; }

            public bool loop { get => m_System.m_Loop; set => m_System.m_Loop = value; }
            public float duration { get => m_System.m_Duration; set => m_System.m_Duration = value; }
            public bool playOnAwake { get => m_System.m_PlayOnAwake; set => m_System.m_PlayOnAwake = value; }
        }

        public struct EmissionModule
        {
            private readonly ParticleSystem m_System;
            internal EmissionModule(ParticleSystem system) { m_System = system; }

            public bool enabled { get => m_System.m_EmissionEnabled; set => m_System.m_EmissionEnabled = value; }
        }

        public MainModule main => new MainModule(this);
        public EmissionModule emission => new EmissionModule(this);

        private float Now => Time.time;
        private float Elapsed => (Now - m_StartTime) * m_SimulationSpeed;

        // Particles live startLifetime after the last emission, then the system has finished.
        private bool Finished
        {
            get
            {
                if (!m_Playing) return false;
                if (m_StopTime >= 0f) return (Now - m_StopTime) * m_SimulationSpeed >= m_StartLifetime;
                return !m_Loop && Elapsed >= m_Duration + m_StartLifetime;
            }
        }

        public bool isPlaying => m_Playing && !Finished;
        public bool isStopped => !m_Playing || Finished;

        public void Play() => Play(true);

        public void Play(bool withChildren)
        {
            if (!isPlaying || m_StopTime >= 0f) m_StartTime = Now;
            m_Playing = true;
            m_StopTime = -1f;
            if (withChildren) ForChildren(ps => ps.Play(false));
        }

        public void Stop() => Stop(true, ParticleSystemStopBehavior.StopEmitting);

        public void Stop(bool withChildren, ParticleSystemStopBehavior stopBehavior = ParticleSystemStopBehavior.StopEmitting)
        {
            if (stopBehavior == ParticleSystemStopBehavior.StopEmittingAndClear) m_Playing = false;
            else if (m_Playing && m_StopTime < 0f) m_StopTime = Now;
            if (withChildren) ForChildren(ps => ps.Stop(false, stopBehavior));
        }

        // Removes the particles: a system that no longer emits has then finished.
        public void Clear(bool withChildren = true)
        {
            if (m_StopTime >= 0f) m_Playing = false;
            if (withChildren) ForChildren(ps => ps.Clear(false));
        }

        private void ForChildren(System.Action<ParticleSystem> action)
        {
            foreach (var ps in GetComponentsInChildren<ParticleSystem>(true))
            {
                if (!ReferenceEquals(ps, this)) action(ps);
            }
        }

        internal override void OnStandInAdded()
        {
            m_Playing = false;
            m_StopTime = -1f;
            if (m_PlayOnAwake && gameObject != null && gameObject.activeInHierarchy) Play(false);
        }
    }
}
