/*
 * Exposes the kingdom's saved building list and works out worker counts. Worker capacity comes
 * from the settings of each owned building type. Availability subtracts the workers held by
 * JobManager's active jobs, so both managers must see the same current job list.
 */
using UnityEngine;
using UnityUtilities;


namespace SiegeCastles {
    public class KingdomManager : ImmortalSingletonBase<KingdomManager> {

        public KingdomData KingdomData {
            get {
                return GenericManager<SaveLoadManager>.Instance.CurrentKingdomData;
            }
        }

        void Awake() {
            InitializeSingleton(this);
        }

        public int GetMaxWorkers() {
            int workersAvailable = 0;

            // Adds up the WorkerIncrease effects of every building at that building's own tier.
            // Buildings with no settings or no effects add nothing, and several worker effects on
            // one building all count.
            foreach (BuildingData buildingData in KingdomData.Buildings) {

                BuildingSettings building = KingdomDataStore.BuildingSettingsByType(buildingData.BuildingType);

                if (building != null && building.Effect != null) {

                    foreach (BuildingEffectBase effect in building.Effect) {

                        if (effect.EffectType == BuildingEffectType.WorkerIncrease) {

                            workersAvailable += ((BuildingEffectWorkerIncrease)effect).WorkerIncrease(buildingData.Tier);

                        }
                    }
                }
            }

            return workersAvailable;
        }

        public int GetAvailableWorkers() {
            int workersUsed = 0;

            foreach (Job job in GenericManager<JobManager>.Instance.GetActiveJobs()) {
                workersUsed += job.AssignedWorkers;
            }

            // The result is not clamped: a cap of 5 with jobs holding 2 and 1 gives 2, and more
            // assigned workers than the cap gives a negative number.
            return GetMaxWorkers() - workersUsed;
        }

        public bool HasEnoughWorkers(int requiredAmount) {
            return GetAvailableWorkers() >= requiredAmount;
        }

        void Update() {
            // Debug reset: every building goes back to tier 0 at upgrade level 1, and player
            // level, experience and win streak are reset. All jobs are then dropped from both the
            // manager and the saved list before saving.
            if (Utility.GetDebugKeyDown("r")) {
                foreach (BuildingData building in KingdomData.Buildings) {
                    building.Tier = 0;
                    building.UpgradeLevel = 1;
                    GenericManager<PlayerManager>.Instance.PlayerData.PlayerLevel = 1;
                    GenericManager<SaveLoadManager>.Instance.CurrentPlayerResources.Experience = 0;
                    GenericManager<PlayerManager>.Instance.PlayerData.WinStreak = 0;
                }
                GenericManager<JobManager>.Instance.ClearAllJobs();
                KingdomData.ActiveJobs.Clear();
                SaveKingdomData();
            }
        }

        public void SaveKingdomData() {
            // Persisting the kingdom means copying JobManager's live jobs into the kingdom data,
            // which saves by default.
            GenericManager<JobManager>.Instance.WriteActiveJobsToKingdomData();
        }

        public void AddMissingBuildings() {
            var missingBuildings = new System.Collections.Generic.Dictionary<BuildingType, BuildingData>();

            // Every BuildingType except None and Castle gets a default entry at tier 0 and upgrade
            // level 1. Types already owned are struck out and only the rest are appended, so a
            // second call adds nothing.
            foreach (BuildingType buildingType in System.Enum.GetValues(typeof(BuildingType))) {
                if (buildingType == BuildingType.None || buildingType == BuildingType.Castle) continue;

                missingBuildings[buildingType] = new BuildingData { BuildingType = buildingType, Tier = 0, UpgradeLevel = 1 };
            }

            foreach (var building in KingdomData.Buildings) {
                missingBuildings.Remove(building.BuildingType);
            }

            KingdomData.Buildings.AddRange(missingBuildings.Values);
        }
    }
}
