/*
 * Sets the shared UIElementClicked flag on the master UI controller whenever PointerDown is
 * invoked.
 */
namespace SiegeCastles
{
    using UnityEngine;
    using UnityUtilities;

    public class DetectUIElement : MonoBehaviour
    {
        public void PointerDown()
        {
            UIMasterController.Instance.UIElementClicked = true;
        }
    }
}
