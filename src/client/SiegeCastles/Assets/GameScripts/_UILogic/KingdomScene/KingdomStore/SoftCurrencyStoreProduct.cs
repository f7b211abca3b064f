/*
 * Binds one store entry priced in gold to the spending component and grants the item once a
 * purchase succeeds. Initialize fills the amount label and localises the product name. It then
 * hands MakePurchase and PurchaseFailed to the spending component as its callbacks, along with a
 * source id built from product and amount. MakePurchase maps each SoftCurrencyProduct value to one
 * InventoryManager call: an interior, a room block, a tiered weapon or a decoration. Enabled and
 * Show forward to the spending component, so its button is what appears or hides.
 */
using UnityEngine;
using TMPro;
using System;
using UnityUtilities;

namespace SiegeCastles
{
	public class SoftCurrencyStoreProduct : MonoBehaviour
	{
		[SerializeField] private SoftCurrencySpendingComponent _softCurrencySpending;
		[SerializeField] private TextMeshProUGUI _amountText;

        /// <summary>
        /// Set from the product info in Initialize. MakePurchase switches on it, so it has to be
        /// assigned before the success callback fires.
        /// </summary>
        public SoftCurrencyProduct SoftCurrencyProduct;

        private PaymentConfirmationPopup _confirmPopup;
        private int _amount;
        private SoftCurrencyProductInfo _productInfo;
       

