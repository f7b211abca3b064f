/*
 * Controls an event popup. Opening it brings it to the front and clears the static Force flag;
 * closing it records in the player data the time it was last shown. The static Active flag is set
 * on enable and cleared on disable. A product ID can be forwarded to a BundleOfferPopup on the
 * same object.
 */
namespace SiegeCastles
{
    using UnityEngine;
    using UnityEngine.UI;
    using UnityUtilities;

    public class EventPopup : MonoBehaviour
    {
        public static bool Force = false;
        public static bool Active = false;

        public string EventID = string.Empty;

        private BundleOfferPopup _bundleOffer = null;

        public BundleOfferPopup BundleOffer
        {
            get
            {
                if (_bundleOffer == null)
                {
                    // Looked up once and cached; it stays null if no BundleOfferPopup is attached,
                    // which SetProduct checks.
                    _bundleOffer = GetComponent<BundleOfferPopup>();
                }

                return _bundleOffer;
            }
        }

        private void OnEnable()
        {
            Active = true;
        }

        private void OnDisable()
        {
            Active = false;
        }

        public void OpenPopup()
        {
            Debug.Log("Open event popup : " + EventID);
            gameObject.SetActive(true);
            // The last sibling is drawn above the other children of its parent.
            gameObject.transform.SetAsLastSibling();
            Force = false;
        }

        public void ClosePopup()
        {
            GenericManager<PlayerManager>.Instance.PlayerData.LastTimeShowedEventPopup = TimeManager.GetCurrentTime();
            gameObject.SetActive(false);
        }

        public void OpenStore()
        {
            ClosePopup();
            KingdomStateManager.Instance.GoToStore();
        }

        public void SetProduct(string productID)
        {
            if (BundleOffer != null)
            {
                BundleOffer.SetProductID(productID);
            }
        }
    }
}
