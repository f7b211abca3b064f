/*
 * Asset that indexes built-in multistage battle quests by identifier and fragment definitions by
 * type, and returns progress icons by enum value. Initialize must run before any lookup or before
 * reading AllQuests, because both dictionaries are only created there. Reference reaches the
 * instance through the state manager's configuration preset.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityUtilities;

#pragma warning disable 0108, 0109
namespace SiegeCastles
{
    [CreateAssetMenu(menuName = "Quest/QuestDataStore")]
    public class QuestDataStore : ScriptableObject
    {
        public int MaxDisplayedQuestsInTracker;
        
        public GameObject QuestDetailProgressDisplayIconPrefab;
        public List<Sprite> QuestDetailProgressIcons;

        [SerializeField] private List<MultistageBattleQuestData> _builtInMultistageBattleQuestData;
        [SerializeField] private List<QuestFragmentData> _fragmentData;
        
        private Dictionary<QuestIdentifier, BaseQuestData> _questDataLookup;
        private Dictionary<QuestFragmentType, QuestFragmentData> _fragmentDataLookup;
        
#pragma warning disable 1591
        public IReadOnlyDictionary<QuestIdentifier, BaseQuestData> AllQuests => _questDataLookup;

        /// <summary>
        /// Static shortcut that only works once the StateManager instance and its configuration
        /// preset exist.
        /// </summary>
        public static QuestDataStore Reference =>
            GenericManager<StateManager>.Instance.ConfigurationPreset.QuestDataStore;
#pragma warning restore 1591
        
        /// <summary>
        /// Initializes the dictionary storing all quest data.
        /// Earlier quests take precedence over later quests
        /// </summary>
        public void Initialize()
        {
            // Both dictionaries are recreated, so calling Initialize again rebuilds them from the
            // serialized lists instead of adding duplicates.
            _questDataLookup = new Dictionary<QuestIdentifier, BaseQuestData>();
            
            // loop through all built in quests
            foreach (MultistageBattleQuestData jsonData in _builtInMultistageBattleQuestData)
            {
                if (_questDataLookup.ContainsKey(jsonData.QuestIdentifier))
                {
                    Debug.LogError($"QuestDataStore: Quest {jsonData.QuestIdentifier} already exists in lookup");
                    continue;
                }
                
                _questDataLookup.Add(jsonData.QuestIdentifier, jsonData);
            }

            _fragmentDataLookup = new Dictionary<QuestFragmentType, QuestFragmentData>();

            foreach (QuestFragmentData fragmentData in _fragmentData)
            {
                if (_fragmentDataLookup.ContainsKey(fragmentData.Type))
                {
                    Debug.LogError($"QuestDataStore: FragmentData {fragmentData.Type} already exists in lookup");
                    continue;
                }
                
                _fragmentDataLookup.Add(fragmentData.Type, fragmentData);
            }
        }
        
        /// <summary>
        /// Gets the quest with matching <paramref name="identifier"/> or null if no such quest exists
        /// </summary>
        /// <param name="identifier">The identifier of the quest</param>
        /// <returns>Quest or null if no such quest exists</returns>
        public BaseQuestData GetQuestDataOrDefault(QuestIdentifier identifier)
        {
            return _questDataLookup.TryGetValue(identifier, out BaseQuestData questData) ? questData : null;
        }
        
#pragma warning disable 1591
        /// <summary>
        /// Casts the untyped result. A missing quest passes through as null, but a quest stored as
        /// a different subclass throws InvalidCastException instead of returning null.
        /// </summary>
        public T GetQuestDataOrDefault<T>(QuestIdentifier identifier) where T : BaseQuestData
        {
            BaseQuestData baseData = GetQuestDataOrDefault(identifier);

            return (T) baseData;
        }

        public QuestFragmentData GetFragmentDataOrDefault(QuestFragmentType type)
        {
            // A fragment type with no serialized entry returns null.
            return _fragmentDataLookup.TryGetValue(type, out QuestFragmentData data) ? data : null;
        }

        /// <summary>
        /// The enum's integer value indexes the sprite list, and out-of-range values return null;
        /// for example, value 3 with three icons fails the upper check (3 &gt; 2) and returns null.
        /// </summary>
        public Sprite GetQuestProgressIconOrDefault(QuestProgressDisplayIcon icon)
        {
            int index = (int) icon;
            
            if(index < 0 || index > QuestDetailProgressIcons.Count - 1)
            {
                return null;
            }

            return QuestDetailProgressIcons[index];
        }
#pragma warning restore 1591
    }
}
