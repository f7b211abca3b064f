/*
 * Shows the player's chest points as a fill bar and a "points / max" label, and animates changes.
 * OnEnable snaps the bar and text to the saved value and stores it in _chestPoints. Each frame,
 * Update compares the stored value with the saved points. When they differ by more than 0.01, it
 * starts one coroutine that blends toward the saved value over about a second, shaped by
 * _deltaCurve.
 */
using System.Collections;
using System.Text;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using UnityUtilities;

namespace SiegeCastles
{
    public class ChestPointsBarControl : MonoBehaviour
    {
        [SerializeField] private Image _fillBar;

        [SerializeField] private TextMeshProUGUI _chestPointsText;

        [SerializeField] private AnimationCurve _deltaCurve;

        /// <summary>
        /// Reused on every label update, with FloatStringCache supplying the number strings.
        /// </summary>
        private StringBuilder _stringBuilder = new StringBuilder("", 32);

        private float _chestPoints;

        /// <summary>
        /// Prevents a second animation from starting while one is running; the coroutine clears it
        /// when it finishes.
        /// </summary>
        private bool _fillBarCouroutineStarted;

        void OnEnable()
        {
            UpdateChestPointsBarFill(GenericManager<SaveLoadManager>.Instance.CurrentPlayerResources.ChestPoints);
            _chestPoints = GenericManager<SaveLoadManager>.Instance.CurrentPlayerResources.ChestPoints;
            UpdateChestPointsText(GenericManager<SaveLoadManager>.Instance.CurrentPlayerResources.ChestPoints);
        }

        private void UpdateChestPointsText(int chestPoints)
        {
            _stringBuilder.Clear();
            _stringBuilder.Append(FloatStringCache.Get(chestPoints, 0, '.'));
            _stringBuilder.Append(" / ");
            _stringBuilder.Append(FloatStringCache.Get(GenericManager<ResourceManager>.Instance.MaxTreasurePoints(), 0, '.'));
            _chestPointsText.text = _stringBuilder.ToString();
        }

        public void UpdateChestPointsBarFill(int chestPoints)
        {
            // Casting to float first avoids integer division; for example, 50 of 200 gives 0.25.
            _fillBar.fillAmount = (float) chestPoints / GenericManager<ResourceManager>.Instance.MaxTreasurePoints();
        }

        IEnumerator UpdateChestPointsBarFillCoroutine()
        {
            float t = 0.0f;
            float start = _chestPoints;
            int end = GenericManager<SaveLoadManager>.Instance.CurrentPlayerResources.ChestPoints;
            int totalTime = 1;

            while (t < totalTime)
            {
                t += Time.deltaTime;
                // The curve maps elapsed seconds to a blend weight, so its shape over 0 to 1 sets
                // the easing. end is re-read below, so points gained mid-animation become the new
                // target.
                _chestPoints = Mathf.Lerp(start, end, _deltaCurve.Evaluate(t));
                UpdateChestPointsBarFill((int) _chestPoints);
                UpdateChestPointsText((int) _chestPoints);
                end = GenericManager<SaveLoadManager>.Instance.CurrentPlayerResources.ChestPoints;
                yield return null;
            }

            // Snaps to the exact saved value so that Update does not restart the animation.
            _chestPoints = GenericManager<SaveLoadManager>.Instance.CurrentPlayerResources.ChestPoints;
            _fillBarCouroutineStarted = false;
        }

        void Update()
        {
            if (!Utility.TestFloatEquals(_chestPoints, GenericManager<SaveLoadManager>.Instance.CurrentPlayerResources.ChestPoints, 0.01f) && !_fillBarCouroutineStarted)
            {
                StartCoroutine(UpdateChestPointsBarFillCoroutine());
                _fillBarCouroutineStarted = true;
            }
        }
    }
}
