/*
 * Central lookup asset for item data and sprites, reached through the static Reference on the
 * state manager's configuration preset. Weapon, interior and troop data sit in per-kind arrays
 * indexed by tier minus one, so tier 1 is element 0. Room blocks go through a dictionary built on
 * first use from RoomBlockValues, while decorations and resources are found by linear scan.
 * GetItemSprite and GetPowerScoreCost switch on an item's inventory type, cast or unpack it, and
 * call the per-kind helpers, with a flag choosing the normal or grey sprite set.
 */
using System.Collections.Generic;
using SiegeCastles;
using UnityEngine;
using UnityUtilities;

namespace SiegeCastles
{
	[CreateAssetMenu]
	public class ItemDataStore : ScriptableObject
	{
		/// <summary>
		/// Unity does not serialize dictionaries, so this starts null and is filled by
		/// InitializeRoomBlockItemDataLookUp; once non-null it is never rebuilt.
		/// </summary>
		public Dictionary<BlockMaterial, RoomBlockItemData> RoomBlockItemDataLookUp;
		/// <summary>
		/// The four weapon arrays are private and read only through WeaponData.
		/// </summary>
		[SerializeField] private WeaponItemData[] CatapultItemData;
		[SerializeField] private WeaponItemData[] BallistaItemData;
		[SerializeField] private WeaponItemData[] TrebuchetItemData;
		[SerializeField] private WeaponItemData[] CannonItemData;
		public InteriorItemData[] ArcaneShieldItemData;
		public InteriorItemData[] BlackHoleItemData;
		public InteriorItemData[] FootmenItemData;
		public InteriorItemData[] PikemenItemData;
		public InteriorItemData[] ArchersItemData;
		public InteriorItemData[] NoClipItemData;
		public InteriorItemData[] StarCallerItemData;
		public DecorationItemData[] DecorationItemData;
		public ArcaneElementItemData[] ArcaneElementItemData;
		public FireElementItemData[] FireElementItemData;
		public ElectricElementItemData[] ElectricElementItemData;
		public BaseTroopData[] FootmanData;
		public BaseTroopData[] PikemanData;
		public BaseTroopData[] ArcherData;

		/// <summary>
		/// Sprite sets are looked up by item type, then by tier index; the Grey sets hold the
		/// greyed-out variants.
		/// </summary>
		public InteriorSpriteSet InteriorSprites;
		public InteriorSpriteSet InteriorSpritesGrey;
		public WeaponSpriteSet WeaponSprites;
		public WeaponSpriteSet WeaponSpritesGrey;
		public List<ResourceData> ResourceSprites;
		public SpriteList GlowSprites;

		public Material SpriteDefaultMaterial;
		public Material SpriteOutlineInnerMaterial;
		public Material SpriteOutlineOuterMaterial;

		/// <summary>
		/// Not cached: each access goes through the state manager singleton to its configuration
		/// preset.
		/// </summary>
		public static ItemDataStore Reference
		{
			get { return GenericManager<StateManager>.Instance.ConfigurationPreset.ItemDataStore; }
		}
		/// <summary>
		/// Initial length is the number of BlockMaterial names; each entry's Material becomes its
		/// dictionary key.
		/// </summary>
		public RoomBlockItemData[] RoomBlockValues = new RoomBlockItemData[System.Enum.GetNames(typeof(BlockMaterial)).Length];
		
		/// <summary>
		/// Runs its body only once. Two entries with the same Material make Dictionary.Add throw
		/// ArgumentException.
		/// </summary>
		private void InitializeRoomBlockItemDataLookUp()
		{
			if ( RoomBlockItemDataLookUp != null )
				return;

			RoomBlockItemDataLookUp = new Dictionary<BlockMaterial, RoomBlockItemData>();
			foreach ( RoomBlockItemData item in RoomBlockValues )
			{
				RoomBlockItemDataLookUp.Add(item.Material, item);
			}
		}
		
		/// <summary>
		/// Tier is 1-based: weaponTier 1 reads element 0, so tier 0 or a tier beyond the array
		/// length throws IndexOutOfRangeException. Unlisted weapon kinds return null.
		/// </summary>
		public WeaponItemData WeaponData(TowerTopArmStatus weapon, int weaponTier)
		{
			switch(weapon)
			{
				case TowerTopArmStatus.Catapult:
					return CatapultItemData[weaponTier-1];
				case TowerTopArmStatus.Ballista:
					return BallistaItemData[weaponTier-1];
				case TowerTopArmStatus.Trebutchet:
					return TrebuchetItemData[weaponTier-1];
				case TowerTopArmStatus.Cannon:
					return CannonItemData[weaponTier-1];
				default:
					return null;
			}
		}

		/// <summary>
		/// A material with no entry logs an error and returns null.
		/// </summary>
		public RoomBlockItemData RoomBlockData(BlockMaterial material)
		{
			InitializeRoomBlockItemDataLookUp();
			if ( RoomBlockItemDataLookUp.ContainsKey(material) )
				return RoomBlockItemDataLookUp[material];
				
			Debug.LogError("Missing key in RoomBlockItemDataLookUp");
			return null;
		}

