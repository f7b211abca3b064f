/*
 * Previews a weapon upgrade and charges for it. SetItem copies the weapon's upgrade levels and
 * adds one to the archetype selected in WorkshopArchetypes. It then shows the preview with its
 * power and count and works out the scrap price, reduced by what the consumed weapon's upgrades
 * are worth. Confirm refunds, asks for scrap, or covers a shortfall with gems after fetching the
 * server balance. On acceptance, OnConfirmed raises the static Confirmed event with the new levels
 * and name.
 */
using System;
using UnityEngine;
using TMPro;
using UnityUtilities;

namespace SiegeCastles
{
    public class WorkshopResultPopup : MonoBehaviour
    {
        /// <summary>
        /// Static, so subscribers must detach when disabled. It receives the upgrade levels and the
        /// stored name.
        /// </summary>
        public static Action<int[], string> Confirmed;

        [SerializeField] private WorkshopItem _item = null;
        [SerializeField] private TMP_InputField _input = null;

        private string _name = "";
        private int[] _upgrades = null;
        private int _price = 0;

        public void SetItem(WorkshopItem workshopItem)
        {
            if (workshopItem != null)
            {
                // A fresh array on each call, so raising a level here leaves the inventory item's
                // own array untouched. It is indexed by the selected type's integer value.
                _upgrades = new int[5];

                WeaponInventoryItem itemData = workshopItem.ItemData;
                int selectedType = (int)WorkshopArchetypes.SelectedType.Type;

                if (workshopItem.ItemData.Upgrades != null)
                {
                    // Copies the first five levels, so the source must hold at least five. With no
                    // levels, the preview starts at all zeros.
                    Array.Copy(itemData.Upgrades, _upgrades, 5);
                }

                // For example, levels {0,2,0,0,0} with type 1 selected become {0,3,0,0,0}.
                _upgrades[selectedType]++;

                _item.SetData(itemData, false);
                _input.text = itemData.Name;

                _item.SetArch(_upgrades);
                int power = UpgradeFormulas.GetPowerScore(_item.ItemData.GetWeaponItemData().PowerScoreCost, _upgrades);
                _item.SetPower(power);

                WorkshopItem consumeItem = WorkshopConsume.SelectedItem;

                // When the consumed item is this same weapon, the shown count drops by one for the
                // copy used up. For example, quantity 3 with 1 in use shows 1.
                if (consumeItem == workshopItem)
                {
                    int usedCount = GenericManager<InventoryManager>.Instance.GetUsedCount(itemData.ItemType, itemData.Identifier);
                    int count = itemData.Quantity - usedCount;

                    _item.SetCount(count - 1);
                }

                // The next level of the selected archetype is 1 plus its current upgrades, so 2
                // upgrades give level 3.
                int level = 1;

                if (itemData.Upgrades != null)
                {
                    level += itemData.Upgrades[selectedType];
                }

                _price = UpgradeFormulas.GetScrapPrice(itemData.GetWeaponItemData().BaseUpgradeCost, level);

                // The consumed weapon's upgrades lower the price and can push it to zero or below,
                // which Confirm treats as a refund.
                if (consumeItem.ItemData.Upgrades != null)
                {
                    _price -= UpgradeFormulas.GetTotalPrice(consumeItem.ItemData.GetWeaponItemData().BaseUpgradeCost, consumeItem.ItemData.Upgrades);
                }
            }
        }

        public void SetName(string name)
        {
            _name = name;
        }

        private void OnConfirmed()
        {
            if (Confirmed != null)
            {
                Confirmed.Invoke(_upgrades, _name);
            }

            gameObject.SetActive(false);
        }

        public void Confirm()
        {
            string type = "Upgrade";
            
            // At zero or a negative price, it adds -_price scrap (a price of -40 adds 40) and
            // confirms only if the resource manager accepts the change.
            if (_price <= 0)
            {
                if (GenericManager<ResourceManager>.Instance.AddResource(ResourceType.Scrap, -_price, "Purchase", "ScrapRefund", false))
                {
                    OnConfirmed();
                }

                return;
            }

            // With enough scrap, it asks for confirmation with the negated price as the scrap
            // change. OnConfirmed runs on accept.
            if (GenericManager<ResourceManager>.Instance.HasEnoughResource(ResourceType.Scrap, _price))
            {
                string message = GenericManager<TranslationService>.Instance.Get(LocalizationKey.PopUpResourceUseConfirmation);

                GenericManager<PopupManager>.Instance.PaymentConfirmationPopup.Show(0, 0, -_price, OnConfirmed, null, type, message, "", false);
            }
            else
            {
                // When scrap is short, it goes on only if the current amount can be read. The
                // screen is then blocked while the server balance is fetched.
                if (GenericManager<ResourceManager>.Instance.GetResource<int>(ResourceType.Scrap, out int currentScrap))
                {
                    GenericManager<PopupManager>.Instance.ScreenBlockingLoadingPopup.ShowPopup(LocalizationKey.Loading);
                    GenericManager<PlayFabManager>.Instance.FetchVirtualCurrencyBalance(playFabResponse =>
                    {
                        // The loading popup closes whatever the outcome. A failed fetch ends here
                        // with no message.
                        GenericManager<PopupManager>.Instance.ScreenBlockingLoadingPopup.ClosePopup();

                        if (playFabResponse.Success)
                        {
                            // Gems cover only the shortfall. For example, a price of 500 with 300
                            // scrap converts 200, and the payment then spends those gems plus all
                            // 300 scrap.
                            int gemCost = UpgradeFormulas.ScrapToGems(_price - currentScrap);

                            if (GenericManager<ResourceManager>.Instance.HasEnoughHardCurrency(gemCost))
                            {
                                string message = GenericManager<TranslationService>.Instance.Get(LocalizationKey.PopUpResourceUseConfirmation);

                                GenericManager<PopupManager>.Instance.PaymentConfirmationPopup.Show(-gemCost, 0, -currentScrap, OnConfirmed, null, type, message, "", false);

                            }
                            else
                            {
                                GenericManager<PopupManager>.Instance.ErrorMessagePopup.ShowPopup(LocalizationKey.NotEnoughCurrency, 2.5f);
                            }
                        }
                    });
                }
            }
        }
    }
}
