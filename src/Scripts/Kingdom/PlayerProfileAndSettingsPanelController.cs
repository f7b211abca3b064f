/*
 * Keeps the profile and settings tabs so that exactly one of the mapped tabs is open. The lookup
 * is built once, lazily in OpenTab if needed, and every tab is closed before the requested one
 * opens.
 */
using System.Collections.Generic;
using UnityEngine;

namespace SiegeCastles
{
	public class PlayerProfileAndSettingsPanelController : MonoBehaviour
	{
		/// <summary>
		/// Only indices 0 and 3 are mapped.
		/// </summary>
		[Tooltip("0 = profile, 1 = achievments, 2 = records, 3 = Settings")]
		[SerializeField]
		private List<ProfileAndSettingsTabController> _allTabsList = new List<ProfileAndSettingsTabController>();

		private Dictionary<PlayerProfileTabs, ProfileAndSettingsTabController> _tabLookup;

		[SerializeField]
		private int _tabDefaultSortingOrder;

		public void Initialize()
		{
			// A non-null lookup means initialization has already been done.
			if (_tabLookup != null)
			{
				return;
			}

			_tabLookup = new Dictionary<PlayerProfileTabs, ProfileAndSettingsTabController>();

			_tabLookup.Add(PlayerProfileTabs.Profile, _allTabsList[0]);
			_tabLookup.Add(PlayerProfileTabs.Settings, _allTabsList[3]);

			foreach (var tab in _tabLookup.Values)
			{
				tab.Initialize(_tabDefaultSortingOrder);
				tab.Toggle(false);
			}

			// Profile is the tab open by default.
			_tabLookup[PlayerProfileTabs.Profile].Toggle(true);
		}

		public void OpenTab(int openTab)
		{
			Initialize();

			foreach (var tab in _tabLookup.Values)
			{
				tab.Toggle(false);
			}

			// openTab is cast to PlayerProfileTabs. A value that maps to neither Profile nor
			// Settings makes the dictionary indexer throw KeyNotFoundException.
			_tabLookup[(PlayerProfileTabs)openTab].Toggle(true);
		}
	}
}
