/*
 * Keeps the game's save state in memory as a set of data objects. Each object is serialized to
 * JSON under a fixed key, and the resulting string dictionary is written to a local file through
 * SaveSystem; a second SaveSystem file serves as a small boolean key-value store. A SaveVersion
 * counter, raised by each Save, decides which copy wins. LoadData, SyncWithCloud and the PlayFab
 * cloud-loaded event apply PlayFab data when its version is higher, then save locally and write a
 * backup. Update checks every ten seconds and uploads when local is ahead. Unforced saves are
 * skipped until OnMigrationsDone sets MigrationsDone.
 */
using System;
using System.Collections.Generic;
using Newtonsoft.Json;
using PlayFab;
using PlayFab.ClientModels;
using Semver;
using UnityEngine;
using UnityUtilities;
using Debug = UnityEngine.Debug;

namespace SiegeCastles
{
    public class SaveLoadManager : ImmortalSingletonBase<SaveLoadManager>
    {
        /// <summary>
        /// The field-targeted attribute makes Unity serialize the auto-property's backing field, so
        /// this object shows in the inspector.
        /// </summary>
        [field: SerializeField]
        public PlayerData CurrentPlayerData { get; private set; } = new PlayerData();

        public KingdomData CurrentKingdomData { get; private set; } = new KingdomData();
        public BehaviourData CurrentBehaviourData { get; private set; } = new BehaviourData();
        public PlayerCastles CurrentPlayerCastles { get; private set; } = new PlayerCastles();
        public InventoryData CurrentInventoryData { get; private set; } = new InventoryData();
        public ChestData CurrentChestData { get; private set; } = new ChestData();
        public PlayerResourceData CurrentPlayerResources { get; private set; } = new PlayerResourceData();
        /// <summary>
        /// This is stored under MIGRATION_VERSION and is what GetMigrationVersionCode falls back to
        /// when PlayerPrefs holds no code.
        /// </summary>
        public string LastStoredMigrationVersion { get; set; } = string.Empty;
        public StoreData CurrentStoreData { get; set; } = new StoreData();
        public FeatureData CurrentFeatureData { get; private set; } = new FeatureData();

        /// <summary>
        /// Save raises this by one on each write that isn't skipped, and SetCurrentData overwrites
        /// it with the version of the data it applies.
        /// </summary>
        public ulong SaveVersion { get; set; }
        public string GameVersion => Application.version;
        public bool MigrationsDone { get; set; }

        public static Action OnMigrationsEnded;

        /// <summary>
        /// This is set when migrations finish and again whenever the app regains focus.
        /// </summary>
        public DateTime SessionStartedTimestamp;

        /// <summary>
        /// GetMigrationVersionCode reads this PlayerPrefs key once and deletes it.
        /// </summary>
        private const string _playerPrefsVersionCodeKey = "PreviousVersionCode";
        private const string ConstantKey = "<CONSTANT_KEY>";

        /// <summary>
        /// These strings are the entry names in the saved dictionary (behaviour data lives under
        /// "ANALYTICS"). If a value is renamed, old saves no longer match, and DeserializeOrDefault
        /// keeps the current in-memory object for that entry.
        /// </summary>
        public const string PLAYER_SAVE_KEY = "PLAYER";
        public const string FEATURE_SAVE_KEY = "FEATURE";
        public const string KINGDOM_SAVE_KEY = "KINGDOM";
        public const string BEHAVIOUR_SAVE_KEY = "ANALYTICS";
        public const string PLAYER_CASTLES_SAVE_KEY = "PLAYER_CASTLES";
        public const string INVENTORY_SAVE_KEY = "INVENTORY";
        public const string CURRENT_CHEST_SAVE_KEY = "CURRENT_CHEST";
        public const string PLAYER_RESOURCES_SAVE_KEY = "PLAYER_RESOURCES";
        public const string STORE_DATA_SAVE_KEY = "STORE_DATA";
        public const string LAST_STORED_MIGRATION_VERSION_KEY = "MIGRATION_VERSION";
        public const string PRIVACY_POLICY_KEY = "PRIVACY_POLICY";

        /// <summary>
        /// The main save file uses SaveSystem's default name, while _keyValueStoreSystem writes a
        /// separate "KeyValueStore" file in the same folder.
        /// </summary>
        private SaveSystem SaveSystem;
        private SaveSystem _keyValueStoreSystem;

