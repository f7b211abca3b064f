/*
 * Keeps a per-type registry of the building controllers on the current themed island and routes
 * kingdom-wide operations through it. Each frame, a pointer press opens the first registered
 * building whose touch collider contains the pointer's world position, unless touch is blocked.
 * UpdateTheme swaps the island prefab when the player's theme changes. It clears the registry and
 * then pushes saved BuildingData into whichever controllers are registered. The other methods
 * spread view refreshes, job checks and built-state queries over the same dictionary.
 */
using System.Collections.Generic;
using System.Linq;
using DG.Tweening;
using UnityUtilities;
using UnityEngine;

namespace SiegeCastles
{
    public class KingdomController : MonoBehaviour
    {
        /// <summary>
        /// Starts as None, so the first UpdateTheme call with any other theme builds the island.
        /// </summary>
        private IslandTheme _currentTheme = IslandTheme.None;

        [SerializeField] private GameObject _currentBackground;
        [SerializeField] private LayerMask _layerMask;
        /// <summary>
        /// Keyed by BuildingType, so it holds at most one controller per type. RegisterBuilding
        /// overwrites an existing entry.
        /// </summary>
        public Dictionary<BuildingType, BuildingController> BuildingLookup;
        public KingdomCanvasController KingdomCanvasController;

        /// <summary>
        /// Set through BlockTouch. While true, pointer presses never open a building.
        /// </summary>
        private bool blockTouch;

        private void Awake()
        {
            BuildingLookup = new Dictionary<BuildingType, BuildingController>();
            blockTouch = false;
        }
        
        private void Update()
        {
            UpdateCurrentlyOverBuilding();
        }

        public void BlockTouch(bool block)
        {
            blockTouch = block;
        }

        private void UpdateCurrentlyOverBuilding()
        {
            // Nothing happens unless button 0 is reported down and touch is not blocked.
            if (!InputManager.IsMouseButtonDown(0) || blockTouch) { return; }
            
            var position = InputManager.GetPointerPositionInWorld();
            
            // If colliders overlap, dictionary enumeration order decides which building opens,
            // because the loop stops at the first hit.
            foreach (var building in BuildingLookup.Values)
            {
                if (building.TouchCollider.bounds.Contains(position))
                {
                    building.BuildingOpened();
                    return; // only one building can be touched simultaneously
                }
            }
        }

        /// <summary>
        /// Treats Tier 0 as not built. Saved buildings that have no registered controller are not
        /// counted.
        /// </summary>
        public int BuiltBuildingQuantity()
        {
            int quantity = 0;
            
            foreach (BuildingController building in BuildingLookup.Values)
            {
                if (building.BuildingData.Tier > 0)
                {
                    quantity++;
                }
            }

            return quantity;
        }

        public void RegisterBuilding(BuildingController building)
        {
            // None types are ignored, so they never take a lookup slot. A second controller of the
            // same type replaces the first.
            if (building.BuildingType == BuildingType.None) { return; }
            
            BuildingLookup[building.BuildingType] = building;
        }

        public BuildingController GetBuilding(BuildingType buildingType)
        {
            if (BuildingLookup.ContainsKey(buildingType))
            {
                return BuildingLookup[buildingType];
            }
            Debug.LogWarning($"BuildingType {buildingType} not registered to KingdomController");
            // Returns null after the warning, so callers must check the result.
            return null;
        }

        public bool IsBuilded(BuildingType buildingType)
        {
            // Reads the lookup through KingdomStateManager.Instance rather than this instance. It
            // is true only when the type is registered and its Tier is above 0.
            return KingdomStateManager.Instance.KingdomController.BuildingLookup.TryGetValue(buildingType, out BuildingController controller) && controller.BuildingData.Tier > 0;
        }

        public void UpdateKingdomView()
        {
            foreach (var buildingController in BuildingLookup.Values)
            {
                buildingController.UpdateBuildingView();
            }
        }

        public void CheckActiveJobStatusInBuildings()
        {
            if (BuildingLookup.Values == null) { return; }
           
            foreach (var building in BuildingLookup.Values)
            {
                // Skips entries whose controller compares equal to null, which in Unity includes
                // destroyed objects.
                if (building != null)
                {
                    building.CheckActiveJobStatus();
                }
            }
        }

        /// <summary>
        /// Initializes each registered controller from its saved entry. A saved type with no
        /// controller on the current island only logs a warning. A registered controller with no
        /// saved entry is left as it was.
        /// </summary>
        public void ReadBuildingDataFromKingdomData()
        {
            foreach (BuildingData buildingData in KingdomManager.Instance.KingdomData.Buildings)
            {
                if (BuildingLookup.ContainsKey(buildingData.BuildingType))
                {
                    BuildingLookup[buildingData.BuildingType].Initialize(buildingData);
                }
                else
                {
                    Debug.LogWarning("Unable to find building " + buildingData.BuildingType + " in themed island " + PlayerManager.Instance.CurrentThemeData.IslandTheme);
                }
            }
        }

        /// <summary>
        /// The early returns make repeated calls do nothing until the theme changes. BeginState
        /// passes false because it starts the music itself.
        /// </summary>
        public void UpdateTheme(bool playMusic = true)
        {
            IslandThemeData currentTheme = PlayerManager.Instance.CurrentThemeData;
            if (currentTheme == null) { return; }
            if (currentTheme.IslandTheme == _currentTheme) { return; }

            BuildingPanelMasterController.Instance.ChangeStatus(BuildingMasterPanelStatus.Closed);
            UIMasterController.Instance.CloseAllPanelControlButtons();
            _currentTheme = currentTheme.IslandTheme;
            // Unity defers Destroy to the end of the frame, but the lookup is cleared right away,
            // so old-island entries are dropped before the new prefab is created and the saved
            // data is read.
            Destroy(_currentBackground);
            BuildingLookup.Clear();
            _currentBackground = Instantiate(currentTheme.ThemedKingdomPrefab, this.transform);
            ReadBuildingDataFromKingdomData();
            
            if (KingdomCanvasController.KingdomBuildingsListController.gameObject.activeSelf)
            {   
                KingdomCanvasController.KingdomBuildingsListController.RebuildCards(true);
            }
            
            // The task list gets its default building only when at least one saved building has
            // Tier above 0.
            if (KingdomManager.Instance.KingdomData.Buildings.Any(building => 
                    building.Tier > 0))
            {
                KingdomCanvasController.KingdomTaskListController.ReceiveDefaultBuilding();
            }
            
            if (playMusic)
            {
                AudioManager.Instance.PlayMusic(MusicType.KingdomMusic, 3f);
            }

            KingdomCanvasController.KingdomTaskListController.UpdateContent();
        }
    }
}
