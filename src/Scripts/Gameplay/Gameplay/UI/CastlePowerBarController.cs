/*
 * Shows a power value against a maximum as a fill bar plus two number labels. SetPower stores the
 * target, stops any running animation, and then either jumps the fill to the new fraction or
 * starts AnimatePower. AnimatePower eases the fill from the last shown fraction along
 * ValueChangeAnimationCurve, while the labels switch to the target values at once.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace SiegeCastles
{
    public class CastlePowerBarController : MonoBehaviour
    {
        public Image FillBar;
        public TextMeshProUGUI CurrentValueText;
        public TextMeshProUGUI MaxValueText;
        public AnimationCurve ValueChangeAnimationCurve;
        public float ValueChangeAnimationLength;

        /// <summary>
        /// Fractions of max in the range 0 to 1, not absolute values; _targetPowerAbsolute holds
        /// the unscaled current value.
        /// </summary>
        private float _currentPower;
        private float _startPower;
        private float _targetPower;
        private float _targetPowerAbsolute;
        private float _maxPower;

        private Coroutine _currentAnimation;

        /// <summary>
        /// Sets the value of the FillBar to the ammount of Max it via percentage.
        /// </summary>
        public void SetPower(float current, float max, bool instant = false)
        {
            _maxPower = max;
            // Example: current 150 and max 200 give 0.75; current 250 clamps to 1, while the label
            // still shows 250.
            float targetPercent = Mathf.Clamp01(current / max);

            if (_currentAnimation != null)
            {
                StopCoroutine(_currentAnimation);
            }

            _targetPower = targetPercent;
            _targetPowerAbsolute = current;
            // Starting from the fraction shown now lets an interrupted animation continue from
            // where it stopped instead of jumping.
            _startPower = _currentPower;

            if (instant)
            {
                _currentPower = targetPercent;
                UpdatePowerDisplay();
                UpdatePowerValueTexts();
            }
            else
            {
                // Coroutines cannot be started on an inactive GameObject, so an inactive bar jumps
                // straight to the target.
                if (gameObject.activeInHierarchy)
                {
                    _currentAnimation = StartCoroutine(AnimatePower());
                }
                else
                {
                    _currentPower = targetPercent;
                    UpdatePowerDisplay();
                }
                UpdatePowerValueTexts();
            }
        }
        private System.Collections.IEnumerator AnimatePower()
        {
            float timer = 0f;
            // On the last step, normalized time is clamped to 1, so the fill ends at the curve's
            // value at 1, which equals the target when the curve ends at 1.
            while (timer < ValueChangeAnimationLength)
            {
                timer += Time.deltaTime;

                float normalizedTime = Mathf.Clamp01(timer / ValueChangeAnimationLength);
                float easedTime = ValueChangeAnimationCurve.Evaluate(normalizedTime);

                _currentPower = Mathf.Lerp(_startPower, _targetPower, easedTime);
                UpdatePowerDisplay();
                yield return null;
            }
        }
        private void UpdatePowerDisplay()
        {
            FillBar.fillAmount = _currentPower;
        }
        private void UpdatePowerValueTexts()
        {
            CurrentValueText.text = FloatStringCache.Get(_targetPowerAbsolute, 0, '.');
            MaxValueText.text = FloatStringCache.Get(_maxPower, 0, '.');
        }
    }
}
