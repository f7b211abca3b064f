// Stand-in for UnityEngine.Input / KeyCode / Touch / TouchPhase: a headless player with one pointer (the left mouse
// button) and the keys that the host presses through UnityEngine.StandIn.Pointer; no touch screen.
using System;
using System.Collections.Generic;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace UnityEngine
{
    public enum TouchPhase
    {
        Began,
        Moved,
        Ended,
        Canceled
    }

    public struct Touch
    {
        public Vector2 position { get; set; }
        public TouchPhase phase { get; set; }
    }

    public static class Input
    {
        internal static Vector3 s_MousePosition;
        internal static bool s_Held;
        internal static int s_DownFrame = -1, s_UpFrame = -1, s_KeyFrame = -1;
        internal static KeyCode s_Key;

        public static Vector3 mousePosition => s_MousePosition;
        public static int touchCount => 0;
        public static bool touchSupported => false;
        public static bool multiTouchEnabled { get; set; } = true;

        public static bool GetKeyDown(KeyCode key) => key == s_Key && s_KeyFrame == Time.frameCount;
        public static bool GetKeyDown(string name) => GetKeyDown(StandIn.Pointer.KeyNamed(name));
        public static bool GetMouseButton(int button) => button == 0 && s_Held;
        public static bool GetMouseButtonDown(int button) => button == 0 && s_DownFrame == Time.frameCount;
        public static bool GetMouseButtonUp(int button) => button == 0 && s_UpFrame == Time.frameCount;
        // The virtual buttons are gamepad and keyboard axes, which this player does not have.
        public static bool GetButton(string buttonName) => false;
        public static bool GetButtonDown(string buttonName) => false;
        public static bool GetButtonUp(string buttonName) => false;

        public static Touch GetTouch(int index)
        {
            throw new ArgumentException("Index out of bounds.");
        }
    }

    public enum KeyCode
    {
        None = 0,
        Escape = 27,
        Alpha0 = 48,
        Alpha1 = 49,
        Alpha2 = 50,
        Alpha3 = 51,
        Alpha4 = 52,
        Alpha5 = 53,
        Alpha6 = 54,
        Alpha7 = 55,
        Alpha8 = 56,
        Alpha9 = 57,
        A = 97,
        B = 98,
        C = 99,
        D = 100,
        E = 101,
        F = 102,
        I = 105,
        M = 109,
        O = 111,
        P = 112,
        Q = 113,
        R = 114,
        S = 115,
        T = 116,
        U = 117,
        V = 118,
    }
}

namespace UnityEngine.StandIn
{
    /// <summary>
    /// What the host presses, one step a frame: the pointer goes down, moves and comes up at screen points, as the
    /// game then reads it through Input; OnMouseDown/OnMouseUp reach the collider under the pointer (through
    /// Camera.main), and the EventTrigger of the UI object pressed (the one named, else the topmost graphic under the
    /// pointer) gets PointerDown, Drag while the pointer moves (as its Slider does), PointerUp, and PointerClick (with its
    /// Button's onClick) when the pointer comes up where it went down.
    /// </summary>
    public static class Pointer
    {
        private enum Kind { Down, Move, Up, Key }

        private struct Step
        {
            public Kind Kind;
            public Vector2 Screen;
            public GameObject UiTarget;
            public KeyCode Key;
        }

        private static readonly Queue<Step> s_Steps = new Queue<Step>();
        private static GameObject s_PressedUi, s_PressedWorld;
        private static Vector2 s_DownScreen;

        /// <summary>True while steps of an earlier press, drag or key wait for their frames.</summary>
        public static bool Busy => s_Steps.Count > 0;

        /// <summary>Down on the next frame, up on the one after. uiTarget: the UI object pressed, or null to find it under the pointer.</summary>
        public static void Press(Vector2 screen, GameObject uiTarget)
        {
            s_Steps.Enqueue(new Step { Kind = Kind.Down, Screen = screen, UiTarget = uiTarget });
            s_Steps.Enqueue(new Step { Kind = Kind.Up, Screen = screen });
        }

        /// <summary>Down at from, moves in even steps over the next frames, up at to.</summary>
        public static void Drag(Vector2 from, Vector2 to, GameObject uiTarget, int moves = 5)
        {
            s_Steps.Enqueue(new Step { Kind = Kind.Down, Screen = from, UiTarget = uiTarget });
            for (int i = 1; i <= moves; i++)
            {
                s_Steps.Enqueue(new Step { Kind = Kind.Move, Screen = Vector2.Lerp(from, to, (float)i / moves) });
            }
            s_Steps.Enqueue(new Step { Kind = Kind.Up, Screen = to });
        }

        /// <summary>The key goes down on the next frame (Input.GetKeyDown answers true during it).</summary>
        public static void PressKey(KeyCode key) => s_Steps.Enqueue(new Step { Kind = Kind.Key, Key = key });

