using UnityEngine;

namespace SiegeCastles.AndroidTV.Systems
{
    /// <summary>
    /// Where the pointer is. On Android TV a gamepad moves an on-screen cursor (<see cref="CursorController"/>,
    /// a transform on a screen-space canvas) and that is the pointer; elsewhere there is no cursor controller
    /// and the pointer is the mouse/touch position.
    /// One instance lives for the whole game; it is created on first use when the scene has none.
    /// </summary>
    public class CustomEventSystem : MonoBehaviour
    {
        private static CustomEventSystem _instance;

        /// <summary>The on-screen cursor moved by a gamepad, or null when the pointer is the mouse/touch.</summary>
        public Transform CursorController;

        public static CustomEventSystem Instance
        {
            get
            {
                if (_instance == null)
                {
                    var go = new GameObject(nameof(CustomEventSystem));
                    DontDestroyOnLoad(go);
                    _instance = go.AddComponent<CustomEventSystem>();
                }

                return _instance;
            }
        }

        /// <summary>The pointer position in screen coordinates.</summary>
        public Vector3 GetCursorPosition => CursorController != null ? CursorController.position : Input.mousePosition;

        private void Awake()
        {
            if (_instance != null && _instance != this)
            {
                Destroy(this);
                return;
            }

            _instance = this;
        }
    }
}
