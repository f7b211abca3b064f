using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Newtonsoft.Json.Serialization;
using UnityEngine;
using Object = UnityEngine.Object;

namespace SiegeCastles.Host
{
    /// <summary>
    /// Plays the part of Unity's asset database: loads the shipped data (src/Assets/Data) into
    /// ScriptableObjects and TextAssets. An asset file is `Assets/NAME.json` with `"$type"` and the
    /// asset's fields by name; a field that holds another asset, a sprite, a prefab or a TextAsset
    /// holds its name. TextAssets are the files under `TextAssets/`, named by file name.
    /// </summary>
    public class AssetLoader
    {
        private readonly Dictionary<string, Object> _assets = new Dictionary<string, Object>();
        private readonly Dictionary<string, Object> _placeholders = new Dictionary<string, Object>();
        private readonly Func<string, GameObject> _prefabs;
        private readonly JsonSerializer _serializer;

        public AssetLoader(Func<string, GameObject> prefabs)
        {
            _prefabs = prefabs;
            _serializer = JsonSerializer.Create(new JsonSerializerSettings
            {
                ContractResolver = new UnityFieldsResolver(),
                Converters = { new NamedObjectConverter(this) },
                ObjectCreationHandling = ObjectCreationHandling.Replace,
            });
        }

        /// <summary>True once <see cref="Load"/> has run.</summary>
        public bool Loaded { get; private set; }

        public void Load(string folder)
        {
            string textFolder = Path.Combine(folder, "TextAssets");
            if (Directory.Exists(textFolder))
            {
                foreach (string file in Directory.GetFiles(textFolder, "*", SearchOption.AllDirectories))
                {
                    var asset = new TextAsset(File.ReadAllText(file)) { name = Path.GetFileNameWithoutExtension(file) };
                    _assets[asset.name] = asset;
                }
            }

            var pending = new List<(ScriptableObject, JObject)>();
            string assetFolder = Path.Combine(folder, "Assets");
            foreach (string file in Directory.Exists(assetFolder) ? Directory.GetFiles(assetFolder, "*.json", SearchOption.AllDirectories) : new string[0])
            {
                JObject json = JObject.Parse(File.ReadAllText(file));
                string typeName = (string)json["$type"];
                Type type = FindType(typeName) ?? throw new InvalidOperationException($"{file}: no type {typeName}");
                json.Remove("$type");
                var asset = ScriptableObject.CreateInstance(type);
                asset.name = Path.GetFileNameWithoutExtension(file);
                _assets[asset.name] = asset;
                pending.Add((asset, json));
            }

            foreach (var (asset, json) in pending)
            {
                using (var reader = json.CreateReader())
                {
                    _serializer.Populate(reader, asset);
                }
            }
            Loaded = true;
        }

        public T Get<T>(string name) where T : Object => (T)Resolve(name, typeof(T));

        /// <summary>Every loaded asset of that type, by name order.</summary>
        public IEnumerable<Object> AllOfType(Type type) =>
            _assets.OrderBy(a => a.Key, StringComparer.Ordinal).Select(a => a.Value).Where(type.IsInstanceOfType);

        /// <summary>The first loaded asset of that type (by name order), or null.</summary>
        public Object FirstOfType(Type type) => AllOfType(type).FirstOrDefault();

        private object Resolve(string name, Type type)
        {
            if (string.IsNullOrEmpty(name))
            {
                return null;
            }
            if (_assets.TryGetValue(name, out Object asset) && type.IsInstanceOfType(asset))
            {
                return asset;
            }
            if (typeof(GameObject).IsAssignableFrom(type) || typeof(Component).IsAssignableFrom(type))
            {
                GameObject prefab = _prefabs(name);
                if (prefab != null)
                {
                    return type == typeof(GameObject) ? prefab : prefab.GetComponent(type);
                }
            }
            else if (!typeof(ScriptableObject).IsAssignableFrom(type) && type != typeof(TextAsset))
            {
                // Art and sound: a blank placeholder with the asset's name.
                string key = type.Name + "/" + name;
                if (!_placeholders.TryGetValue(key, out Object placeholder))
                {
                    placeholder = BlankArt(type, name);
                    _placeholders[key] = placeholder;
                }
                return placeholder;
            }
            Debug.LogWarning($"Asset '{name}' of type {type.Name} is not shipped");
            return null;
        }

        /// <summary>A blank placeholder for art, sound or a material.</summary>
        public static Object BlankArt(Type type, string name)
        {
            Object art = type == typeof(Material) ? new Material((Shader)null) : (Object)Activator.CreateInstance(type, true);
            art.name = name;
            return art;
        }

        private static Type FindType(string name) =>
            new[] { typeof(StartManager).Assembly, typeof(Object).Assembly, typeof(Apprien.ApprienConnection).Assembly }
                .SelectMany(a => a.GetTypes())
                .FirstOrDefault(t => t.FullName == name || t.Name == name);

        /// <summary>Unity's serialization rules: public fields and [SerializeField] ones, no properties.</summary>
        private class UnityFieldsResolver : DefaultContractResolver
        {
            protected override List<MemberInfo> GetSerializableMembers(Type objectType)
            {
                var members = new List<MemberInfo>();
                for (Type t = objectType; t != null && t != typeof(object); t = t.BaseType)
                {
                    foreach (FieldInfo field in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    {
                        if ((field.IsPublic || field.IsDefined(typeof(SerializeField))) && !field.IsDefined(typeof(NonSerializedAttribute)))
                        {
                            members.Add(field);
                        }
                    }
                }
                return members;
            }

            protected override JsonProperty CreateProperty(MemberInfo member, MemberSerialization memberSerialization)
            {
                JsonProperty property = base.CreateProperty(member, memberSerialization);
                property.Readable = true;
                property.Writable = true;
                return property;
            }
        }

        private class NamedObjectConverter : JsonConverter
        {
            private readonly AssetLoader _loader;

            public NamedObjectConverter(AssetLoader loader) => _loader = loader;

            public override bool CanConvert(Type objectType) => typeof(Object).IsAssignableFrom(objectType);

            public override object ReadJson(JsonReader reader, Type objectType, object existingValue, JsonSerializer serializer) =>
                reader.TokenType == JsonToken.String ? _loader.Resolve((string)reader.Value, objectType) : null;

            public override void WriteJson(JsonWriter writer, object value, JsonSerializer serializer) =>
                writer.WriteValue(((Object)value)?.name);
        }
    }
}
