/*
 * Shows a reference-counted loading spinner. StartLoading and StopLoading raise and lower a
 * counter. Update shows the spinner and rotates it while the counter is above zero, and hides it
 * and resets the timer otherwise. Overlapping loads therefore keep the spinner visible until the
 * last one stops.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using TMPro;
using SiegeCastles.Services.RemoteSettings;

namespace SiegeCastles
{
    public class LoadingSpinnerController : MonoBehaviour
    {
        [SerializeField] private float _rotationSpeed;
        [SerializeField] private Image _spinnerImage;
        [SerializeField] private TextMeshProUGUI _loadingText;
        [SerializeField] private AnimationCurve _spinnerRotation;

        private float _rotationTimer;
        /// <summary>
        /// Never drops below zero; StopLoading(true) resets it straight to zero whatever its count.
        /// </summary>
        private int _invokeCount;

        private void Awake()
        {
            // The spinner starts hidden until some caller raises the counter.
            SetSpinnerActive(false);
        }

        public void StartLoading()
        {
            _invokeCount++;
        }

        public void StopLoading(bool force = false)
        {
            _invokeCount = Mathf.Max(0, _invokeCount - 1);
            if (force) _invokeCount = 0;
        }

        private void Update()
        {
            if (_invokeCount > 0)
            {
                SetSpinnerActive(true);

                // Speed is shaped by the curve over a 2-second cycle. The timer wraps, so 2.1
                // becomes 0.1 and the curve is sampled at 0.05. Each frame turns the image by
                // -_rotationSpeed × curve × deltaTime degrees about the forward axis.
                var cycleLength = 2f;
                _rotationTimer += Time.deltaTime;
                if (_rotationTimer > cycleLength)
                    _rotationTimer -= cycleLength;

                var deltaAmount = _spinnerRotation.Evaluate(_rotationTimer / cycleLength);
                _spinnerImage.transform.localRotation *= Quaternion.AngleAxis(-_rotationSpeed * deltaAmount * Time.deltaTime, Vector3.forward);
            }
            else
            {
                // Reset rotation timer
                _rotationTimer = 0;
                // Called every frame in both branches; it only toggles the image and text
                // components, not the GameObject.
                SetSpinnerActive(false);
            }
        }

        private void SetSpinnerActive(bool active)
        {
            _spinnerImage.enabled = active;
            _loadingText.enabled = active;
        }
    }
}
