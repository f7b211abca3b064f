/*
 * Kingdom-wide configuration asset reached through the static Reference on the active
 * configuration preset. Resource settings and avatar data come from static dictionaries built
 * lazily from the serialized lists on first lookup. Job lookups and removals are passed on to the
 * JobSettingsGroup assets it holds. It also picks building job icons by job state and themed
 * building prefabs by building type.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityUtilities;

namespace SiegeCastles
{
	[CreateAssetMenu]
	public class KingdomDataStore : ScriptableObject
	{
		/// <summary>
		/// BuildingSettingsByType searches this list by BuildingType, not by index.
		/// </summary>
		[Tooltip("0 = Template type")]
		public List<BuildingSettings> BuildingSettingsDataStore;
		
		[SerializeField] private List<ResourceSettings> _resourceSettings = new List<ResourceSettings>();
		
		/// <summary>
		/// TierUpgradeAvailable shares the Upgrade icon at index 1.
		/// </summary>
		[Tooltip("0 = Build, 1 = Upgrade, 2 = CantUpgrade")][SerializeField] private Sprite[] _BuildingJobIcons= new Sprite[3];
		[SerializeField] private Sprite _TaskJobIcon;
	
		/// <summary>
		/// Static, so it is built once from whichever asset Reference points to on first use and
		/// then shared across all instances.
		/// </summary>
		private static Dictionary<ResourceType, ResourceSettings> _resourceSettingsLookUp;

		public List<AvatarData> AvatarDatas = new List<AvatarData>();
		private static Dictionary<AvatarType, AvatarData> _avatarDataLookup;
		
		[Tooltip("List of jobsettings, that will be mapped into lookup.")]
		[SerializeField] private JobSettingsGroup[] JobSettingsGroups;
		
		public List<RawPrefabList> GrassThemeBuildingPrefabs;
		public List<RawPrefabList> WinterThemeBuildingPrefabs;
		public List<RawPrefabList> AutumnThemeBuildingPrefabs;

		/// <summary>
		/// States not handled below return null.
		/// </summary>
		public Sprite GetBuildingJobIcon(JobState jobState)
		{
			switch (jobState)
			{
				case JobState.Build:
					return _BuildingJobIcons[0];
				case JobState.Upgrade:
					return _BuildingJobIcons[1];
				case JobState.TierUpgradeAvailable:
					return _BuildingJobIcons[1];
				case JobState.CantUpgrade:
					return _BuildingJobIcons[2];
				default:
					return null;
			}
		}

		public Sprite GetTaskJobIcon()
		{
			return _TaskJobIcon;
		}

		/// <summary>
		/// Runs its body only once; duplicate ResourceType entries make Dictionary.Add throw.
		/// </summary>
		private void InitializeResourceIconLookup()
		{
			if ( _resourceSettingsLookUp != null )
				return;
			_resourceSettingsLookUp = new Dictionary<ResourceType, ResourceSettings>();
			foreach( ResourceSettings item in _resourceSettings )
			{
				_resourceSettingsLookUp.Add(item.ResourceType, item);
			}
		}

		/// <summary>
		/// Runs its body only once; duplicate AvatarType entries make Dictionary.Add throw.
		/// </summary>
		public void InitializeAvatarSpriteLookup()
		{
			if (_avatarDataLookup != null)
				return;
			_avatarDataLookup = new Dictionary<AvatarType, AvatarData>();
			foreach (AvatarData item in AvatarDatas)
			{
				_avatarDataLookup.Add(item.AvatarType, item);
			}
		}
		
		/// <summary>
		/// All ResourceTypes are not required to have sprite, if result is NULL it is a valid answer.
		/// </summary>
		public static Sprite GetResourceIcon(ResourceType resource)
		{	
			// The lookup is static but built from instance fields, so initialization goes through
			// Reference.
			Reference.InitializeResourceIconLookup();
			if ( _resourceSettingsLookUp.ContainsKey(resource) )
			{
				return _resourceSettingsLookUp[resource].ResourceIcon;
			}
			Debug.LogWarning("KingdomDataStore.GetResourceIcon: Asked resourceSetting containing asked icon not put into dictionary" + resource);
			return null;
		}

		/// <summary>
		/// Same lookup as GetResourceIcon, returning the whole settings entry, or null after a
		/// warning.
		/// </summary>
		public static ResourceSettings GetResourceSettings(ResourceType resourceType)
		{
			Reference.InitializeResourceIconLookup();
			if ( _resourceSettingsLookUp.ContainsKey(resourceType) )
			{
				return _resourceSettingsLookUp[resourceType];
			}
			Debug.LogWarning("KingdomDataStore.GetResourceIcon: Asked resourceSetting not put into dictionary" + resourceType);
			return null;
		}
		
		public static KingdomDataStore Reference
		{
			get { return GenericManager<StateManager>.Instance.ConfigurationPreset.KingdomDataStore; }
		}

		/// <summary>
		/// The BuildingType's integer value indexes the theme list, so each list must follow
		/// BuildingType order. A theme other than the three handled returns null.
		/// </summary>
		public RawPrefabList GetThemedKingdomBuildingPrefab(IslandTheme theme, BuildingType buildingType)
		{
			List<RawPrefabList> prefabList = null;
			switch (theme)
			{
				case IslandTheme.Grass:
					prefabList = GrassThemeBuildingPrefabs;
					break;
				case IslandTheme.Winter:
					prefabList = WinterThemeBuildingPrefabs;
					break;
				case IslandTheme.Autumn:
					prefabList = AutumnThemeBuildingPrefabs;
					break;
			}
			
			if (prefabList != null)
			{
				return prefabList[(int) buildingType];

			}

			return null;
		}

		/// <summary>
		/// Returns the first settings asset with a matching BuildingType, or null.
		/// </summary>
		public static BuildingSettings BuildingSettingsByType(BuildingType buildingType)
		{
			return Reference.BuildingSettingsDataStore.Find(o => o.BuildingType == buildingType);
		}

		/// <summary>
		/// Unknown avatar types fall back to the King entry; if King is also missing, the indexer
		/// throws KeyNotFoundException.
		/// </summary>
		public static AvatarData AvatarDataByType(AvatarType type)
		{
			Reference.InitializeAvatarSpriteLookup();
			
			if (_avatarDataLookup.ContainsKey(type))
			{
				return _avatarDataLookup[type];
			}

			return _avatarDataLookup[AvatarType.King];
		}

		/// <summary>
		/// Searches the groups in order and returns the first match, or null.
		/// </summary>
		public JobSettings GetJobSettings(JobIdentifier identifier)
        {
			foreach ( JobSettingsGroup kvp in JobSettingsGroups )
			{
				JobSettings js = kvp.GetJobSettings(identifier);
				if (js != null)
					return js;
			}
			return null;
		}

        /// <summary>
        /// Only the first group with a matching JobType is searched; if it has no match, null is
        /// returned without trying later groups.
        /// </summary>
        public JobSettings GetJobSettings(JobType jobType, JobIdentifier identifier)
		{
			foreach (JobSettingsGroup jobSettingsGroup in JobSettingsGroups)
			{
				if (jobSettingsGroup.JobType == jobType)
				{
					return jobSettingsGroup.GetJobSettings(identifier);
				}
			}

			return null;
		}

		/// <summary>
		/// Removes from the first group with a matching JobType only; returns false when no group
		/// matches.
		/// </summary>
		public bool RemoveFromGroup(JobType jobType, JobIdentifier jobIdentifier)
		{
			foreach (JobSettingsGroup jobSettingsGroup in JobSettingsGroups)
			{
				if (jobSettingsGroup.JobType == jobType)
				{
					return jobSettingsGroup.Remove(jobIdentifier);
				}
			}

			return false;
		}
	}
}
