/*
 * Opens the redeem code popup when the button on the same object is clicked, adding the listener
 * in Awake and removing it in OnDestroy.
 */
using UnityEngine;
using UnityEngine.UI;

using UnityUtilities;

namespace SiegeCastles
{
    [RequireComponent(typeof(Button))]
    public class RedeemCodeButton : MonoBehaviour
    {
        private Button _button;
        /// <summary>
        /// Looked up lazily so Awake and OnDestroy both get the component; RequireComponent
        /// guarantees one exists.
        /// </summary>
        public Button Button
        {
            get
            {
                if (_button == null)
                {
                    _button = GetComponent<Button>();
                }

                return _button;
            }
        }

        private void Awake()
        {
            Button.onClick.AddListener(Popup);
        }

        private void OnDestroy()
        {
            Button.onClick.RemoveListener(Popup);
        }

        private void Popup()
        {
            GenericManager<PopupManager>.Instance.RedeemCodePopup.ShowPopup();
        }
    }
}
