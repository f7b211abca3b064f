/*
 * Persistent singleton offering two coroutines for UI feedback, which callers start as coroutines.
 * One is a color change and font-size bump of about one second on a text when resources are short.
 * The other is a two-second scale pulse on an icon. Each is guarded by a flag, so a start while
 * one is running does nothing, and each restores the original values when it ends.
 */
using System.Collections;
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using UnityUtilities;

namespace SiegeCastles
{
    /// <summary>
    /// Visual effects used in game.
    /// </summary>
    public class VisualEffects : ImmortalSingletonBase<VisualEffects>
    {
        [SerializeField] private Color _insufficientResourcesColor;
        [SerializeField] private float _fontSizeGrowthInInsufficientResources;
        [SerializeField] private AnimationCurve _insufficientResourcesAnimCurve;
        /// <summary>
        /// Public guard for IconPulsing_1. While it is true, new pulse requests return at once.
        /// </summary>
        public bool IconPulsing = false;

        private bool _insufficientResourcesEffectActive = false;

        private void Awake()
        {
            InitializeSingleton(this);
        }

        public IEnumerator InsufficientResourcesEffect(TextMeshProUGUI textObject)
        {
            if (!_insufficientResourcesEffectActive)
            {
                _insufficientResourcesEffectActive = true;
                float t = 0;

                Color previousColor = textObject.color;
                textObject.color = _insufficientResourcesColor;

                float previousFontSize = textObject.fontSize;

                // t grows by frame time, so the effect lasts about one second. The curve is
                // sampled at t directly and may get a value slightly above 1 on the last frame.
                while (t < 1)
                {
                    t += Time.deltaTime;

                    textObject.fontSize = Mathf.Lerp(previousFontSize, previousFontSize + _fontSizeGrowthInInsufficientResources, _insufficientResourcesAnimCurve.Evaluate(t));

                    yield return null;
                }

                // Restores the color and size that were read at the start.
                textObject.fontSize = previousFontSize;
                textObject.color = previousColor;
                _insufficientResourcesEffectActive = false;
            }
        }
        /// <summary>
        /// Only clears the guard. A running effect keeps animating, and a second one can then start
        /// beside it.
        /// </summary>
        public void EndInsufficientResourceEffect()
        {
            _insufficientResourcesEffectActive = false;
        }

        [SerializeField] private AnimationCurve _imagePulsingCurve_1;
        [SerializeField] private float _pulsingMagnitude_1;
        public IEnumerator IconPulsing_1(RectTransform targetObject)
        {
            if (!IconPulsing)
            {
                float t = 0f;
                float prevXScale = targetObject.localScale.x;
                float prevYScale = targetObject.localScale.y;
                IconPulsing = true;
                // Duration in seconds. t/maxLength gives the 0..1 curve position, so after 0.5 s
                // the curve is sampled at 0.25.
                float maxLength = 2;

                while (t < maxLength)
                {
                    t += Time.deltaTime;

                    float perc = Mathf.Clamp01(t / maxLength);
                    float value = _imagePulsingCurve_1.Evaluate(perc);

                    // Both axes grow by the same absolute amount, scaled by the curve value.
                    targetObject.localScale = new Vector2(Mathf.Lerp(prevXScale, prevXScale + _pulsingMagnitude_1, value), Mathf.Lerp(prevYScale, prevYScale + _pulsingMagnitude_1, value));
                    yield return null;
                }

                targetObject.localScale = new Vector2(prevXScale, prevYScale);
                IconPulsing = false;
            }
        }
    }
}
