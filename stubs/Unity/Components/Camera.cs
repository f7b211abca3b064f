// Stands in for UnityEngine.Camera: an orthographic camera looking down -z without rotation at a fixed
// screen (Screen, 1080x1920 portrait), mapping between screen pixels, viewport (0..1) and world points.
using System.Collections.Generic;

namespace UnityEngine
{
    public class Camera : Behaviour
    {
        private static readonly List<Camera> s_Cameras = new List<Camera>();

        public float orthographicSize = 5f;

        private float m_Aspect = -1f;

        // Every camera renders to the whole stand-in screen (Screen.width × Screen.height).
        public int pixelWidth => Screen.width;
        public int pixelHeight => Screen.height;

        public float aspect
        {
            get => m_Aspect > 0f ? m_Aspect : (float)pixelWidth / pixelHeight;
            set => m_Aspect = value;
        }

        // The first enabled camera in an active object tagged "MainCamera".
        public static Camera main
        {
            get
            {
                foreach (var c in s_Cameras)
                {
                    if (c != null && c.enabled && c.gameObject.activeInHierarchy && c.CompareTag("MainCamera")) return c;
                }
                return null;
            }
        }

        private float HalfHeight => orthographicSize;
        private float HalfWidth => orthographicSize * aspect;

        public Vector3 ScreenToViewportPoint(Vector3 position) => new Vector3(position.x / pixelWidth, position.y / pixelHeight, position.z);

        public Vector3 ViewportToScreenPoint(Vector3 position) => new Vector3(position.x * pixelWidth, position.y * pixelHeight, position.z);

        public Vector3 ViewportToWorldPoint(Vector3 position)
        {
            var p = transform.position;
            return new Vector3(p.x + (position.x - 0.5f) * 2f * HalfWidth, p.y + (position.y - 0.5f) * 2f * HalfHeight, p.z + position.z);
        }

        public Vector3 WorldToViewportPoint(Vector3 position)
        {
            var p = transform.position;
            return new Vector3((position.x - p.x) / (2f * HalfWidth) + 0.5f, (position.y - p.y) / (2f * HalfHeight) + 0.5f, position.z - p.z);
        }

        public Vector3 ScreenToWorldPoint(Vector3 position) => ViewportToWorldPoint(ScreenToViewportPoint(position));

        public Vector3 WorldToScreenPoint(Vector3 position) => ViewportToScreenPoint(WorldToViewportPoint(position));

        internal override void OnStandInAdded() => s_Cameras.Add(this);

        internal override void OnStandInDestroyed()
        {
            for (int i = 0; i < s_Cameras.Count; i++)
            {
                if (ReferenceEquals(s_Cameras[i], this)) { s_Cameras.RemoveAt(i); return; }
            }
        }
    }
}