		/// <summary>
		/// Same 1-based indexing as WeaponData, for example Pikemen tier 3 reads
		/// PikemenItemData[2]. The element arrays return their own data types through the
		/// InteriorItemData return type, so those types derive from it.
		/// </summary>
		public InteriorItemData InteriorData(RoomInterior interior, int interiorTier)
		{
			switch(interior)
			{
				case RoomInterior.ArcaneShield:
					return ArcaneShieldItemData[interiorTier-1];
				case RoomInterior.BlackHole:
					return BlackHoleItemData[interiorTier-1];
				case RoomInterior.Footmen:
					return FootmenItemData[interiorTier-1];
				case RoomInterior.NoClip:
					return NoClipItemData[interiorTier-1];
				case RoomInterior.StarCaller:
					return StarCallerItemData[interiorTier-1];
				case RoomInterior.Pikemen:
					return PikemenItemData[interiorTier-1];
				case RoomInterior.ArcaneElement:
					return ArcaneElementItemData[interiorTier-1];
				case RoomInterior.FireElement:
					return FireElementItemData[interiorTier-1];
				case RoomInterior.ElectricElement:
					return ElectricElementItemData[interiorTier-1];
				case RoomInterior.Archers:
					return ArchersItemData[interiorTier-1];
				default:
					return null;
			}
		}
		
		/// <summary>
		/// Returns the first entry that matches both decoration and tier, or null. Tier is compared
		/// with the stored Tier value rather than used as an index, so no offset applies.
		/// </summary>
		public DecorationItemData DecorationData(Decoration decoration, int tier)
		{
			foreach ( DecorationItemData data in DecorationItemData )
			{
				if ( data.Decoration == decoration && data.Tier == tier )
				{
					return data;
				}
			}
			return null;
		}

		/// <summary>
		/// Store items carry their kind as an enum read through GetItemEnum; room blocks have no
		/// tier. Settings items and unknown types log an error and return null.
		/// </summary>
		public Sprite GetItemSprite(StoreItem storeItem, bool greyVersion = false)
		{
			switch (storeItem.InventoryItemType)
			{
				case InventoryItemType.DecorationItem:
					return DecorationSprite(storeItem.GetItemEnum<Decoration>(), storeItem.Tier, greyVersion);
				case InventoryItemType.InteriorItem:
					return InteriorSprite(storeItem.GetItemEnum<RoomInterior>(), storeItem.Tier, greyVersion);
				case InventoryItemType.WeaponItem:
					return WeaponSprite(storeItem.GetItemEnum<TowerTopArmStatus>(), storeItem.Tier, greyVersion);
				case InventoryItemType.RoomBlockItem:
					return RoomBlockSprite(storeItem.GetItemEnum<BlockMaterial>(), greyVersion);
				case InventoryItemType.SettingsItem:
					Debug.LogError("You are trying to get sprite of settings item");
					return null;
				default:
					Debug.LogError("Item sprite default");
					return null;
			}
		}
		
		/// <summary>
		/// Owned inventory items are cast directly to the subclass for their ItemType. A mismatched
		/// subclass throws InvalidCastException instead of returning null.
		/// </summary>
		public Sprite GetItemSprite(InventoryItem inventoryItem, bool greyVersion = false)
		{
			switch (inventoryItem.ItemType)
			{
				case InventoryItemType.RoomBlockItem:
					RoomBlockInventoryItem roomBlockInventoryItem = (RoomBlockInventoryItem) inventoryItem;
					return RoomBlockSprite(roomBlockInventoryItem.Material, greyVersion);
				case InventoryItemType.InteriorItem:
					InteriorInventoryItem interiorInventoryItem = (InteriorInventoryItem) inventoryItem;
					return InteriorSprite(interiorInventoryItem.Interior, interiorInventoryItem.Tier, greyVersion);
				case InventoryItemType.WeaponItem:
					WeaponInventoryItem weaponInventoryItem = (WeaponInventoryItem) inventoryItem;
					return WeaponSprite(weaponInventoryItem.WeaponType, weaponInventoryItem.Tier, greyVersion);
				case InventoryItemType.DecorationItem:
					DecorationInventoryItem decorationInventoryItem = (DecorationInventoryItem) inventoryItem;
					return DecorationSprite(decorationInventoryItem.Decoration, decorationInventoryItem.Tier, greyVersion);
				default:
					Debug.LogError("Item sprite default");
					return null;
			}
		}

