using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityUtilities;

namespace SiegeCastles
{
    //manages player's quest progress
    public class QuestManager : ImmortalSingletonBase<QuestManager>
    {
        #region EVENTS
        public delegate QuestIdentifier QuestUpdatedEvent();
        public event System.Action<QuestIdentifier> OnQuestUpdated;
        #endregion
        
        #region PROPERTIES
        /// <summary>
        /// Rebuilt by RefreshQuests with one new entry per quest in the data store, so changing
        /// these entries never touches the saved player data.
        /// </summary>
        private List<QuestProgression> _allQuests;
        /// <summary>
        /// Read through PlayerManager on every access; adding to or clearing this list changes the
        /// player data that gets saved.
        /// </summary>
        private List<QuestProgression> _questProgressions => GenericManager<PlayerManager>.Instance.PlayerData.QuestProgressions;
        private List<QuestFragmentPossession> _questFragmentsOwned => GenericManager<PlayerManager>.Instance.PlayerData.QuestFragmentsOwned;
        #endregion

        #region MONOBEHAVIOUR
        private void Awake()
        {
            InitializeSingleton(this);
        }
        
        private void Start()
        {
            // _allQuests stays null until this first refresh, so GetOpenQuests and
            // GetTrackedQuests throw if called earlier.
            RefreshQuests();
        }

        private void Update()
        {
            //debug shortcuts, only available in the kingdom
            if (Utility.GetDebugKeyDown("c") && GenericManager<StateManager>.Instance.CurrentState == GameState.Kingdom)
            {
                // Both lists are cleared in place, and the snapshot is rebuilt before listeners
                // are told and the data is saved.
                _questProgressions.Clear();
                _questFragmentsOwned.Clear();
                RefreshQuests();

                // Undefined is passed because no single quest changed.
                OnQuestUpdated?.Invoke(QuestIdentifier.Undefined);
                GenericManager<SaveLoadManager>.Instance.Save(false);
            }

            if (Utility.GetDebugKeyDown("f") && GenericManager<StateManager>.Instance.CurrentState == GameState.Kingdom)
            {
                UpdateFragments(QuestFragmentType.StarCallerUnlock, 1);
            }

            if (Utility.GetDebugKeyDown("q") && GenericManager<StateManager>.Instance.CurrentState == GameState.Kingdom)
            {
                // Only the first started quest in list order is advanced.
                QuestProgression activeQuest = GetActiveQuests().FirstOrDefault();
                if (activeQuest != null)
                {
                    AdvanceQuest(activeQuest.QuestIdentifier);
                }
            }
        }
        #endregion

        #region FUNCTIONS
        //gets the progression of a given quest
        //or null if there is no progress
        public QuestProgression GetQuestProgressionOrDefault(QuestIdentifier identifier)
        {
            // The first match wins, so later duplicate entries for the same quest are ignored.
            return _questProgressions.FirstOrDefault(quest => quest.QuestIdentifier == identifier);
        }
        
        //gets the active quest progressions defined by the player
        //query is run against the server data and not against _allQuests
        public IEnumerable<QuestProgression> GetActiveQuests()
        {
            return _questProgressions.Where(progression => progression.QuestStatus == QuestStatus.Started);
        }
        
        //gets all quests that are currently allowed to be started
        //query is run against the local list, so a refresh must have been performed in the frame
        public IEnumerable<QuestProgression> GetOpenQuests()
        {
            // A quest with no player entry shows here once its level requirements hold, even if it
            // still lacks fragments.
            return _allQuests.Where(progression => progression.QuestStatus == QuestStatus.NotStarted);
        }
        
        //gets all quests that the player can still progress towards
        public IEnumerable<QuestProgression> GetTrackedQuests()
        {
            // Completed quests and quests still Undefined (requirements unmet) are left out.
            return _allQuests.Where(progression => progression.QuestStatus == QuestStatus.NotStarted || progression.QuestStatus == QuestStatus.Started);
        }
        
        //gets the completed quest progressions defined by the player
        //query is run against the server data and not against _allQuests
        public IEnumerable<QuestProgression> GetCompletedQuests()
        {
            return _questProgressions.Where(progression => progression.QuestStatus == QuestStatus.Completed);
        }

