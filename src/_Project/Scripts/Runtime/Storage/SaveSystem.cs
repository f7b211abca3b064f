/*
 * Persists a flat string-to-string dictionary as JSON under Application.persistentDataPath, as a
 * main file and a "-backup" copy beside it. Every file written carries three reserved entries: a
 * timestamp, the game version and the save version. Every load guarantees those entries exist,
 * creating an empty file or a default dictionary when the file is missing, empty or unparseable.
 * LoadDataAndSaveToFile keeps whichever file has the higher save version and rewrites both to
 * match. SafeSave logs write errors instead of throwing them.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using Newtonsoft.Json;
using UnityEngine;

namespace SiegeCastles
{
    public class SaveSystem
    {
        public const string TIMESTAMP_SAVE_KEY = "_timestamp";
        public const string GAME_VERSION_SAVE_KEY = "_v";
        public const string SAVE_VERSION_SAVE_KEY = "SaveVersion";

        /// <summary>
        /// The constructor replaces this default, so a name of "KeyValueStore" gives
        /// "KeyValueStore" and "KeyValueStore-backup".
        /// </summary>
        private string _fileName = "SaveData";
        private string _fullPath => Application.persistentDataPath + "/" + _fileName;

        private string _backUpFileName => _fileName + "-backup";
        private string _fullBackUpFilePath => Application.persistentDataPath + "/" + _backUpFileName;

        /// <summary>
        /// The file reader and writer use this serializer with default settings; SerializerSettings
        /// below is not applied to it and is exposed for callers that serialize individual values.
        /// </summary>
        private readonly JsonSerializer _serializer = new JsonSerializer();
        private readonly string[] _reservedKeys = { TIMESTAMP_SAVE_KEY, GAME_VERSION_SAVE_KEY, SAVE_VERSION_SAVE_KEY };

        /// <summary>
        /// TypeNameHandling.Auto adds $type only where the runtime type differs from the declared
        /// one, so polymorphic fields round-trip. The invariant culture keeps numbers and dates
        /// independent of the device locale.
        /// </summary>
        public readonly JsonSerializerSettings SerializerSettings = new JsonSerializerSettings()
        {
            ReferenceLoopHandling = ReferenceLoopHandling.Ignore,
            TypeNameHandling = TypeNameHandling.Auto,
            Culture = CultureInfo.InvariantCulture
        };

        public SaveSystem(string fileName = "SaveData")
        {
            _fileName = fileName;
        }

        /// <summary>
        /// Example: main "SaveVersion":"8" and backup "10" means the backup is returned and both
        /// files are rewritten at version 10 with its game version and a new timestamp. This one
        /// dictionary is changed and written twice.
        /// </summary>
        public Dictionary<string, string> LoadDataAndSaveToFile()
        {
            // Both loads create missing files, and SafeLoad guarantees the "SaveVersion" and "_v"
            // entries that the next lines parse.
            var data = GetMoreRecent(LoadData(_fullPath), LoadData(_fullBackUpFilePath));
            SaveToFile(data, ulong.Parse(data[SAVE_VERSION_SAVE_KEY]), data[GAME_VERSION_SAVE_KEY], false);
            SaveToFile(data, ulong.Parse(data[SAVE_VERSION_SAVE_KEY]), data[GAME_VERSION_SAVE_KEY], true);
            return data;
        }

        public Dictionary<string, string> LoadFromFile()
        {
            return LoadData(_fullPath);
        }

        /// <summary>
        /// When the versions are equal, the main file wins.
        /// </summary>
        private Dictionary<string, string> GetMoreRecent(Dictionary<string, string> main,
            Dictionary<string, string> backUp)
        {
            if (ulong.Parse(main[SAVE_VERSION_SAVE_KEY]) < ulong.Parse(backUp[SAVE_VERSION_SAVE_KEY]))
            {
                return backUp;
            }

            return main;
        }

        /// <summary>
        /// An empty file makes Deserialize return null, which SafeLoad replaces with the default
        /// dictionary.
        /// </summary>
        private Dictionary<string, string> LoadData(string fullPath)
        {
            //Creating empty save file so that loading works
            if (!File.Exists(fullPath))
            {
                Debug.Log("Found no file at " + fullPath);
                File.Create(fullPath).Dispose();
            }

            return SafeLoad(fullPath);
        }

        /// <summary>
        /// The timestamp becomes DateTime.MinValue in sortable format, "0001-01-01T00:00:00", and
        /// both version entries become "0".
        /// </summary>
        private Dictionary<string, string> CreateDefaultSaveDictionary()
        {
            var result = new Dictionary<string, string>();
            result.Add(TIMESTAMP_SAVE_KEY, DateTime.MinValue.ToString("s"));
            result.Add(GAME_VERSION_SAVE_KEY, 0.ToString());
            result.Add(SAVE_VERSION_SAVE_KEY, 0.ToString());
            return result;
        }

        /// <summary>
        /// Only JsonException is caught, so I/O errors reach the caller. A file that fails to parse
        /// is overwritten on disk with the default dictionary.
        /// </summary>
        private Dictionary<string, string> SafeLoad(string fullPath)
        {
            Dictionary<string, string> data = null;
            bool corrupted = false;
            using (StreamReader sr = new StreamReader(fullPath))
            {
                using (JsonTextReader reader = new JsonTextReader(sr))
                {
                    try
                    {
                        data = _serializer.Deserialize<Dictionary<string, string>>(reader);
                        data = data ?? CreateDefaultSaveDictionary();
                    }
                    catch (JsonException e)
                    {
                        Debug.LogError("Loading failed for " + fullPath + " " + e.Message + " stack trace: " + e.StackTrace);
                        data = CreateDefaultSaveDictionary();
                        corrupted = true;
                    }
                }
            }

            //fix data if some reserved keys are missing
            if(!data.ContainsKey(TIMESTAMP_SAVE_KEY))
            {
                data[TIMESTAMP_SAVE_KEY] = DateTime.MinValue.ToString("s");
            }
            if(!data.ContainsKey(GAME_VERSION_SAVE_KEY))
            {
                data[GAME_VERSION_SAVE_KEY] = 0.ToString();
            }
            if(!data.ContainsKey(SAVE_VERSION_SAVE_KEY))
            {
                data[SAVE_VERSION_SAVE_KEY] = 0.ToString();
            }
            
            // Only a parse failure rewrites the file here; reserved keys filled in for a readable
            // file reach disk on the next save.
            if (corrupted)
            {
                SafeSave(data, fullPath);
            }

            return data;
        }

        /// <summary>
        /// The three reserved entries are written into the caller's dictionary itself, so that
        /// dictionary keeps them after the call.
        /// </summary>
        private void SaveToFile(Dictionary<string, string> data, ulong saveVersion, string gameVersion, bool isBackUp)
        {
            string fullPath = isBackUp ? _fullBackUpFilePath : _fullPath;
            if (!File.Exists(fullPath))
            {
                File.Create(fullPath).Dispose();
            }

            data[TIMESTAMP_SAVE_KEY] = TimeManager.GetCurrentTime().ToString("s");
            data[GAME_VERSION_SAVE_KEY] = gameVersion;
            data[SAVE_VERSION_SAVE_KEY] = saveVersion.ToString();
            SafeSave(data, fullPath);
        }

        public void SaveToFile(Dictionary<string, string> data, ulong saveVersion, string gameVersion)
        {
            SaveToFile(data, saveVersion, gameVersion, false);
        }

        public void SaveBackupToFile(Dictionary<string, string> data, ulong saveVersion, string gameVersion)
        {
            SaveToFile(data, saveVersion, gameVersion, true);
        }


        /// <summary>
        /// StreamWriter overwrites the whole file. Errors are logged and swallowed, so callers
        /// cannot tell that a write failed.
        /// </summary>
        private void SafeSave(Dictionary<string, string> saveData, string fullPath)
        {
            try
            {
                using (StreamWriter sw = new StreamWriter(fullPath))
                {
                    using (JsonTextWriter writer = new JsonTextWriter(sw))
                    {
                        _serializer.Serialize(writer, saveData);
                    }
                }
            }
            catch (System.Exception e)
            {
                Debug.LogError("Saving failed " + fullPath + " " + e.Message + " stack trace: " + e.StackTrace);
            }
        }

        /// <summary>
        /// After this, the next load creates both files again empty and returns a dictionary at
        /// version 0.
        /// </summary>
        public void RemoveAllData()
        {
            if (File.Exists(_fullPath))
            {
                File.Delete(_fullPath);
            }

            if (File.Exists(_fullBackUpFilePath))
            {
                File.Delete(_fullBackUpFilePath);
            }
        }
    }
}
