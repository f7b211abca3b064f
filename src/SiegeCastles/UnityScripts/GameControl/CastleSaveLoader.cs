/*
 * Converts castles between a y-by-x grid of RoomData, CastleData JSON, and per-slot entries held
 * by SaveLoadManager's current player castles. Saving flattens the grid into an array of non-empty
 * rooms. Loading clears a Castle, puts each room back at its own Y and X, then has the Castle
 * validate the data, build room objects cell by cell and update. A second role scores the castle
 * text assets by power and picks the one whose score is closest to a target. _savingFilePath is
 * rewritten by the file save and load methods, and PowerScores must be built by Initialize, sorted
 * ascending, before the search can use it.
 */
using UnityEngine;
using System.IO;
using UnityUtilities;
using Newtonsoft.Json;
using System.Collections.Generic;
using System.Linq;
using System;

using Object = UnityEngine.Object;

namespace SiegeCastles
{
    public class CastleSaveLoader : ImmortalSingletonBase<CastleSaveLoader>
    {
        /// <summary>
        /// Reads through to SaveLoadManager on every access, so it always reflects whichever player
        /// castles are current.
        /// </summary>
        public PlayerCastles PlayerCastles { get { return SaveLoadManager.Instance.CurrentPlayerCastles; } }

        // File path where the saved data file is
        private string _savingFilePath;
        /// <summary>
        /// Set only in Awake, to persistentDataPath/StreamingFiles/Castles; file names passed to
        /// the save and load methods are combined under it.
        /// </summary>
        private string _savingFileDirectory;

        public CastleTextAssets CastleTextAssets;

        /// <summary>
        /// After Initialize this is rebuilt with entries in ascending score order, which
        /// GetClosestCastle's binary search depends on.
        /// </summary>
        public Dictionary<TextAsset, int> PowerScores;

        private void Awake()
        {
            // When singleton setup returns false, Awake stops here and this instance never gets a
            // save directory.
            if (!InitializeSingleton(this)) return;

            _savingFileDirectory = Path.Combine(Application.persistentDataPath, "StreamingFiles", "Castles");
        }
        #region Save Castle

        /// <summary>
        /// The name is relative to the castle directory; the directory is created if missing and
        /// any existing file is overwritten with indented JSON.
        /// </summary>
        public void SaveCastleAsJson(string savingFilePath, RoomData[,] y_XRoomGrid, CastleDirection castleDirection)
        {
            _savingFilePath = Path.Combine(_savingFileDirectory, savingFilePath);

            CastleData castleData = new CastleData();

            // Create a list to save roomdatas; exists only to convert to an array
            List<RoomData> rooms = new List<RoomData>();

            // Store values to a new list of RoomData
            // Can use for loops because array is static sized
            for (int y = 0; y < Castle.Height; y++)
            {
                for (int x = 0; x < Castle.Width; x++)
                {
                    // Null cells and Empty rooms are dropped, so an all-empty grid saves an empty
                    // array; rooms are collected row by row and keep their own Y and X, so
                    // positions survive the flattening.
                    if (y_XRoomGrid[y, x] != null && y_XRoomGrid[y, x].RoomBlockType != RoomBlockType.Empty)
                    {
                        rooms.Add(y_XRoomGrid[y, x]);
                    }
                }
            }

            castleData.SavedCastleRooms = rooms.ToArray();
            castleData.CastleDirection = castleDirection;

            string castleDataAsJson = JsonConvert.SerializeObject(castleData, Formatting.Indented);
            // Logs the full JSON to the Unity console on every save.
            print(castleDataAsJson);

            if (!Directory.Exists(_savingFileDirectory))
            {
                Directory.CreateDirectory(_savingFileDirectory);
            }

            // Rewrites the entire file with the latest saved castle information
            File.WriteAllText(_savingFilePath, castleDataAsJson);
        }

