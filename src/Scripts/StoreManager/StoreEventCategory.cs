/*
 * A component tagged with an event id that shows or hides its GameObject and passes a product id
 * to a BundleUIController on the same GameObject, which it fetches on first use and caches.
 */
using UnityEngine;

namespace SiegeCastles
{
    public class StoreEventCategory : MonoBehaviour
    {
        public string EventID;
        private BundleUIController _bundle;

        public BundleUIController Bundle 
        {
            get
            {
                // Unity's null check also re-fetches after the component is destroyed; without a
                // BundleUIController, SetBundleID does nothing.
                if (_bundle == null)
                {
                    _bundle = GetComponent<BundleUIController>();
                }

                return _bundle;
            }
        }

        public void SetBundleID(string productID)
        {
            if (Bundle != null)
            {
                Bundle.SetProductID(productID);
            }
        }

        public void Show(bool value)
        {
            gameObject.SetActive(value);
        }
    }
}