        /// <summary>PressKey of the key of that name (see KeyNamed); false if there is none.</summary>
        public static bool PressKey(string name)
        {
            KeyCode key = KeyNamed(name);
            if (key != KeyCode.None) PressKey(key);
            return key != KeyCode.None;
        }

        /// <summary>The key of a name as Input.GetKeyDown(string) takes it ("p", "1", "escape") or of a KeyCode name; None if there is none.</summary>
        internal static KeyCode KeyNamed(string name) =>
            name.Length == 1 && char.IsDigit(name[0]) ? KeyCode.Alpha0 + (name[0] - '0')
            : name.Length > 0 && char.IsLetter(name[0]) && Enum.TryParse(name, true, out KeyCode key) ? key : KeyCode.None;

        internal static void Reset()
        {
            s_Steps.Clear();
            s_PressedUi = s_PressedWorld = null;
            Input.s_Held = false;
            Input.s_MousePosition = Vector3.zero;
            Input.s_DownFrame = Input.s_UpFrame = Input.s_KeyFrame = -1;
        }

        /// <summary>Called by the engine at the start of each frame, before the game's updates.</summary>
        internal static void NextFrame()
        {
            if (s_Steps.Count == 0) return;
            Step step = s_Steps.Dequeue();
            if (step.Kind == Kind.Key)
            {
                Input.s_Key = step.Key;
                Input.s_KeyFrame = Time.frameCount;
                return;
            }
            Input.s_MousePosition = new Vector3(step.Screen.x, step.Screen.y, 0f);
            var data = new PointerEventData(EventSystem.current) { position = step.Screen };
            switch (step.Kind)
            {
                case Kind.Down:
                    Input.s_Held = true;
                    Input.s_DownFrame = Time.frameCount;
                    s_DownScreen = step.Screen;
                    s_PressedWorld = WorldObjectUnder(step.Screen);
                    s_PressedUi = step.UiTarget != null ? step.UiTarget : UiObjectUnder(data);
                    if (s_PressedWorld != null) PhysicsWorld2D.SendTo(s_PressedWorld, "OnMouseDown", null);
                    Execute(() => Trigger(s_PressedUi)?.OnPointerDown(data));
                    Execute(() => s_PressedUi?.GetComponentInParent<Slider>()?.OnPointerDown(data));
                    break;
                case Kind.Move:
                    Execute(() => Trigger(s_PressedUi)?.OnDrag(data));
                    Execute(() => s_PressedUi?.GetComponentInParent<Slider>()?.OnDrag(data));
                    break;
                case Kind.Up:
                    Input.s_Held = false;
                    Input.s_UpFrame = Time.frameCount;
                    if (s_PressedWorld != null) PhysicsWorld2D.SendTo(s_PressedWorld, "OnMouseUp", null);
                    EventTrigger trigger = Trigger(s_PressedUi);
                    Execute(() => trigger?.OnPointerUp(data));
                    if (s_PressedUi != null && s_PressedUi.activeInHierarchy && step.Screen == s_DownScreen)
                    {
                        Execute(() => trigger?.OnPointerClick(data));
                        Button button = s_PressedUi.GetComponentInParent<Button>();
                        if (button != null && button.interactable && button.isActiveAndEnabled) Execute(button.onClick.Invoke);
                    }
                    s_PressedUi = s_PressedWorld = null;
                    break;
            }
        }

        // As Unity's EventSystem runs each handler: an exception is logged and the frame goes on.
        private static void Execute(Action handler)
        {
            try { handler(); }
            catch (Exception e) { Lifecycle.LogException(e); }
        }

        private static EventTrigger Trigger(GameObject ui) => ui != null ? ui.GetComponentInParent<EventTrigger>() : null;

        private static GameObject UiObjectUnder(PointerEventData data)
        {
            if (EventSystem.current == null) return null;
            var results = new List<RaycastResult>();
            EventSystem.current.RaycastAll(data, results);
            return results.Count > 0 ? results[0].gameObject : null;
        }

        // The smallest collider under the pointer: the most specific object there.
        private static GameObject WorldObjectUnder(Vector2 screen)
        {
            Camera camera = Camera.main;
            if (camera == null) return null;
            Vector2 world = camera.ScreenToWorldPoint(screen);
            Collider2D best = null;
            float bestArea = float.MaxValue;
            foreach (var (collider, shape) in PhysicsWorld2D.QueryColliders(Physics2D.AllLayers))
            {
                Vector3 size = collider.bounds.size;
                if (shape.Contains(world) && size.x * size.y < bestArea)
                {
                    best = collider;
                    bestArea = size.x * size.y;
                }
            }
            return best != null ? best.gameObject : null;
        }
    }
}
