/*
 * Pans and zooms an orthographic camera from touch or mouse input while IsUpdate is set, using
 * touch whenever the device reports touch support. The first press records the starting position
 * and size. Zooming out past that size is blocked unless ZoomOut is set. Both ends of the zoom
 * range can be overshot by the elastic curve's span, and RevertZoom eases the size back once the
 * zoom gesture ends. Panning is clamped to bounds that widen as the camera zooms in, and Reset
 * clears the recorded start so the next press captures it again.
 */
using UnityEngine;

namespace SiegeCastles
{
    [RequireComponent(typeof(Camera))]
    public class PinchZoom : MonoBehaviour
    {
        [SerializeField] float _moveSpeed = 80.0f;
        [SerializeField] Vector2 _moveOffset;

        [SerializeField] float _zoomSpeed = 80.0f;
        [SerializeField] float _zoomOffset;

        public bool IsUpdate { get; set; }
        public bool ZoomOut { get; set; }

        /// <summary>
        /// The last key time of each curve sets its span: for the elastic curve, how far zoom may
        /// overshoot; for the revert curve, how long the ease-back lasts.
        /// </summary>
        [SerializeField] AnimationCurve _elasticCurve;
        [SerializeField] AnimationCurve _revertCurve;

        Camera _camera;

        Vector3 _initMovePosition;
        Vector3 _lastMovePosition;

        Vector3 _lastZoomPosition;
        Vector2[] _lastZoomPositions;

        /// <summary>
        /// A value of int.MaxValue means the size has not been captured yet. Reset sets it, and
        /// SetInitSize replaces it only once.
        /// </summary>
        float _initSize;
        float _lastSize;
        /// <summary>
        /// Seconds spent easing back. It returns to 0 when the revert finishes.
        /// </summary>
        float _currentRevertTime;

        void Awake()
        {
            _camera = GetComponent<Camera>();
            // 초기화
            Reset();
        }

        void OnEnable()
        {
            Input.multiTouchEnabled = true;
        }

        void OnDisable()
        {
            // Turning multitouch off and clearing the start lets a re-enabled camera capture a
            // fresh starting view.
            Input.multiTouchEnabled = false;
            // 초기화
            Reset();
        }

        void Update()
        {
            if (IsUpdate)
            {
                // 터치 되는 경우
                if (Input.touchSupported == true)
                {
                    HandleTouch();
                }
                // 터치 되지 않는 경우
                else
                {
                    HandleMouse();
                }
            }
        }

        public void Reset()
        {
            // These are sentinel values that SetInitMovePosition and SetInitSize test for, so the
            // start view is recorded only on the first press after a reset.
            _initSize = int.MaxValue;
            _initMovePosition = Vector3.one * int.MaxValue;
        }

        void HandleTouch()
        {
            if (Input.touchCount >= 1)
            {
                Touch touch0 = Input.GetTouch(0);
                if (touch0.phase == TouchPhase.Began)
                {
                    // Only the first Began after a reset stores the initial view. Later presses
                    // just refresh the last pointer position and size.
                    SetInitMovePosition(transform.position);
                    SetLastMovePosition(touch0.position);

                    SetInitSize(_camera.orthographicSize);
                    SetLastSize(_camera.orthographicSize);
                }
                else if (touch0.phase == TouchPhase.Moved)
                {
                    MoveTouch(touch0.position);
                }

                if (Input.touchCount >= 2)
                {
                    Touch touch1 = Input.GetTouch(1);
                    Vector2[] newZoomPositions = new Vector2[] { touch0.position, touch1.position };

                    // When the first finger lifts, the pan anchor moves to the second finger so
                    // the next move does not jump.
                    if (touch0.phase == TouchPhase.Ended || touch0.phase == TouchPhase.Canceled)
                    {
                        SetLastMovePosition(touch1.position);
                    }

                    // The second finger landing starts a pinch by storing the pair. Later moves
                    // compare finger spreads against this pair.
                    if (touch1.phase == TouchPhase.Began)
                    {
                        SetLastZoomPositions(newZoomPositions);
                    }
                    else if (touch0.phase == TouchPhase.Moved || touch1.phase == TouchPhase.Moved)
                    {
                        ZoomTouch(newZoomPositions, _zoomSpeed);
                    }
                }
            }

            // Any frame with fewer than two fingers, including none, lets an overshot zoom ease
            // back.
            if (Input.touchCount < 2)
            {
                RevertZoom();
            }
        }

