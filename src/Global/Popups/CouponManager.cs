/*
 * Redeems coupon codes through PlayFab and turns the granted items into a queue of reward entries
 * for display. UseRedeemCoupon normalizes the typed code and blocks the screen with a loading
 * popup. On success, ParseCouponResult grants avatars and themes linked to store products, plus
 * currencies and items described in a coupon catalog item's JSON CustomData. It then sends one
 * analytics event, saves, hands the queue to the caller, and refreshes currency balance and
 * inventory from PlayFab. Failures close the loading popup and pass the PlayFab error straight to
 * the caller.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using PlayFab;
using PlayFab.ClientModels;
using Newtonsoft.Json;
using UnityEngine;

using UnityUtilities;

namespace SiegeCastles
{
    /// <summary>
    /// Persistent singleton; Awake registers the instance, and callers reach it through
    /// GenericManager&lt;CouponManager&gt;.Instance.
    /// </summary>
    public class CouponManager : ImmortalSingletonBase<CouponManager>
    {
        private void Awake()
        {
            InitializeSingleton(this);
        }

        /// <summary>
        /// Passed as both source arguments to the analytics event and to every local resource grant
        /// made for a coupon.
        /// </summary>
        public const string RedeemCodeSource = "RedeemCode";

        public void UseRedeemCoupon(string couponCode, Action<Queue<GenericRewardItem>> success, Action<PlayFabError> failure)
        {
            // Only reshapes the code; a code that still does not match the pattern is sent to
            // PlayFab unchanged.
            couponCode = ValidateCouponFormat(couponCode);

            GenericManager<PopupManager>.Instance.ScreenBlockingLoadingPopup.ShowPopup(LocalizationKey.Loading);

            GenericManager<PlayFabManager>.Instance.UseRedeemCoupon(
                couponCode,
                (RedeemCouponResult result) =>
                {
                    // Both callbacks close the loading popup first; on success the caller's
                    // callback runs inside ParseCouponResult, before the currency and inventory
                    // refresh requests are made.
                    GenericManager<PopupManager>.Instance.ScreenBlockingLoadingPopup.ClosePopup();
                    ParseCouponResult(result, success);
                    GenericManager<PlayFabManager>.Instance.FetchVirtualCurrencyBalance();
                    GenericManager<PlayFabManager>.Instance.UpdateInventoryFromPlayfab();
                },
                (PlayFabError error) =>
                {
                    GenericManager<PopupManager>.Instance.ScreenBlockingLoadingPopup.ClosePopup();
                    failure(error);
                });
        }

        /// <summary>
        /// The pattern is not anchored, so any string containing a 3-4-3 run of lowercase letters
        /// and digits counts as valid; uppercase never matches, which is why input is lowercased
        /// first.
        /// </summary>
        private static Regex _couponCodeRegex = new Regex("[a-z0-9]{3}-[a-z0-9]{4}-[a-z0-9]{3}");

        /// <summary>
        /// Normalizes rather than rejects, so the result may still be invalid. The code must not be
        /// null, since ToLower is called on it directly.
        /// </summary>
        public static string ValidateCouponFormat(string code)
        {
            code = code.ToLower();

            if (CouponIsValid(code))
            {
                return code;
            }

            // Ten bare characters get dashes; inserting at 7 before 3 keeps the first index
            // stable, so abc1234xyz becomes abc1234-xyz and then abc-1234-xyz.
            if (code.Length == 10 && !code.Contains(" ") && !code.Contains("-"))
            {
                return code.Insert(7, "-").Insert(3, "-");
            }

            // Spaces become dashes one for one, so abc 1234 xyz becomes abc-1234-xyz; extra or
            // missing spaces are not repaired.
            if (code.Contains(" "))
            {
                return code.Replace(' ', '-');
            }

            return code;
        }

        public static bool CouponIsValid(string code)
        {
            return _couponCodeRegex.IsMatch(code);
        }

        /// <summary>
        /// Runs in the PlayFab success callback. Grants locally what each item stands for and
        /// collects display entries in grant order, then reports, saves and invokes the callback
        /// even when the queue is empty.
        /// </summary>
        private void ParseCouponResult(RedeemCouponResult result, Action<Queue<GenericRewardItem>> callback)
        {
            var rewards = new Queue<GenericRewardItem>();
            var catalogItems = GenericManager<PlayFabManager>.Instance.CatalogItems;
            // Holds the id of the last coupon_ item seen, or stays empty when none was granted; it
            // is the first value sent with the analytics event.
            string customSource = "";

            foreach (var item in result.GrantedItems)
            {
                Debug.Log("Coupon granted item: " + item.ItemId);

                // Items linked to a store product give permanent avatars or themes; an item can
                // also pass the coupon_ check below and yield both kinds of reward.
                var product = GenericManager<ProductManager>.Instance.PurchaseHandler.GetStoreProductByStoreIdOrDefault(item.ItemId);

                if (product != null)
                {
                    AddPermanentInventoryItems(product, rewards);
                }

                if (item.ItemId.StartsWith("coupon_"))
                {
                    customSource = item.ItemId;
                    Debug.Log("Coupon parsing custom data for: " + item.ItemId);
                    
                    // Every catalog entry with the same id is processed, since the loop does not
                    // stop at the first match.
                    foreach (var catalogItem in catalogItems)
                    {
                        if (catalogItem.ItemId != item.ItemId)
                        {
                            continue;
                        }
                        
                        Debug.Log("Found matching catalogitem for coupon");

                        AddCustomRewardItems(catalogItem, rewards);
                    }
                }
            }

            // Analytics receives every granted id, including ones that produced no display entry.
            var allItems = result.GrantedItems.Select(item => item.ItemId).ToList();
            
            GenericManager<AnalyticsManager>.Instance.SendAnalyticsCouponClaimed(customSource, allItems, RedeemCodeSource, RedeemCodeSource);
            
            GenericManager<SaveLoadManager>.Instance.Save();

            callback?.Invoke(rewards);
        }

        /// <summary>
        /// Scans both avatar and island theme data for entries whose IAPProduct equals the
        /// product's StaticId; each match adds one entry with amount 1 and the amount hidden, and
        /// is given to the player through the Unique add calls.
        /// </summary>
        private void AddPermanentInventoryItems(StoreProduct product, Queue<GenericRewardItem> rewards)
        {
            int amount = 1;
            bool showAmount = false;
            
            foreach (var data in KingdomDataStore.Reference.AvatarDatas)
            {
                if (data.IAPProduct == product.StaticId)
                {
                    Sprite icon = data.AvatarImageUI;
                    string name = GenericManager<TranslationService>.Instance.Get(data.AvatarNameLocalizationKey);
                    rewards.Enqueue(new GenericRewardItem(GenericRewardType.Avatar, amount, showAmount, icon, name));
                    GenericManager<PlayerManager>.Instance.UniqueAddAvatar(data.AvatarType);
                }
            }

            foreach (var data in GenericManager<PlayerManager>.Instance.AllIslandThemes)
            {
                if (data.IAPProduct == product.StaticId)
                {
                    Sprite icon = data.ThemeIconSprite;
                    string name = GenericManager<TranslationService>.Instance.Get(data.ThemeNameLocalizationKey);
                    rewards.Enqueue(new GenericRewardItem(GenericRewardType.Theme, amount, showAmount, icon, name));
                    GenericManager<PlayerManager>.Instance.UniqueAddTheme(data.IslandTheme);
                }
            }
        }

        /// <summary>
        /// Reads reward amounts from the catalog item's CustomData JSON; empty or missing data
        /// gives nothing. Each positive currency amount is queued with its amount shown and, except
        /// gems, granted through ResourceManager with the coupon source.
        /// </summary>
        private void AddCustomRewardItems(CatalogItem catalogItem, Queue<GenericRewardItem> rewards)
        {
            if (string.IsNullOrEmpty(catalogItem.CustomData))
            {
                return;
            }

            CouponCustomData data = JsonConvert.DeserializeObject<CouponCustomData>(catalogItem.CustomData);
            bool showAmount = true;

            if (data.RewardSoftCurrency > 0)
            {
                rewards.Enqueue(new GenericRewardItem(GenericRewardType.Gold, data.RewardSoftCurrency, showAmount));
                GenericManager<ResourceManager>.Instance.GiveResource(ResourceType.Gold, data.RewardSoftCurrency, RedeemCodeSource, RedeemCodeSource);
            }

            if (data.RewardHardCurrency > 0)
            {
                rewards.Enqueue(new GenericRewardItem(GenericRewardType.Gems, data.RewardHardCurrency, showAmount));
            }

            if (data.RewardExperience > 0)
            {
                rewards.Enqueue(new GenericRewardItem(GenericRewardType.Experience, data.RewardExperience, showAmount));
                GenericManager<ResourceManager>.Instance.GiveResource(ResourceType.Experience, data.RewardExperience, RedeemCodeSource, RedeemCodeSource);
            }

            if (data.RewardSpiritPoints > 0)
            {
                rewards.Enqueue(new GenericRewardItem(GenericRewardType.SpiritPoints, data.RewardSpiritPoints, showAmount));
                GenericManager<ResourceManager>.Instance.GiveResource(ResourceType.SpiritPoints, data.RewardSpiritPoints, RedeemCodeSource, RedeemCodeSource);
            }

            if (data.RewardChestPoints > 0)
            {
                rewards.Enqueue(new GenericRewardItem(GenericRewardType.Chest, data.RewardChestPoints, showAmount));
                GenericManager<ResourceManager>.Instance.GiveResource(ResourceType.ChestPoints, data.RewardChestPoints, RedeemCodeSource, RedeemCodeSource);
            }

            // Each entry is classified by the first non-None kind in the order weapon, interior,
            // decoration; an entry with none of these is treated as a room block.
            if (data.RewardItems != null && data.RewardItems.Count > 0)
            {
                foreach (var item in data.RewardItems)
                {
                    GenericRewardType type = GenericRewardType.None;
                    // Amounts below 1, such as an unset 0, are raised to 1, so every listed item
                    // grants at least one.
                    int amount = Math.Max(item.Amount, 1);
                    Sprite icon = null;
                    string name = null;

                    if (item.Weapon != TowerTopArmStatus.None)
                    {
                        type = GenericRewardType.Weapon;
                        int tier = item.WeaponTier;
                        var weaponData = ItemDataStore.Reference.WeaponData(item.Weapon, item.WeaponTier);
                        name = GenericManager<TranslationService>.Instance.Get(weaponData.ItemNameKey);
                        icon = ItemDataStore.Reference.WeaponSprite(item.Weapon, item.WeaponTier);
                        GenericManager<InventoryManager>.Instance.AddWeapon(amount, tier, item.Weapon);
                    }
                    else if (item.Interior != RoomInterior.None)
                    {
                        type = GenericRewardType.Interior;
                        int tier = item.InteriorTier;
                        var interiorData = ItemDataStore.Reference.InteriorData(item.Interior, item.InteriorTier);
                        name = GenericManager<TranslationService>.Instance.Get(interiorData.ItemNameKey);
                        icon = ItemDataStore.Reference.InteriorSprite(item.Interior, item.InteriorTier);
                        GenericManager<InventoryManager>.Instance.AddInterior(amount, tier, item.Interior);
                    }
                    else if (item.Decoration != Decoration.None)
                    {
                        type = GenericRewardType.Decoration;
                        // Decorations always use tier 1 for lookup, sprite and grant.
                        var decorationData = ItemDataStore.Reference.DecorationData(item.Decoration, 1);
                        name = GenericManager<TranslationService>.Instance.Get(decorationData.ItemNameKey);
                        icon = ItemDataStore.Reference.DecorationSprite(item.Decoration, 1);
                        GenericManager<InventoryManager>.Instance.AddDecoration(amount, 1, item.Decoration);
                    }
                    else
                    {
                        type = GenericRewardType.RoomBlock;
                        var roomBlockData = ItemDataStore.Reference.RoomBlockData(item.RoomBlock);
                        name = GenericManager<TranslationService>.Instance.Get(roomBlockData.ItemNameKey);
                        icon = ItemDataStore.Reference.RoomBlockSprite(item.RoomBlock);
                        GenericManager<InventoryManager>.Instance.AddRoomBlock(amount, item.RoomBlock);
                    }
                    
                    // Entries are queued in CustomData order after the currency entries, which is
                    // the order the rewards popup shows them.
                    rewards.Enqueue(new GenericRewardItem(type, amount, showAmount, icon, name));
                }
            }
        }
    }
}
