/*
 * Game-wide enumerations for configuration presets, dialogues, easing, modes, screen states,
 * generic rewards and level display.
 */
namespace SiegeCastles
{
    public enum ConfigurationPresets
    {
        MainConfigurationPreset,
        FirstExperienceConfigurationPreset,
    }

    public enum DialogueType
    {
        /// <summary>
        /// Undefined is 0, the default. Values are explicit, and 17 to 20 are unused between the
        /// quest and Tutorial2 dialogues.
        /// </summary>
        Undefined = 0,

        TutorialDialogue1 = 1,
        TutorialDialogue2 = 2,
        TutorialDialogue3 = 3,

        KingdomTutorialDialogue1 = 4,
        KingdomTutorialDialogue2 = 5,
        KingdomTutorialDialogue3 = 6,
        KingdomTutorialDialogue4 = 7,
        KingdomTutorialDialogue5 = 8,
        KingdomTutorialDialogue6 = 9,
        KingdomTutorialDialogue7 = 10,

        QuestDialogueStarCaller1 = 11,
        QuestDialogueStarCaller2 = 12,
        QuestDialogueStarCaller3 = 13,
        QuestDialogueStarCaller4 = 14,
        QuestDialogueStarCaller5 = 15,
        QuestDialogueStarCaller6 = 16,

        Tutorial2Dialogue1 = 21,
        Tutorial2Dialogue2 = 22,
    }

    public enum EaseMode
    {
        Ease,
        Curve,
    }

    public enum GameMode
    {
        Skirmish,
        TutorialBattle,
        Gauntlet,
        PvE,

        /// <summary>
        /// Alias of Skirmish, so both names are 0.
        /// </summary>
        UserBasedMatchMaking = Skirmish,
    }

    public enum GameState
    {
        /// <summary>
        /// Most screens follow a Begin, main, Exit triple. Values are implicit, so Starting is 0
        /// (the default) and None comes last at 24, not 0.
        /// </summary>
        Starting,

        BeginTutorial,
        Tutorial,
        ExitTutorial,

        BeginKingdom,
        Kingdom,
        ExitKingdom,

        BeginCredits,
        Credits,
        ExitCredits,

        BeginStore,
        Store,
        ExitStore,

        BeginBuilding,
        Building,
        ExitBuilding,

        BeginBattle,
        Battle,
        ExitBattle,

        BeginChest,
        Chest,
        ExitChest,

        Manage,
        Leaderboard,

        None,
    }

    /// <summary>
    /// None is 0, the default of an unassigned reward type.
    /// </summary>
    public enum GenericRewardType
    {
        None,
        Chest,
        Gems,
        Gold,
        Avatar,
        Theme,
        Interior,
        Weapon,
        Experience,
        SpiritPoints,
        Decoration,
        RoomBlock,
    }

    public enum HidePlayerLevel
    {
        Control,
        ShowPowerScore,
        HideBoth,
    }
}