        void HandleMouse()
        {
            if (Input.GetMouseButtonDown(0) == true)
            {
                SetInitMovePosition(transform.position);
                SetLastMovePosition(Input.mousePosition);

                SetInitSize(_camera.orthographicSize);
                SetLastSize(_camera.orthographicSize);
                // Press frames only record the start, so no pan or zoom is applied on the frame
                // the button goes down.
                return;
            }
            else if (Input.GetMouseButtonDown(1) == true)
            {
                SetInitMovePosition(transform.position);
                SetLastZoomPosition(Input.mousePosition);

                SetInitSize(_camera.orthographicSize);
                SetLastSize(_camera.orthographicSize);
                return;
            }
            else if(Input.GetMouseButton(0) == true)
            {
                MoveMouse(Input.mousePosition);
            }

            if (Input.GetMouseButton(1) == true)
            {
                ZoomMouse(Input.mousePosition, _zoomSpeed);
            }
            
            // Revert runs whenever the right button is not held, even while panning with the left.
            if (Input.GetMouseButton(1) == false)
            {
                RevertZoom();
            }
        }

        void SetInitMovePosition(Vector3 position)
        {
            if (_initMovePosition == Vector3.one * int.MaxValue)
            {
                _initMovePosition = position;
            }
        }

        void SetInitSize(float size)
        {
            if (_initSize == int.MaxValue)
            {
                _initSize = size;
            }
        }

        void SetLastSize(float size)
        {
            _lastSize = size;
        }

        void SetLastMovePosition(Vector3 position)
        {
            _lastMovePosition = position;
        }

        void SetLastZoomPosition(Vector3 position)
        {
            _lastZoomPosition = position;
        }

        void SetLastZoomPositions(Vector2[] positions)
        {
            _lastZoomPositions = positions;
        }


        void MoveMouse(Vector3 newMovePosition)
        {
            if (newMovePosition != _lastMovePosition)
            {
                MoveCamera(newMovePosition);
            }
        }

        void MoveTouch(Vector3 newMovePosition)
        {
            if (newMovePosition != _lastMovePosition)
            {
                MoveCamera(newMovePosition);
            }
        }

        void MoveCamera(Vector3 newMovePosition)
        {
            // Without a captured start there are no bounds to clamp against.
            if (_initSize == int.MaxValue) return;

            // At or beyond the starting size, the view snaps back to the starting size and
            // position, so panning takes effect only while zoomed in.
            if (_camera.orthographicSize >= _initSize)
            {
                _camera.orthographicSize = _initSize;
                transform.position = _initMovePosition;
                return;
            }

            Vector3 lP = _camera.ScreenToViewportPoint(_lastMovePosition);
            Vector3 nP = _camera.ScreenToViewportPoint(newMovePosition);

            // Drag is measured in viewport units times _moveSpeed, and the camera moves opposite
            // the pointer. For example, dragging right by 0.1 of the screen with speed 80 moves
            // the camera 8 units left.
            Vector3 pos = (lP - nP) * _moveSpeed;
            Vector3 cmp = Vector3.zero;

            // The bound grows with zoom. With initSize 10, lastSize 6 and start x 0, x is limited
            // to ±4. A _moveOffset.x of 0.5 narrows that to ±2, and a zero or negative offset
            // leaves it unscaled.
            cmp.x = _initSize - _lastSize - _initMovePosition.x;
            cmp.y = _initSize - _lastSize - _initMovePosition.y;

            cmp.x *= _moveOffset.x > 0 ? _moveOffset.x : 1f;
            cmp.y *= _moveOffset.y > 0 ? _moveOffset.y : 1f;

            // Moves first, then clamps the resulting position back into the bounds.
            Vector3 position = transform.position += pos;

            position.x = Mathf.Clamp(transform.position.x, -cmp.x, cmp.x);
            position.y = Mathf.Clamp(transform.position.y, -cmp.y, cmp.y);

            transform.position = position;

            SetLastMovePosition(newMovePosition);
        }

