using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.StandIn;
using UnityEngine.UI;

namespace SiegeCastles.Host
{
    /// <summary>
    /// The store canvas (GameState.BeginStore/Store/ExitStore) as its prefabs hold it, and the store popups that PopupManager
    /// holds. Each buy button is named after the method it calls and the product it buys: "OnButtonClicked_HardCurrencyPackSmall1"
    /// (a real-money product or bundle), "OnButtonClicked_SoftCurrencyOffer" (the limited gold offer), "Pressed_WoodT1" (a gold item),
    /// "Pressed_WoodBlock5" (a gem item), "Pressed_Class1" (a chest bought with gems), "Purchase" (the ad chest offer);
    /// the popups' buttons are those host/Popups.cs names ("Confirm", "Cancel", "Close"; "OpenStore", "Close").
    /// </summary>
    public static partial class Scenes
    {
        private static readonly IAPProduct[] s_storeProducts =
        {
            IAPProduct.HardCurrencyPackSmall1, IAPProduct.HardCurrencyPackMedium1, IAPProduct.HardCurrencyPackLarge1, IAPProduct.AvatarHalloween1,
        };

        private static readonly IAPProduct[] s_storeBundles = { IAPProduct.StarterBundle1, IAPProduct.FollowUpBundle1 };

        private static readonly SoftCurrencyProduct[] s_goldItems = { SoftCurrencyProduct.WoodT1, SoftCurrencyProduct.StoneT1, SoftCurrencyProduct.IronT1 };

        private static readonly HCPurchasableProduct[] s_gemItems =
        {
            HCPurchasableProduct.WoodBlock5, HCPurchasableProduct.StoneBlock3, HCPurchasableProduct.IslandAutumnTheme, HCPurchasableProduct.AvatarHoodedQueen1,
        };

        private static readonly HCPurchasableProduct[] s_gemDecorations =
        {
            HCPurchasableProduct.DecorationBanner1, HCPurchasableProduct.DecorationBanner2, HCPurchasableProduct.DecorationBanner3, HCPurchasableProduct.DecorationBanner4,
        };

        private static readonly ChestProduct[] s_chestProducts = { ChestProduct.Class1, ChestProduct.Class2, ChestProduct.Class3, ChestProduct.Class4 };

        /// <summary>The store panel (closed until the store opens) with its product groups and views.</summary>
        private static StoreUIController BuildStore(Transform canvas, StoreManager storeManager)
        {
            GameObject root = GameHost.Make("StoreUI", canvas, ui: true);
            root.SetActive(false);
            StoreUIController store = root.AddComponent<StoreUIController>();
            GameHost.MakeButton("BackToKingdom", root.transform, store.BackToKingdom);
            GameHost.Set(store, "_storeManager", storeManager);
            GameHost.Set(store, "_bannerRemoveAds", GameHost.Make("BannerRemoveAds", root.transform, ui: true));
            GameHost.Set(store, "_restorePurchasesButton", GameHost.Make("RestorePurchasesButton", root.transform, ui: true));
            GameHost.Set(store, "_softCurrencyOfferPurchasedSprite", AssetLoader.BlankArt(typeof(Sprite), "Store_OfferPurchased"));
            GameObject bundleProductPrefab = BundleProductPrefab();

            GameObject bundles = GameHost.Make("StoreItemGroupBundles", root.transform, ui: true);
            GameHost.Set(store, "_StoreItemGroupBundles", bundles);
            GameHost.Set(store, "_bundleUiControllers", s_storeBundles.Select(id => BundleView(id, bundles.transform, bundleProductPrefab)).ToList());

            // The event category holds the event's bundle; EventManager shows it while its event runs.
            GameObject events = GameHost.Make("StoreItemGroupEvents", root.transform, ui: true);
            GameHost.Set(store, "_storeItemGroupEvents", events);
            StoreEventCategory halloween = BundleView(IAPProduct.None, events.transform, bundleProductPrefab).gameObject.AddComponent<StoreEventCategory>();
            halloween.EventID = "Halloween";
            GameHost.Set(store, "_storeEventCategories", new List<StoreEventCategory> { halloween });

            Transform products = GameHost.Make("StoreItemGroupProducts", root.transform, ui: true).transform;
            GameHost.Set(store, "_productUiControllers", s_storeProducts.Select(id => ProductView(id, products)).ToList());

            GameHost.Set(store, "_timedSoftCurrencyProductOffer", GoldOfferView(root.transform));
            Transform goldItems = GameHost.Make("StoreItemGroupGold", root.transform, ui: true).transform;
            GameHost.Set(store, "_softCurrencyPurchasableProducts", s_goldItems.Select(product => GoldItemView(product, goldItems)).ToList());
            Transform gemItems = GameHost.Make("StoreItemGroupGems", root.transform, ui: true).transform;
            // The decorations rotate: StoreItemGroup shows two of them a day.
            StoreItemGroup decorationGroup = GameHost.Make("StoreItemGroupDecorations", root.transform, ui: true).AddComponent<StoreItemGroup>();
            List<HardCurrencyStoreProduct> decorations = s_gemDecorations.Select(product => GemItemView(product, decorationGroup.transform)).ToList();
            GameHost.Set(decorationGroup, "_count", 2);
            GameHost.Set(decorationGroup, "_timer", 24);
            GameHost.Set(decorationGroup, "_items", decorations.Select(item => item.gameObject).ToList());
            GameHost.Set(store, "_hardCurrencyPurchasableProducts", s_gemItems.Select(product => GemItemView(product, gemItems)).Concat(decorations).ToList());

            Transform chests = GameHost.Make("StoreItemGroupChests", root.transform, ui: true).transform;
            GameHost.Set(store, "_HardCurrencyChestProducts", s_chestProducts.Select(product => ChestView(product, chests, withGems: true)).ToList());
            ChestOfferView(chests);
            return store;
        }