        /// <summary>
        /// Writes only to the in-memory slot, not to disk, using the same filtering as
        /// SaveCastleAsJson; saveSlot must be a valid index into PlayerCastlesData.
        /// </summary>
        public void SaveCastleToPlayerManager(int saveSlot, RoomData[,] y_XRoomGrid, CastleDirection castleDirection)
        {
            // Create a list to save roomdatas; exists only to convert to an array
            List<RoomData> rooms = new List<RoomData>();

            // Store values to a new list of RoomData
            // Can use for loops because array is static sized
            for (int y = 0; y < Castle.Height; y++)
            {
                for (int x = 0; x < Castle.Width; x++)
                {
                    if (y_XRoomGrid[y, x] != null && y_XRoomGrid[y, x].RoomBlockType != RoomBlockType.Empty)
                    {
                        rooms.Add(y_XRoomGrid[y, x]);
                    }
                }
            }

            SaveLoadManager.Instance.CurrentPlayerCastles.PlayerCastlesData[saveSlot].SavedCastleRooms = rooms.ToArray();
            SaveLoadManager.Instance.CurrentPlayerCastles.PlayerCastlesData[saveSlot].CastleDirection = castleDirection;
        }

        /// <summary>
        /// Rebuilds a grid from the asset's JSON and passes it to SaveCastleToPlayerManager, so the
        /// same empty-room filtering applies.
        /// </summary>
        public void SaveTextAssetCastleToPlayerManager(TextAsset castle, int saveSlot)
        {
            RoomData[,] casRoomGrid = new RoomData[Castle.Height, Castle.Width];

            if (castle == null)
            {
                // A null asset leaves the slot unchanged and only logs an error.
                Debug.LogError("No starting castle...");

                return;
            }

            CastleData castleData = JsonConvert.DeserializeObject<CastleData>(castle.text);
            for (int i = 0; i < castleData.SavedCastleRooms.Length; i++)
            {
                // Each room is placed at its stored Y and X, so coordinates outside Castle.Height
                // by Castle.Width throw here.
                casRoomGrid[castleData.SavedCastleRooms[i].Y, castleData.SavedCastleRooms[i].X] = castleData.SavedCastleRooms[i];
            }
            CastleDirection castleDirection = castleData.CastleDirection;

            SaveCastleToPlayerManager(saveSlot, casRoomGrid, castleDirection);
        }
        #endregion

        #region Retrieve Castle
        /// <summary>
        /// Any exception during serialization, such as an out-of-range slot, yields an empty string
        /// instead of propagating.
        /// </summary>
        public string GetRawCastleJsonOrDefault(int saveSlot)
        {
            try
            {
                return JsonConvert.SerializeObject(SaveLoadManager.Instance.CurrentPlayerCastles.PlayerCastlesData[saveSlot]);
            }
            catch
            {
                return string.Empty;
            }
        }
        #endregion

        #region Load Castle
        public void LoadCastleFromPlayerManager(int saveSlot, Castle castle, bool clone = false)
        {
            // Clear existing rooms
            foreach (var room in castle.Rooms)
            {
                // Existing room GameObjects are destroyed and both room collections cleared before
                // the grid is refilled, so no stale rooms remain.
                Destroy(room.gameObject);
            }

            castle.Rooms.Clear();

            castle.ClearRoomData();


            CastleData castleData = SaveLoadManager.Instance.CurrentPlayerCastles.PlayerCastlesData[saveSlot];
            // An array whose entries are all null, or that is empty, is replaced by an empty
            // array, so the placement loop below does not dereference a null room.
            if (castleData.SavedCastleRooms.All((r) => r == null))
            {
                castleData.SavedCastleRooms = new List<RoomData>().ToArray();
            }

            // Copy data out so we don't contaminate the data stored in memory
            if (clone)
            {
                // A JSON round trip gives an independent copy, so validation and room creation
                // cannot change the RoomData stored in the slot.
                castleData = JsonConvert.DeserializeObject<CastleData>(JsonConvert.SerializeObject(castleData));
            }

            foreach (RoomData room in castleData.SavedCastleRooms)
            {
                castle.Y_XRoomGrid[room.Y, room.X] = room;
            }
            castle.CastleDirection = castleData.CastleDirection;

            // Runs after every room is placed and before any room object is created, so creation
            // works from the corrected data.
            castle.ValidateAndFixCastleData();

            for (int y = 0; y < Castle.Height; y++)
            {
                for (int x = 0; x < Castle.Width; x++)
                {
                    castle.CreateRoomFromLoadedData(y, x);
                }
            }

            // Called once, after all cells have been built.
            castle.UpdateCastle();
        }