        /// <summary>
        /// This is the in-memory copy of the key-value file: GetValue reads only this copy, and
        /// SetValue writes through to disk.
        /// </summary>
        private Dictionary<string, string> _keyValueStore;

        private const string _keyValueStoreFilename = "KeyValueStore";
        /// <summary>
        /// This is the minimum gap between cloud version checks in Update.
        /// </summary>
        private const int CloudSaveIntervalSeconds = 10;

        /// <summary>
        /// The field is initialised when the component is constructed, so the first check in Update
        /// can run as soon as migrations are done and a server connection exists.
        /// </summary>
        private DateTime _nextCloudSaveTimestamp = TimeManager.GetCurrentTime();

        /// <summary>
        /// This exposes the main SaveSystem's JSON settings so that cloud uploads format values the
        /// same way as local ones; it is only available after Awake has created SaveSystem.
        /// </summary>
        public JsonSerializerSettings SerializerSettings => SaveSystem.SerializerSettings;

        public void LogCurrentData()
        {
            string json = JsonConvert.SerializeObject(GetCurrentData());
            Debug.Log($"Current data {json}");
        }

        private void Awake()
        {
            // When InitializeSingleton returns false, this instance returns here, and its save
            // systems and key-value store stay unset.
            if (!InitializeSingleton(this))
            {
                return;
            }

            SaveSystem = new SaveSystem();
            _keyValueStoreSystem = new SaveSystem(_keyValueStoreFilename);
            // SafeLoad adds the three reserved keys, so this store also holds "_timestamp", "_v"
            // and "SaveVersion" next to the booleans.
            _keyValueStore = _keyValueStoreSystem.LoadFromFile();;

            PlayFabManager.OnCloudSaveLoaded += OnCloudSaveLoaded;
        }

        private void OnCloudSaveLoaded((IReadOnlyDictionary<string, string> data, ulong version) cloudSaveInfo)
        {
            (IReadOnlyDictionary<string, string> data, ulong version) = cloudSaveInfo;
            // An event with no data and version 0 carries nothing to apply.
            if (data == null && version == 0)
            {
                return;
            }

            // Example: local 12 and cloud 15 means the cloud data is applied, Save(true) raises
            // the local version to 16 and writes the main file, and the backup is written as
            // version 15; Update later sees 16 > 15 and uploads.
            if (cloudSaveInfo.version > SaveVersion && cloudSaveInfo.data != null)
            {
                SetCurrentData(cloudSaveInfo.data, cloudSaveInfo.version);
                Save(true);
                SaveSystem.SaveBackupToFile(GetCurrentData(), cloudSaveInfo.version, GameVersion);
            }
        }

        /// <summary>
        /// On a serialization error the key still gets an empty string, so the caller's dictionary
        /// always receives an entry for it.
        /// </summary>
        private KeyValuePair<string, string> Serialize<T>(string key, T value)
        {
            string serialized;
            try
            {
                serialized = JsonConvert.SerializeObject(value, SaveSystem.SerializerSettings);
            }
            catch (Exception e)
            {
                Debug.LogError($"Problem with serializing data with key {key}. Message {e.Message}");
                serialized = String.Empty;
                Debug.LogWarning($"Unable to serialize {key}. Message {e.Message}");
            }

            return new KeyValuePair<string, string>(key, serialized);
        }

        /// <summary>
        /// This builds a fresh dictionary with eleven entries on each call. Dictionary.Add throws
        /// on a repeated key, so every key constant must be distinct. The privacy flag is also
        /// stored on its own as a bool, so that LoadPrivacyPolicyAccepted can read it without the
        /// whole player object.
        /// </summary>
        private Dictionary<string, string> GetCurrentData()
        {
            var data = new Dictionary<string, string>();
            data.Add(Serialize(PRIVACY_POLICY_KEY, CurrentPlayerData.PrivacyPolicyAccepted == 1));
            data.Add(Serialize(LAST_STORED_MIGRATION_VERSION_KEY, LastStoredMigrationVersion));
            data.Add(Serialize(PLAYER_SAVE_KEY, CurrentPlayerData));
            data.Add(Serialize(KINGDOM_SAVE_KEY, CurrentKingdomData));
            data.Add(Serialize(BEHAVIOUR_SAVE_KEY, CurrentBehaviourData));
            data.Add(Serialize(CURRENT_CHEST_SAVE_KEY, CurrentChestData));
            data.Add(Serialize(PLAYER_CASTLES_SAVE_KEY, CurrentPlayerCastles));
            data.Add(Serialize(PLAYER_RESOURCES_SAVE_KEY, CurrentPlayerResources));
            data.Add(Serialize(INVENTORY_SAVE_KEY, CurrentInventoryData));
            data.Add(Serialize(STORE_DATA_SAVE_KEY, CurrentStoreData));
            data.Add(Serialize(FEATURE_SAVE_KEY, CurrentFeatureData));

            return data;
        }