        /// <summary>The bundle offer popup that PopupManager holds.</summary>
        private static void BuildStorePopups(PopupManager popups)
        {
            GameObject offerObject = GameHost.Make("BundleOfferPopup", popups.transform, ui: true);
            offerObject.SetActive(false);
            BundleOfferPopup offer = offerObject.AddComponent<BundleOfferPopup>();
            GameHost.Set(offer, "_bundleProductParent", GameHost.Make("BundleProducts", offerObject.transform, ui: true).transform);
            GameHost.Set(offer, "_bundleProductPrefab", BundleProductPrefab().GetComponent<BundleProductUIController>());
            GameHost.Set(offer, "_productName", Text("ProductName", offerObject.transform));
            GameHost.Set(offer, "_remainingTime", Text("RemainingTime", offerObject.transform));
            GameHost.Set(offer, "_description", Text("Description", offerObject.transform));
            GameHost.Set(offer, "_tierFrames", TierFrames());
            Popups.AddButtons(offer);
            GameHost.Set(popups, "bundleOfferPopup", offer);
        }

        private static ProductUIController ProductView(IAPProduct id, Transform parent)
        {
            GameObject view = GameHost.Make("Product_" + id, parent, ui: true);
            ProductUIController product = view.AddComponent<ProductUIController>();
            GameHost.Set(product, "_staticProductId", id);
            GameHost.Set(product, "_productName", Text("ProductName", view.transform));
            GameHost.Set(product, "_productPrice", Text("ProductPrice", view.transform));
            GameHost.Set(product, "_quantityText", Text("Quantity", view.transform));
            GameHost.Set(product, "_purchaseButton", GameHost.MakeButton("OnButtonClicked_" + id, view.transform, product.OnButtonClicked));
            return product;
        }

        private static BundleUIController BundleView(IAPProduct id, Transform parent, GameObject bundleProductPrefab)
        {
            GameObject view = GameHost.Make("Bundle_" + id, parent, ui: true);
            BundleUIController bundle = view.AddComponent<BundleUIController>();
            GameHost.Set(bundle, "_staticProductId", id);
            GameHost.Set(bundle, "_bundleProductParent", GameHost.Make("BundleProducts", view.transform, ui: true).transform);
            GameHost.Set(bundle, "_bundleProductPrefab", bundleProductPrefab.GetComponent<BundleProductUIController>());
            GameHost.Set(bundle, "_purchaseButton", GameHost.MakeButton("OnButtonClicked_" + id, view.transform, bundle.OnButtonClicked));
            GameHost.Set(bundle, "_productPrice", Text("ProductPrice", view.transform));
            GameHost.Set(bundle, "_productName", Text("ProductName", view.transform));
            GameHost.Set(bundle, "_description", Text("Description", view.transform));
            GameHost.Set(bundle, "_remainingTime", Text("RemainingTime", view.transform));
            GameHost.Set(bundle, "_tierFrames", TierFrames());
            return bundle;
        }

