/*
 * Fades a full-screen black overlay between alpha values and moves the main camera on request.
 * OrderTransition records the start and target alpha, and Update then steps the fade each frame.
 * Pinch zoom is off while a fade runs and comes back only when a fade ends fully transparent.
 */
using UnityEngine;
using UnityEngine.UI;

using UnityUtilities;

namespace SiegeCastles
{
    public class TransitionManager : ImmortalSingletonBase<TransitionManager>
    {
        public Canvas TransitionCanvas;
        public RawImage TransitionScreen;
        public Camera MainCamera;
        public PinchZoom PinchZoom;

        private float _t = 0;
        private float _time;

        private float _startAlpha;
        private float _targetAlpha;

        public bool InTransition;
        public float TransitionTime;

        private void Awake()
        {
            if (!InitializeSingleton())
            {
                return;
            }

            TransitionScreen.color = new Color(0, 0, 0, 0);
            TransitionCanvas.gameObject.SetActive(false);
        }

        private void Update()
        {
            if (InTransition)
            {
                Transition();
            }
        }

        public void OrderTransition(float time, float targetAlpha)
        {
            PinchZoom.IsUpdate = false;

            InTransition = true;
            TransitionTime = time;
            _targetAlpha = targetAlpha;
            _startAlpha = TransitionScreen.color.a;
            _t = 0;
            _time = time;
            TransitionCanvas.gameObject.SetActive(true);
            // Applied right away so the first step shows on the calling frame; a time of 0 jumps
            // straight to the target alpha.
            Transition();
        }

        public void OrderOffScreenCameraShift(Vector3 pos, float cameraSize)
        {
            MainCamera.transform.position = pos;
            MainCamera.orthographicSize = cameraSize;
        }

        private void Transition()
        {
            if (_t < _time)
            {
                _t += Time.deltaTime;
            }
            else
            {
                _t = _time;
                InTransition = false;
            }

            // Example: fading from alpha 1 to 0 over 0.5 seconds gives an alpha of 0.5 at 0.25
            // seconds.
            float normalizedTime = (_time > 0) ? _t / _time : 1.0f;
            float currentAlpha = Mathf.Lerp(_startAlpha, _targetAlpha, normalizedTime);
            TransitionScreen.color = new Color(0, 0, 0, currentAlpha);

            // A fade to opaque leaves the canvas on and pinch zoom off until a later fade to 0
            // finishes.
            if (_t == _time && currentAlpha <= 0.0f)
            {
                TransitionCanvas.gameObject.SetActive(false);
                PinchZoom.IsUpdate = true;
                PinchZoom.Reset();
            }
        }
    }
}
