/*
 * Maps leaderboard tab kinds to tab controllers. Each time it is enabled, it re-initializes every
 * mapped tab, which starts a fresh data fetch, and shows the best-winstreak tab. OpenTab closes
 * every tab and then opens the one chosen by its integer value.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

namespace SiegeCastles
{
    public class LeaderboardPanelTabController : MonoBehaviour
    {
        [Tooltip("0 = best winstreak, 1 = most AFK wins, 2 = top challenges")]
        [SerializeField] private List<LeaderboardTabController> _allTabsList = new List<LeaderboardTabController>();

        private Dictionary<LeaderboaradTabs, LeaderboardTabController> _tabLookup;
        [SerializeField] private int _tabDefaultSortingOrder;

        private void OnEnable()
        {
            Initialize();
        }

        public void Initialize()
        {
            // The lookup is built once. Only _allTabsList[0] is entered, under BestWinstreak, so
            // later list entries are not reached through it.
            if (_tabLookup == null)
            {
                _tabLookup = new Dictionary<LeaderboaradTabs, LeaderboardTabController>();
                _tabLookup.Add(LeaderboaradTabs.BestWinstreak, _allTabsList[0]);
            }

            foreach (LeaderboardTabController tab in _tabLookup.Values)
            {
                tab.Initialize(_tabDefaultSortingOrder);
                // Every tab is closed first, so exactly one tab ends up open after the next line.
                tab.Toggle(false);
            }

            _tabLookup[LeaderboaradTabs.BestWinstreak].Toggle(true);
        }

        /// <summary>
        /// Needs Initialize to have run first (OnEnable does this). An int that is not a key in
        /// _tabLookup throws KeyNotFoundException.
        /// </summary>
        public void OpenTab(int openTab)
        {
            foreach (LeaderboardTabController tab in _tabLookup.Values)
                tab.Toggle(false);

            _tabLookup[(LeaderboaradTabs) openTab].Toggle(true);
        }
    }
}