        void ZoomCamera(float distance, float direction, float speed)
        {
            float size = _camera.orthographicSize;
            float min = _zoomOffset;
            float max = _initSize;

            // elaMax is the overshoot allowance in size units, taken from the elastic curve's last
            // key.
            float elaMax = _elasticCurve.keys[_elasticCurve.length - 1].time;
            float speedElastic = 1f;

            // Inside the range between min and max, zoom runs at full speed with the normal
            // limits.
            if (size > min)
            {
                if (size < max)
                {
                    speedElastic = 1f;
                }
                else if (ZoomOut == true)
                {
                    speedElastic = 1f;

                    // A negative direction grows the size, so pushing further out is slowed by the
                    // curve evaluated at the current overshoot.
                    if (direction < 0)
                    {
                        speedElastic = _elasticCurve.Evaluate(size - max);
                    }

                    max = _initSize + elaMax;
                }
            }
            else
            {
                speedElastic = 1f;

                // At or below min, zooming further in is slowed by the curve evaluated at the
                // undershoot, and the floor drops by the allowance.
                if (direction > 0)
                {
                    speedElastic = _elasticCurve.Evaluate(min - size);
                }
                min = _zoomOffset - elaMax;
            }

            // A positive direction shrinks the size. For example, distance 0.1, speed 80,
            // direction 1 and factor 1 give an amount of 8, so size 12 becomes 4 unless clamped.
            float amount = distance * speed * direction * speedElastic;
            _camera.orthographicSize = Mathf.Clamp(size - amount, min, max);
            SetLastSize(_camera.orthographicSize);

            // Zooming changes the pan bounds, so the camera may need pulling back inside them.
            FixOverMove();
        }

        void FixOverMove()
        {
            // Compares the position against the recorded start values. When it lies outside,
            // reruns MoveCamera with the last pointer position, which adds no drag and only
            // reapplies the clamp or the snap back.
            Vector3 cmp = _initMovePosition;

            if ((transform.position.x > cmp.x) ||
               (transform.position.x < -cmp.x) ||
               (transform.position.y > cmp.y) ||
               (transform.position.y < -cmp.y))
            {
                MoveCamera(_lastMovePosition);
            }
        }
        void ZoomMouse(Vector3 newZoomPosition, float speed)
        {
            if (_initSize == int.MaxValue) return;

            // Skips frames without vertical movement, which also keeps Mathf.Sign from seeing
            // zero.
            if (_lastZoomPosition.y == newZoomPosition.y) return;

            Vector3 lP = _camera.ScreenToViewportPoint(_lastZoomPosition);
            Vector3 nP = _camera.ScreenToViewportPoint(newZoomPosition);

            // The distance uses the full drag length, but only the vertical part picks the sign:
            // moving the pointer up zooms in, and moving it down zooms out.
            Vector3 pos = lP - nP;
            float distance = pos.magnitude;

            // 다운
            float direction = Mathf.Sign(-pos.y);

            ZoomCamera(distance, direction, speed);

            SetLastZoomPosition(newZoomPosition);
        }

        void ZoomTouch(Vector2[] newZoomPositions, float speed)
        {
            if (_initSize == int.MaxValue) return;

            // The zoom amount is the change in finger spread. For example, fingers moving 50
            // pixels further apart with speed 80 give 50 × 0.1 = 5 size units of zoom in; pinching
            // together zooms out.
            float distance0 = Vector2.Distance(newZoomPositions[0], newZoomPositions[1]);
            float distance1 = Vector2.Distance(_lastZoomPositions[0], _lastZoomPositions[1]);
            float distance = distance0 - distance1;

            // Scales the pixel spread down to a size change.
            speed /= 800f;

            // Direction is fixed at 1 here; the sign of distance carries spreading versus
            // pinching.
            ZoomCamera(distance, 1, speed);

            SetLastZoomPositions(newZoomPositions);
        }

        void RevertZoom()
        {
            float size = _camera.orthographicSize;
            float min = _zoomOffset;
            float max = _initSize;

            float revertMax = _revertCurve.keys[_revertCurve.length - 1].time;

            // Eases from the size at gesture end toward the exceeded limit along the revert curve,
            // until the curve's last key time passes. The next call after that clamps the size
            // into range and resets the timer. A size already within range leaves the timer
            // untouched.
            if (_currentRevertTime <= revertMax)
            {
                if (size > max)
                {
                    _currentRevertTime += Time.deltaTime;
                    float speedRevert = _revertCurve.Evaluate(_currentRevertTime);
                    _camera.orthographicSize = Mathf.Lerp(_lastSize, max, speedRevert);
                }
                else if (size < min )
                {
                    _currentRevertTime += Time.deltaTime;
                    float speedRevert = _revertCurve.Evaluate(_currentRevertTime);
                    _camera.orthographicSize = Mathf.Lerp(_lastSize, min, speedRevert);
                }
            }
            else if (_currentRevertTime > 0)
            {
                _camera.orthographicSize = Mathf.Clamp(size, min, max);
                _currentRevertTime = 0;
            }
        }
    }
}
