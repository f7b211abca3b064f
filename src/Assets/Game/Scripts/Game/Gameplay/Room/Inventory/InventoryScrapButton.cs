/*
 * Scraps one unit of the room block selected in the inventory after the player confirms a payment
 * popup. A click reads the selected item and stops if every unit is in use. Otherwise it opens the
 * popup with the block's scrap yield and disables castle building and ItemVessel input until
 * either callback runs. OnSuccess removes one block of that material, and both callbacks re-enable
 * building and the vessel.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;
namespace SiegeCastles
{
    [RequireComponent(typeof(Button))]
    public class InventoryScrapButton : MonoBehaviour
    {
        [SerializeField]
        private TextMeshProUGUI _text;

        private Button _button;
        /// <summary>
        /// Looked up with GetComponent on first use, since no Awake sets the field.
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

        /// <summary>
        /// Remembers the item between the click and the popup callbacks; OnSuccess reads its
        /// Material.
        /// </summary>
        private RoomBlockInventoryItem _item = null;

        private void OnEnable()
        {
            Button.onClick.AddListener(OnClick);
        }

        private void OnDisable()
        {
            Button.onClick.RemoveListener(OnClick);
        }
        private void OnClick()
        {
            if (InventoryController.InvController.CurrentlySelectedItem != null)
            {
                // The selected item's data is cast to RoomBlockInventoryItem, so this button
                // expects a room block to be selected.
                _item = (RoomBlockInventoryItem)InventoryController.InvController.CurrentlySelectedItem.ItemData;
                int used = UnityUtilities.GenericManager<InventoryManager>.Instance.GetUsedCount(_item.ItemType, _item.Identifier);

                // Free units are quantity minus units in use. For example, Quantity 3 with 3 in
                // use leaves 0, and the click does nothing.
                if (_item.Quantity - used <= 0)
                {
                    return;
                }

                string message = UnityUtilities.GenericManager<TranslationService>.Instance.Get(LocalizationKey.KingdomWorkshopItemScrappingDescription);
                UnityUtilities.GenericManager<PopupManager>.Instance.PaymentConfirmationPopup.Show(0, 0, _item.GetItemData().AmountOfScrapReleased,
                    new System.Action(OnSuccess), new System.Action<CurrencyPurchaseFailReason>(OnFaill), "Scrap", message, "", false);
                UnityUtilities.GenericManager<CastleBuildManager>.Instance.IsDisabled = true;
                ItemVessel.ItemVesselRef.IsDisabled = true;
            }
        }
        private void OnSuccess()
        {
            UnityUtilities.GenericManager<InventoryManager>.Instance.RemoveRoomBlock(1, _item.Material, true);
            UnityUtilities.GenericManager<CastleBuildManager>.Instance.IsDisabled = false;
            ItemVessel.ItemVesselRef.IsDisabled = false;
        }
        private void OnFaill(CurrencyPurchaseFailReason reason)
        {
            UnityUtilities.GenericManager<CastleBuildManager>.Instance.IsDisabled = false;
            ItemVessel.ItemVesselRef.IsDisabled = false;
        }
    }
}