        public void Initialize( SoftCurrencyProductInfo productInfo )
        {
			_productInfo = productInfo;
			_amount = productInfo.Amount;
			_confirmPopup = GenericManager<PopupManager>.Instance.PaymentConfirmationPopup;
			// The amount feeds only this label and the source id below. The grants in MakePurchase
			// pass literal 1s.
			_amountText.text = "x" + _amount.ToString();

			var productName = GenericManager<TranslationService>.Instance.Get( productInfo.NameLocalizationKey.ToString() );

			SoftCurrencyProduct = productInfo.Product;
			// The source id joins product and amount, so ArcaneShield with Amount 3 gives
			// "ArcaneShieldx3". The spending component passes it to the popup and to the analytics
			// call for short gold.
			_softCurrencySpending.Initialize( _confirmPopup, GenericManager<PopupManager>.Instance.ErrorMessagePopup, productInfo.SoftCurrencyCost, MakePurchase, PurchaseFailed, SoftCurrencyProduct.ToString() + "x" + _amount.ToString(), productName );
        }
		/// <summary>
		/// Runs as the success callback, not on the button press. Each product value leads to
		/// exactly one inventory call.
		/// </summary>
		public void MakePurchase()
        {
            switch( SoftCurrencyProduct )
            {
                // None is tolerated with a warning and grants nothing. Values with no case instead
                // reach default and throw.
                case SoftCurrencyProduct.None:
					Debug.LogWarning( $"Purchased {SoftCurrencyProduct.None} soft currency product. This does not do anything. Was this intended?" );
					break;

                // Every interior case passes 1, 1; only the RoomInterior value differs.
                case SoftCurrencyProduct.ArcaneShield:
                    GenericManager<InventoryManager>.Instance.AddInterior( 1, 1, RoomInterior.ArcaneShield );
                    break;
				case SoftCurrencyProduct.Footmen:
					GenericManager<InventoryManager>.Instance.AddInterior( 1, 1, RoomInterior.Footmen );
					break;
				case SoftCurrencyProduct.Pikemen:
					GenericManager<InventoryManager>.Instance.AddInterior( 1, 1, RoomInterior.Pikemen );
					break;
				case SoftCurrencyProduct.Archers:
					GenericManager<InventoryManager>.Instance.AddInterior( 1, 1, RoomInterior.Archers );
					break;

				// Room blocks take one leading 1 plus the material. Crystal maps to CrystalT1.
				case SoftCurrencyProduct.WoodT1:
					GenericManager<InventoryManager>.Instance.AddRoomBlock( 1, BlockMaterial.WoodT1 );
					break;
				case SoftCurrencyProduct.WoodT2:
					GenericManager<InventoryManager>.Instance.AddRoomBlock( 1, BlockMaterial.WoodT2 );
					break;
				case SoftCurrencyProduct.StoneT1:
					GenericManager<InventoryManager>.Instance.AddRoomBlock( 1, BlockMaterial.StoneT1 );
					break;
				case SoftCurrencyProduct.StoneT2:
					GenericManager<InventoryManager>.Instance.AddRoomBlock( 1, BlockMaterial.StoneT2 );
					break;
				case SoftCurrencyProduct.IronT1:
					GenericManager<InventoryManager>.Instance.AddRoomBlock( 1, BlockMaterial.IronT1 );
					break;
				case SoftCurrencyProduct.IronT2:
					GenericManager<InventoryManager>.Instance.AddRoomBlock( 1, BlockMaterial.IronT2 );
					break;
				case SoftCurrencyProduct.Crystal:
					GenericManager<InventoryManager>.Instance.AddRoomBlock( 1, BlockMaterial.CrystalT1 );
					break;

				// The weapon tier comes from the case name: T1 products pass 1 and T2 products
				// pass 2 as the second argument. For example, CannonT2 calls AddWeapon(1, 2,
				// Cannon). The trebuchet cases use the Trebutchet member as it is spelled.
				case SoftCurrencyProduct.BallistaT1:
					GenericManager<InventoryManager>.Instance.AddWeapon( 1, 1, TowerTopArmStatus.Ballista );
					break;
				case SoftCurrencyProduct.BallistaT2:
					GenericManager<InventoryManager>.Instance.AddWeapon( 1, 2, TowerTopArmStatus.Ballista );
					break;
				case SoftCurrencyProduct.CatapultT1:
					GenericManager<InventoryManager>.Instance.AddWeapon( 1, 1, TowerTopArmStatus.Catapult );
					break;
				case SoftCurrencyProduct.CatapultT2:
					GenericManager<InventoryManager>.Instance.AddWeapon( 1, 2, TowerTopArmStatus.Catapult );
					break;
				case SoftCurrencyProduct.TrebuchetT1:
					GenericManager<InventoryManager>.Instance.AddWeapon( 1, 1, TowerTopArmStatus.Trebutchet );
					break;
				case SoftCurrencyProduct.TrebuchetT2:
					GenericManager<InventoryManager>.Instance.AddWeapon( 1, 2, TowerTopArmStatus.Trebutchet );
					break;
				case SoftCurrencyProduct.CannonT1:
					GenericManager<InventoryManager>.Instance.AddWeapon( 1, 1, TowerTopArmStatus.Cannon );
					break;
				case SoftCurrencyProduct.CannonT2:
					GenericManager<InventoryManager>.Instance.AddWeapon( 1, 2, TowerTopArmStatus.Cannon );
					break;

				// Each decoration case passes 1, 1 and the Decoration member with the matching
				// name.
				case SoftCurrencyProduct.DecorationBanner1:
					GenericManager<InventoryManager>.Instance.AddDecoration( 1, 1, Decoration.Banner1 );
					break;
				case SoftCurrencyProduct.DecorationBanner2:
					GenericManager<InventoryManager>.Instance.AddDecoration( 1, 1, Decoration.Banner2 );
					break;
				case SoftCurrencyProduct.DecorationBanner3:
					GenericManager<InventoryManager>.Instance.AddDecoration( 1, 1, Decoration.Banner3 );
					break;
				case SoftCurrencyProduct.DecorationBanner4:
					GenericManager<InventoryManager>.Instance.AddDecoration( 1, 1, Decoration.Banner4 );
					break;

				case SoftCurrencyProduct.DecorationStatue1:
					GenericManager<InventoryManager>.Instance.AddDecoration( 1, 1, Decoration.Statue1 );
					break;
				case SoftCurrencyProduct.DecorationStatue2:
					GenericManager<InventoryManager>.Instance.AddDecoration( 1, 1, Decoration.Statue2 );
					break;

				case SoftCurrencyProduct.DecorationVines1:
					GenericManager<InventoryManager>.Instance.AddDecoration( 1, 1, Decoration.Vines1 );
					break;
				case SoftCurrencyProduct.DecorationVines2:
					GenericManager<InventoryManager>.Instance.AddDecoration( 1, 1, Decoration.Vines2 );
					break;

				case SoftCurrencyProduct.DecorationWindow1:
					GenericManager<InventoryManager>.Instance.AddDecoration( 1, 1, Decoration.Window1 );
					break;
				case SoftCurrencyProduct.DecorationWindow2:
					GenericManager<InventoryManager>.Instance.AddDecoration( 1, 1, Decoration.Window2 );
					break;
				case SoftCurrencyProduct.DecorationWindow3:
					GenericManager<InventoryManager>.Instance.AddDecoration( 1, 1, Decoration.Window3 );
					break;
				case SoftCurrencyProduct.DecorationWindow4:
					GenericManager<InventoryManager>.Instance.AddDecoration( 1, 1, Decoration.Window4 );
					break;
				case SoftCurrencyProduct.DecorationWindow5:
					GenericManager<InventoryManager>.Instance.AddDecoration( 1, 1, Decoration.Window5 );
					break;
				case SoftCurrencyProduct.DecorationWindow6:
					GenericManager<InventoryManager>.Instance.AddDecoration( 1, 1, Decoration.Window6 );
					break;
				case SoftCurrencyProduct.DecorationWindow7:
					GenericManager<InventoryManager>.Instance.AddDecoration( 1, 1, Decoration.Window7 );
					break;
				case SoftCurrencyProduct.DecorationWindow8:
					GenericManager<InventoryManager>.Instance.AddDecoration( 1, 1, Decoration.Window8 );
					break;
				case SoftCurrencyProduct.DecorationWindow9:
					GenericManager<InventoryManager>.Instance.AddDecoration( 1, 1, Decoration.Window9 );
					break;
				case SoftCurrencyProduct.DecorationWindow10:
					GenericManager<InventoryManager>.Instance.AddDecoration( 1, 1, Decoration.Window10 );
					break;
				case SoftCurrencyProduct.DecorationWindow11:
					GenericManager<InventoryManager>.Instance.AddDecoration( 1, 1, Decoration.Window11 );
					break;

				case SoftCurrencyProduct.DecorationHalloweenPumpkins1:
					GenericManager<InventoryManager>.Instance.AddDecoration( 1, 1, Decoration.HalloweenPumpkins1 );
					break;
				case SoftCurrencyProduct.DecorationHalloweenPumpkins2:
					GenericManager<InventoryManager>.Instance.AddDecoration( 1, 1, Decoration.HalloweenPumpkins2 );
					break;
				case SoftCurrencyProduct.DecorationHalloweenSpiderweb1:
					GenericManager<InventoryManager>.Instance.AddDecoration( 1, 1, Decoration.HalloweenSpiderweb1 );
					break;

				// The wreath product maps to ChristmasWreath1, a member whose name carries a
				// suffix the product name lacks.
				case SoftCurrencyProduct.DecorationChristmasWreath:
					GenericManager<InventoryManager>.Instance.AddDecoration( 1, 1, Decoration.ChristmasWreath1 );
					break;
				case SoftCurrencyProduct.DecorationChristmasBanner2:
					GenericManager<InventoryManager>.Instance.AddDecoration( 1, 1, Decoration.ChristmasBanner2 );
					break;
				// Any SoftCurrencyProduct value without a case lands here. A new product therefore
				// needs a case above, or its success callback throws.
				default:
                    throw new Exception( $"No handling implemented for soft currency product with {SoftCurrencyProduct}" );
			}
        }

		/// <summary>
		/// Passed as the fail callback; its body takes no action for any reason it receives.
		/// </summary>
		public void PurchaseFailed( CurrencyPurchaseFailReason reason )
		{

		}

		/// <summary>
		/// Toggles this behaviour and the spending component together, so the price colour refresh
		/// pauses along with it.
		/// </summary>
		public void Enabled(bool value)
		{
			enabled = value;
			_softCurrencySpending.Enabled( value );
		}

		/// <summary>
		/// Shows or hides only the spending component's button; the amount label is left as it is.
		/// </summary>
		public void Show(bool value)
		{
			_softCurrencySpending.Show( value );
		}
	}
}