        /// <summary>
        /// This returns defaultValue when the key is missing, when deserialization throws, or when
        /// the result equals default(T). Example: a stored "null" gives null, which is replaced by
        /// defaultValue.
        /// </summary>
        private T DeserializeOrDefault<T>(string key, IReadOnlyDictionary<string, string> data, T defaultValue)
        {
            var result = defaultValue;
            if (data.TryGetValue(key, out var serialized))
            {
                try
                {
                    result = JsonConvert.DeserializeObject<T>(serialized, SaveSystem.SerializerSettings);
                }
                catch (Exception e)
                {
                    Debug.LogWarning(
                        $"Problem with deserializing value with key {key} to type {typeof(T)}. Message: {e.Message}. Value: {serialized}");
                }
            }

            // A real value that equals default(T), such as false or 0, is treated the same way and
            // replaced by defaultValue, with a logged warning.
            if (EqualityComparer<T>.Default.Equals(result, default))
            {
                if (!typeof(T).IsPrimitive ||
                    typeof(T) != typeof(String))
                {
                    Debug.LogWarning(
                        $"Problem with deserializing value with key {key} to type {typeof(T)}. Value was default");
                }

                result = defaultValue;
            }

            return result;
        }

        /// <summary>
        /// Each object falls back to its current in-memory instance, so keys missing from data
        /// leave that part of the state as it was. The separate privacy-policy entry is not read
        /// here; the flag comes from the player object.
        /// </summary>
        private void SetCurrentData(IReadOnlyDictionary<string, string> data, ulong version)
        {
            CurrentPlayerData = DeserializeOrDefault(PLAYER_SAVE_KEY, data, CurrentPlayerData);
            CurrentKingdomData = DeserializeOrDefault(KINGDOM_SAVE_KEY, data, CurrentKingdomData);
            CurrentBehaviourData = DeserializeOrDefault(BEHAVIOUR_SAVE_KEY, data, CurrentBehaviourData);
            CurrentChestData = DeserializeOrDefault(CURRENT_CHEST_SAVE_KEY, data, CurrentChestData);
            CurrentPlayerCastles = DeserializeOrDefault(PLAYER_CASTLES_SAVE_KEY, data, CurrentPlayerCastles);
            CurrentPlayerResources = DeserializeOrDefault(PLAYER_RESOURCES_SAVE_KEY, data, CurrentPlayerResources);
            CurrentInventoryData = DeserializeOrDefault(INVENTORY_SAVE_KEY, data, CurrentInventoryData);
            CurrentStoreData = DeserializeOrDefault(STORE_DATA_SAVE_KEY, data, CurrentStoreData);
            CurrentFeatureData = DeserializeOrDefault(FEATURE_SAVE_KEY, data, CurrentFeatureData);
            
            // This runs after CurrentKingdomData has been replaced, so JobManager reads the newly
            // applied kingdom data.
            GenericManager<JobManager>.Instance.ReadActiveJobsFromKingdomData();
            
            // Unlike the objects above, a missing key resets this to an empty string instead of
            // keeping the previous value.
            LastStoredMigrationVersion = DeserializeOrDefault(LAST_STORED_MIGRATION_VERSION_KEY, data, string.Empty);
            // Callers that follow this with Save(true) end up one version above the one applied
            // here.
            SaveVersion = version;

            // The PlayFab user name replaces the saved name whenever it is not null.
            CurrentPlayerData.PlayerName = GenericManager<PlayFabManager>.Instance.UserName ??
                                           CurrentPlayerData.PlayerName;
        }

        public void LogSaveData()
        {
            Debug.Log("Current save data: " + JsonConvert.SerializeObject(SaveSystem.LoadFromFile()));
        }

        /// <summary>
        /// This deletes the main save file and its backup only; in-memory data and the key-value
        /// store are left untouched.
        /// </summary>
        public void ClearAllSaveData()
        {
            SaveSystem.RemoveAllData();
        }

        /// <summary>
        /// After the files and the cloud save are removed, LoadData finds no local files, recreates
        /// them empty at version 0, and compares that with the cloud version.
        /// </summary>
        public void ClearAllData()
        {
            ClearAllSaveData();
            GenericManager<PlayFabManager>.Instance.ClearCloudSave();
            LoadData();
        }

