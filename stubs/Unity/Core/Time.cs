// Stand-in for UnityEngine.Time: the engine's fixed-step clock (deterministic, faster than real time).
using UnityEngine.StandIn;

namespace UnityEngine
{
    public static class Time
    {
        public static float deltaTime => Engine.s_InFixedStep ? fixedDeltaTime * Engine.s_TimeScale : Engine.FrameTime * Engine.s_TimeScale;
        public static float unscaledDeltaTime => Engine.FrameTime;
        public static float fixedDeltaTime { get => Engine.FrameTime; set { } }
        public static float realtimeSinceStartup => (float)Engine.s_UnscaledTime;
        public static int frameCount => Engine.s_FrameCount;

        public static float timeScale
        {
            get => Engine.s_TimeScale;
            set
            {
                if (value < 0f || float.IsNaN(value)) { Debug.LogError("Time.timeScale is out of range. Needs to be between 0 and 100."); return; }
                Engine.s_TimeScale = value;
            }
        }
    }
}
