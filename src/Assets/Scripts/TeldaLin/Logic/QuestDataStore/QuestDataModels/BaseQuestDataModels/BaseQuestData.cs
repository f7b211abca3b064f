/*
 * Serializable data model for quests. An abstract base quest exposes its stages and requirements,
 * and the multistage battle quest fills both from its own serialized fields. Alongside are a
 * battle stage type, fragment definitions, the two requirement kinds, a fragment holding count and
 * a per-quest progression record that tracks status and current stage index. Nearly everything is
 * plain fields; the only logic is the stage's choice of opponent data source and the lazily built
 * requirement list.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

#pragma warning disable 1591
namespace SiegeCastles
{
    [Serializable]
    public abstract class BaseQuestData
    {
        [Header("Base Quest Data")]
        public QuestIdentifier QuestIdentifier;
        public QuestMode QuestMode;
        public QuestType QuestType;
        public Sprite QuestTrackerIcon;
        public LocalizationKey QuestTitle;
        public List<RewardItemBase> Rewards;

        public abstract IReadOnlyList<BaseQuestStage> Stages { get; }
        
        public abstract IReadOnlyList<BaseQuestRequirement> Requirements { get; }
    }

    [Serializable]
    public abstract class BaseQuestStage
    {
        public int QuestSummaryTrackerIcon;
        public List<RewardItemBase> Rewards;
    }
    
    [Serializable]
    public class BattleQuestStage : BaseQuestStage
    {
        [Header("Opponent configuration - local/online (NOT IMPLEMENTED)")]
        public bool LocalOpponent;
        public TextAsset LocalOpponentCastle;
        public string RemoteOpponentCastleData;

        public DialogueType BattleStartDialogue;
        public DialogueType BattleEndDialogue;

        public QuestProgressDisplayIcon QuestProgressDisplayIcon;
        
#pragma warning disable 1591
        /// <summary>
        /// Chooses the source by LocalOpponent: the assigned TextAsset's text when true, so
        /// LocalOpponentCastle must be set then, otherwise the stored string.
        /// </summary>
        public string RawOpponentData
        {
            get
            {
                if (LocalOpponent)
                {
                    return LocalOpponentCastle.text;
                }

                return RemoteOpponentCastleData;
            }
        }
#pragma warning restore 1591
    }

    [Serializable]
    public class MultistageBattleQuestData : BaseQuestData
    {
        [Header("Multistage Battle Quest Data")]
        public LocalizationKey QuestStoryLocalizationKey;
        
        public bool DisplayProgressRewardStage;
        public QuestLevelRequirement LevelRequirement;
        public QuestFragmentRequirement FragmentRequirement;
        public List<BattleQuestStage> BattleQuestStages;

        /// <summary>
        /// As a private field without SerializeField it is not serialized, so each loaded instance
        /// rebuilds it on first access.
        /// </summary>
        private List<BaseQuestRequirement> _requirements;
        /// <summary>
        /// Hands out the serialized stage list itself through the base type's read-only view,
        /// without building a new list.
        /// </summary>
        public override IReadOnlyList<BaseQuestStage> Stages => BattleQuestStages;
        
        /// <summary>
        /// Built on first read from the two requirement fields and then cached. The list keeps the
        /// objects present at that moment, so assigning a new LevelRequirement or
        /// FragmentRequirement afterwards is not reflected.
        /// </summary>
        public override IReadOnlyList<BaseQuestRequirement> Requirements
        {
            get
            {
                if (_requirements == null)
                {
                    _requirements = new List<BaseQuestRequirement>
                    {
                        LevelRequirement,
                        FragmentRequirement
                    };
                }
                
                return _requirements;
            }
        }
    }
    
    [Serializable]
    public class QuestFragmentData
    {
        public QuestFragmentType Type;
        public Sprite Icon;
        public LocalizationKey NameLocalizationKey;
    }

    [Serializable]
    public abstract class BaseQuestRequirement
    {
        public QuestRequirement RequirementType;
    }

    [Serializable]
    public class QuestLevelRequirement : BaseQuestRequirement
    {
        public int LevelRequirement;
    }
    
    [Serializable]
    public class QuestFragmentRequirement : BaseQuestRequirement
    {
        public QuestFragmentType FragmentType;
        public int Amount;
    }

    [Serializable]
    public class QuestFragmentPossession
    {
        public QuestFragmentType FragmentType;
        public int Amount;
    }
    
    [Serializable]
    public class QuestProgression
    {
        public QuestIdentifier QuestIdentifier;
        public QuestStatus QuestStatus;
        public int CurrentStageIndex;
    }
}