        /// <summary>
        /// Before migrations finish, only forced saves write anything. Jobs and missing buildings
        /// are written into the kingdom data before GetCurrentData, so that they appear in this
        /// snapshot. Only the main file is written here; backups are written by the cloud-apply
        /// paths.
        /// </summary>
        public void Save(bool force = false)
        {
            if (!MigrationsDone && !force)
            {
                return;
            }

            Debug.Log("Saving data");
            // Example: version 7 becomes 8, and the file then stores "SaveVersion":"8".
            SaveVersion += 1;
            GenericManager<JobManager>.Instance.WriteActiveJobsToKingdomData(false);
            GenericManager<KingdomManager>.Instance.AddMissingBuildings();


            var data = GetCurrentData();
            SaveSystem.SaveToFile(data, SaveVersion, GameVersion);

            OnSaved?.Invoke();
        }

        /// <summary>
        /// This uploads the whole snapshot when the local version is strictly ahead of the cloud
        /// version. When the two versions are equal, or the cloud is ahead, nothing happens here;
        /// applying newer cloud data is done by other methods.
        /// </summary>
        private void Update()
        {
            if (!MigrationsDone || !PlayFabManager.HasServerConnection)
            {
                return;
            }

            var currentTime = TimeManager.GetCurrentTime();
            if (currentTime > _nextCloudSaveTimestamp)
            {
                var cloudSaveVersion = GenericManager<PlayFabManager>.Instance.GetCurrentCloudSaveVersion();
                Debug.Log($"Checking if cloud saving is needed. Local version {SaveVersion}, Cloud version {cloudSaveVersion}");
                // The next check is scheduled before the comparison, so it stays ten seconds away
                // whether or not an upload happens.
                _nextCloudSaveTimestamp = currentTime.AddSeconds(CloudSaveIntervalSeconds);
                if (SaveVersion > cloudSaveVersion)
                {
                    Debug.Log("Local save data is more frequent - saving to cloud");
                    
                    GenericManager<PlayFabManager>.Instance.SaveDataToCloud(GetCurrentData(), SaveVersion,
                        SerializerSettings, null);
                }
            }
        }

        /// <summary>
        /// This reads the raw local file, not the in-memory state, and deserializes the resources
        /// entry as the old type. It returns null when that entry is missing, unreadable or null.
        /// Otherwise it copies gold, chest points, experience and spirit points into
        /// CurrentPlayerResources, leaving other fields as they are.
        /// </summary>
        public PlayerResourceData_Old PlayerResourcesData_Map_Version_0_3_50_To_Version_0_3_55()
        {
            var localData = SaveSystem.LoadFromFile();
            var localPlayerResourceData = DeserializeOrDefault<PlayerResourceData_Old>(PLAYER_RESOURCES_SAVE_KEY, localData, null);
            if (localPlayerResourceData is null)
            {
                return null;
            }

            Debug.Log("Mapping player resource version " + JsonConvert.SerializeObject(localPlayerResourceData));
            CurrentPlayerResources.Gold = localPlayerResourceData.Gold;
            CurrentPlayerResources.ChestPoints = localPlayerResourceData.ChestPoints;
            CurrentPlayerResources.Experience = localPlayerResourceData.Experience;
            CurrentPlayerResources.SpiritPoints = localPlayerResourceData.SpiritPoints;
            
            return localPlayerResourceData;
        }

        /// <summary>
        /// Because the PlayerPrefs entry is deleted once read, only the first call can see it;
        /// later calls return LastStoredMigrationVersion.
        /// </summary>
        public string GetMigrationVersionCode()
        {
            string lastVersion = PlayerPrefs.GetString(_playerPrefsVersionCodeKey, string.Empty);
            PlayerPrefs.DeleteKey(_playerPrefsVersionCodeKey);
            if (string.IsNullOrEmpty(lastVersion))
            {
                lastVersion = LastStoredMigrationVersion;
            }

            return lastVersion;
        }

