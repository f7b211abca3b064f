/*
 * Data shapes for coupon rewards: amounts of two currencies, experience, spirit and chest points,
 * plus item rewards, each with an amount, tiered weapon and interior, a decoration and a room
 * block.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Purchasing;

namespace SiegeCastles
{
	public class CouponCustomData
	{
		public int RewardSoftCurrency;
		public int RewardHardCurrency;
		public int RewardExperience;
		public int RewardSpiritPoints;
		public int RewardChestPoints;
		public List<CouponItemReward> RewardItems;
	}
	
	public class CouponItemReward
	{
		public int Amount;
		public TowerTopArmStatus Weapon;
		public int WeaponTier;
		public RoomInterior Interior;
		public int InteriorTier;
		public Decoration Decoration;
		public BlockMaterial RoomBlock;
	}
}
