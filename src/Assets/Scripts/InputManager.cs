using UnityEngine;
using UnityUtilities;
using SiegeCastles.AndroidTV.Systems;

namespace SiegeCastles
{
    /// <summary>
    /// Simple input manager for PC (touch manager just invokes these events based on the respective inputs). 
    /// Assumes we only use the left mouse button for dragging on the PC.
    /// </summary>
    public class InputManager : ImmortalSingletonBase<InputManager>
    {
        /// <summary>
        /// Signature for left mouse pressed event.
        /// </summary>
        public delegate void OnLeftMousePressedEvent();
        public static event OnLeftMousePressedEvent OnLeftMousePressed;
        
        /// <summary>
        /// Signature for left mouse released event.
        /// </summary>
        public delegate void OnLeftMouseReleasedEvent();
        public static event OnLeftMouseReleasedEvent OnLeftMouseReleased;

        private Vector3 _dragStartPosition = Vector3.zero;

        /// <summary>
        /// MaxDragDistance is overwritten in Start, so an inspector value for it does not survive.
        /// </summary>
        public InputValues InputValues;


        /// <summary>
        /// Triggers event that the left mouse button was pressed.
        /// </summary>
        public static void OnLeftMousePressedInvoke()
        {
            OnLeftMousePressed?.Invoke();
        }

        /// <summary>
        /// Triggers event that the left mouse button was released.
        /// </summary>
        public static void OnLeftMouseReleasedInvoke()
        {
            OnLeftMouseReleased?.Invoke();
        }

        #region MonoBehaviour

        private void Awake()
        {
            InitializeSingleton(this);
        }

        private void Start()
        {
            // The maximum drag is 18.75% of the camera width in pixels. Example: 1920 px gives
            // 360.
            InputValues.MaxDragDistance = GenericManager<TransitionManager>.Instance.MainCamera.pixelWidth * 0.1875f;
        }

        public bool UserIsDragging()
        {
            // Counts as dragging only while the button or Fire1 is held and the cursor has moved
            // further than MinDragThreshold from where the press began.
            return IsMouseButton(0) &&
                Vector2.Distance(_dragStartPosition, CustomEventSystem.Instance.GetCursorPosition) >
                GenericManager<StateManager>.Instance.ConfigurationPreset.Constants.MinDragThreshold;
        }

        private void Update()
        {
            if (IsMouseButtonDown(0))
            {
                // The press event fires before the start position is recorded. A listener that
                // calls UserIsDragging here still measures from the previous press.
                OnLeftMousePressedInvoke();
                _dragStartPosition = CustomEventSystem.Instance.GetCursorPosition;
            }

            // Press and release can both fire in one frame. The press is always raised first.
            if (IsMouseButtonUp(0))
            {
                OnLeftMouseReleasedInvoke();
            }
        }
        #endregion

        /// <summary>
        /// Returns the touch (mouse) input position in Vector 2
        /// </summary>
        /// <returns></returns>
        public static Vector2 TouchPosition()
        {
            return new Vector2(Input.mousePosition.x, Input.mousePosition.y);
        }



        /// <summary>
        /// Returns mousePostion in the worldspace position
        /// </summary>
        /// <returns></returns>
        public static Vector2 TouchPositionInWorld()
        {
            return (Vector2)GenericManager<TransitionManager>.Instance.MainCamera.ScreenToWorldPoint(new Vector2(Input.mousePosition.x, Input.mousePosition.y));
        }

        /// <summary>
        /// Returns current stick cursor world positoin
        /// </summary>
        /// <returns></returns>
        public static Vector2 CursorPositionInWorld()
        {
            return (Vector2)GenericManager<TransitionManager>.Instance.MainCamera.ScreenToWorldPoint(CustomEventSystem.Instance.GetCursorPosition);
        }

        /// <summary>
        /// Calculates magnitude between two 2D points.
        /// </summary>
        /// <returns></returns>
        public static float BattleDragDistance()
        {
            if (BattleManagerBase.Instance != null)
            {
                // The distance is in world units from the aim origin to the pointer. It is 0 when
                // no battle manager exists.
                return Vector2.Distance(BattleManagerBase.Instance.AimPosOrigin, (Vector2)GetPointerPositionInWorld());
            }

            return 0.0f;


        }

        /// <summary>
        /// Clamp BattleDragDistance()
        /// </summary>
        /// <returns></returns>
        public static float ClampedDragDistance(float maxDragDistance)
        {
            // Example: with a maximum of 5, a distance of 7.2 returns 5, and a negative input
            // cannot occur.
            return Mathf.Clamp(BattleDragDistance(), 0.0f, maxDragDistance);
        }

        /// <summary>
        /// Normalize drag direction
        /// </summary>
        /// <returns></returns>
        public static Vector2 DragDirection()
        {
            if (BattleManagerBase.Instance != null)
            {
                return BattleManagerBase.Instance.AimPosOrigin - InputManager.TouchPosition();
            }
            else
            {
                return TouchPosition();
            }
        }

        /// <summary>
        /// checks if mouse button pressed
        /// </summary>
        /// <param name="id"> where 0 is left 1 is right 2 is the middle movebutton</param>
        /// <returns></returns>
        public static bool IsMouseButtonDown(int id)
        {
            // Fire1 counts for any id, so that button acts as every mouse button. The same applies
            // to IsMouseButton and IsMouseButtonUp.
            return Input.GetMouseButtonDown(id) || Input.GetButtonDown("Fire1");
        }

        /// <summary>
        /// checks if mouse button pressed
        /// </summary>
        /// <param name="id"> where 0 is left 1 is right 2 is the middle movebutton</param>
        /// <returns></returns>
        public static bool IsMouseButton(int id)
        {
            return Input.GetMouseButton(id) || Input.GetButton("Fire1");
        }

        /// <summary>
        /// checks if mouse button pressed
        /// </summary>
        /// <param name="id"> where 0 is left 1 is right 2 is the middle movebutton</param>
        /// <returns></returns>
        public static bool IsMouseButtonUp(int id)
        {
            return Input.GetMouseButtonUp(id) || Input.GetButtonUp("Fire1");
        }

        /// <summary>
        /// get pointer position in World no matter which typ of controller or mouse input user use
        /// e.g. touch or gamepad
        /// </summary>
        /// <returns></returns>
        public static Vector3 GetPointerPositionInWorld()
        {
            // When a cursor controller exists, its cursor takes priority over the mouse position.
            return CustomEventSystem.Instance.CursorController != null
                ? CursorPositionInWorld()
                : TouchPositionInWorld();
        }
    }
}