        /// <summary>
        /// Example: with local 5 and cloud 9, the cloud data is applied, Save(true) sets the
        /// version to 10, and the backup is stored as 9. The second check then sees 9 &lt; 10 and
        /// uploads straight away. If the cloud is newer but unreadable, neither branch does
        /// anything.
        /// </summary>
        public void SyncWithCloud()
        {
            var cloudSaveVersion = GenericManager<PlayFabManager>.Instance.GetCurrentCloudSaveVersion();
            if (cloudSaveVersion > SaveVersion)
            {
                var cloudData = GenericManager<PlayFabManager>.Instance.GetUserDataOrDefault();
                if (cloudData != null)
                {
                    Debug.Log("Cloud save is more recent - applying");
                    SetCurrentData(cloudData, cloudSaveVersion);
                    Save(true);
                    SaveSystem.SaveBackupToFile(GetCurrentData(), cloudSaveVersion, GameVersion);
                }
            }

            if (cloudSaveVersion < SaveVersion)
            {
                Debug.Log("Local save data is more frequent - saving to cloud");
                GenericManager<PlayFabManager>.Instance.SaveDataToCloud(GetCurrentData(), SaveVersion,
                    SerializerSettings, null);
            }
        }

        /// <summary>
        /// This applies the cloud data without comparing versions. If the cloud returns nothing, an
        /// empty dictionary is applied: the current objects are kept, the migration version is
        /// cleared, and SaveVersion takes the cloud version before Save(true) raises it by one.
        /// </summary>
        public void OverrideLocalWithCloud()
        {
            var cloudSaveVersion = GenericManager<PlayFabManager>.Instance.GetCurrentCloudSaveVersion();
            var cloudData = GenericManager<PlayFabManager>.Instance.GetUserDataOrDefault() ?? new Dictionary<string, string>();

            if (cloudData == null)
            {
                Debug.LogError("cloudData == default");
                return;
            }
            SetCurrentData(cloudData, cloudSaveVersion);
            Save(true);
            SaveSystem.SaveBackupToFile(GetCurrentData(), cloudSaveVersion, GameVersion);
        }
        
        /// <summary>
        /// LoadDataAndSaveToFile picks the newer of the main file and the backup, and rewrites both
        /// before this method compares the result with the cloud. The cloud wins only when it is
        /// strictly newer and readable, so equal versions load local data. Afterwards the loaded
        /// settings are pushed to the other managers and OnSaveLoaded fires.
        /// </summary>
        public void LoadData()
        {
            var localData = SaveSystem.LoadDataAndSaveToFile();
            if (localData == null)
            {
                Debug.LogError("localData == default");
                return;
            }
            // The stored value is a decimal string such as "12", which parses as a JSON number; a
            // stored "0" also comes back as 0 through the default fallback.
            var localVersion = DeserializeOrDefault(SaveSystem.SAVE_VERSION_SAVE_KEY, localData, 0UL);
            var cloudVersion = GenericManager<PlayFabManager>.Instance.GetCurrentCloudSaveVersion();

            Debug.Log($"Cloud save version {cloudVersion}, Local save version {localVersion}");
            if (cloudVersion > localVersion)
            {
                Debug.Log("Loading cloud data");
                var cloudData = GenericManager<PlayFabManager>.Instance.GetUserDataOrDefault();
                if (cloudData == null)
                {
                    Debug.Log("Cloud save is more recent but had issues reading it");
                    SetCurrentData(localData, localVersion);
                }
                else
                {
                    Debug.Log("Cloud save is more recent - applying");
                    SetCurrentData(cloudData, cloudVersion);
                    Save(true);
                    SaveSystem.SaveBackupToFile(GetCurrentData(), cloudVersion, GameVersion);
                }
            }
            else
            {
                Debug.Log("Loading local data");
                SetCurrentData(localData, localVersion);
            }

            GenericManager<JobManager>.Instance.ReadActiveJobsFromKingdomData();
            GenericManager<TranslationService>.Instance.TryChangeLanguageOrDefault(CurrentPlayerData.SelectedLanguage);
            GenericManager<AudioManager>.Instance.SetMusicVolume(CurrentPlayerData.MusicVolume);
            GenericManager<AudioManager>.Instance.SetSFXVolume(CurrentPlayerData.SFXVolume);
            GenericManager<QuestManager>.Instance.RefreshQuests();
            OnSaveLoaded?.Invoke();
        }

        /// <summary>
        /// The flag has to be set before Save() is called; otherwise that unforced save would
        /// return without writing. The save raises SaveVersion and stamps the new migration code
        /// into the file. OnMigrationsEnded fires last.
        /// </summary>
        [Obsolete("Only call this in MigrationHandler")]
        public void OnMigrationsDone(string code)
        {
            LastStoredMigrationVersion = code;

            MigrationsDone = true;
            SessionStartedTimestamp = TimeManager.GetCurrentTime();
            PlayFabManager.OnCloudSaveLoaded += OnCloudSaveLoaded;
            GenericManager<EventManager>.Instance.Initialize();
            GenericManager<AnalyticsManager>.Instance.SetDimensions(CurrentPlayerData.IsDeveloper);
            Save();
            
            OnMigrationsEnded?.Invoke();
        }