		/// <summary>
		/// Each branch dereferences its lookup result, so a missing room block or decoration, or an
		/// unlisted weapon or interior kind (all of which return null), throws
		/// NullReferenceException here. Weapons compute their score from their upgrades through
		/// GetPowerScore; the other kinds use a flat PowerScoreCost.
		/// </summary>
		public int GetPowerScoreCost(InventoryItem inventoryItem)
		{
			switch (inventoryItem.ItemType)
			{
				case InventoryItemType.RoomBlockItem:
					RoomBlockInventoryItem roomBlockInventoryItem = (RoomBlockInventoryItem) inventoryItem;
					return RoomBlockData(roomBlockInventoryItem.Material).PowerScoreCost;
				case InventoryItemType.InteriorItem:
					InteriorInventoryItem interiorInventoryItem = (InteriorInventoryItem) inventoryItem;
					return InteriorData(interiorInventoryItem.Interior, interiorInventoryItem.Tier).PowerScoreCost;
				case InventoryItemType.WeaponItem:
					WeaponInventoryItem weaponInventoryItem = (WeaponInventoryItem) inventoryItem;
					return WeaponData(weaponInventoryItem.WeaponType, weaponInventoryItem.Tier).GetPowerScore(weaponInventoryItem.Upgrades);
				case InventoryItemType.DecorationItem:
					DecorationInventoryItem decorationInventoryItem = (DecorationInventoryItem) inventoryItem;
					return DecorationData(decorationInventoryItem.Decoration, decorationInventoryItem.Tier).PowerScoreCost;
				default:
					Debug.LogError("Item sprite default");
					return 0;
			}	
		}
		
		/// <summary>
		/// Only Footmen, Pikemen and Archers have troop data, indexed with 1-based tiers like
		/// InteriorData; other interiors return null.
		/// </summary>
		public BaseTroopData TrooperData(RoomInterior interiorType, int tier)
		{
			switch(interiorType)
			{
				case RoomInterior.Footmen:
					return FootmanData[tier-1];
				case RoomInterior.Pikemen:
					return PikemanData[tier-1];
				case RoomInterior.Archers:
					return ArcherData[tier - 1];
				default:
					return null;
			}
		}

		/// <summary>
		/// A material with no entry logs an error and returns null; otherwise greyVersion selects
		/// InventoryGraphicGrey over InventoryGraphic.
		/// </summary>
		public Sprite RoomBlockSprite(BlockMaterial material, bool greyVersion = false)
		{
			InitializeRoomBlockItemDataLookUp();
			if ( RoomBlockItemDataLookUp.ContainsKey(material) )
			{
				if (greyVersion)
				{
					return RoomBlockItemDataLookUp[material].InventoryGraphicGrey;
				}

				return RoomBlockItemDataLookUp[material].InventoryGraphic;
			}
				
			Debug.LogError("Missing key in RoomBlockItemDataLookUp");
			return null;
		}
	
		/// <summary>
		/// Unlike InteriorData, tier is passed to GetByIndex unchanged, without subtracting one.
		/// </summary>
		public Sprite InteriorSprite(RoomInterior interior, int tier, bool greyVersion = false)
		{
			if (greyVersion)
			{
				return InteriorSpritesGrey.GetByType(interior).GetByIndex(tier);
			}

			return InteriorSprites.GetByType(interior).GetByIndex(tier);
		}

		/// <summary>
		/// As with interiors, tier goes to GetByIndex unchanged.
		/// </summary>
		public Sprite WeaponSprite(TowerTopArmStatus weapon, int tier, bool greyVersion = false)
		{
			if (greyVersion)
			{
				return WeaponSpritesGrey.GetByType(weapon).GetByIndex(tier);
			}
			
			return WeaponSprites.GetByType(weapon).GetByIndex(tier);
		}
		
		/// <summary>
		/// greyVersion is not read; the icon comes from the same decoration-and-tier scan as
		/// DecorationData, or null if nothing matches.
		/// </summary>
		public Sprite DecorationSprite(Decoration decoration, int tier, bool greyVersion = false)
		{
			foreach ( DecorationItemData data in DecorationItemData )
			{
				if ( data.Decoration == decoration && data.Tier == tier )
				{
					return data.Icon;
				}
			}
			return null;
		}

		/// <summary>
		/// Rarity is passed directly as the index into GlowSprites.
		/// </summary>
		public Sprite GlowSprite(int rarity)
		{
			return GlowSprites.GetByIndex(rarity);
		}

		/// <summary>
		/// The first entry whose Type matches supplies the icon; a missing type logs an error and
		/// returns null.
		/// </summary>
		public Sprite GetResourceSpriteOrDefault(ResourceType type)
		{
			foreach (ResourceData data in ResourceSprites)
			{
				if (data.Type == type )
				{
					return data.Icon;
				}
			}
			
			Debug.LogError($"Could not find resource sprite for {type}");
			return null;
		}
		
		/// <summary>
		/// Same scan as GetResourceSpriteOrDefault, returning the entry's name key, or
		/// LocalizationKey.None after logging an error.
		/// </summary>
		public LocalizationKey GetResourceNameKeyOrDefault(ResourceType type)
		{
			foreach (ResourceData data in ResourceSprites)
			{
				if (data.Type == type )
				{
					return data.NameKey;
				}
			}
			
			Debug.LogError($"Could not find resource name for {type}");
			return LocalizationKey.None;
		}
	}
}