        //resets current quest state and refreshes in preparation for a query
        public void RefreshQuests()
        {
            //create a default instance for each quest
            _allQuests = QuestDataStore.Reference.AllQuests.Values.Select(questData => new QuestProgression()
            {
                QuestIdentifier = questData.QuestIdentifier,
                QuestStatus = QuestStatus.Undefined
            }).ToList();

            //overwrite with data from server
            foreach (QuestProgression progression in _questProgressions)
            {
                // Player entries whose quest is not in the data store find no match and never
                // reach the snapshot.
                QuestProgression foundProgression = _allQuests.Find(item => item.QuestIdentifier == progression.QuestIdentifier);
                if (foundProgression != null)
                {
                    foundProgression.QuestStatus = progression.QuestStatus;
                }
            }

            //Evaluate state for locally only quests
            foreach (QuestProgression progression in _allQuests)
            {
                // Only quests with no player entry are still Undefined here. Fragments are skipped
                // so a quest blocked only by fragments counts as open, which
                // ShouldDropFragmentsFromChest relies on.
                if (progression.QuestStatus == QuestStatus.Undefined && CheckQuestRequirements(progression.QuestIdentifier, true))
                {
                    progression.QuestStatus = QuestStatus.NotStarted;
                }
            }
        }

        //returns whether the given quest can be started
        public bool CanStartQuest(QuestIdentifier quest)
        {
            BaseQuestData questData = QuestDataStore.Reference.GetQuestDataOrDefault(quest);
            if (questData == null)
            {
                return false;
            }

            QuestProgression currentProgression = GetQuestProgressionOrDefault(quest);
            // An existing entry blocks a start unless the quest is Repeatable and Completed, so a
            // started repeatable quest cannot be restarted.
            if (currentProgression != null)
            {
                //repeatable quests can be performed multiple times
                //all others can only be performed once
                if (questData.QuestType != QuestType.Repeatable || currentProgression.QuestStatus != QuestStatus.Completed)
                {
                    return false;
                }
            }

            //quests can only start if they meet their defined requirements
            if (!CheckQuestRequirements(quest))
            {
                return false;
            }
            
            return true;
        }

        //returns whether the given quest has all stages completed
        public bool CanCompleteQuest(QuestIdentifier quest)
        {
            BaseQuestData questData = QuestDataStore.Reference.GetQuestDataOrDefault(quest);
            if (questData == null)
            {
                return false;
            }

            QuestProgression currentProgression = GetQuestProgressionOrDefault(quest);
            if (currentProgression == null)
            {
                //quest hasnt even started
                return false;
            }
            
            // With 3 stages the index must reach 3: three advances after starting, and the fourth
            // call completes. The status check keeps a completed quest from completing again.
            return currentProgression.CurrentStageIndex >= questData.Stages.Count && currentProgression.QuestStatus == QuestStatus.Started;
        }

        //returns the stage that holds the stage's information
        //or null if all stages have been completed
        public BaseQuestStage GetCurrentStageDataOrDefault(QuestIdentifier quest)
        {
            BaseQuestData questData = QuestDataStore.Reference.GetQuestDataOrDefault(quest);
            if (questData == null)
            {
                return null;
            }

            QuestProgression currentProgression = GetQuestProgressionOrDefault(quest);
            if (currentProgression == null)
            {
                //quest hasnt even started
                return null;
            }
            
            //quest has already been completed
            if (currentProgression.CurrentStageIndex > questData.Stages.Count - 1)
            {
                // This is also reached by a started quest whose stages are all done but which has
                // not been completed yet.
                return null;
            }
            
            return questData.Stages[currentProgression.CurrentStageIndex];
        }

        //returns the quest status of a given questIdentifier
        //possible outcomes are is NotStarted, Started, Completed
        public QuestStatus GetQuestStatus(QuestIdentifier quest)
        {
            QuestProgression currentProgression = GetQuestProgressionOrDefault(quest);
            if (currentProgression == null)
            {
                // No player entry reads as NotStarted even when requirements are unmet, unlike the
                // snapshot, which leaves those quests Undefined.
                return QuestStatus.NotStarted;
            }

            return currentProgression.QuestStatus;
        }

        //advances a given quest to its next stage after fulfilling its given requirement,
        //might result in advancing it from NotStarted to Started or completing it wholly
        public void AdvanceQuest(QuestIdentifier quest)
        {
            if (QuestDataStore.Reference.GetQuestDataOrDefault(quest) == null)
            {
                return;
            }
            
            AdvanceQuestStatus(quest);
            // StartQuest and CompleteQuest already refresh, notify and save, so listeners can get
            // OnQuestUpdated twice for one call. This pass also covers the plain stage increment.
            RefreshQuests();
            
            QuestProgression progression = GetQuestProgressionOrDefault(quest);
            // progression is null when the quest had no entry and could not be started.
            GenericManager<AnalyticsManager>.Instance.SendQuestAnalytics(progression);
            
            OnQuestUpdated?.Invoke(quest);
            GenericManager<SaveLoadManager>.Instance.Save(false);
        }