        public Action OnSaveLoaded;
        public Action OnSaved;

        /// <summary>
        /// Unity calls this on every focus change, and each change triggers an unforced save, which
        /// does nothing before migrations finish. Losing focus ends the session, and regaining it
        /// restarts the session timestamp.
        /// </summary>
        private void OnApplicationFocus(bool focus)
        {
            print("OnApplicationFocus: " + focus);
            Save();
            if (!focus)
            {
                EndSession();
                return;
            }

            SessionStartedTimestamp = TimeManager.GetCurrentTime();

            //Force re-initialize fb after game resume to avoid timeout
            if (GenericManager<PlayerManager>.Instance.PlayerData.PrivacyPolicyAccepted == 1 &&
                GenericManager<FacebookManager>.Instance != null)
            {
                GenericManager<FacebookManager>.Instance.Activate();
            }
        }

        /// <summary>
        /// Pausing only ends the session; the save comes from the focus handler.
        /// </summary>
        private void OnApplicationPause(bool pause)
        {
            print("OnAplicationPause: " + pause);
            if (pause)
            {
                EndSession();
            }
        }

        private void EndSession()
        {
            GenericManager<AnalyticsManager>.Instance.SendSessionLength();
        }

        /// <summary>
        /// This reads the file on disk rather than memory. The dedicated bool entry is checked
        /// first, then the player object's field. If the player entry is missing too, the result
        /// mirrors the in-memory CurrentPlayerData.
        /// </summary>
        public bool LoadPrivacyPolicyAccepted()
        {
            var checkLocalData = SaveSystem.LoadFromFile();
            var privacyPolicyAccepted = DeserializeOrDefault(PRIVACY_POLICY_KEY, checkLocalData, false);
            if (!privacyPolicyAccepted)
            {
                privacyPolicyAccepted = DeserializeOrDefault(PLAYER_SAVE_KEY, checkLocalData, CurrentPlayerData).PrivacyPolicyAccepted == 1;
            }

            return privacyPolicyAccepted;
        }

        public bool IsPrivacyPolicyAccepted()
        {
            return CurrentPlayerData.PrivacyPolicyAccepted == 1;
        }

        /// <summary>
        /// This deletes the key-value files and empties the in-memory copy; the next SetValue
        /// recreates the file.
        /// </summary>
        public void ResetKeyValueStore()
        {
            _keyValueStoreSystem.RemoveAllData();
            _keyValueStore.Clear();
        }

        /// <summary>
        /// bool.Parse accepts the "True" and "False" text written by SetValue, ignoring case, and
        /// throws FormatException on any other text.
        /// </summary>
        public bool GetValue(string key, bool defaultValue)
        {
            if (_keyValueStore.ContainsKey(key))
            {
                return bool.Parse(_keyValueStore[key]);
            }

            return defaultValue;
        }

        /// <summary>
        /// The whole store is rewritten, always at version 1, only when the key is absent or its
        /// value changes. Example: setting false for an absent key writes the file, and setting it
        /// to false again does not.
        /// </summary>
        public void SetValue(string key, bool value)
        {
            var currentValue = GetValue(key, false);
            //set default value in file if value is set
            if (!_keyValueStore.ContainsKey(key) || currentValue != value)
            {
                _keyValueStore[key] = value.ToString();
                _keyValueStoreSystem.SaveToFile(_keyValueStore, 1, GameVersion);
            }
        }

        /// <summary>
        /// Both versions are parsed in non-strict semantic-version mode. The result is false for an
        /// empty minimum or any parse error. Example: game "1.4.2" against a minimum of "1.4.0" is
        /// valid, while "1.3.9" is not.
        /// </summary>
        public bool IsValidVersion(string minimumVersion)
        {
            bool isValid = false;
            try
            {
                isValid = !string.IsNullOrEmpty(minimumVersion) &&
                          SemVersion.Parse(GameVersion, false) >= SemVersion.Parse(minimumVersion, false);
            }
            catch (Exception e)
            {
                Debug.LogError($"IsValidVersion failed: {e.Message}");
            }

            return isValid;
        }
    }
}