        /// <summary>
        /// A missing file returns without touching the castle; _savingFilePath is overwritten
        /// either way.
        /// </summary>
        public void LoadCastleFromJsonFile(string loadFilePath, Castle castle)
        {
            _savingFilePath = Path.Combine(_savingFileDirectory, loadFilePath);

            if (!File.Exists(_savingFilePath))
            {
                return;
            }

            LoadCastleFromRawJson(File.ReadAllText(_savingFilePath), castle);
        }

        public static void LoadCastleFromTextAsset(TextAsset castleDataTextAsset, Castle castle)
        {
            // In case of missing reference, Return
            if (castleDataTextAsset == null) return;

            LoadCastleFromRawJson(castleDataTextAsset.text, castle);
        }

        /// <summary>
        /// Null or empty JSON returns before anything is cleared, so the castle keeps its current
        /// rooms; otherwise the same clear, place, validate, create and update sequence as slot
        /// loading follows.
        /// </summary>
        public static void LoadCastleFromRawJson(string json, Castle castle)
        {
            if (string.IsNullOrEmpty(json))
            {
                return;
            }

            CastleData castleData = JsonConvert.DeserializeObject<CastleData>(json);

            // Clear existing rooms
            castle.DestroyRooms();

            castle.ClearRoomData();

            foreach (RoomData room in castleData.SavedCastleRooms)
            {
                castle.Y_XRoomGrid[room.Y, room.X] = room;
            }
            castle.CastleDirection = castleData.CastleDirection;

            castle.ValidateAndFixCastleData();

            for (int y = 0; y < Castle.Height; y++)
            {
                for (int x = 0; x < Castle.Width; x++)
                {
                    castle.CreateRoomFromLoadedData(y, x);
                }
            }

            castle.UpdateCastle();
        }

        /// <summary>
        /// Same sequence without parsing: the given CastleData's rooms go into the castle's grid
        /// directly.
        /// </summary>
        public static void LoadCastleFromCastleData(CastleData castleData, Castle castle)
        {
            // Clear existing rooms
            castle.DestroyRooms();

            castle.ClearRoomData();

            foreach (RoomData room in castleData.SavedCastleRooms)
            {
                castle.Y_XRoomGrid[room.Y, room.X] = room;
            }
            castle.CastleDirection = castleData.CastleDirection;

            castle.ValidateAndFixCastleData();

            for (int y = 0; y < Castle.Height; y++)
            {
                for (int x = 0; x < Castle.Width; x++)
                {
                    castle.CreateRoomFromLoadedData(y, x);
                }
            }

            castle.UpdateCastle();
        }