        /// <summary>The limited gold offer, with its rewarded-ad reroll button (PlayAdOnGoldOffer).</summary>
        private static SoftCurrencyProductUIController GoldOfferView(Transform parent)
        {
            GameObject view = GameHost.Make("SoftCurrencyOffer", parent, ui: true);
            SoftCurrencyProductUIController offer = view.AddComponent<SoftCurrencyProductUIController>();
            GameHost.Set(offer, "_productPrice", Text("ProductPrice", view.transform));
            GameHost.Set(offer, "_remainingTime", Text("RemainingTime", view.transform));
            GameHost.Set(offer, "_offerTitle", Text("OfferTitle", view.transform));
            GameHost.Set(offer, "Image", GameHost.Make("Image", view.transform, ui: true).AddComponent<Image>());
            GameHost.Set(offer, "_purchaseButton", GameHost.MakeButton("OnButtonClicked_SoftCurrencyOffer", view.transform, offer.OnButtonClicked));
            GameHost.Set(offer, "_enoughSoftCurrencyColor", Color.white);
            GameHost.Set(offer, "_notEnoughSoftCurrencyColor", Color.red);
            GameObject rerollObject = GameHost.Make("PlayAdOnGoldOffer", view.transform, ui: true);
            PlayAdOnGoldOffer reroll = rerollObject.AddComponent<PlayAdOnGoldOffer>();
            GameHost.Set(reroll, "_rewardedAdSource", RewardedAdSource.GoldOffer);
            GameHost.Set(reroll, "_goldOfferUIController", offer);
            offer.ReRollWithAdButton = GameHost.MakeButton("OnButtonClicked_PlayAdOnGoldOffer", rerollObject.transform, reroll.OnButtonClicked);
            return offer;
        }

        private static SoftCurrencyStoreProduct GoldItemView(SoftCurrencyProduct product, Transform parent)
        {
            GameObject view = GameHost.Make("GoldItem_" + product, parent, ui: true);
            SoftCurrencyStoreProduct item = view.AddComponent<SoftCurrencyStoreProduct>();
            item.SoftCurrencyProduct = product;
            GameHost.Set(item, "_amountText", Text("Amount", view.transform));
            GameHost.Set(item, "_softCurrencySpending", GoldSpending(view, "Pressed_" + product));
            return item;
        }

        private static HardCurrencyStoreProduct GemItemView(HCPurchasableProduct product, Transform parent)
        {
            GameObject view = GameHost.Make("GemItem_" + product, parent, ui: true);
            HardCurrencyStoreProduct item = view.AddComponent<HardCurrencyStoreProduct>();
            item.HCPurchasableProduct = product;
            GameHost.Set(item, "_amountText", Text("Amount", view.transform));
            GameHost.Set(item, "_hardCurrencySpending", GemSpending(view, "Pressed_" + product));
            return item;
        }

        /// <summary>A chest product: four chest pictures (one shown per class) and, when bought with gems, its spending component.</summary>
        private static HardCurrencyChestProduct ChestView(ChestProduct product, Transform parent, bool withGems)
        {
            GameObject view = GameHost.Make("Chest_" + product, parent, ui: true);
            HardCurrencyChestProduct chest = view.AddComponent<HardCurrencyChestProduct>();
            chest.ChestProduct = product;
            GameHost.Set(chest, "_label", Text("Label", view.transform));
            GameHost.Set(chest, "_chests", s_chestProducts.Select(c => GameHost.Make("Chest" + c, view.transform, ui: true)).ToArray());
            GameHost.Set(chest, "_hardCurrencySpending", withGems ? GemSpending(view, "Pressed_" + product) : null);
            return chest;
        }

