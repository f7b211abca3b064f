using TMPro;
using UnityEngine;
using Object = UnityEngine.Object;

namespace SiegeCastles.Host
{
    public static partial class Scenes
    {
        /// <summary>
        /// PopupManager's PaymentConfirmationPopup, as the PopupManager prefab holds it (closed until Show): the text, one
        /// PaymentConfirmationItem per currency, and its buttons Confirm and Cancel. Gem time skips and store purchases
        /// confirm through it.
        /// </summary>
        private static void BuildPaymentConfirmationPopup(PopupManager popups)
        {
            Object.Destroy(popups.PaymentConfirmationPopup.gameObject); // the blank placeholder
            GameObject popupObject = GameHost.Make("PaymentConfirmationPopup", popups.transform, ui: true);
            popupObject.SetActive(false);
            PaymentConfirmationPopup popup = popupObject.AddComponent<PaymentConfirmationPopup>();
            GameHost.Set(popup, "_confirmText", GameHost.Make("ConfirmText", popupObject.transform, ui: true).AddComponent<TextMeshProUGUI>());
            popup.ConfirmButton = GameHost.MakeButton("Confirm", popupObject.transform, popup.Confirm);
            GameHost.MakeButton("Cancel", popupObject.transform, popup.Cancel);
            popup._hCItem = PaymentItem("HardCurrencyItem", CurrencyType.Hard, popupObject.transform);
            popup._sCItem = PaymentItem("SoftCurrencyItem", CurrencyType.Soft, popupObject.transform);
            popup._sRItem = PaymentItem("ScrapItem", CurrencyType.Scrap, popupObject.transform);
            GameHost.Fill(popup);
            GameHost.Set(popups, "paymentConfirmationPopup", popup);
        }

        private static PaymentConfirmationItem PaymentItem(string name, CurrencyType type, Transform parent)
        {
            PaymentConfirmationItem item = GameHost.Make(name, parent, ui: true).AddComponent<PaymentConfirmationItem>();
            GameHost.Set(item, "_type", type);
            GameHost.Set(item, "_cost", GameHost.Make("Cost", item.transform, ui: true).AddComponent<TextMeshProUGUI>());
            return item;
        }
    }
}