        /// <summary>
        /// Regular rooms add their block material cost plus the interior cost unless the interior
        /// is Empty or KingsRoom; armed TowerTop rooms add a weapon score that depends on upgrades;
        /// all other rooms add nothing. For example, a block costing 3 with an interior costing 5,
        /// plus an armed tower scoring 4, gives 12.
        /// </summary>
        public int GetPowerScore(TextAsset castleAsset)
        {
            ItemDataStore store = StateManager.Instance.ConfigurationPreset.ItemDataStore;
            int powerScore = 0;

            var parsedData = JsonConvert.DeserializeObject<CastleData>(castleAsset.text);
            foreach (RoomData roomData in parsedData.SavedCastleRooms)
            {
                if(roomData.RoomBlockType == RoomBlockType.Regular)
                {
                    // Block
                    RoomBlockItemData blockData = store.RoomBlockData(roomData.BlockMaterial);
                    powerScore += blockData.PowerScoreCost;

                    // Interior
                    if(roomData.RoomInterior != RoomInterior.Empty && roomData.RoomInterior != RoomInterior.KingsRoom)
                    {
                        InteriorItemData interiorData = store.InteriorData(roomData.RoomInterior, roomData.InteriorTier);
                        powerScore += interiorData.PowerScoreCost;
                    }
                }
                else if(roomData.RoomBlockType == RoomBlockType.TowerTop && roomData.ArmStatus != TowerTopArmStatus.NotArmed)
                {
                    // Weapon
                    WeaponItemData weaponData = store.WeaponData(roomData.ArmStatus, roomData.WeaponTier);
                    powerScore += weaponData.GetPowerScore(roomData.Upgrades);
                }
            }

            return powerScore;
        }

        public void Initialize ()
        {
            // Each asset is scored once; the same asset listed twice would make Add throw.
            PowerScores = new Dictionary<TextAsset, int>();
            foreach (TextAsset castleAsset in CastleTextAssets.CastleAssets)
            {
                PowerScores.Add(castleAsset, GetPowerScore(castleAsset));
            }

            // Sort by Power score
            PowerScores = PowerScores.OrderBy(x => x.Value).ToDictionary(x => x.Key, x => x.Value);
        }

        /// <summary>
        /// Binary Search the closest power score castle
        /// </summary>
        public TextAsset GetClosestCastle(int powerScore)
        {
            // Builds the sorted scores on first use.
            if (PowerScores is null)
            {
                Initialize();
            }

            int start = 0;
            int end = PowerScores.Count - 1;
            int mid = 0;
            while (start <= end)
            {
                mid = start + ((end - start) / 2);
                // ElementAt walks the sequence from the start, so each probe costs linear time.
                if (powerScore > PowerScores.ElementAt(mid).Value)
                {
                    start = mid + 1;
                }
                else if (powerScore < PowerScores.ElementAt(mid).Value)
                {
                    end = mid - 1;
                }

                // An exact match stops the search with mid pointing at it.
                if (powerScore == PowerScores.ElementAt(mid).Value)
                {
                    break;
                }
            }

            if (powerScore != PowerScores.ElementAt(mid).Value)
            {
                // Without an exact match the loop ends with end just below start: end holds the
                // highest score under the target, start the lowest above it. Past the last entry
                // end is used, and ties go to end. For scores 10, 20, 30 and target 24: start is
                // 2, end is 1, and 4 <= 6 picks 20. Target 5 leaves end at -1, so start is used;
                // target 35 leaves start at 3, so end is used.
                mid = start >= PowerScores.Count || (end >= 0 && powerScore - PowerScores.ElementAt(end).Value <= PowerScores.ElementAt(start).Value - powerScore) ? end : start;
            }

            return PowerScores.ElementAt(mid).Key;
        }
        #endregion

        #region Helpers

        /// <summary>
        /// Same flattening as the save methods, but it returns a new CastleData without touching
        /// disk or slots.
        /// </summary>
        public static CastleData NewCastleData(RoomData[,] y_XRoomGrid, CastleDirection castleDirection)
        {
            // Create a list to save roomdatas; exists only to convert to an array
            List<RoomData> rooms = new List<RoomData>();

            // Store values to a new list of RoomData
            // Can use for loops because array is static sized
            for (int y = 0; y < Castle.Height; y++)
            {
                for (int x = 0; x < Castle.Width; x++)
                {
                    if (y_XRoomGrid[y, x] != null && y_XRoomGrid[y, x].RoomBlockType != RoomBlockType.Empty)
                    {
                        rooms.Add(y_XRoomGrid[y, x]);
                    }
                }
            }

            return new CastleData
            {
                SavedCastleRooms = rooms.ToArray(), 
                CastleDirection = castleDirection
            };
        }
        #endregion
    }
}