        private void AdvanceQuestStatus(QuestIdentifier quest)
        {
            // Each call takes exactly one step. Trying a start first lets a completed repeatable
            // quest restart. Checking completion before the increment means a quest with all
            // stages done is completed instead of advanced.
            if (CanStartQuest(quest))
            {
                StartQuest(quest);
                return;
            }

            if (CanCompleteQuest(quest))
            {
                CompleteQuest(quest);
                return;
            }

            QuestProgression progression = GetQuestProgressionOrDefault(quest);
            if (progression == null)
            {
                return;
            }

            progression.CurrentStageIndex++;
        }

        //starts a given quest.
        //should only be called on quests, that can actually be started!
        private void StartQuest(QuestIdentifier quest)
        {
            if (!CanStartQuest(quest))
            {
                return;
            }
            
            // Fragments are spent before the entry is created or reset. CanStartQuest has just
            // confirmed that enough are owned.
            ResolveQuestRequirements(quest);
            
            //add progression entry for given quest if not present
            QuestProgression progression = GetQuestProgressionOrDefault(quest);
            if (progression == null)
            {
                progression = new QuestProgression()
                {
                    QuestIdentifier = quest,
                    QuestStatus = QuestStatus.NotStarted
                };
                _questProgressions.Add(progression);
            }
            
            //initialize progression
            progression.QuestStatus = QuestStatus.Started;
            // This reset matters for repeatable quests restarted from Completed, whose index is
            // left at Stages.Count.
            progression.CurrentStageIndex = 0;
            
            RefreshQuests();
            
            OnQuestUpdated?.Invoke(quest);
            GenericManager<SaveLoadManager>.Instance.Save(false);
        }

        //completes a given quest and rewards the player
        //should only be called on quests, that have met their completion requirements!
        private void CompleteQuest(QuestIdentifier quest)
        {
            BaseQuestData questData = QuestDataStore.Reference.GetQuestDataOrDefault(quest);
            if (questData == null)
            {
                return;
            }
            
            QuestProgression progression = GetQuestProgressionOrDefault(quest);
            if (progression == null)
            {
                return;
            }
            
            if (!CanCompleteQuest(quest))
            {
                return;
            }

            //set quest completed
            progression.QuestStatus = QuestStatus.Completed;

            //reward user
            foreach (RewardItemBase reward in questData.Rewards)
            {
                // The rewards go into the inventory here. The popup gets separate generic items
                // built from the same list, kept in list order by the queue.
                reward.AddRewardToInventory();
            }
            
            Queue<GenericRewardItem> rewardItems = new Queue<GenericRewardItem>(questData.Rewards.Select(reward => reward.AsGenericRewardItem()));
            GenericManager<PopupManager>.Instance.GenericRewardsPopup.SetRewards(rewardItems);
            GenericManager<PopupManager>.Instance.GenericRewardsPopup.LoadReward();
            
            RefreshQuests();
            
            OnQuestUpdated?.Invoke(quest);
            GenericManager<SaveLoadManager>.Instance.Save(false);
        }

        //returns the amount of fragments a player currently owns 
        public int GetFragmentsOwned(QuestFragmentType type)
        {
            QuestFragmentPossession possession = _questFragmentsOwned.Find(item => item.FragmentType == type);
            if (possession == null)
            {
                // A missing type counts as zero, and no entry is created for it.
                return 0;
            }

            return possession.Amount;
        }
        
        //updates the amount of fragments a player currently owns
        //is used both for adding and removing fragments
        public bool UpdateFragments(QuestFragmentType type, int amount)
        {
            QuestFragmentPossession possession = _questFragmentsOwned.Find(item => item.FragmentType == type);
            if (possession == null)
            {
                // The zero entry stays even if the update below is refused.
                possession = new QuestFragmentPossession()
                {
                    FragmentType = type,
                    Amount = 0
                };
                _questFragmentsOwned.Add(possession);
            }

            // Example: owning 2 and passing -3 is refused and leaves 2; passing -2 leaves 0.
            if (possession.Amount + amount < 0)
            {
                //if this would drop the amount of available fragments below 0, then deny the update
                return false;
            }

            possession.Amount += amount;
            return true;
        }

