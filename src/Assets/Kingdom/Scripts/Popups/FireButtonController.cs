/*
 * Caches the Image component of each firepower bar when the object wakes, and keeps the shared
 * battle manager instance for later use; both bar arrays are filled in the Inspector.
 */
namespace SiegeCastles
{
    using UnityEngine;
    using UnityEngine.UI;

    public class FireButtonController : MonoBehaviour
    {
        [SerializeField]
        [Tooltip("Give reference to HumanPlayerAgent")]
        private HumanPlayerAgent _humanPlayerAgent;

        [SerializeField]
        [Tooltip("Fill array with firepowerBars, place them accordingly: 0 = empty, 1 = catapult, 2 = ballista, 3 = cannon, 4 = trebutchet")]
        private GameObject[] _firepowerBar;

        [SerializeField]
        [Tooltip("Fill array with fireButtons, place them accordingly: 0 = empty, 1 = catapult, 2 = ballista, 3 = cannon, 4 = trebutchet")]
        private GameObject[] _fireButton;

        private Image[] _firepowerBarImage;

        private BattleManagerBase _battleManager = null;

        private void Awake()
        {
            this._battleManager = BattleManagerBase.Instance;
            this._firepowerBarImage = new Image[_firepowerBar.Length];

            // Starts at index 1, so index 0 is the empty entry and _firepowerBarImage[0] stays
            // null; the image array is as long as the bar array, so indices line up.
            for (int i = 1; i < _firepowerBar.Length; i++)
            {
                _firepowerBarImage[i] = _firepowerBar[i].GetComponent<Image>();
            }
        }

        private void ActivateDesiredFireButton(GameObject activate)
        {
            foreach (GameObject g in _firepowerBar)
            {
                if (g != null)
                {
                    g.SetActive(false);
                }
            }

            activate.SetActive(true);
            this._battleManager.FireButtonTransform = activate.transform;
        }
    }
}
