/*
 * Enumerations naming analytics events, funnel progression steps and a user-type dimension. They
 * hold no logic, so their only contract is the integer each member carries.
 */
namespace SiegeCastles
{
    /// <summary>
    /// Same member names and order as BackendUserType, so both types give NormalUser the value 0
    /// and DeveloperUser the value 1.
    /// </summary>
    public enum GameAnalyticsCustomDimension01Values
    {
        NormalUser,
        DeveloperUser,
    }

    /// <summary>
    /// Values are implicit and follow declaration order: Battle0_Start_PlayerTheme_1 is 0 and
    /// Chest_Open is 4. Inserting, removing or reordering a member renumbers every member after it.
    /// </summary>
    public enum GameAnalyticsEvent
    {
        Battle0_Start_PlayerTheme_1,
        Battle0_1_BotName_2,
        Battle0_1_PvP,
        Battle0_1_SecondsPlayed,

        Chest_Open,
        Chest_Offer_0,
        Chest_AdClaim_0,
        Chest_Claim_0,
        Chest_Menu_Open,
        Chest_RewardPosition_0_1,

        Castle_Building,
        Item_Merge_0,

        Store_Entered,
        Credits_Entered,
        Forum_Entered,
        Feedback_Entered,

        SoftCurrencyOffer_Purchased_0,

        Advertisement_0_1_Shown,
        Advertisement_0_1_AttemptedToShow,
        Advertisement_0_1_ShowFailed,
        Advertisement_0_FailedToLoad,
        Advertisement_0_1_Clicked,

        AfkReward_Shown,

        HardCurrency_Confirmation_Shown_0,
        HardCurrency_Confirmation_Declined_0,
        HardCurrency_Confirmation_Confirmed_0,
        HardCurrency_Insufficient_Pressed_0,

        SoftCurrency_Insufficient_Pressed_0,
        SoftCurrency_Confirmation_Shown_0,
        SoftCurrency_Confirmation_Declined_0,
        SoftCurrency_Confirmation_Confirmed_0,

        Chest_Reroll,
        Chest_RerollOffer_0,

        Advertisement_0_1_ButtonClicked,

        ScrapCurrency_Confirmation_Shown_0,
        ScrapCurrency_Confirmation_Confirmed_0,
        ScrapCurrency_Confirmation_Declined_0,

        Chest_Purchase,
        Log_In,
        SocialLogin_0,
        LevelUp_0,
    }

    /// <summary>
    /// Numbering starts at 101 and counts up by one, so FTEChestRewardSelected is 119.
    /// </summary>
    public enum GameAnalyticsProgression
    {
        FTEPrivacyPolicyAccepted = 101,
        FTETutorialBattleEnter,
        FTETutorialBattleComplete,
        FTEKingdomEnter,
        FTEKingdomBuildingEnter,
        FTEKingdomBuildingComplete,
        FTERealBattleEnter,
        FTERealBattleExit,
        FTEChestEnter,
        FTEChestOpen,
        FTEChestExit,
        FTEKingdomFarmBuildStart,
        FTEKingdomFarmBuildEnd,
        FTEKingdomFarmTaskStart,
        FTETutorialDialogue1Start,
        FTETutorialDialogue2Start,
        FTECastleBlocksPlaced,
        FTECastleWeaponPlaced,
        FTEChestRewardSelected,

        /// <summary>
        /// The explicit 121 pins this member and every later one (121 to 131) and leaves 120
        /// unused. One member added just above takes 120 without shifting them, but a second would
        /// duplicate 121, which the compiler accepts without warning.
        /// </summary>
        FTEChestRewardsAccepted = 121,
        FTEChestPromptExitToKingdom,
        FTEKingdomTutorialDialogue4Start,
        FTEKingdomPromptBuild,
        FTEKingdomTutorialDialogue5Start,
        FTETutorial2Dialogue1Start,
        FTETutorial2PromptToSelectBlock,
        FTETutorial2PromptToPressMerge,
        FTETutorial2ConfirmMerge,
        FTETutorial2Dialogue2Start,
        FTETutorialCompleted,
    }
}
