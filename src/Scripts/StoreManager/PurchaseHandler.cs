/*
 * A ScriptableObject asset holding the store catalogues set in the inspector: soft currency offers
 * and products, hard currency products, chest store and offer products, and static store products.
 * Store products live in the save data's StoreData.StoreProducts list. InitializeProducts merges
 * static and feature-supplied products into that list, replacing entries by id, then builds the
 * map from store-specific id to product id. The id lookups below run a lighter lazy merge of the
 * static products alone if that has not happened yet, and all of them share the _isInitialized
 * flag. InitializeChestStoreProducts builds server-priced chest entries that
 * GetChestStoreProductInfo uses ahead of the inspector defaults, and
 * OnSoftCurrencyProductPurchased grants the inventory item for a bought soft-currency product.
 */
namespace SiegeCastles
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using UnityEngine;
    using UnityEngine.Serialization;
    using UnityUtilities;

    [CreateAssetMenu(fileName = "PurchaseHandler", menuName = "IAP/PurchaseHandler")]
    public class PurchaseHandler : ScriptableObject
    {
        /// <summary>
        /// Keeps values that were serialized under the old field name; the default of 720 minutes
        /// is 12 hours.
        /// </summary>
        [FormerlySerializedAs("SoftCurrencyOfferDurationInMinutes")]
        [SerializeField] private int SoftCurrencyOfferDurationInMinutesField = 720;

        [SerializeField] private List<SoftCurrencyProductMapping> SoftCurrencyOffers = default;
        [SerializeField] private List<SoftCurrencyProductInfo> SoftCurrencyProducts = default;
        [SerializeField] private List<HardCurrencyProductInfo> HardCurrencyProducts = default;
        [SerializeField] private List<StoreProduct> StaticStoreProducts = new List<StoreProduct>();
        public List<ChestProductInfo> ChestStoreProducts = default;
        public List<ChestProductInfo> ChestOfferProducts = default;

        private ChestPurchasesWrapper _chestPurchasesData = null;


        /// <summary>
        /// Not serialized, so the flag is not written into the asset along with the catalogue data.
        /// </summary>
        [NonSerialized] private bool _isInitialized = false;

        /// <summary>
        /// The public setter lets other code reset the flag, or set it to true, which makes the
        /// lazy getters skip their static-product merge.
        /// </summary>
        public bool IsInitialized
        {
            get => _isInitialized;
            set => _isInitialized = value;
        }

        

        /// <summary>
        /// Filled only by InitializeProducts, so it stays empty if only the lazy merges have run.
        /// </summary>
        private Dictionary<string, string> _storeSpecificIdToStoreProductId = new Dictionary<string, string>();

        /// <summary>
        /// The argument is used as a store-specific id key; the dictionary indexer throws
        /// KeyNotFoundException for an unknown id or before InitializeProducts has run.
        /// </summary>
        public string GetProductIdByStoreSpecificId(string storeType)
        {
            return _storeSpecificIdToStoreProductId[storeType];
        }

        /// <summary>
        /// Resolved through SaveLoadManager on every access, so every merge works on whichever save
        /// data is current at that moment.
        /// </summary>
        public StoreData StoreData => SaveLoadManager.Instance.CurrentStoreData;

        public IReadOnlyList<SoftCurrencyProductMapping> SoftCurrencyOfferProducts => SoftCurrencyOffers;

        public int SoftCurrencyOfferDurationInMinutes => SoftCurrencyOfferDurationInMinutesField;

        /// <summary>
        /// Select a random soft currency offer.
        /// </summary>
        public SoftCurrencyProductMapping GetRandomSoftCurrencyOfferProduct()
        {
            // The int overload of Random.Range excludes the maximum, giving 0..Count-1; an empty
            // list gives Range(0, 0) = 0, and the indexer then throws.
            var rnd = UnityEngine.Random.Range(0, SoftCurrencyOffers.Count);
            return SoftCurrencyOffers[rnd];
        }

        /// <summary>
        /// Select a soft currency offer that corresponds to given currency product.
        /// </summary>
        /// <param name="softCurrencyProduct">softCurrencyProduct</param>
        public SoftCurrencyProductMapping GetSoftCurrencyOfferProduct(SoftCurrencyProduct softCurrencyProduct)
        {
            // First throws InvalidOperationException when no mapping matches, and returns the
            // earliest entry when there are duplicates.
            var mapping = SoftCurrencyOffers.First(p => p.Product == softCurrencyProduct);
            return mapping;
        }

        /// <summary>
        /// Like the offer lookup, this lookup and the hard-currency one below throw when the
        /// product has no entry, and the first matching entry wins.
        /// </summary>
        public SoftCurrencyProductInfo GetSCPurchasableProductInfo(SoftCurrencyProduct softCurrencyProduct)
        {
            var productInfo = SoftCurrencyProducts.First(p => p.Product == softCurrencyProduct);
            return productInfo;
        }

        public HardCurrencyProductInfo GetHCPurchasableProductInfo(HCPurchasableProduct hardCurrencyProduct)
        {
            var productInfo = HardCurrencyProducts.First(p => p.Product == hardCurrencyProduct );
            return productInfo;
        }

        public ChestProductInfo GetChestStoreProductInfo(ChestProduct chestProduct)
        {

            // The server-priced entry is tried first; it is null when InitializeChestStoreProducts
            // has not filled the lookup or the server omitted this chest. The inspector default is
            // then used, and First throws if that is missing as well.
            ChestProductInfo ContainedDefaultValues = _chestLookup.Find(o => o.Product == chestProduct);
            if ( ContainedDefaultValues == null )
            {
                ContainedDefaultValues = ChestStoreProducts.First(p => p.Product == chestProduct);
            }
            return ContainedDefaultValues;
        }

        public ChestProductInfo GetChestOfferProductInfo(int index)
        {
            // Out-of-range indexes snap to the ends, e.g. with Count 3 index 5 becomes 2 and -1
            // becomes 0; an empty list clamps to -1, so the indexer still throws.
            index = Mathf.Clamp( index, 0, ChestOfferProducts.Count - 1);
            return ChestOfferProducts[index];
        }

        public int GetRandomChestOfferProductIndex()
        {
            // Returns 0..Count-1, which matches what GetChestOfferProductInfo accepts.
            return UnityEngine.Random.Range(0, ChestOfferProducts.Count);
        }

        /// <summary>
        /// Starts empty and is replaced only when chest title data is present.
        /// </summary>
        private List<ChestProductInfo> _chestLookup = new List<ChestProductInfo>();
        
        public const string StoreSource = "Store";

        public StoreProduct GetStoreProductByIdOrDefault(string id)
        {
            // The lazy path merges only the static products, not feature products, and does not
            // build the store-specific id map.
            if (!_isInitialized)
            {
                AddAndOverwrite(StoreData.StoreProducts, StaticStoreProducts);

                _isInitialized = true;
            }

            // Returns null when no product has this id.
            return StoreData.StoreProducts.FirstOrDefault(sp => sp.GetId() == id);
        }

        public StoreProduct GetStoreProductByStoreIdOrDefault(string storeId)
        {
            if (!_isInitialized)
            {
                AddAndOverwrite(StoreData.StoreProducts, StaticStoreProducts);

                _isInitialized = true;
            }

            // The current store type is Google in every case.
            StoreType storeType = GetCurrentStoreType();

            // A product matches when any one of its store-specific entries has both the current
            // store type and the given id.
            return StoreData.StoreProducts.FirstOrDefault(
                sp => sp.StoreSpecificData.Any(data => data.StoreType == storeType && data.StoreSpecificId == storeId));
        }

        /// <summary>
        /// Each handled product grants one unit through InventoryManager; for weapons the second
        /// argument follows the T1/T2 suffix as 1 or 2. None only logs a warning, and any value
        /// without a case throws.
        /// </summary>
        public void OnSoftCurrencyProductPurchased(SoftCurrencyProduct softCurrencyProduct)
        {
            switch (softCurrencyProduct)
            {
                case SoftCurrencyProduct.None:
                    Debug.LogWarning($"Purchased {SoftCurrencyProduct.None} soft currency product. This does not do anything. Was this intended?");
                    break;
                #region Decoration
                case SoftCurrencyProduct.ArcaneShield:
                    InventoryManager.Instance.AddInterior(1, 1, RoomInterior.ArcaneShield);
                    break;
                case SoftCurrencyProduct.Footmen:
                    InventoryManager.Instance.AddInterior(1, 1, RoomInterior.Footmen);
                    break;
                case SoftCurrencyProduct.Pikemen:
                    InventoryManager.Instance.AddInterior(1, 1, RoomInterior.Pikemen);
                    break;
                case SoftCurrencyProduct.Archers:
                    InventoryManager.Instance.AddInterior(1, 1, RoomInterior.Archers);
                    break;
                #endregion
                #region Block
                case SoftCurrencyProduct.WoodT1:
                    InventoryManager.Instance.AddRoomBlock(1, BlockMaterial.WoodT1);
                    break;
                case SoftCurrencyProduct.WoodT2:
                    InventoryManager.Instance.AddRoomBlock(1, BlockMaterial.WoodT2);
                    break;
                case SoftCurrencyProduct.StoneT1:
                    InventoryManager.Instance.AddRoomBlock(1, BlockMaterial.StoneT1);
                    break;
                case SoftCurrencyProduct.StoneT2:
                    InventoryManager.Instance.AddRoomBlock(1, BlockMaterial.StoneT2);
                    break;
                case SoftCurrencyProduct.IronT1:
                    InventoryManager.Instance.AddRoomBlock(1, BlockMaterial.IronT1);
                    break;
                case SoftCurrencyProduct.IronT2:
                    InventoryManager.Instance.AddRoomBlock(1, BlockMaterial.IronT2);
                    break;
                // Crystal has no tier suffix here and grants the CrystalT1 block material.
                case SoftCurrencyProduct.Crystal:
                    InventoryManager.Instance.AddRoomBlock(1, BlockMaterial.CrystalT1);
                    break;
                #endregion
                #region Weapon
                case SoftCurrencyProduct.BallistaT1:
                    InventoryManager.Instance.AddWeapon(1, 1, TowerTopArmStatus.Ballista);
                    break;
                case SoftCurrencyProduct.BallistaT2:
                    InventoryManager.Instance.AddWeapon(1, 2, TowerTopArmStatus.Ballista);
                    break;
                case SoftCurrencyProduct.CatapultT1:
                    InventoryManager.Instance.AddWeapon(1, 1, TowerTopArmStatus.Catapult);
                    break;
                case SoftCurrencyProduct.CatapultT2:
                    InventoryManager.Instance.AddWeapon(1, 2, TowerTopArmStatus.Catapult);
                    break;
                case SoftCurrencyProduct.TrebuchetT1:
                    InventoryManager.Instance.AddWeapon(1, 1, TowerTopArmStatus.Trebutchet);
                    break;
                case SoftCurrencyProduct.TrebuchetT2:
                    InventoryManager.Instance.AddWeapon(1, 2, TowerTopArmStatus.Trebutchet);
                    break;
                case SoftCurrencyProduct.CannonT1:
                    InventoryManager.Instance.AddWeapon(1, 1, TowerTopArmStatus.Cannon);
                    break; 
                case SoftCurrencyProduct.CannonT2:
                    InventoryManager.Instance.AddWeapon(1, 2, TowerTopArmStatus.Cannon);
                    break;
                #endregion
                #region Deco
                case SoftCurrencyProduct.DecorationBanner1:
                    InventoryManager.Instance.AddDecoration(1, 1, Decoration.Banner1);
                    break;
                case SoftCurrencyProduct.DecorationBanner2:
                    InventoryManager.Instance.AddDecoration(1, 1, Decoration.Banner2);
                    break;
                case SoftCurrencyProduct.DecorationBanner3:
                    InventoryManager.Instance.AddDecoration(1, 1, Decoration.Banner3);
                    break;
                case SoftCurrencyProduct.DecorationBanner4:
                    InventoryManager.Instance.AddDecoration(1, 1, Decoration.Banner4);
                    break;
                case SoftCurrencyProduct.DecorationStatue1:
                    InventoryManager.Instance.AddDecoration(1, 1, Decoration.Statue1);
                    break;
                case SoftCurrencyProduct.DecorationStatue2:
                    InventoryManager.Instance.AddDecoration(1, 1, Decoration.Statue2);
                    break;
                case SoftCurrencyProduct.DecorationVines1:
                    InventoryManager.Instance.AddDecoration(1, 1, Decoration.Vines1);
                    break;
                case SoftCurrencyProduct.DecorationVines2:
                    InventoryManager.Instance.AddDecoration(1, 1, Decoration.Vines2);
                    break;
                case SoftCurrencyProduct.DecorationWindow1:
                    InventoryManager.Instance.AddDecoration(1, 1, Decoration.Window1);
                    break;
                case SoftCurrencyProduct.DecorationWindow2:
                    InventoryManager.Instance.AddDecoration(1, 1, Decoration.Window2);
                    break;
                case SoftCurrencyProduct.DecorationWindow3:
                    InventoryManager.Instance.AddDecoration(1, 1, Decoration.Window3);
                    break;
                case SoftCurrencyProduct.DecorationWindow4:
                    InventoryManager.Instance.AddDecoration(1, 1, Decoration.Window4);
                    break;
                case SoftCurrencyProduct.DecorationWindow5:
                    InventoryManager.Instance.AddDecoration(1, 1, Decoration.Window5);
                    break;
                case SoftCurrencyProduct.DecorationWindow6:
                    InventoryManager.Instance.AddDecoration(1, 1, Decoration.Window6);
                    break;
                case SoftCurrencyProduct.DecorationWindow7:
                    InventoryManager.Instance.AddDecoration(1, 1, Decoration.Window7);
                    break;
                case SoftCurrencyProduct.DecorationWindow8:
                    InventoryManager.Instance.AddDecoration(1, 1, Decoration.Window8);
                    break;
                case SoftCurrencyProduct.DecorationWindow9:
                    InventoryManager.Instance.AddDecoration(1, 1, Decoration.Window9);
                    break;
                case SoftCurrencyProduct.DecorationWindow10:
                    InventoryManager.Instance.AddDecoration(1, 1, Decoration.Window10);
                    break;
                case SoftCurrencyProduct.DecorationWindow11:
                    InventoryManager.Instance.AddDecoration(1, 1, Decoration.Window11);
                    break;
                case SoftCurrencyProduct.DecorationHalloweenPumpkins1:
                    InventoryManager.Instance.AddDecoration(1, 1, Decoration.HalloweenPumpkins1);
                    break;
                case SoftCurrencyProduct.DecorationHalloweenPumpkins2:
                    InventoryManager.Instance.AddDecoration(1, 1, Decoration.HalloweenPumpkins2);
                    break;
                case SoftCurrencyProduct.DecorationHalloweenSpiderweb1:
                    InventoryManager.Instance.AddDecoration(1, 1, Decoration.HalloweenSpiderweb1);
                    break;
                case SoftCurrencyProduct.DecorationChristmasWreath:
                    InventoryManager.Instance.AddDecoration(1, 1, Decoration.ChristmasWreath1);
                    break;
                case SoftCurrencyProduct.DecorationChristmasBanner2:
                    InventoryManager.Instance.AddDecoration(1, 1, Decoration.ChristmasBanner2);
                    break;
                #endregion
                default:
                    // A new SoftCurrencyProduct value needs its own case here, or buying it
                    // throws.
                    throw new Exception($"No handling implemented for soft currency product with {softCurrencyProduct}");
            }
        }

        /// <summary>
        /// Null entries are skipped. Each product removes every entry with the same id and is then
        /// added at the end, e.g. [A, B] merged with [A'] gives [B, A']. When the incoming sequence
        /// has duplicate ids, the later entry wins.
        /// </summary>
        private void AddAndOverwrite(List<StoreProduct> storeProducts, IEnumerable<StoreProduct> dynamicProducts)
        {
            foreach (StoreProduct product in dynamicProducts)
            {
                if (product != null)
                {
                    storeProducts.RemoveAll(o => o.GetId() == product.GetId());
                    storeProducts.Add(product);
                }
            }
        }

        public void InitializeProducts()
        {
            // This is the save data's own list, so the merges below change StoreData in place.
            List<StoreProduct> storeProdusts = StoreData.StoreProducts;

            AddAndOverwrite(storeProdusts, StaticStoreProducts);
            // The Select is lazy and runs during the merge. Feature products are merged after the
            // static ones, so a feature product replaces a static product that has the same id.
            var dynamicStoreProducts = FeatureManager.Instance.GetStoreProductFeatures().Select(f => f.Product);
            AddAndOverwrite(storeProdusts, dynamicStoreProducts);

            // Products with a null or empty id for the current store are left out of the map; when
            // two products share a store-specific id, the later one wins.
            for (int i = 0; i < storeProdusts.Count; i++)
            {
                StoreProduct product = storeProdusts[i];
                string storeSpecificId = product.GetStoreSpecificId(GetCurrentStoreType());
                if (!string.IsNullOrEmpty(storeSpecificId))
                {
                    _storeSpecificIdToStoreProductId[storeSpecificId] = product.GetId();
                }
            }

            // Setting the flag stops the lazy getters from re-merging the static products over
            // this fuller result.
            _isInitialized = true;
        }

        public void InitializeChestStoreProducts()
        {
            var projectKey = "Chest.Purchases";

            // Null is passed as the fallback value; when the result is null, _chestLookup keeps
            // whatever it held before.
            _chestPurchasesData = PlayFabManager.Instance.GetTitleDataValueOrDefault(projectKey, (ChestPurchasesWrapper)null);

            if (_chestPurchasesData != null)
            {
                // Rebuilt from scratch on each call. Server entries with no inspector default are
                // dropped, and each new entry takes only Cost from the server and the rest from
                // the default.
                _chestLookup = new List<ChestProductInfo>();
                foreach (ChestPurchase serverdata in _chestPurchasesData.Purchases)
                {
                    ChestProductInfo defaultData = ChestStoreProducts.FirstOrDefault(p => p.Product == serverdata.Product);
                    if (defaultData != null)
                    {
                        _chestLookup.Add(new ChestProductInfo() { Product = defaultData.Product, Cost = serverdata.Cost, LootTable = defaultData.LootTable, Label = defaultData.Label });
                    }
                }
            }
        }

        public StoreType GetCurrentStoreType()
        {
            // Every store-specific lookup in this class goes through this value.
            return StoreType.Google;
        }

        public string GetIAPProductId(IAPProduct iapProduct)
        {
            // The same lazy merge of static products as in the id lookups above.
            if (!_isInitialized)
            {
                AddAndOverwrite(StoreData.StoreProducts, StaticStoreProducts);

                _isInitialized = true;
            }

            try
            {
                // Matches on the enum's name, so a StoreProduct id must equal that name exactly;
                // First throws when none does.
                var storeSpecificId = StoreData.StoreProducts.First(sp => sp.GetId() == iapProduct.ToString())
                    .GetStoreSpecificId(GetCurrentStoreType());

                return storeSpecificId;
            }
            catch (Exception e)
            {
                Debug.LogError($"No store product {iapProduct} defined in StoreData. Original exception: {e.Message}");
                throw;
            }
        }
    }
}
