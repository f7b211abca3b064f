/*
 * Asset listing gold, gem and chest rewards per level, indexed directly by level.
 */
using UnityEngine;
using UnityEngine.Analytics;

namespace SiegeCastles
{
	[CreateAssetMenu(menuName = "SiegeCastles/ScriptableObjects/LevelUpRewards")]
	public class LevelUpRewards : ScriptableObject
	{
		public const string LevelUpSource = "LevelUp";

		[SerializeField] private Rewards[] _rewards;
		
		public bool GetRewards(int level, out Rewards rewards)
		{
			rewards = null;
			// A level past the end, or one whose rewards are all zero or less, returns false with
			// null rewards; a negative level makes the indexer throw.
			if (_rewards.Length > level && _rewards[level].IsValid)
			{
				rewards = _rewards[level];
				return true;
			}

			return false;
		}
		
		[System.Serializable]
		public class Rewards
		{
			public int Gold;
			public int Gems;
			public int Chest;

			public bool IsValid => Chest > 0 || Gems > 0 || Gold > 0;
		}
	}
}
