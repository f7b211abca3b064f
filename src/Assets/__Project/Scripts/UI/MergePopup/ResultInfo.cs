/*
 * Fills the info panel that describes what a merge will produce: the localized name, the power
 * score and the localized description of the selected item's merge product. Open activates the
 * panel and loads it only when an item is selected.
 */
using SiegeCastles;
using TMPro;
using UnityEngine;

namespace SiegeCastles
{
    public class ResultInfo : MonoBehaviour
    {
        InventoryCellController CurrentlySelectedItem => InventoryController.InvController.CurrentlySelectedItem;

        [SerializeField]
        TMP_Text _name;
        [SerializeField]
        TMP_Text _score;
        [SerializeField]
        TMP_Text _text;

        public void Open()
        {
            gameObject.SetActive(true);
            if (CurrentlySelectedItem != null)
            {
                Load();
            }
        }
        public void Load()
        {
            // Precondition: an item is selected, which Open checks before calling. Item types
            // other than the three cases leave the texts as they were.
            switch(CurrentlySelectedItem.ItemData.ItemType)
            {
                case InventoryItemType.RoomBlockItem: 
                {
                    RoomBlockInventoryItem clicked = (RoomBlockInventoryItem)CurrentlySelectedItem.ItemData;
                    RoomBlockInventoryItem product = clicked.GetMergeProduct();

                    _name.text = TranslationService.Instance.Get(product.GetItemNameKey());
                    BlockMaterial material = clicked.GetMergeMaterial();
                    // Unlike the other branches, the room block score comes from the merge
                    // material's block data rather than from the product item. It matches the
                    // score MergePopup.Load puts in the result slot.
                    _score.text = ItemDataStore.Reference.RoomBlockData(material).PowerScoreCost.ToString();
                    _text.text = product.GetLocalizedDescription();
                    break;
                }
                case InventoryItemType.InteriorItem:
                {
                    InteriorInventoryItem clicked = (InteriorInventoryItem)CurrentlySelectedItem.ItemData;
                    InteriorInventoryItem product = clicked.GetMergeProduct();

                    _name.text = TranslationService.Instance.Get(product.GetItemNameKey());
                    _score.text = ItemDataStore.Reference.InteriorData(product.Interior, product.Tier).PowerScoreCost.ToString();
                    _text.text = product.GetLocalizedDescription();
                    break;
                }
                case InventoryItemType.WeaponItem:
                {
                    WeaponInventoryItem clicked = (WeaponInventoryItem)CurrentlySelectedItem.ItemData;
                    WeaponInventoryItem product = clicked.GetMergeProduct();

                    _name.text = TranslationService.Instance.Get(product.GetItemNameKey());
                    // Weapon scores depend on the product's upgrades, not only on its type and
                    // tier.
                    _score.text = ItemDataStore.Reference.WeaponData(product.WeaponType, product.Tier).GetPowerScore(product.Upgrades).ToString();
                    _text.text = product.GetLocalizedDescription();
                    break;
                }
            }
        }

        public void Close()
        {
            gameObject.SetActive(false);
        }
    }
}