        //returns if storage contains fragments that unlock quests
        //available fragments depends on the currently to started quests
        public bool ShouldDropFragmentsFromChest()
        {
            // GetOpenQuests reads the snapshot, so it is refreshed first.
            RefreshQuests();
            foreach (QuestProgression progression in GetOpenQuests())
            {
                // Only the first fragment requirement of each quest is looked at.
                QuestFragmentRequirement requirement = GetQuestRequirementOrDefault<QuestFragmentRequirement>(progression.QuestIdentifier, QuestRequirement.Fragments);
                if (requirement == null)
                {
                    continue;
                }
                
                //check if the full quest can be started just because it doesn't have enough fragments collected
                if (GetFragmentsOwned(requirement.FragmentType) < requirement.Amount)
                {
                    // This returns true as soon as any open quest lacks its fragments, e.g. owning
                    // 1 of 3.
                    return true;
                }
            }

            return false;
        }

        //returns whether a given quests meets all its requirements
        public bool CheckQuestRequirements(QuestIdentifier quest, bool excludeFragmentCheck = false)
        {
            BaseQuestData questData = QuestDataStore.Reference.GetQuestDataOrDefault(quest);
            if (questData == null)
            {
                return false;
            }
            
            //check quest requirements
            foreach (BaseQuestRequirement requirement in questData.Requirements)
            {
                // Every requirement must pass. Types not handled below count as met.
                switch (requirement.RequirementType)
                {
                    case QuestRequirement.Level:
                        // RequirementType must match the concrete class, or this cast throws.
                        int requiredLevel = ((QuestLevelRequirement)requirement).LevelRequirement;
                        int currentLevel = GenericManager<PlayerManager>.Instance.PlayerData.PlayerLevel;
                        if (currentLevel < requiredLevel)
                        {
                            return false;
                        }
                        break;
                    
                    case QuestRequirement.Fragments:
                        // RefreshQuests passes true so that fragment shortage alone does not hide
                        // a quest.
                        if (excludeFragmentCheck)
                        {
                            break;
                        }

                        QuestFragmentRequirement fragmentsRequirement = (QuestFragmentRequirement)requirement;
                        if (GetFragmentsOwned(fragmentsRequirement.FragmentType) < fragmentsRequirement.Amount)
                        {
                            return false;
                        }
                        break;
                }
            }

            return true;
        }

        //returns the actual requirement instance of a given type for a quest requirement
        //or null if there is no matching requirement
        public T GetQuestRequirementOrDefault<T>(QuestIdentifier quest, QuestRequirement requirementType) where T : BaseQuestRequirement
        {
            BaseQuestData questData = QuestDataStore.Reference.GetQuestDataOrDefault(quest);
            if (questData == null)
            {
                return null;
            }

            foreach (BaseQuestRequirement requirement in questData.Requirements)
            {
                if (requirement.RequirementType != requirementType)
                {
                    continue;
                }

                switch (requirement.RequirementType)
                {
                    case QuestRequirement.Undefined:
                        // Asking for Undefined returns null at once. Unknown types are logged and
                        // the search goes on.
                        return null;
                    case QuestRequirement.Level:
                        // The cast to T throws if T does not match the requirement's concrete
                        // class.
                        return (T)requirement;
                    case QuestRequirement.Fragments:
                        return (T)requirement;
                    default:
                        Debug.LogError($"GetQuestRequirementOrDefault: Unknown quest requirement {requirement.RequirementType}");
                        break;
                }
            }

            return null;
        }

        //resolves all requirements for a given quest
        //new quests might want to start after resolving a requirement
        private void ResolveQuestRequirements(QuestIdentifier quest)
        {
            BaseQuestData questData = QuestDataStore.Reference.GetQuestDataOrDefault(quest);
            if (questData == null)
            {
                return;
            }

            foreach (BaseQuestRequirement requirement in questData.Requirements)
            {
                switch (requirement.RequirementType)
                {
                    case QuestRequirement.Undefined:
                    case QuestRequirement.Level:
                        break;
                    case QuestRequirement.Fragments:
                        QuestFragmentRequirement fragmentRequirement = (QuestFragmentRequirement)requirement;
                        // A refused deduction is only logged, and the quest still starts.
                        if (!UpdateFragments(fragmentRequirement.FragmentType, -fragmentRequirement.Amount))
                        {
                            Debug.LogError($"Resolving fragment requirement failed");
                        }
                        break;
                    default:
                        Debug.LogError($"ResolveQuestRequirements: unknown requirement {requirement.RequirementType}");
                        break;
                }
            }
        }
        #endregion
    }
}