        /// <summary>The chest offer unlocked by watching ads: its purchase button calls ChestOfferProductUIController.Purchase.</summary>
        private static void ChestOfferView(Transform parent)
        {
            GameObject view = GameHost.Make("ChestOffer", parent, ui: true);
            HardCurrencyChestProduct chest = ChestView(ChestProduct.Class1, view.transform, withGems: false);
            ChestOfferProductUIController offer = view.AddComponent<ChestOfferProductUIController>();
            GameHost.Set(offer, "_adsTitle", Text("AdsTitle", view.transform));
            GameHost.Set(offer, "_adsLimit", Text("AdsLimit", view.transform));
            GameHost.Set(offer, "_hardCurrencyChestProduct", chest);
            GameHost.Set(offer, "_purchaseButton", GameHost.MakeButton("Purchase", view.transform, offer.Purchase));
        }

        /// <summary>The content prefab of bundle views and the offer popup: picture, texts, and a gem and a gold buy button.</summary>
        private static GameObject BundleProductPrefab()
        {
            GameObject prefab = Engine.CreatePrefab("BundleProduct");
            BundleProductUIController product = prefab.AddComponent<BundleProductUIController>();
            GameHost.Set(product, "_quantityText", Text("Quantity", prefab.transform));
            GameHost.Set(product, "_image", GameHost.Make("Image", prefab.transform, ui: true).AddComponent<Image>());
            GameHost.Set(product, "_tierFrameHolder", GameHost.Make("TierFrame", prefab.transform, ui: true).AddComponent<Image>());
            GameHost.Set(product, "_LabelText", Text("Label", prefab.transform));
            GameHost.Set(product, "_NameText", Text("Name", prefab.transform));
            GameHost.Set(product, "_OfferText", Text("Offer", prefab.transform));

            GameObject gems = GameHost.Make("HardCurrencyStoreProduct", prefab.transform, ui: true);
            product.HCStoreProduct = gems.AddComponent<HardCurrencyStoreProduct>();
            GameHost.Set(product.HCStoreProduct, "_amountText", Text("Amount", gems.transform));
            GameHost.Set(product.HCStoreProduct, "_hardCurrencySpending", GemSpending(gems, "Pressed"));
            GameObject gold = GameHost.Make("SoftCurrencyStoreProduct", prefab.transform, ui: true);
            product.SCStoreProduct = gold.AddComponent<SoftCurrencyStoreProduct>();
            GameHost.Set(product.SCStoreProduct, "_amountText", Text("Amount", gold.transform));
            GameHost.Set(product.SCStoreProduct, "_softCurrencySpending", GoldSpending(gold, "Pressed"));
            return prefab;
        }

        private static HardCurrencySpendingComponent GemSpending(GameObject view, string buttonName)
        {
            HardCurrencySpendingComponent spending = view.AddComponent<HardCurrencySpendingComponent>();
            Button button = BuyButton(buttonName, view.transform);
            GameHost.Set(spending, "_purchaseButton", button);
            GameHost.Set(spending, "_buttonText", Text("ButtonText", button.transform));
            GameHost.Set(spending, "_enoughHardCurrencyColor", Color.white);
            GameHost.Set(spending, "_notEnoughHardCurrencyColor", Color.red);
            return spending;
        }

        private static SoftCurrencySpendingComponent GoldSpending(GameObject view, string buttonName)
        {
            SoftCurrencySpendingComponent spending = view.AddComponent<SoftCurrencySpendingComponent>();
            Button button = BuyButton(buttonName, view.transform);
            GameHost.Set(spending, "_purchaseButton", button);
            GameHost.Set(spending, "_buttonText", Text("ButtonText", button.transform));
            GameHost.Set(spending, "_enoughSoftCurrencyColor", Color.white);
            GameHost.Set(spending, "_notEnoughSoftCurrencyColor", Color.red);
            return spending;
        }

        /// <summary>A buy button whose listener its spending component adds (OnEnable).</summary>
        private static Button BuyButton(string name, Transform parent)
        {
            GameObject go = GameHost.Make(name, parent, ui: true);
            Button button = go.AddComponent<Button>();
            button.targetGraphic = go.AddComponent<Image>();
            return button;
        }

        /// <summary>Tier frames by tier (0 to 5).</summary>
        private static Sprite[] TierFrames() =>
            Enumerable.Range(0, 6).Select(tier => (Sprite)AssetLoader.BlankArt(typeof(Sprite), "TierFrame" + tier)).ToArray();
    }
}
