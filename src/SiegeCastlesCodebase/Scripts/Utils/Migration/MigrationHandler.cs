/*
 * Brings a saved game up to the current data version at startup by running a fixed chain of
 * version steps in release order. Each step may patch save data, grant or take back resources, and
 * queue release notes for the what's-new popup. The stored version code is read once into a field.
 * Each step compares that field with the version it upgrades from, runs only when no part of the
 * stored code is larger than the matching part of that version, and then overwrites the field with
 * its own target version, so the next step's check sees the new value. A missing code, or one not
 * above 0.3.25, first wipes the save back to starting values and sets the code to 0.0.0; after
 * that the guards that follow pass one after another, except the step gated on the tutorial flag.
 * When the chain ends, the final code goes to the save manager and the start manager is told the
 * pass is over.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityUtilities;

namespace SiegeCastles
{
    /// <summary>
    /// A Unity component that owns the migration pass. The serialized references are set in the
    /// Inspector and are read only by the reset and reward code below; every other piece of game
    /// state is reached through the GenericManager singletons. The pass is entered through
    /// RunMigrations. ResetGame is public, so it can also be called on its own, and it ends with
    /// its own save.
    /// </summary>
    public class MigrationHandler : MonoBehaviour
    {
        /// <summary>
        /// Notified last in Migration, after the final version code has been handed to the save
        /// manager, so it hears about the end of the pass only once every step has had its turn.
        /// </summary>
        [SerializeField] private StartManager _startManager;
        /// <summary>
        /// Supplies the first castle that ResetGame saves into castle slot 0 after a wipe has
        /// cleared all castles.
        /// </summary>
        [SerializeField] private CastleTextAssets _castleTextAssets;
        /// <summary>
        /// Default values that ResetGame writes back into player data and resources: player level,
        /// blueprint count, tutorial flag, gold, spirit points, chest points, experience, scrap and
        /// the starting gem count.
        /// </summary>
        [SerializeField] private StartingValues _startingValues;
        /// <summary>
        /// Looked up once per level in the 0.3.50 step, which pays out the gem part of each
        /// level-up reward from level 2 up to the player's current level.
        /// </summary>
        [SerializeField] private LevelUpRewards _levelUpRewards;
        private string _savingFilePath;
        private string _savingFileDirectory;
        public CastleFileSavingSlots CastleFileSavingSlots;
        /// <summary>
        /// The version the save data is at while the pass runs. It starts as the stored code, may
        /// be set to 0.0.0 by the reset step, and is moved forward by FinalizeMigration after each
        /// step that runs. Every guard compares against it, so its value after one step decides
        /// whether the next step runs. Its final value is what OnMigrationsDone receives.
        /// </summary>
        private string _currentMigrationCode;

        /// <summary>
        /// Entry point of the pass. The stored code has to be loaded before Migration runs, because
        /// the first step and every guard read it. An empty code sends the first step into a full
        /// reset, and a null code does too, since IsHigherVersion treats null as not higher.
        /// </summary>
        public void RunMigrations()
        {
            _currentMigrationCode = GenericManager<SaveLoadManager>.Instance.GetMigrationVersionCode();
            Debug.Log("Current migration version: " + _currentMigrationCode);
            // Sets the privacy-policy flag to 1 on every run, before any step, whatever value the
            // save held.
            GenericManager<PlayerManager>.Instance.PlayerData.PrivacyPolicyAccepted = 1;
            Migration();
        }

        /// <summary>
        /// Runs the steps strictly in release order, and the order is what makes the chain work.
        /// Each guard expects the code left by the step above it, so a new step belongs at the
        /// bottom, takes the previous step's target as its from-version, and finalizes to its own
        /// target. Steps whose from-version the stored code has already passed return at once. A
        /// save stored at 1.7.0 therefore changes nothing here: every guard finds a larger part,
        /// and the tutorial-gated step does not move the code either.
        /// </summary>
        private void Migration()
        {
            Debug.Log("Running migrations");
            // Only the target code is passed. This step compares the stored code with 0.3.25
            // itself and does not use the usual guard, because that guard parses each part with
            // int.Parse, which throws on the single empty part an empty code splits into.
            Migration_0_0_0("0.0.0"); // Default, first version installed
            // First versioned step. After a reset the code is 0.0.0. Against 0.3.25 no part of
            // 0.0.0 is larger (0 against 3, 0 against 25), so the step runs and leaves 0.3.36 for
            // the next guard.
            Migration_0_3_36("0.3.25", "0.3.36");
            Migration_0_3_40("0.3.36", "0.3.40");
            Migration_0_3_50("0.3.40", "0.3.50");
            Migration_0_3_55("0.3.50", "0.3.55");
            Migration_0_3_79("0.3.55", "0.3.79");
            Migration_0_3_83("0.3.79", "0.3.83");
            Migration_0_3_90("0.3.83", "0.3.90");
            Migration_0_3_90("0.3.83", "0.3.90");
            Migration_0_4_00("0.3.90", "0.4.0");
            Migration_0_4_12("0.4.0", "0.4.12");
            Migration_0_5_00("0.4.12", "0.5.0");
            Migration_0_5_10("0.5.0", "0.5.10");
            Migration_0_5_25("0.5.10", "0.5.25");
            Migration_0_5_50("0.5.25", "0.5.50");
            Migration_0_5_90("0.5.50", "0.5.90");
            Migration_1_0_0("0.5.90", "1.0.0");
            Migration_1_0_1("1.0.0", "1.0.1");
            Migration_1_0_3("1.0.1", "1.0.3");
            Migration_1_0_5("1.0.3", "1.0.5");
            Migration_1_0_9("1.0.5", "1.0.9");
            // This step's from-version is 1.0.14, while the step above ends at 1.0.9. The guard
            // still lets a 1.0.9 code through: 1 and 0 match, and 9 is below 14, so no part is
            // larger. A stored 1.0.14 passes as an exact match.
            Migration_1_0_25("1.0.14", "1.0.25");
            Migration_1_0_30("1.0.25", "1.0.30");
            Migration_1_1_0("1.0.30", "1.1.0");
            Migration_1_1_2("1.1.0", "1.1.2");
            Migration_1_1_7("1.1.2", "1.1.7");
            Migration_1_1_9("1.1.7", "1.1.9");
            Migration_1_1_45("1.1.9", "1.1.45");
            Migration_1_2_4("1.1.45", "1.2.4");
            Migration_1_2_9("1.2.4", "1.2.9");
            Migration_1_2_16("1.2.9", "1.2.16");
            Migration_1_3_0("1.2.16", "1.3.0");
            Migration_1_4_4("1.3.0", "1.4.4");
            Migration_1_4_17("1.4.4", "1.4.17");
            Migration_1_4_29("1.4.17", "1.4.29");
            // This guard expects 1.4.29, which the step above sets only when the tutorial flag is
            // 0. If that step did nothing, the code is still 1.4.17, and 17 is below 29, so this
            // guard passes anyway and the chain goes on.
            Migration_1_5_0("1.4.29", "1.5.0");
            Migration_1_6_2("1.5.0", "1.6.2");
            Migration_1_6_7("1.6.2", "1.6.7");
            Migration_1_7_0("1.6.7", "1.7.0");
            // The logged and stored code is the last target reached, or the stored code unchanged
            // if no step ran.
            Debug.Log($"Migrations done Stored version code {_currentMigrationCode}");
            // The save manager receives the code before the start manager is notified on the next
            // line.
            GenericManager<SaveLoadManager>.Instance.OnMigrationsDone(_currentMigrationCode);
            _startManager.MigrationsEnded();
        }

        /// <summary>
        /// The only step that can wipe progress. Unlike the others it has no from-version, and it
        /// sets the code to 0.0.0 rather than to a release number, so the code then sits below
        /// every later from-version.
        /// </summary>
        private void Migration_0_0_0(string migrationCode)
        {
            // Resets when the code is empty or not above 0.3.25. Examples: 0.3.25 is not higher
            // because all parts are equal; 0.3.9 is not higher because 9 is below 25 when compared
            // as numbers; 0.3.36 is higher at its last part and skips the reset. A code with more
            // parts than 0.3.25 would run past the three parts of that comparison string.
            if ((_currentMigrationCode == string.Empty || !IsHigherVersion(_currentMigrationCode, "0.3.25")))
            {
                // ResetGame ends with its own save call, made before the code below is changed.
                // The new code reaches the save manager only at the end of the pass.
                ResetGame("Initial migration");
                Debug.Log($"Run migration for (none) -> {migrationCode}");
                // With the code at 0.0.0, the guards that follow pass one after another, because
                // each step moves the code to exactly the from-version the next one expects.
                _currentMigrationCode = migrationCode;
            }
        }

        private void Migration_0_3_36(string previousMigrationCode, string newMigrationCode)
        {
            // A true result means skip: the stored code has a part larger than the matching part
            // of 0.3.25. For 0.3.40 that is 40 against 25. For 0.3.25 or 0.0.0 no part is larger,
            // so the notes below are queued.
            if (CheckMigrationRequirement(previousMigrationCode))
            {
                return;
            }
            // The first line queued for each version is its own target code, so each version's
            // block of notes begins with its version. A save that crosses several versions in one
            // pass gets each block queued in chain order.
            GenericManager<PopupManager>.Instance.WhatsNewPopup.Add(newMigrationCode);
            GenericManager<PopupManager>.Instance.WhatsNewPopup.Add("We hope everyone is having a safe and warm summer! Here is your newest update to Siege Castles:");
            GenericManager<PopupManager>.Instance.WhatsNewPopup.Add("* Battle AI improved - firing siege weapons is more accurate to balance better Arcande Shields from the previous update.");
            GenericManager<PopupManager>.Instance.WhatsNewPopup.Add("* New fancy store!");
            GenericManager<PopupManager>.Instance.WhatsNewPopup.Add("* Simplified weapon cooldown display");
            GenericManager<PopupManager>.Instance.WhatsNewPopup.Add("* Updated icons in parts of the UI");
            // End is called with the platform newline once per block, after the block's last Add.
            GenericManager<PopupManager>.Instance.WhatsNewPopup.End(Environment.NewLine);

            // Moving the code to 0.3.36 is what lets the guard of the 0.3.40 step, which expects
            // 0.3.36, pass next.
            FinalizeMigration(previousMigrationCode, newMigrationCode);
        }

        private void Migration_0_3_40(string previousMigrationCode, string newMigrationCode)
        {
            // Runs for a code of exactly 0.3.36, or for any code with no part above 0, 3 or 36. A
            // save at 0.3.40 skips, because 40 exceeds 36.
            if (CheckMigrationRequirement(previousMigrationCode))
            {
                return;
            }
            GenericManager<PopupManager>.Instance.WhatsNewPopup.Add(newMigrationCode);
            GenericManager<PopupManager>.Instance.WhatsNewPopup.Add("* Some of you were observant and noticed new tier of siege weapons in the previous update, so here's the official Tier 3 weapon update!");
            GenericManager<PopupManager>.Instance.WhatsNewPopup.Add("* We have another large update coming up with new castle wall tier as well!");
            GenericManager<PopupManager>.Instance.WhatsNewPopup.Add("* Stay tuned, and follow Siege Castles on Facebook or Twitter! You can find direct links under “Social” in the main screen.");
            GenericManager<PopupManager>.Instance.WhatsNewPopup.End(Environment.NewLine);

            FinalizeMigration(previousMigrationCode, newMigrationCode);
        }

        /// <summary>
        /// Besides its notes, this step pays out gems for level-ups the player already passed,
        /// before the code advances to 0.3.50.
        /// </summary>
        private void Migration_0_3_50(string previousMigrationCode, string newMigrationCode)
        {
            // Runs for a code of 0.3.40. A code of 0.3.55 skips because 55 exceeds 40, so the gem
            // back-pay below is made at most once per save.
            if (CheckMigrationRequirement(previousMigrationCode))
            {
                return;
            }
            GenericManager<PopupManager>.Instance.WhatsNewPopup.Add(newMigrationCode);
            GenericManager<PopupManager>.Instance.WhatsNewPopup.Add("* Tier 3 materials upgrades added for Wood, Stone and Iron");
            GenericManager<PopupManager>.Instance.WhatsNewPopup.Add("* Tier 2 material upgrade added for Crystal");
            GenericManager<PopupManager>.Instance.WhatsNewPopup.Add("* Moonstones resource is now enabled! You can use the powerful moonstones to speed up your progress");
            GenericManager<PopupManager>.Instance.WhatsNewPopup.Add("* Descriptions improved across the board to include most relevant stats for all materials, weapons and interiors");
            GenericManager<PopupManager>.Instance.WhatsNewPopup.Add("* Fixed fallback bot castles level calculations being way off");
            GenericManager<PopupManager>.Instance.WhatsNewPopup.Add("* Fixed AFK rewards causing game load troubles");
            GenericManager<PopupManager>.Instance.WhatsNewPopup.Add("* Replaced some of the high end bot castles with much stronger ones.. good luck..");
            GenericManager<PopupManager>.Instance.WhatsNewPopup.Add("* Flavor names added for Tier 3 weapons");
            GenericManager<PopupManager>.Instance.WhatsNewPopup.Add("* Field jobs yields and durations rescaled for both tier 1 and 2");
            GenericManager<PopupManager>.Instance.WhatsNewPopup.Add("* Town jobs gold yields increased slightly for both tier 1 and 2");
            GenericManager<PopupManager>.Instance.WhatsNewPopup.Add(" ");
            GenericManager<PopupManager>.Instance.WhatsNewPopup.Add("Loot changes:");
            GenericManager<PopupManager>.Instance.WhatsNewPopup.Add("* Trebuchet & Cannon (tier1) drop rates increased in Treasure");
            GenericManager<PopupManager>.Instance.WhatsNewPopup.Add("* Slight increase to Arcane shield and Garrison drop rates (tier1)");
            GenericManager<PopupManager>.Instance.WhatsNewPopup.Add("* Store offer values rebalanced so that most tier 1 items are cheaper to grab with gold");
            GenericManager<PopupManager>.Instance.WhatsNewPopup.Add(" ");
            GenericManager<PopupManager>.Instance.WhatsNewPopup.Add("Cannon (tier1)");
            GenericManager<PopupManager>.Instance.WhatsNewPopup.Add("* Projectile mass reduced from 50 to 25");
            GenericManager<PopupManager>.Instance.WhatsNewPopup.Add("* Cooldown increased from 10 to 11");
            GenericManager<PopupManager>.Instance.WhatsNewPopup.Add("* Damage multiplier increased from 8 to 10");
            GenericManager<PopupManager>.Instance.WhatsNewPopup.Add(" ");
            GenericManager<PopupManager>.Instance.WhatsNewPopup.Add("Cannon (tier2)");
            GenericManager<PopupManager>.Instance.WhatsNewPopup.Add("* Projectile mass reduced from 75 to 30");
            GenericManager<PopupManager>.Instance.WhatsNewPopup.Add("* Projectile start speed reduced from 60 to 55");
            GenericManager<PopupManager>.Instance.WhatsNewPopup.Add("* Cooldown increased from 9 to 10");
            GenericManager<PopupManager>.Instance.WhatsNewPopup.Add("* HP increased from 100 to 200");
            GenericManager<PopupManager>.Instance.WhatsNewPopup.Add(" ");
            GenericManager<PopupManager>.Instance.WhatsNewPopup.Add("Cannon (tier3)");
            GenericManager<PopupManager>.Instance.WhatsNewPopup.Add("* Projectile mass reduced from 75 to 35");
            GenericManager<PopupManager>.Instance.WhatsNewPopup.Add("* Projectile start speed reduced from 65 to 60");
            GenericManager<PopupManager>.Instance.WhatsNewPopup.Add("* Cooldown increased from 7.9 to 9");
            GenericManager<PopupManager>.Instance.WhatsNewPopup.Add("* Powerscore Cost increased from 120 to 220");
            GenericManager<PopupManager>.Instance.WhatsNewPopup.Add("* HP increased from 100 to 600");
            GenericManager<PopupManager>.Instance.WhatsNewPopup.Add("* Damage multiplier decreased from 31 to 25");
            GenericManager<PopupManager>.Instance.WhatsNewPopup.Add(" ");
            GenericManager<PopupManager>.Instance.WhatsNewPopup.Add("Ballista (tier1)");
            GenericManager<PopupManager>.Instance.WhatsNewPopup.Add("* Cooldown increased from 2.5 to 2.9");
            GenericManager<PopupManager>.Instance.WhatsNewPopup.Add(" ");
            GenericManager<PopupManager>.Instance.WhatsNewPopup.Add("Ballista (tier2)");
            GenericManager<PopupManager>.Instance.WhatsNewPopup.Add("* Cooldown increased from 2 to 2.8");
            GenericManager<PopupManager>.Instance.WhatsNewPopup.Add("* Projectile Mass reduced from 30 to 15");
            GenericManager<PopupManager>.Instance.WhatsNewPopup.Add("* Projectile start speed reduced from 60 to 55");
            GenericManager<PopupManager>.Instance.WhatsNewPopup.Add("* Damage multiplier reduced from 3 to 1.6");
            GenericManager<PopupManager>.Instance.WhatsNewPopup.Add("* HP increased from 100 to 200");
            GenericManager<PopupManager>.Instance.WhatsNewPopup.Add("* Power Score cost increased from 31 to 47");
            GenericManager<PopupManager>.Instance.WhatsNewPopup.Add(" ");
            GenericManager<PopupManager>.Instance.WhatsNewPopup.Add("Ballista (tier3)");
            GenericManager<PopupManager>.Instance.WhatsNewPopup.Add("* Cooldown increased from 1.8 to 2.6");
            GenericManager<PopupManager>.Instance.WhatsNewPopup.Add("* Projectile Mass reduced from 30 to 18");
            GenericManager<PopupManager>.Instance.WhatsNewPopup.Add("* Projectile start speed reduced from 65 to 55");
            GenericManager<PopupManager>.Instance.WhatsNewPopup.Add("* Damage multiplier reduced from 4 to 3");
            GenericManager<PopupManager>.Instance.WhatsNewPopup.Add("* Powerscore Cost increased from 46 to 101");
            GenericManager<PopupManager>.Instance.WhatsNewPopup.Add("* HP increased from 100 to 300");
            GenericManager<PopupManager>.Instance.WhatsNewPopup.Add(" ");
            GenericManager<PopupManager>.Instance.WhatsNewPopup.Add("Catapult (tier2)");
            GenericManager<PopupManager>.Instance.WhatsNewPopup.Add("* HP increased from 100 to 200");
            GenericManager<PopupManager>.Instance.WhatsNewPopup.Add(" ");
            GenericManager<PopupManager>.Instance.WhatsNewPopup.Add("Catapult (tier3)");
            GenericManager<PopupManager>.Instance.WhatsNewPopup.Add("* Cooldown decreased from 3.5 to 3");
            GenericManager<PopupManager>.Instance.WhatsNewPopup.Add("* HP increased from 100 to 1000");
            GenericManager<PopupManager>.Instance.WhatsNewPopup.Add("* Powerscore Cost increased from 88 to 140");
            GenericManager<PopupManager>.Instance.WhatsNewPopup.Add(" ");
            GenericManager<PopupManager>.Instance.WhatsNewPopup.Add("Trebuchet(tier2)");
            GenericManager<PopupManager>.Instance.WhatsNewPopup.Add("* Cooldown decreased from 8 to 7");
            GenericManager<PopupManager>.Instance.WhatsNewPopup.Add("* HP increased from 100 to 200");
            GenericManager<PopupManager>.Instance.WhatsNewPopup.Add(" ");
            GenericManager<PopupManager>.Instance.WhatsNewPopup.Add("Trebuchet (tier3)");
            GenericManager<PopupManager>.Instance.WhatsNewPopup.Add("* Cooldown decreased from 7 to 6");
            GenericManager<PopupManager>.Instance.WhatsNewPopup.Add("* Powerscore Cost increased from 120 to 160");
            GenericManager<PopupManager>.Instance.WhatsNewPopup.Add("* HP increased from 100 to 1000");
            GenericManager<PopupManager>.Instance.WhatsNewPopup.End(Environment.NewLine);
            // Levels run from 2 up to PlayerLevel inclusive. A level 5 player receives the gem
            // rewards of levels 2, 3, 4 and 5, four lookups in all. At level 1 or below the loop
            // body never runs and no gems are added.
            for (int i = 2; i < GenericManager<PlayerManager>.Instance.PlayerData.PlayerLevel + 1; i++)
            {
                LevelUpRewards.Rewards rewards;
                // GetRewards fills the struct through its out parameter. Only the Gems value is
                // used, and each payment is tagged Reward and LevelUp.
                _levelUpRewards.GetRewards(i, out rewards);
                GenericManager<ResourceManager>.Instance.AddHardCurrency(rewards.Gems, "Reward", "LevelUp");
            }
            FinalizeMigration(previousMigrationCode, newMigrationCode);
        }


        private void Migration_0_3_55(string previousMigrationCode, string newMigrationCode)
        {
            // Runs for a code of 0.3.50. A code of 0.4.0 skips on its middle part, 4 against 3,
            // even though its last part 0 is below 50.
            if (CheckMigrationRequirement(previousMigrationCode))
            {
                return;
            }
            // Clears the save manager's key-value store but carries the two social sign-in flags
            // across the reset.
            ResetKeyValueStore();
            // Reads the resource data in the 0.3.50 layout through the save manager's mapping
            // method. A null result skips the gem transfer entirely. Any nonzero gem count,
            // negative ones included, is passed to AddHardCurrency with the PlayfabSync tag, while
            // a count of 0 adds nothing.
            PlayerResourceData_Old playerResourcesData = GenericManager<SaveLoadManager>.Instance.PlayerResourcesData_Map_Version_0_3_50_To_Version_0_3_55();
            if (playerResourcesData != null)
            {
                if (playerResourcesData.Gems != 0)
                {
                    int amount = playerResourcesData.Gems;
                    GenericManager<ResourceManager>.Instance.AddHardCurrency(amount, "Reward", "PlayfabSync");
                }
            }
            GenericManager<PopupManager>.Instance.WhatsNewPopup.Add(newMigrationCode);
            GenericManager<PopupManager>.Instance.WhatsNewPopup.Add("Hey folks!");
            GenericManager<PopupManager>.Instance.WhatsNewPopup.Add("We made an official Siege Castles Discord server!");
            GenericManager<PopupManager>.Instance.WhatsNewPopup.Add("We're going to start running weekly build challenges on there with moonstone prizes so join on up post-haste and have a nice chat with the developers and players of Siege Castles in the mean while :-)");
            GenericManager<PopupManager>.Instance.WhatsNewPopup.Add("You can find the Discord link under the Social tab in game");
            GenericManager<PopupManager>.Instance.WhatsNewPopup.Add("Anyway here's patch notes:");
            GenericManager<PopupManager>.Instance.WhatsNewPopup.Add("* Added Garrison orders. You can now choose how eagerly and in what order your troops go out");
            GenericManager<PopupManager>.Instance.WhatsNewPopup.Add("* Added Discord link to social");
            GenericManager<PopupManager>.Instance.WhatsNewPopup.Add("* Changed ballistas to shoot a tiny bit higher");
            GenericManager<PopupManager>.Instance.WhatsNewPopup.Add("* Fixed theme selection resetting");
            GenericManager<PopupManager>.Instance.WhatsNewPopup.Add("* Fixed description box deselecting when trying to scroll it");
            GenericManager<PopupManager>.Instance.WhatsNewPopup.Add("* Fixed stone tier 3 description not displaying");
            GenericManager<PopupManager>.Instance.WhatsNewPopup.Add("* Radically increased arcane shields deploy times across the board");
            GenericManager<PopupManager>.Instance.WhatsNewPopup.Add("* Ballista tier 1 HP reduced from 100 to 90");
            GenericManager<PopupManager>.Instance.WhatsNewPopup.End(Environment.NewLine);
            FinalizeMigration(previousMigrationCode, newMigrationCode);
        }

        private void Migration_0_3_79(string previousMigrationCode, string newMigrationCode)
        {
            // Runs for a code of 0.3.55. A code of 0.3.79 skips, because 79 exceeds 55.
            if (CheckMigrationRequirement(previousMigrationCode))
            {
                return;
            }
            // Clears the key-value store again, keeping the social flags as they were.
            ResetKeyValueStore();
            // Only a null or empty player name is replaced; an existing name is kept. The
            // replacement comes from the name generator in the current configuration preset's
            // PlayFab settings, so that chain of objects has to be available when migrations run.
            if (String.IsNullOrEmpty(GenericManager<SaveLoadManager>.Instance.CurrentPlayerData.PlayerName))
            {
                GenericManager<SaveLoadManager>.Instance.CurrentPlayerData.PlayerName = GenericManager<StateManager>.Instance.ConfigurationPreset.PlayFabConfiguration.NameGenerator.GetRandomName();
            }
            GenericManager<PopupManager>.Instance.WhatsNewPopup.Add(newMigrationCode);
            GenericManager<PopupManager>.Instance.WhatsNewPopup.Add("New spirit icon :)!");
            GenericManager<PopupManager>.Instance.WhatsNewPopup.Add("Arcane shield usage tweaks");
            GenericManager<PopupManager>.Instance.WhatsNewPopup.End(Environment.NewLine);
            FinalizeMigration(previousMigrationCode, newMigrationCode);
        }

        private void Migration_0_3_83(string previousMigrationCode, string newMigrationCode)
        {
            // Runs for a code of 0.3.79. A code of 0.3.83 skips, because 83 exceeds 79.
            if (CheckMigrationRequirement(previousMigrationCode))
            {
                return;
            }
            // Another key-value store reset with the social flags carried over. Only notes follow.
            ResetKeyValueStore();
            GenericManager<PopupManager>.Instance.WhatsNewPopup.Add(newMigrationCode);
            GenericManager<PopupManager>.Instance.WhatsNewPopup.Add("Hello folks!");
            GenericManager<PopupManager>.Instance.WhatsNewPopup.Add("Very glad to see so many joined the Discord already. We are starting the Weekly Build Challenges right now so if you’re up for some competition please check the full details on Discord and win Moonstone prizes! Good luck everyone!");
            GenericManager<PopupManager>.Instance.WhatsNewPopup.Add("");
            GenericManager<PopupManager>.Instance.WhatsNewPopup.Add("General changes:");
            GenericManager<PopupManager>.Instance.WhatsNewPopup.Add("AFK rewards have been significantly improved");
            GenericManager<PopupManager>.Instance.WhatsNewPopup.Add("AI behavior further normalised");
            GenericManager<PopupManager>.Instance.WhatsNewPopup.Add("Inventory UI fixes and many other bug fixes");
            GenericManager<PopupManager>.Instance.WhatsNewPopup.Add("Added Discord notification");
            GenericManager<PopupManager>.Instance.WhatsNewPopup.Add("Added unique throne room door graphics for all tier 3 materials and all crystal materials");
            GenericManager<PopupManager>.Instance.WhatsNewPopup.Add("");
            GenericManager<PopupManager>.Instance.WhatsNewPopup.Add("Balance changes:");
            GenericManager<PopupManager>.Instance.WhatsNewPopup.Add("Ballista (tier3) damage modifier reduced from 3 to 2.35");
            GenericManager<PopupManager>.Instance.WhatsNewPopup.End(Environment.NewLine);
            FinalizeMigration(previousMigrationCode, newMigrationCode);
        }

        private void Migration_0_3_90(string previousMigrationCode, string newMigrationCode)
        {
            // Runs for a code of 0.3.83. A code of 0.3.90 or later in the same minor version
            // skips, because 90 exceeds 83.
            if (CheckMigrationRequirement(previousMigrationCode))
            {
                return;
            }
            GenericManager<PopupManager>.Instance.WhatsNewPopup.Add(newMigrationCode);
            GenericManager<PopupManager>.Instance.WhatsNewPopup.Add("Hello folks!");
            GenericManager<PopupManager>.Instance.WhatsNewPopup.Add("First edition of Weekly Build Challenge has concluded! The winners on a shared first place are Ironwarden The Bold #1111 and Stormkeeper The Calm #2222! Congratulations!");
            GenericManager<PopupManager>.Instance.WhatsNewPopup.Add("If you wish to learn more about the Weekly Build Challenges you can find all the details over on our Discord, link to which you can find under the Social tab");
            GenericManager<PopupManager>.Instance.WhatsNewPopup.Add("");
            GenericManager<PopupManager>.Instance.WhatsNewPopup.Add("New Features:");
            GenericManager<PopupManager>.Instance.WhatsNewPopup.Add("* Decorations! Finally the decorations tab has some use. Various cosmetic only decorations for your castle are now available in the Store for gold and moonstones.");
            GenericManager<PopupManager>.Instance.WhatsNewPopup.Add("* Cloud saving has been implemented");
            GenericManager<PopupManager>.Instance.WhatsNewPopup.Add("");
            GenericManager<PopupManager>.Instance.WhatsNewPopup.Add("Fixes:");
            GenericManager<PopupManager>.Instance.WhatsNewPopup.Add("* AI behavior has been further normalised");
            GenericManager<PopupManager>.Instance.WhatsNewPopup.End(Environment.NewLine);
            FinalizeMigration(previousMigrationCode, newMigrationCode);
        }

        private void Migration_0_4_00(string previousMigrationCode, string newMigrationCode)
        {
            // A stored 0.3.90 matches exactly and runs. A code of 0.4.0 skips on its middle part,
            // 4 against 3, even though its last part 0 is below 90: any single larger part is
            // enough to skip.
            if (CheckMigrationRequirement(previousMigrationCode))
            {
                return;
            }
            GenericManager<PopupManager>.Instance.WhatsNewPopup.Add(newMigrationCode);
            GenericManager<PopupManager>.Instance.WhatsNewPopup.Add("New AI:");
            GenericManager<PopupManager>.Instance.WhatsNewPopup.Add("* We’ve rebuilt the AI from the ground up. You will find the shields are working MUCH better now, and also other common points of frustration with the AI have been reduced. It’s still WIP so your feedback is very valuable!");
            GenericManager<PopupManager>.Instance.WhatsNewPopup.Add("");
            GenericManager<PopupManager>.Instance.WhatsNewPopup.Add("2 new interiors:");
            GenericManager<PopupManager>.Instance.WhatsNewPopup.Add("* Omega Mage, very rare and powerful legendary spell, that causes massive chaos on the battlefield");
            GenericManager<PopupManager>.Instance.WhatsNewPopup.Add("* Phantom Lantern, mysterious object with material altering properties");
            GenericManager<PopupManager>.Instance.WhatsNewPopup.Add("");
            GenericManager<PopupManager>.Instance.WhatsNewPopup.Add("Treasure reroll:");
            GenericManager<PopupManager>.Instance.WhatsNewPopup.Add("* You can now opt to reroll each treasure opened once if you were not satisfied with the RNG. Treasure reroll is available before you made any pick from that opened treasure");
            GenericManager<PopupManager>.Instance.WhatsNewPopup.Add("");
            GenericManager<PopupManager>.Instance.WhatsNewPopup.Add("Balance Changes:");
            GenericManager<PopupManager>.Instance.WhatsNewPopup.Add("");
            GenericManager<PopupManager>.Instance.WhatsNewPopup.Add("Ballista (tier 1)");
            GenericManager<PopupManager>.Instance.WhatsNewPopup.Add("* Power Score cost increased from 11 to 20");
            GenericManager<PopupManager>.Instance.WhatsNewPopup.Add("");
            GenericManager<PopupManager>.Instance.WhatsNewPopup.Add("Cannon (tier 1)");
            GenericManager<PopupManager>.Instance.WhatsNewPopup.Add("* HP increase from 100 to 160");
            GenericManager<PopupManager>.Instance.WhatsNewPopup.Add("");
            GenericManager<PopupManager>.Instance.WhatsNewPopup.Add("Arcane Shield (tier 1)");
            GenericManager<PopupManager>.Instance.WhatsNewPopup.Add("* Power Score cost increased from 13 to 60");
            GenericManager<PopupManager>.Instance.WhatsNewPopup.Add("* Cooldown increased from 10 to 11.5");
            GenericManager<PopupManager>.Instance.WhatsNewPopup.Add("* Size increased from 0.65 to 0.8");
            GenericManager<PopupManager>.Instance.WhatsNewPopup.Add("");
            GenericManager<PopupManager>.Instance.WhatsNewPopup.Add("Arcane Shield (tier 2)");
            GenericManager<PopupManager>.Instance.WhatsNewPopup.Add("* Power Score cost increased from 37 to 160");
            GenericManager<PopupManager>.Instance.WhatsNewPopup.Add("* Cooldown decreased from 11 to 10");
            GenericManager<PopupManager>.Instance.WhatsNewPopup.Add("* Size increased from 1.04 to 1.2");
            GenericManager<PopupManager>.Instance.WhatsNewPopup.Add("");
            GenericManager<PopupManager>.Instance.WhatsNewPopup.Add("Arcane Shield (tier 3)");
            GenericManager<PopupManager>.Instance.WhatsNewPopup.Add("* Power Score cost increased from 77 to 290");
            GenericManager<PopupManager>.Instance.WhatsNewPopup.Add("* Cooldown decreased from 12.5 to 12");
            GenericManager<PopupManager>.Instance.WhatsNewPopup.Add("* Size increased from 1.37 to 1.4");
            GenericManager<PopupManager>.Instance.WhatsNewPopup.End(Environment.NewLine);
            FinalizeMigration(previousMigrationCode, newMigrationCode);
        }

        /// <summary>
        /// Notes-only step from 0.4.0 to 0.4.12.
        /// </summary>
        private void Migration_0_4_12(string previousMigrationCode, string newMigrationCode)
        {
            // Runs for a code of 0.4.0. At 0.4.12 the last part, 12, exceeds 0 and the step skips.
            if (CheckMigrationRequirement(previousMigrationCode))
            {
                return;
            }
            GenericManager<PopupManager>.Instance.WhatsNewPopup.Add(newMigrationCode);
            GenericManager<PopupManager>.Instance.WhatsNewPopup.Add("Reworked worker assignment and removed tier based limit. You can now use up to 5 workers for any task as long as you have that amount of workers available.");
            GenericManager<PopupManager>.Instance.WhatsNewPopup.Add("");
            GenericManager<PopupManager>.Instance.WhatsNewPopup.Add("Hamlet, Field, Granary tier 3 upgrades added");
            GenericManager<PopupManager>.Instance.WhatsNewPopup.Add("");
            GenericManager<PopupManager>.Instance.WhatsNewPopup.Add("Power Score maximum changed:");
            GenericManager<PopupManager>.Instance.WhatsNewPopup.Add(" * From");
            GenericManager<PopupManager>.Instance.WhatsNewPopup.Add("45 per level");
            GenericManager<PopupManager>.Instance.WhatsNewPopup.Add("5 per town star");
            GenericManager<PopupManager>.Instance.WhatsNewPopup.Add(" * To");
            GenericManager<PopupManager>.Instance.WhatsNewPopup.Add("50 per level");
            GenericManager<PopupManager>.Instance.WhatsNewPopup.Add("50 per tier 1 town star");
            GenericManager<PopupManager>.Instance.WhatsNewPopup.Add("100 per tier 2 town star");
            GenericManager<PopupManager>.Instance.WhatsNewPopup.Add("200 per tier 3 town star");
            GenericManager<PopupManager>.Instance.WhatsNewPopup.Add("");
            GenericManager<PopupManager>.Instance.WhatsNewPopup.Add("Balance changes:");
            GenericManager<PopupManager>.Instance.WhatsNewPopup.Add("");
            GenericManager<PopupManager>.Instance.WhatsNewPopup.Add("Arcane Shield (tier 1)");
            GenericManager<PopupManager>.Instance.WhatsNewPopup.Add("* Cooldown increased from 11.5 to 25");
            GenericManager<PopupManager>.Instance.WhatsNewPopup.Add("");
            GenericManager<PopupManager>.Instance.WhatsNewPopup.Add("Arcane Shield (tier 2)");
            GenericManager<PopupManager>.Instance.WhatsNewPopup.Add("* Cooldown increased from 10 to 22");
            GenericManager<PopupManager>.Instance.WhatsNewPopup.Add("* Duration reduced from 5 to 4.5");
            GenericManager<PopupManager>.Instance.WhatsNewPopup.Add("");
            GenericManager<PopupManager>.Instance.WhatsNewPopup.Add("Arcane Shield (tier 3)");
            GenericManager<PopupManager>.Instance.WhatsNewPopup.Add("* Cooldown increased from 12 to 20");
            GenericManager<PopupManager>.Instance.WhatsNewPopup.Add("* Duration reduced from 6 to 5");
            GenericManager<PopupManager>.Instance.WhatsNewPopup.Add("");
            GenericManager<PopupManager>.Instance.WhatsNewPopup.Add("Crystal (tier 1)");
            GenericManager<PopupManager>.Instance.WhatsNewPopup.Add("* Local cooldown modifier reduced from 25% to 15%");
            GenericManager<PopupManager>.Instance.WhatsNewPopup.Add("");
            GenericManager<PopupManager>.Instance.WhatsNewPopup.Add("Crystal (tier 2)");
            GenericManager<PopupManager>.Instance.WhatsNewPopup.Add("* Local cooldown modifier reduced from 30% to 20%");
            GenericManager<PopupManager>.Instance.WhatsNewPopup.Add("");
            GenericManager<PopupManager>.Instance.WhatsNewPopup.Add("Trebuchet (tier1)");
            GenericManager<PopupManager>.Instance.WhatsNewPopup.Add("* Damage modifier changed from 10.5 to 10");
            GenericManager<PopupManager>.Instance.WhatsNewPopup.End(Environment.NewLine);
            FinalizeMigration(previousMigrationCode, newMigrationCode);
        }

        /// <summary>
        /// Notes-only step from 0.4.12 to 0.5.0.
        /// </summary>
        private void Migration_0_5_00(string previousMigrationCode, string newMigrationCode)
        {
            // From-version 0.4.12. A code of 0.5.0 skips on the middle part, 5 over 4, although
            // its last part 0 is below 12.
            if (CheckMigrationRequirement(previousMigrationCode))
            {
                return;
            }
            GenericManager<PopupManager>.Instance.WhatsNewPopup.Add(newMigrationCode);
            GenericManager<PopupManager>.Instance.WhatsNewPopup.Add("* Added localizations for German, Italian, Portuguese, Polish, Russian, Spanish, Turkish");
            GenericManager<PopupManager>.Instance.WhatsNewPopup.Add("* Your castle shows up in the loading screen now :)");
            GenericManager<PopupManager>.Instance.WhatsNewPopup.Add("* Fixed cannons not doing any damage");
            GenericManager<PopupManager>.Instance.WhatsNewPopup.Add("* Made UI clearer to use. The battle resources are on bottom middle of the screen and resource-resources are on top right corner");
            GenericManager<PopupManager>.Instance.WhatsNewPopup.Add("* Added slight angle/power variance to all weapons so the projectiles won’t always collide together that much");
            GenericManager<PopupManager>.Instance.WhatsNewPopup.Add("");
            GenericManager<PopupManager>.Instance.WhatsNewPopup.Add("Balance changes:");
            GenericManager<PopupManager>.Instance.WhatsNewPopup.Add("");
            GenericManager<PopupManager>.Instance.WhatsNewPopup.Add("Phantom Lantern");
            GenericManager<PopupManager>.Instance.WhatsNewPopup.Add("* Power Score cost decreased from 17 to 3");
            GenericManager<PopupManager>.Instance.WhatsNewPopup.End(Environment.NewLine);
            FinalizeMigration(previousMigrationCode, newMigrationCode);
        }

        private void Migration_0_5_10(string previousMigrationCode, string newMigrationCode)
        {
            // From-version 0.5.0. A code of 0.5.10 skips, since 10 exceeds 0, while 0.5.0 itself
            // runs.
            if (CheckMigrationRequirement(previousMigrationCode))
            {
                return;
            }
            GenericManager<PopupManager>.Instance.WhatsNewPopup.Add(newMigrationCode);
            GenericManager<PopupManager>.Instance.WhatsNewPopup.Add("Weekly build challenge #5 was the most exciting competition yet and has concluded with the player called Lanternfox on the gold medal placing with an impressive 30 win streak! Reminder that we are running weekly competitions on our Discord server, link is under social in-game. Join up for some moonstone prizes, fame and glory as well as nice chats with the developers and players of Siege Castles :))");
            GenericManager<PopupManager>.Instance.WhatsNewPopup.Add("");
            GenericManager<PopupManager>.Instance.WhatsNewPopup.Add("On this version we have expanded our Cloud Save system and enabled account linking for both major platforms. Yes, this does mean that you can finally play the same save across many devices granted you will sign in to the same PlayGames/Gamecenter account on both. To avoid any issues with this please don’t try to progress simultaneously on many devices");
            GenericManager<PopupManager>.Instance.WhatsNewPopup.Add("");
            GenericManager<PopupManager>.Instance.WhatsNewPopup.Add("Tuned draw condition to detect change in situations during the grace period better");
            GenericManager<PopupManager>.Instance.WhatsNewPopup.Add("Fixed black hole overlapping with castle or ground");
            GenericManager<PopupManager>.Instance.WhatsNewPopup.Add("Fixed global bonuses not being added up properly");
            GenericManager<PopupManager>.Instance.WhatsNewPopup.Add("Various smaller bug fixes");
            GenericManager<PopupManager>.Instance.WhatsNewPopup.Add("");
            GenericManager<PopupManager>.Instance.WhatsNewPopup.Add("Balance changes:");
            GenericManager<PopupManager>.Instance.WhatsNewPopup.Add("");
            GenericManager<PopupManager>.Instance.WhatsNewPopup.Add("Omega Mage");
            GenericManager<PopupManager>.Instance.WhatsNewPopup.Add("* Power score cost increased from 300 to 350");
            GenericManager<PopupManager>.Instance.WhatsNewPopup.Add("");
            GenericManager<PopupManager>.Instance.WhatsNewPopup.Add("Crystal (tier 1)");
            GenericManager<PopupManager>.Instance.WhatsNewPopup.Add("* Spell bonus from 3% to 1.5%");
            GenericManager<PopupManager>.Instance.WhatsNewPopup.Add("");
            GenericManager<PopupManager>.Instance.WhatsNewPopup.Add("Crystal (tier 2)");
            GenericManager<PopupManager>.Instance.WhatsNewPopup.Add("* Spell bonus from 4% to 2%");
            GenericManager<PopupManager>.Instance.WhatsNewPopup.End(Environment.NewLine);
            FinalizeMigration(previousMigrationCode, newMigrationCode);
        }

        private void Migration_0_5_25(string previousMigrationCode, string newMigrationCode)
        {
            // From-version 0.5.10. A code of 0.5.25 skips, since 25 exceeds 10. The notes queued
            // here are all this step does.
            if (CheckMigrationRequirement(previousMigrationCode))
            {
                return;
            }
            GenericManager<PopupManager>.Instance.WhatsNewPopup.Add(newMigrationCode);
            GenericManager<PopupManager>.Instance.WhatsNewPopup.Add("Happy Halloween!");
            GenericManager<PopupManager>.Instance.WhatsNewPopup.Add("** Added new gauntlet game mode as Halloween event. Big thanks to alpha testers Ashvale, Falcon_101 and Captain Brindle for contributing some opponents castles :)");
            GenericManager<PopupManager>.Instance.WhatsNewPopup.Add("** Added 3 seasonal decorations that will be in store only during the Halloween event");
            GenericManager<PopupManager>.Instance.WhatsNewPopup.Add("** Added 2 exclusive avatars that will be in store only during the Halloween event");
            GenericManager<PopupManager>.Instance.WhatsNewPopup.Add("** Added 1 seasonal terrain (autumn)");
            GenericManager<PopupManager>.Instance.WhatsNewPopup.Add("");
            GenericManager<PopupManager>.Instance.WhatsNewPopup.Add("Core game changes:");
            GenericManager<PopupManager>.Instance.WhatsNewPopup.Add("");
            GenericManager<PopupManager>.Instance.WhatsNewPopup.Add("** Projectiles no longer deal double damage to weapons");
            GenericManager<PopupManager>.Instance.WhatsNewPopup.Add("");
            GenericManager<PopupManager>.Instance.WhatsNewPopup.Add("** Troops no longer get instakilled by any projectile, instead they use their HP");
            GenericManager<PopupManager>.Instance.WhatsNewPopup.Add("");
            GenericManager<PopupManager>.Instance.WhatsNewPopup.Add("** Projectile passing through troop now has their speed reduced to half instead of to one third");
            GenericManager<PopupManager>.Instance.WhatsNewPopup.Add("");
            GenericManager<PopupManager>.Instance.WhatsNewPopup.Add("** Added new material effects for stone t2,t3, wood t2,t3, iron t1,t2,t3");
            GenericManager<PopupManager>.Instance.WhatsNewPopup.Add("");
            GenericManager<PopupManager>.Instance.WhatsNewPopup.Add("** Cannons projectiles size reduced by 20% and shot power variance reduced to 25%");
            GenericManager<PopupManager>.Instance.WhatsNewPopup.Add("");
            GenericManager<PopupManager>.Instance.WhatsNewPopup.Add("Balance changes:");
            GenericManager<PopupManager>.Instance.WhatsNewPopup.Add("");
            GenericManager<PopupManager>.Instance.WhatsNewPopup.Add("Garrison (tier 1)");
            GenericManager<PopupManager>.Instance.WhatsNewPopup.Add("* Troop HP reduced from 100 to 70");
            GenericManager<PopupManager>.Instance.WhatsNewPopup.Add("");
            GenericManager<PopupManager>.Instance.WhatsNewPopup.Add("Garrison (tier 2)");
            GenericManager<PopupManager>.Instance.WhatsNewPopup.Add("* Troop HP reduced from 150 to 110");
            GenericManager<PopupManager>.Instance.WhatsNewPopup.Add("");
            GenericManager<PopupManager>.Instance.WhatsNewPopup.Add("Garrison (tier 3)");
            GenericManager<PopupManager>.Instance.WhatsNewPopup.Add("* Troop HP reduced from 200 to 160");
            GenericManager<PopupManager>.Instance.WhatsNewPopup.Add("");
            GenericManager<PopupManager>.Instance.WhatsNewPopup.Add("Wood (tier 2)");
            GenericManager<PopupManager>.Instance.WhatsNewPopup.Add("* Power Score cost increased from 9 to 11");
            GenericManager<PopupManager>.Instance.WhatsNewPopup.Add("* Added +4% Garrison all stats boost (buffing troops from garrisons placed directly within the material)");
            GenericManager<PopupManager>.Instance.WhatsNewPopup.Add("* Added +1% Garrison all stats bonus (buffing troops from garrisons placed anywhere in the castle)");
            GenericManager<PopupManager>.Instance.WhatsNewPopup.Add("");
            GenericManager<PopupManager>.Instance.WhatsNewPopup.Add("Wood (tier 3)");
            GenericManager<PopupManager>.Instance.WhatsNewPopup.Add("* Power Score cost increased from 18 to 19");
            GenericManager<PopupManager>.Instance.WhatsNewPopup.Add("* Added +8% Garrison all stats boost (buffing troops from garrisons placed directly within the material)");
            GenericManager<PopupManager>.Instance.WhatsNewPopup.Add("* Added +2% Garrison all stats bonus (buffing troops from garrisons placed anywhere in the castle)");
            GenericManager<PopupManager>.Instance.WhatsNewPopup.Add("");
            GenericManager<PopupManager>.Instance.WhatsNewPopup.Add("Stone (tier 1)");
            GenericManager<PopupManager>.Instance.WhatsNewPopup.Add("* Power Score cost reduced from 15 to 9");
            GenericManager<PopupManager>.Instance.WhatsNewPopup.Add("");
            GenericManager<PopupManager>.Instance.WhatsNewPopup.Add("Stone (tier 2)");
            GenericManager<PopupManager>.Instance.WhatsNewPopup.Add("* Power Score cost increased from 21 to 22");
            GenericManager<PopupManager>.Instance.WhatsNewPopup.Add("* Added +5% Weapon attack speed boost (reducing cooldown of weapon placed directly on top of the material)");
            GenericManager<PopupManager>.Instance.WhatsNewPopup.Add("* Added +1% Weapon attack speed bonus (reducing cooldown of weapons placed anywhere in the castle)");
            GenericManager<PopupManager>.Instance.WhatsNewPopup.Add("* Added +3% Weapon damage boost (increasing damage modifier of weapon placed directly on top of the material)");
            GenericManager<PopupManager>.Instance.WhatsNewPopup.Add("* Added +2% Weapon damage bonus (increasing damage modifier of weapons placed anywhere in the castle)");
            GenericManager<PopupManager>.Instance.WhatsNewPopup.Add("");
            GenericManager<PopupManager>.Instance.WhatsNewPopup.Add("Stone (tier 3)");
            GenericManager<PopupManager>.Instance.WhatsNewPopup.Add("* Power Score cost increased from 45 to 47");
            GenericManager<PopupManager>.Instance.WhatsNewPopup.Add("* Added +10% Weapon attack speed boost (reducing cooldown of weapon placed directly on top of the material)");
            GenericManager<PopupManager>.Instance.WhatsNewPopup.Add("* Added +2% Weapon attack speed bonus (reducing cooldown of weapons placed anywhere in the castle)");
            GenericManager<PopupManager>.Instance.WhatsNewPopup.Add("* Added +6% Weapon damage boost (increasing damage modifier of weapon placed directly on top of the material)");
            GenericManager<PopupManager>.Instance.WhatsNewPopup.Add("* Added +4% Weapon damage bonus (increasing damage modifier of weapons placed anywhere in the castle)");
            GenericManager<PopupManager>.Instance.WhatsNewPopup.Add("");
            GenericManager<PopupManager>.Instance.WhatsNewPopup.Add("Iron (tier 1)");
            GenericManager<PopupManager>.Instance.WhatsNewPopup.Add("* HP increased from 600 to 900");
            GenericManager<PopupManager>.Instance.WhatsNewPopup.Add("* Added +10% weapon HP local boost");
            GenericManager<PopupManager>.Instance.WhatsNewPopup.Add("");
            GenericManager<PopupManager>.Instance.WhatsNewPopup.Add("Iron (tier 2)");
            GenericManager<PopupManager>.Instance.WhatsNewPopup.Add("* HP increased from 1200 to 1600");
            GenericManager<PopupManager>.Instance.WhatsNewPopup.Add("* Weight increased from 900 to 1500");
            GenericManager<PopupManager>.Instance.WhatsNewPopup.Add("* Added +25% Weapon HP boost (increasing HP of weapon placed directly on top of the material)");
            GenericManager<PopupManager>.Instance.WhatsNewPopup.Add("* Added +5% Weapon HP bonus (increasing HP of weapons placed anywhere in the castle)");
            GenericManager<PopupManager>.Instance.WhatsNewPopup.Add("");
            GenericManager<PopupManager>.Instance.WhatsNewPopup.Add("Iron (tier 3)");
            GenericManager<PopupManager>.Instance.WhatsNewPopup.Add("* HP increased from 2400 to 3000");
            GenericManager<PopupManager>.Instance.WhatsNewPopup.Add("* Added +50% Weapon HP boost (increasing HP of weapon placed directly on top of the material)");
            GenericManager<PopupManager>.Instance.WhatsNewPopup.Add("* Added +10% Weapon HP bonus (increasing HP of weapons placed anywhere in the castle)");
            GenericManager<PopupManager>.Instance.WhatsNewPopup.End(Environment.NewLine);
            FinalizeMigration(previousMigrationCode, newMigrationCode);
        }

        private void Migration_0_5_50(string previousMigrationCode, string newMigrationCode)
        {
            // From-version 0.5.25. A code of 1.0.0 skips on its first part alone, 1 against 0.
            if (CheckMigrationRequirement(previousMigrationCode))
            {
                return;
            }
            GenericManager<PopupManager>.Instance.WhatsNewPopup.Add(newMigrationCode);
            GenericManager<PopupManager>.Instance.WhatsNewPopup.Add("General changes:");
            GenericManager<PopupManager>.Instance.WhatsNewPopup.Add("");
            GenericManager<PopupManager>.Instance.WhatsNewPopup.Add("Added tier 3 crystal");
            GenericManager<PopupManager>.Instance.WhatsNewPopup.Add("* 200 cost");
            GenericManager<PopupManager>.Instance.WhatsNewPopup.Add("* 1000 HP");
            GenericManager<PopupManager>.Instance.WhatsNewPopup.Add("* 25% local spell boost");
            GenericManager<PopupManager>.Instance.WhatsNewPopup.Add("* 2.5% global spell bonus");
            GenericManager<PopupManager>.Instance.WhatsNewPopup.Add("");
            GenericManager<PopupManager>.Instance.WhatsNewPopup.Add("Rescaled task durations and yields");
            GenericManager<PopupManager>.Instance.WhatsNewPopup.Add("* Bread amounts and timers from Farm tasks should be now more sensible across the board");
            GenericManager<PopupManager>.Instance.WhatsNewPopup.Add("* Made some of the high end Town tasks longer and higher yield to utilize the extra workers gained from town tiers better");
            GenericManager<PopupManager>.Instance.WhatsNewPopup.Add("");
            GenericManager<PopupManager>.Instance.WhatsNewPopup.Add("Added reddit link under social tab");
            GenericManager<PopupManager>.Instance.WhatsNewPopup.Add("Added translations for Arabic language");
            GenericManager<PopupManager>.Instance.WhatsNewPopup.Add("Added treasure points overflow on level up");
            GenericManager<PopupManager>.Instance.WhatsNewPopup.Add("Added materials buffs to descriptions");
            GenericManager<PopupManager>.Instance.WhatsNewPopup.Add("Modified battle result to be more concise");
            GenericManager<PopupManager>.Instance.WhatsNewPopup.Add("Fixed font in Orders tab so it should work now on Russian language as well :)");
            GenericManager<PopupManager>.Instance.WhatsNewPopup.Add("");
            GenericManager<PopupManager>.Instance.WhatsNewPopup.Add("Balance changes:");
            GenericManager<PopupManager>.Instance.WhatsNewPopup.Add("");
            GenericManager<PopupManager>.Instance.WhatsNewPopup.Add("Arcane Shield (tier 1)");
            GenericManager<PopupManager>.Instance.WhatsNewPopup.Add("* Cooldown increased from 25 to 26");
            GenericManager<PopupManager>.Instance.WhatsNewPopup.Add("");
            GenericManager<PopupManager>.Instance.WhatsNewPopup.Add("Arcane Shield (tier 2)");
            GenericManager<PopupManager>.Instance.WhatsNewPopup.Add("* Cooldown increased from 22 to 23");
            GenericManager<PopupManager>.Instance.WhatsNewPopup.Add("");
            GenericManager<PopupManager>.Instance.WhatsNewPopup.Add("Arcane Shield (tier 3)");
            GenericManager<PopupManager>.Instance.WhatsNewPopup.Add("* Cooldown increased from 20 to 21");
            GenericManager<PopupManager>.Instance.WhatsNewPopup.Add("");
            GenericManager<PopupManager>.Instance.WhatsNewPopup.Add("Phantom Lantern");
            GenericManager<PopupManager>.Instance.WhatsNewPopup.Add("* Power score cost increased from 3 to 7");
            GenericManager<PopupManager>.Instance.WhatsNewPopup.Add("");
            GenericManager<PopupManager>.Instance.WhatsNewPopup.Add("Cannon (tier 1)");
            GenericManager<PopupManager>.Instance.WhatsNewPopup.Add("* Cooldown decreased from 11 to 10");
            GenericManager<PopupManager>.Instance.WhatsNewPopup.Add("");
            GenericManager<PopupManager>.Instance.WhatsNewPopup.Add("Cannon (tier 2)");
            GenericManager<PopupManager>.Instance.WhatsNewPopup.Add("* Cooldown decreased from 10 to 9");
            GenericManager<PopupManager>.Instance.WhatsNewPopup.Add("");
            GenericManager<PopupManager>.Instance.WhatsNewPopup.Add("Cannon (tier 3)");
            GenericManager<PopupManager>.Instance.WhatsNewPopup.Add("* Cooldown decreased from 9 to 8");
            GenericManager<PopupManager>.Instance.WhatsNewPopup.Add("* HP increased from 600 to 1200");
            GenericManager<PopupManager>.Instance.WhatsNewPopup.Add("");
            GenericManager<PopupManager>.Instance.WhatsNewPopup.Add("Catapult (tier 1)");
            GenericManager<PopupManager>.Instance.WhatsNewPopup.Add("* Cooldown increased from 5 to 5.5");
            GenericManager<PopupManager>.Instance.WhatsNewPopup.Add("");
            GenericManager<PopupManager>.Instance.WhatsNewPopup.Add("Catapult (tier 2)");
            GenericManager<PopupManager>.Instance.WhatsNewPopup.Add("* Cooldown increased from 4 to 4.5");
            GenericManager<PopupManager>.Instance.WhatsNewPopup.Add("");
            GenericManager<PopupManager>.Instance.WhatsNewPopup.Add("Catapult (tier 3)");
            GenericManager<PopupManager>.Instance.WhatsNewPopup.Add("* Cooldown increased from 3 to 3.5");
            GenericManager<PopupManager>.Instance.WhatsNewPopup.Add("* HP decreased from 1000 to 900");
            GenericManager<PopupManager>.Instance.WhatsNewPopup.Add("");
            GenericManager<PopupManager>.Instance.WhatsNewPopup.Add("Trebuchet (tier 1)");
            GenericManager<PopupManager>.Instance.WhatsNewPopup.Add("* HP increased from 100 to 200");
            GenericManager<PopupManager>.Instance.WhatsNewPopup.Add("* Cooldown decreased from 8 to 7");
            GenericManager<PopupManager>.Instance.WhatsNewPopup.Add("");
            GenericManager<PopupManager>.Instance.WhatsNewPopup.Add("Trebuchet (tier 2)");
            GenericManager<PopupManager>.Instance.WhatsNewPopup.Add("* HP increased from 200 to 400");
            GenericManager<PopupManager>.Instance.WhatsNewPopup.Add("* Cooldown decreased from 7 to 6");
            GenericManager<PopupManager>.Instance.WhatsNewPopup.Add("");
            GenericManager<PopupManager>.Instance.WhatsNewPopup.Add("Trebuchet (tier 3)");
            GenericManager<PopupManager>.Instance.WhatsNewPopup.Add("* HP increased from 1000 to 1500");
            GenericManager<PopupManager>.Instance.WhatsNewPopup.Add("* Cooldown decreased from 6 to 5");
            GenericManager<PopupManager>.Instance.WhatsNewPopup.Add("");
            GenericManager<PopupManager>.Instance.WhatsNewPopup.Add("Night Iron (iron tier 2)");
            GenericManager<PopupManager>.Instance.WhatsNewPopup.Add("* HP increased from 1600 to 1700");
            GenericManager<PopupManager>.Instance.WhatsNewPopup.Add("");
            GenericManager<PopupManager>.Instance.WhatsNewPopup.Add("Crimson Alloy (iron tier 3)");
            GenericManager<PopupManager>.Instance.WhatsNewPopup.Add("* HP increased from 3000 to 3500");
            GenericManager<PopupManager>.Instance.WhatsNewPopup.Add("");
            GenericManager<PopupManager>.Instance.WhatsNewPopup.Add("Ancient temple (stone tier 2)");
            GenericManager<PopupManager>.Instance.WhatsNewPopup.Add("* Local weapon cooldown reduction up from 5% to 10%");
            GenericManager<PopupManager>.Instance.WhatsNewPopup.Add("* Local weapon damage increase up from 3% to 10%");
            GenericManager<PopupManager>.Instance.WhatsNewPopup.Add("");
            GenericManager<PopupManager>.Instance.WhatsNewPopup.Add("Spellbound basalt (stone tier 3)");
            GenericManager<PopupManager>.Instance.WhatsNewPopup.Add("* Local weapon cooldown reduction up from 10% to 20%");
            GenericManager<PopupManager>.Instance.WhatsNewPopup.Add("* Local weapon damage increase up from 6% to 20%");
            GenericManager<PopupManager>.Instance.WhatsNewPopup.Add("");
            GenericManager<PopupManager>.Instance.WhatsNewPopup.Add("Pink Ivory (wood tier 3)");
            GenericManager<PopupManager>.Instance.WhatsNewPopup.Add("* Power Score cost increased from 19 to 22");
            GenericManager<PopupManager>.Instance.WhatsNewPopup.End(Environment.NewLine);
            FinalizeMigration(previousMigrationCode, newMigrationCode);
        }

        private void Migration_0_5_90(string previousMigrationCode, string newMigrationCode)
        {
            // From-version 0.5.50. Runs for 0.5.50 and skips for 0.5.90, because 90 exceeds 50.
            if (CheckMigrationRequirement(previousMigrationCode))
            {
                return;
            }
            GenericManager<PopupManager>.Instance.WhatsNewPopup.Add(newMigrationCode);
            GenericManager<PopupManager>.Instance.WhatsNewPopup.Add("Weekly Challenge #8 is about to end at the time of writing this, and it has been good to see new blood on the leaderboards. It was also much tighter, our reigning champion was pushed completely off the board! If you want to participate in the action, join our <link=\"https://chat.example/invite\">Discord</link> under the social tab. we post new challenges there weekly. We also have a Community Guide Event running on our <link=\"https://chat.example/invite\">Discord</link> and <link=\"https://forum.example/community/\">Reddit page</link>, so check it out, and submit your knowledge for some of that sweet sweet moonstone.");
            GenericManager<PopupManager>.Instance.WhatsNewPopup.Add("");
            GenericManager<PopupManager>.Instance.WhatsNewPopup.Add("-Name change fix - Zelnors plan to turn you into clones failed, and you can get unique names again!");
            GenericManager<PopupManager>.Instance.WhatsNewPopup.Add("-AFK Rewards ad load fix - We got the inter-dimensional moving picture apparatus working, and they provide goodies again for your kingdom!");
            GenericManager<PopupManager>.Instance.WhatsNewPopup.Add("-For new rulers of the sea-islands, there is a new offer to be grabbed after you start. Get a head start in your pursuit of glory and fame!");
            GenericManager<PopupManager>.Instance.WhatsNewPopup.Add("-And finally, one of the islands we found some folks with interesting weaponry they use in their culture. After some… Persuasion, they decided to join us in battle with their Pikes and Bows! You can find these new troops in treasure chests.");
            GenericManager<PopupManager>.Instance.WhatsNewPopup.Add("-And finally+1 added projectile speed & projectile mass to weapon descriptions");
            GenericManager<PopupManager>.Instance.WhatsNewPopup.End(Environment.NewLine);
            FinalizeMigration(previousMigrationCode, newMigrationCode);
        }

        private void Migration_1_0_0(string previousMigrationCode, string newMigrationCode)
        {
            // From-version 0.5.90. A code of 1.0.0 skips on its first part alone, even though 0 is
            // below 5 and below 90 in the later parts.
            if (CheckMigrationRequirement(previousMigrationCode))
            {
                return;
            }
            GenericManager<PopupManager>.Instance.WhatsNewPopup.Add(newMigrationCode);
            GenericManager<PopupManager>.Instance.WhatsNewPopup.Add("Hi folks! This is an exciting day for us because Siege Castles is now OFFICIALLY RELEASED! We are very grateful for all of you amazing testers that helped us come this far. Since the core of the game is intact we are now confident to let more people have access. We certainly plan on adding more cool stuff for years to come. As always, if you have ideas what you wanna see in Siege Castles next head on up to the forums or Discord and let your voice be heard in the community.");
            GenericManager<PopupManager>.Instance.WhatsNewPopup.Add("");
            GenericManager<PopupManager>.Instance.WhatsNewPopup.Add("NEW FEATURE: QUESTS");
            GenericManager<PopupManager>.Instance.WhatsNewPopup.Add("* Gather map fragments to go on exciting adventures!");
            GenericManager<PopupManager>.Instance.WhatsNewPopup.Add("");
            GenericManager<PopupManager>.Instance.WhatsNewPopup.Add("NEW SPELL: STAR CALLER");
            GenericManager<PopupManager>.Instance.WhatsNewPopup.Add("* The best defense is a good offense... well then, how about meteors raining down on your enemy?!");
            GenericManager<PopupManager>.Instance.WhatsNewPopup.Add("");
            GenericManager<PopupManager>.Instance.WhatsNewPopup.Add("NEW BUILDING: TREASURY");
            GenericManager<PopupManager>.Instance.WhatsNewPopup.Add("* Upgrade the treasury to access chests with improved chances for the most sought out items");
            GenericManager<PopupManager>.Instance.WhatsNewPopup.Add("");
            GenericManager<PopupManager>.Instance.WhatsNewPopup.Add("Other cool stuff this version:");
            GenericManager<PopupManager>.Instance.WhatsNewPopup.Add("* Improved job and building UI");
            GenericManager<PopupManager>.Instance.WhatsNewPopup.Add("* Orders always clickable and cycleable (previously required to select weapon/garrison first)");
            GenericManager<PopupManager>.Instance.WhatsNewPopup.Add("* Updated most translations");
            GenericManager<PopupManager>.Instance.WhatsNewPopup.End(Environment.NewLine);
            FinalizeMigration(previousMigrationCode, newMigrationCode);
        }

        /// <summary>
        /// Data-only step: it queues no notes and only makes sure a completed quest's reward is in
        /// the inventory.
        /// </summary>
        private void Migration_1_0_1(string previousMigrationCode, string newMigrationCode)
        {
            // From-version 1.0.0. A code of 1.0.1 skips, because 1 exceeds 0 in the last part.
            if (CheckMigrationRequirement(previousMigrationCode))
            {
                return;
            }
            // Acts only when the Star Caller unlock quest already has Completed status. Players
            // who have not finished it are left alone.
            if (GenericManager<QuestManager>.Instance.GetQuestStatus(QuestIdentifier.StarCallerUnlock) == QuestStatus.Completed)
            {
                // FirstOrDefault returns the first inventory entry for that interior, or null when
                // there is none. Both null and a zero quantity count as missing, and only then is
                // the interior added, so a player who already holds one gets no extra.
                var interior = GenericManager<InventoryManager>.Instance.InventoryData.Interiors.FirstOrDefault(e => e.Interior == RoomInterior.StarCaller);
                if (interior == null || interior.Quantity == 0)
                {
                    GenericManager<InventoryManager>.Instance.AddInterior(1, 1, RoomInterior.StarCaller, false, false);
                }
            }
            FinalizeMigration(previousMigrationCode, newMigrationCode);
        }

        private void Migration_1_0_3(string previousMigrationCode, string newMigrationCode)
        {
            // From-version 1.0.1. A code of 1.0.3 skips, because 3 exceeds 1.
            if (CheckMigrationRequirement(previousMigrationCode))
            {
                return;
            }
            GenericManager<PopupManager>.Instance.WhatsNewPopup.Add(newMigrationCode);
            GenericManager<PopupManager>.Instance.WhatsNewPopup.Add("Significantly improved treasure Class 2");
            GenericManager<PopupManager>.Instance.WhatsNewPopup.Add("Font issues for Polish and Finnish languages have been fixed");
            GenericManager<PopupManager>.Instance.WhatsNewPopup.Add("Item details added to “Merge” -screen");
            GenericManager<PopupManager>.Instance.WhatsNewPopup.Add("Clarified “Quest” -popup");
            GenericManager<PopupManager>.Instance.WhatsNewPopup.Add("Added time limited and exclusive Winter Holiday 2020 decorations and the Xmas Gauntlet -challenge");
            GenericManager<PopupManager>.Instance.WhatsNewPopup.Add("Fixed Tier 2 and Tier 3 trebuchets’ attack speed getting hard stalled by the reload animation");
            GenericManager<PopupManager>.Instance.WhatsNewPopup.Add("Added a special avatar and decorations to Early Access testers. Check your profile settings and decorations inventory!");
            GenericManager<PopupManager>.Instance.WhatsNewPopup.End(Environment.NewLine);
            FinalizeMigration(previousMigrationCode, newMigrationCode);
        }

        private void Migration_1_0_5(string previousMigrationCode, string newMigrationCode)
        {
            // From-version 1.0.3. A code of 1.0.5 skips, because 5 exceeds 3.
            if (CheckMigrationRequirement(previousMigrationCode))
            {
                return;
            }
            GenericManager<PopupManager>.Instance.WhatsNewPopup.Add(newMigrationCode);
            GenericManager<PopupManager>.Instance.WhatsNewPopup.Add("Happy new year folks :) Hope you had great holidays. We're kicking off the year with some fixes and adjustments but rest assured there's some really exciting stuff for Siege Castles right around the corner!");
            GenericManager<PopupManager>.Instance.WhatsNewPopup.Add("As a reminder: We're running weekly build challenges on our Discord so head on up there for some competitive action. Anyway here's patch notes:");
            GenericManager<PopupManager>.Instance.WhatsNewPopup.Add("Reduced Omega mage’s effect on walls by 80%");
            GenericManager<PopupManager>.Instance.WhatsNewPopup.Add("Readjusted Omega mage’s area of effect outer ring ");
            GenericManager<PopupManager>.Instance.WhatsNewPopup.Add("Made star caller count as a weapon");
            GenericManager<PopupManager>.Instance.WhatsNewPopup.Add("Added remaining translations for Arabic");
            GenericManager<PopupManager>.Instance.WhatsNewPopup.Add("+ Various other smaller bugs fixes");
            GenericManager<PopupManager>.Instance.WhatsNewPopup.End(Environment.NewLine);
            FinalizeMigration(previousMigrationCode, newMigrationCode);
        }

        /// <summary>
        /// Completes every forge's running job in place, then queues the 1.0.9 notes.
        /// </summary>
        private void Migration_1_0_9(string previousMigrationCode, string newMigrationCode)
        {
            // From-version 1.0.5. A code of 1.0.9 skips, because 9 exceeds 5.
            if (CheckMigrationRequirement(previousMigrationCode))
            {
                return;
            }
            // Loads the active jobs from kingdom data first, so that GetActiveJobs lists the saved
            // jobs before they are matched to buildings.
            GenericManager<JobManager>.Instance.ReadActiveJobsFromKingdomData();
            foreach (var building in GenericManager<KingdomManager>.Instance.KingdomData.Buildings)
            {
                if (building.BuildingType == BuildingType.Forge)
                {
                    foreach (var activeJob in GenericManager<JobManager>.Instance.GetActiveJobs())
                    {
                        // A forge's running job is the one whose GUID equals the building's
                        // ActiveJobGUID. Buildings of any other type are not examined.
                        if (activeJob.GUID == building.ActiveJobGUID)
                        {
                            // The job is finished by hand: the tier goes up by one and the upgrade
                            // level restarts at 1. A tier 1 forge with a running job ends at tier
                            // 2, level 1.
                            building.Tier++;
                            building.UpgradeLevel = 1;
                            // The job is flagged ready before RemoveReadyJob is given it.
                            activeJob.JobReady = true;
                            GenericManager<JobManager>.Instance.RemoveReadyJob(activeJob);
                            // Clearing the GUID leaves the forge with no running job, and the
                            // kingdom data is saved once for each forge changed.
                            building.ActiveJobGUID = string.Empty;
                            GenericManager<KingdomManager>.Instance.SaveKingdomData();
                            // Stops at the first matching job, so each forge gives up at most one
                            // job, and the enumeration does not continue after a removal.
                            break;
                        }
                    }
                }
            }
            GenericManager<PopupManager>.Instance.WhatsNewPopup.Add(newMigrationCode);
            GenericManager<PopupManager>.Instance.WhatsNewPopup.Add("Grace period decreased from 5 seconds to 3 seconds (smaller window of opportunity for a draw to occur)");
            GenericManager<PopupManager>.Instance.WhatsNewPopup.Add("Expanded tutorial to include merging items (if you already had the forge this doesn’t affect you)");
            GenericManager<PopupManager>.Instance.WhatsNewPopup.Add("Added visual feedback to buttons across the board");
            GenericManager<PopupManager>.Instance.WhatsNewPopup.Add("");
            GenericManager<PopupManager>.Instance.WhatsNewPopup.Add("Balance changes:");
            GenericManager<PopupManager>.Instance.WhatsNewPopup.Add("");
            GenericManager<PopupManager>.Instance.WhatsNewPopup.Add("Omega Mage");
            GenericManager<PopupManager>.Instance.WhatsNewPopup.Add("* Power Score cost increased from 350 to 400");
            GenericManager<PopupManager>.Instance.WhatsNewPopup.Add("* Reduced outer perimeter radius from 2 to 1.5");
            GenericManager<PopupManager>.Instance.WhatsNewPopup.End(Environment.NewLine);
            FinalizeMigration(previousMigrationCode, newMigrationCode);
        }

        /// <summary>
        /// Replaces every tier 4 material with tier 3, both in built castles and in the inventory,
        /// and queues no notes.
        /// </summary>
        private void Migration_1_0_25(string previousMigrationCode, string newMigrationCode)
        {
            if (CheckMigrationRequirement(previousMigrationCode))
            {
                return;
            }

            // The first pass edits saved castles in place. Each room built from a tier 4 material
            // is switched to the tier 3 material of the same family, one for one. Null room slots
            // are skipped, and rooms of any other material are left as they are.
            for (int i = 0; i < GenericManager<SaveLoadManager>.Instance.CurrentPlayerCastles.PlayerCastlesData.Length; i++)
            {
                var castleData = GenericManager<SaveLoadManager>.Instance.CurrentPlayerCastles.PlayerCastlesData[i];
                for (int j = 0; j < castleData.SavedCastleRooms.Length; j++)
                {
                    var room = castleData.SavedCastleRooms[j];
                    if (room == null)
                    {
                        continue;
                    }

                    switch (room.BlockMaterial)
                    {
                        case BlockMaterial.WoodT4:
                            room.BlockMaterial = BlockMaterial.WoodT3;
                            break;
                        case BlockMaterial.StoneT4:
                            room.BlockMaterial = BlockMaterial.StoneT3;
                            break;
                        case BlockMaterial.IronT4:
                            room.BlockMaterial = BlockMaterial.IronT3;
                            break;
                        case BlockMaterial.CrystalT4:
                            room.BlockMaterial = BlockMaterial.CrystalT3;
                            break;
                    }
                }
            }

            // The second pass converts inventory stacks. It walks from the last entry down, so
            // removing an entry leaves the indices still to visit unchanged, and entries added at
            // the end lie past the current index and are never revisited.
            for (int i = GenericManager<InventoryManager>.Instance.InventoryData.RoomBlocks.Count - 1; i >= 0; i--)
            {
                var item = GenericManager<InventoryManager>.Instance.InventoryData.RoomBlocks[i];
                // Quantity is read before RemoveRoomBlock, so the tripled amount uses the whole
                // stack. Five Wood T4 blocks are removed and fifteen Wood T3 blocks added. Other
                // materials fall through the switch untouched.
                var amount = item.Quantity;
                switch (item.Material)
                {
                    case BlockMaterial.WoodT4:
                        GenericManager<InventoryManager>.Instance.RemoveRoomBlock(amount, BlockMaterial.WoodT4);
                        GenericManager<InventoryManager>.Instance.AddRoomBlock(amount * 3, BlockMaterial.WoodT3);
                        break;
                    case BlockMaterial.StoneT4:
                        GenericManager<InventoryManager>.Instance.RemoveRoomBlock(amount, BlockMaterial.StoneT4);
                        GenericManager<InventoryManager>.Instance.AddRoomBlock(amount * 3, BlockMaterial.StoneT3);
                        break;
                    case BlockMaterial.IronT4:
                        GenericManager<InventoryManager>.Instance.RemoveRoomBlock(amount, BlockMaterial.IronT4);
                        GenericManager<InventoryManager>.Instance.AddRoomBlock(amount * 3, BlockMaterial.IronT3);
                        break;
                    case BlockMaterial.CrystalT4:
                        GenericManager<InventoryManager>.Instance.RemoveRoomBlock(amount, BlockMaterial.CrystalT4);
                        GenericManager<InventoryManager>.Instance.AddRoomBlock(amount * 3, BlockMaterial.CrystalT3);
                        break;
                }
            }
            FinalizeMigration(previousMigrationCode, newMigrationCode);
        }

        private void Migration_1_0_30(string previousMigrationCode, string newMigrationCode)
        {
            // From-version 1.0.25. A code of 1.0.30 skips, because 30 exceeds 25.
            if (CheckMigrationRequirement(previousMigrationCode))
            {
                return;
            }
            // Loads the saved jobs so that every active job can be given the job type from its
            // current settings.
            GenericManager<JobManager>.Instance.ReadActiveJobsFromKingdomData();
            foreach (var activeJob in GenericManager<JobManager>.Instance.GetActiveJobs())
            {
                // Jobs with an undefined identifier have no settings to look up and keep their
                // stored type.
                if (activeJob.JobIdentifier == JobIdentifier.Undefined)
                {
                    continue;
                }
                // The settings come from KingdomDataStore.Reference. A null result leaves the
                // job's stored type unchanged; otherwise JobType is overwritten from the settings.
                var jobSetting = KingdomDataStore.Reference.GetJobSettings(activeJob.JobIdentifier);
                if (jobSetting != null)
                {
                    activeJob.JobType = jobSetting.JobType;
                }
            }
            // Saved once after the loop, unlike the forge step, which saves per building.
            GenericManager<KingdomManager>.Instance.SaveKingdomData();
            FinalizeMigration(previousMigrationCode, newMigrationCode);
        }

        private void Migration_1_1_0(string previousMigrationCode, string newMigrationCode)
        {
            // From-version 1.0.30. A code of 1.1.0 skips on its middle part, 1 against 0, although
            // its last part 0 is below 30.
            if (CheckMigrationRequirement(previousMigrationCode))
            {
                return;
            }
            GenericManager<PopupManager>.Instance.WhatsNewPopup.Add(newMigrationCode);
            GenericManager<PopupManager>.Instance.WhatsNewPopup.Add("General changes:");
            GenericManager<PopupManager>.Instance.WhatsNewPopup.Add("");
            GenericManager<PopupManager>.Instance.WhatsNewPopup.Add("Power score per level from 50 to 100");
            GenericManager<PopupManager>.Instance.WhatsNewPopup.Add("");
            GenericManager<PopupManager>.Instance.WhatsNewPopup.Add("Class II treasure reduced from 400 cost to 250");
            GenericManager<PopupManager>.Instance.WhatsNewPopup.Add("Class III treasure reduced from 500 cost to 400");
            GenericManager<PopupManager>.Instance.WhatsNewPopup.Add("Class IV treasure increased from 600 cost to 700");
            GenericManager<PopupManager>.Instance.WhatsNewPopup.Add("");
            GenericManager<PopupManager>.Instance.WhatsNewPopup.Add("Base treasure points cap reduced from 300 to 200");
            GenericManager<PopupManager>.Instance.WhatsNewPopup.Add("");
            GenericManager<PopupManager>.Instance.WhatsNewPopup.Add("Treasury effect for tier 1/2/3 rebalanced from 20/20/20 to 10/30/60 per star (50/150/300 total)");
            GenericManager<PopupManager>.Instance.WhatsNewPopup.Add("");
            GenericManager<PopupManager>.Instance.WhatsNewPopup.Add("Additionally class 2-4 treasures now have a very rare chance to contain castle decorations (the available decorations are split to each class about evenly according to value)");
            GenericManager<PopupManager>.Instance.WhatsNewPopup.Add("");
            GenericManager<PopupManager>.Instance.WhatsNewPopup.Add("Added 2 new rulers to the shop (Hood Queen & Young King)");
            GenericManager<PopupManager>.Instance.WhatsNewPopup.Add("");
            GenericManager<PopupManager>.Instance.WhatsNewPopup.Add("ELEMENTALS ADDED: A new set of interiors that fundamentally change the above weapon’s projectiles can now be found in treasures");
            GenericManager<PopupManager>.Instance.WhatsNewPopup.Add("");
            GenericManager<PopupManager>.Instance.WhatsNewPopup.Add("Arcane enchanter (tier 1-3)");
            GenericManager<PopupManager>.Instance.WhatsNewPopup.Add("Enchants projectiles of the above weapon to SUBTRACT SHIELDS (-2/-3/-4 seconds active duration) and to cause IMPLOSION (pull & area damage) on collision. When two arcane projectiles meet a mini vortex is created that remains active for 3 seconds. Projectiles also cause a 800/1600/3200 pull force implosion that does 75/150/300 AoE arcane type damage");
            GenericManager<PopupManager>.Instance.WhatsNewPopup.Add("");
            GenericManager<PopupManager>.Instance.WhatsNewPopup.Add("Alchemist's lab (tier1-3)");
            GenericManager<PopupManager>.Instance.WhatsNewPopup.Add("Enhances projectiles of the above weapon to EXPLODE (push & area damage) on collision. Super effective against wood. Explosions cause 650/1300/2600 force push and 75/150/300 AoE fire type damage");
            GenericManager<PopupManager>.Instance.WhatsNewPopup.Add("");
            GenericManager<PopupManager>.Instance.WhatsNewPopup.Add("Thundermound (tier1-3)");
            GenericManager<PopupManager>.Instance.WhatsNewPopup.Add("Makes projectiles of the above weapon SHOCK (+0.5/+1/+1.5 cooldown for interiors) on collision. Can interrupt shields putting them on full cooldown+shock instantly. Any conductive material (iron & crystal) will carry on the shock effect and share the received damage with all affected pieces as well as 50/100/150 electric type damage (every piece receives it in full). Shock duration (added cooldown) is halved for weapons.");
            GenericManager<PopupManager>.Instance.WhatsNewPopup.Add("");
            GenericManager<PopupManager>.Instance.WhatsNewPopup.Add("Each material has a resistance to different types of elemental damage. Average resistances are as follows:");
            GenericManager<PopupManager>.Instance.WhatsNewPopup.Add("Fire → Wood 1.94x damage");
            GenericManager<PopupManager>.Instance.WhatsNewPopup.Add("Fire → Stone 1.35x damage");
            GenericManager<PopupManager>.Instance.WhatsNewPopup.Add("Fire → Iron 0.55x damage");
            GenericManager<PopupManager>.Instance.WhatsNewPopup.Add("Fire → crystal 0.225x damage");
            GenericManager<PopupManager>.Instance.WhatsNewPopup.Add("Arcane → wood 0.5x damage");
            GenericManager<PopupManager>.Instance.WhatsNewPopup.Add("Arcane → stone 1.75x damage");
            GenericManager<PopupManager>.Instance.WhatsNewPopup.Add("Arcane → iron 1x damage");
            GenericManager<PopupManager>.Instance.WhatsNewPopup.Add("Arcane → crystal 0.225x damage");
            GenericManager<PopupManager>.Instance.WhatsNewPopup.Add("electric → wood 0.45x damage");
            GenericManager<PopupManager>.Instance.WhatsNewPopup.Add("electric → stone 1x damage");
            GenericManager<PopupManager>.Instance.WhatsNewPopup.Add("electric → iron 1.44x damage");
            GenericManager<PopupManager>.Instance.WhatsNewPopup.Add("electric → crystal 0.45x damage");
            GenericManager<PopupManager>.Instance.WhatsNewPopup.Add("");
            GenericManager<PopupManager>.Instance.WhatsNewPopup.Add("TIER 4 MATERIALS ADDED:");
            GenericManager<PopupManager>.Instance.WhatsNewPopup.Add("");
            GenericManager<PopupManager>.Instance.WhatsNewPopup.Add("Ebony (wood)");
            GenericManager<PopupManager>.Instance.WhatsNewPopup.Add("Extravagant Ebony wood is hardened but springy. A bit less vulnerable to fire as well as much more durable. Warrior spirit of troops residing within is greatly enhanced. Takes 1.75x fire dmg instead of the normal 2x");
            GenericManager<PopupManager>.Instance.WhatsNewPopup.Add("Power score cost: 101");
            GenericManager<PopupManager>.Instance.WhatsNewPopup.Add("HP: 2900");
            GenericManager<PopupManager>.Instance.WhatsNewPopup.Add("Weight: 800");
            GenericManager<PopupManager>.Instance.WhatsNewPopup.Add("+10% local troop stats");
            GenericManager<PopupManager>.Instance.WhatsNewPopup.Add("+5% global troop stats");
            GenericManager<PopupManager>.Instance.WhatsNewPopup.Add("");
            GenericManager<PopupManager>.Instance.WhatsNewPopup.Add("Rimestone (stone)");
            GenericManager<PopupManager>.Instance.WhatsNewPopup.Add("Rhyme while you work, Time your shots fine, Rimestone easily wont bork, Stands the test of time. Singing siege crews work harder, better and faster.");
            GenericManager<PopupManager>.Instance.WhatsNewPopup.Add("Power score cost: 150");
            GenericManager<PopupManager>.Instance.WhatsNewPopup.Add("HP: 4750");
            GenericManager<PopupManager>.Instance.WhatsNewPopup.Add("Weight: 1500");
            GenericManager<PopupManager>.Instance.WhatsNewPopup.Add("+40% local weapon speed & damage mod.");
            GenericManager<PopupManager>.Instance.WhatsNewPopup.Add("+4% global weapon speed");
            GenericManager<PopupManager>.Instance.WhatsNewPopup.Add("+8% global weapon dmg mod.");
            GenericManager<PopupManager>.Instance.WhatsNewPopup.Add("");
            GenericManager<PopupManager>.Instance.WhatsNewPopup.Add("Brass Clad (iron)");
            GenericManager<PopupManager>.Instance.WhatsNewPopup.Add("Very strong, explosive resistant cladded compound material. One of the best possible materials you can get for protection against physical damage.");
            GenericManager<PopupManager>.Instance.WhatsNewPopup.Add("Power score cost: 322");
            GenericManager<PopupManager>.Instance.WhatsNewPopup.Add("HP: 9001");
            GenericManager<PopupManager>.Instance.WhatsNewPopup.Add("Weight: 4800");
            GenericManager<PopupManager>.Instance.WhatsNewPopup.Add("+100% local weapon HP");
            GenericManager<PopupManager>.Instance.WhatsNewPopup.Add("+20% global weapon HP");
            GenericManager<PopupManager>.Instance.WhatsNewPopup.Add("");
            GenericManager<PopupManager>.Instance.WhatsNewPopup.Add("TIER 4 WEAPONS ADDED:");
            GenericManager<PopupManager>.Instance.WhatsNewPopup.Add("");
            GenericManager<PopupManager>.Instance.WhatsNewPopup.Add("Mongoose (ballista)");
            GenericManager<PopupManager>.Instance.WhatsNewPopup.Add("Power score: 404");
            GenericManager<PopupManager>.Instance.WhatsNewPopup.Add("HP: 1500");
            GenericManager<PopupManager>.Instance.WhatsNewPopup.Add("Ammo mass: 30");
            GenericManager<PopupManager>.Instance.WhatsNewPopup.Add("Impact damage multiplier: 3");
            GenericManager<PopupManager>.Instance.WhatsNewPopup.Add("Projectile start speed: 60");
            GenericManager<PopupManager>.Instance.WhatsNewPopup.Add("Cooldown: 1.5");
            GenericManager<PopupManager>.Instance.WhatsNewPopup.Add("");
            GenericManager<PopupManager>.Instance.WhatsNewPopup.Add("Warthog (catapult)");
            GenericManager<PopupManager>.Instance.WhatsNewPopup.Add("Power score: 320");
            GenericManager<PopupManager>.Instance.WhatsNewPopup.Add("HP: 1800");
            GenericManager<PopupManager>.Instance.WhatsNewPopup.Add("Ammo gravity: 1.2");
            GenericManager<PopupManager>.Instance.WhatsNewPopup.Add("Ammo mass: 66");
            GenericManager<PopupManager>.Instance.WhatsNewPopup.Add("Impact damage multiplier: 40");
            GenericManager<PopupManager>.Instance.WhatsNewPopup.Add("Projectile start speed: 66");
            GenericManager<PopupManager>.Instance.WhatsNewPopup.Add("Cooldown: 3");
            GenericManager<PopupManager>.Instance.WhatsNewPopup.Add("");
            GenericManager<PopupManager>.Instance.WhatsNewPopup.Add("Grizzly (trebuchet)");
            GenericManager<PopupManager>.Instance.WhatsNewPopup.Add("Power score: 606");
            GenericManager<PopupManager>.Instance.WhatsNewPopup.Add("HP: 3000");
            GenericManager<PopupManager>.Instance.WhatsNewPopup.Add("Ammo gravity: 2");
            GenericManager<PopupManager>.Instance.WhatsNewPopup.Add("Ammo mass: 180");
            GenericManager<PopupManager>.Instance.WhatsNewPopup.Add("Impact damage multiplier: 30");
            GenericManager<PopupManager>.Instance.WhatsNewPopup.Add("Projectile start speed: 140");
            GenericManager<PopupManager>.Instance.WhatsNewPopup.Add("Cooldown: 4");
            GenericManager<PopupManager>.Instance.WhatsNewPopup.Add("");
            GenericManager<PopupManager>.Instance.WhatsNewPopup.Add("Hippo (cannon)");
            GenericManager<PopupManager>.Instance.WhatsNewPopup.Add("Power score: 566");
            GenericManager<PopupManager>.Instance.WhatsNewPopup.Add("HP: 2500");
            GenericManager<PopupManager>.Instance.WhatsNewPopup.Add("Ammo mass: 77");
            GenericManager<PopupManager>.Instance.WhatsNewPopup.Add("Impact damage multiplier: 33");
            GenericManager<PopupManager>.Instance.WhatsNewPopup.Add("Projectile start speed: 77");
            GenericManager<PopupManager>.Instance.WhatsNewPopup.Add("Cooldown: 7");
            GenericManager<PopupManager>.Instance.WhatsNewPopup.Add("");
            GenericManager<PopupManager>.Instance.WhatsNewPopup.Add("BALANCE CHANGES:");
            GenericManager<PopupManager>.Instance.WhatsNewPopup.Add("");
            GenericManager<PopupManager>.Instance.WhatsNewPopup.Add("Iron (all tiers)");
            GenericManager<PopupManager>.Instance.WhatsNewPopup.Add("* All global and local weapon HP bonus values doubled");
            GenericManager<PopupManager>.Instance.WhatsNewPopup.Add("");
            GenericManager<PopupManager>.Instance.WhatsNewPopup.Add("Omega mage");
            GenericManager<PopupManager>.Instance.WhatsNewPopup.Add("* Reduced outer perimeter radius");
            GenericManager<PopupManager>.Instance.WhatsNewPopup.Add("");
            GenericManager<PopupManager>.Instance.WhatsNewPopup.Add("Star caller");
            GenericManager<PopupManager>.Instance.WhatsNewPopup.Add("* Cooldown increased from 25 to 30");
            GenericManager<PopupManager>.Instance.WhatsNewPopup.Add("* Power score cost from 600 to 777");
            GenericManager<PopupManager>.Instance.WhatsNewPopup.Add("* Now strikes at a tighter angle at the throne room");
            GenericManager<PopupManager>.Instance.WhatsNewPopup.Add("* Should properly count as a weapon again");
            GenericManager<PopupManager>.Instance.WhatsNewPopup.Add("");
            GenericManager<PopupManager>.Instance.WhatsNewPopup.Add("Wood T3");
            GenericManager<PopupManager>.Instance.WhatsNewPopup.Add("* Power score cost increased from 22 to 23");
            GenericManager<PopupManager>.Instance.WhatsNewPopup.Add("* HP increased from 900 to 950");
            GenericManager<PopupManager>.Instance.WhatsNewPopup.End(Environment.NewLine);
            FinalizeMigration(previousMigrationCode, newMigrationCode);
        }

        private void Migration_1_1_2(string previousMigrationCode, string newMigrationCode)
        {
            // From-version 1.1.0. A code of 1.1.2 skips, because 2 exceeds 0.
            if (CheckMigrationRequirement(previousMigrationCode))
            {
                return;
            }
            GenericManager<PopupManager>.Instance.WhatsNewPopup.Add(newMigrationCode);
            GenericManager<PopupManager>.Instance.WhatsNewPopup.Add("Fixed some doors overlapping with basically everything");
            GenericManager<PopupManager>.Instance.WhatsNewPopup.Add("Changed elementals damage and dislocation force to scale with projectile mass instead of flat values. On average the values are roughly similar.");
            GenericManager<PopupManager>.Instance.WhatsNewPopup.Add("");
            GenericManager<PopupManager>.Instance.WhatsNewPopup.Add("Fire:");
            GenericManager<PopupManager>.Instance.WhatsNewPopup.Add("1.5/3/6 damage per 1 point of mass ");
            GenericManager<PopupManager>.Instance.WhatsNewPopup.Add("14/25/50 push force per 1 point of mass ");
            GenericManager<PopupManager>.Instance.WhatsNewPopup.Add("");
            GenericManager<PopupManager>.Instance.WhatsNewPopup.Add("Arcane:");
            GenericManager<PopupManager>.Instance.WhatsNewPopup.Add("1.5/3/6 damage per 1 point of mass");
            GenericManager<PopupManager>.Instance.WhatsNewPopup.Add("15/30/50 pull force per 1 point of mass");
            GenericManager<PopupManager>.Instance.WhatsNewPopup.Add("");
            GenericManager<PopupManager>.Instance.WhatsNewPopup.Add("Thunder:");
            GenericManager<PopupManager>.Instance.WhatsNewPopup.Add("0.7/1.2/1.7 damage per 1 point of mass");
            GenericManager<PopupManager>.Instance.WhatsNewPopup.Add("");
            GenericManager<PopupManager>.Instance.WhatsNewPopup.Add("Balance changes:");
            GenericManager<PopupManager>.Instance.WhatsNewPopup.Add("Trebuchet projectile mass reduced from from 70/80/90/140 to 50/65/80/99");
            GenericManager<PopupManager>.Instance.WhatsNewPopup.Add("Tier 4 trebuchet projectile start speed from 140 to 90");
            GenericManager<PopupManager>.Instance.WhatsNewPopup.End(Environment.NewLine);
            FinalizeMigration(previousMigrationCode, newMigrationCode);
        }

        /// <summary>
        /// Removes an old farm job from farms and pays a fixed amount of spirit points for it
        /// before queuing the 1.1.7 notes.
        /// </summary>
        private void Migration_1_1_7(string previousMigrationCode, string newMigrationCode)
        {
            // From-version 1.1.2. A code of 1.1.7 skips, because 7 exceeds 2.
            if (CheckMigrationRequirement(previousMigrationCode))
            {
                return;
            }
            GenericManager<JobManager>.Instance.ReadActiveJobsFromKingdomData();
            foreach (var building in GenericManager<KingdomManager>.Instance.KingdomData.Buildings)
            {
                // For every farm, the first active job whose identifier is FarmJobSlow1 is taken
                // out: the player receives 97 spirit points tagged with that job's name, the job
                // is removed, and the farm's ActiveJobGUID is cleared. The inner loop stops after
                // one job, so each farm handles at most one.
                if (building.BuildingType == BuildingType.Farm)
                {
                    foreach (var activeJob in GenericManager<JobManager>.Instance.GetActiveJobs())
                    {
                        if (activeJob.JobIdentifier == JobIdentifier.FarmJobSlow1)
                        {
                            GenericManager<ResourceManager>.Instance.GiveResource(ResourceType.SpiritPoints, 97, "Reward", JobIdentifier.FarmJobSlow1.ToString());
                            GenericManager<JobManager>.Instance.RemoveReadyJob(activeJob);
                            building.ActiveJobGUID = string.Empty;
                            break;
                        }
                    }
                }
            }
            // Saved once after all farms, whether or not any job was found, and before the notes
            // are queued.
            GenericManager<KingdomManager>.Instance.SaveKingdomData();
            GenericManager<PopupManager>.Instance.WhatsNewPopup.Add(newMigrationCode);
            GenericManager<PopupManager>.Instance.WhatsNewPopup.Add("New: Inventory sorting");
            GenericManager<PopupManager>.Instance.WhatsNewPopup.Add("We have added sorting features for the inventory so you can more easily find the pieces you want when building. If you have feedback for this feature, please share it directly with us on discord/forums/feedback form/email (support@studio.example)");
            GenericManager<PopupManager>.Instance.WhatsNewPopup.Add("");
            GenericManager<PopupManager>.Instance.WhatsNewPopup.Add("New: Decorations");
            GenericManager<PopupManager>.Instance.WhatsNewPopup.Add("You can now find the following decorations on the store to give your castle more flair: Wooden stakes, Mossy shields, Golden gargoyle, Twin statues, Dark Red Wings, Alchemist's circle, Golden wings.");
            GenericManager<PopupManager>.Instance.WhatsNewPopup.Add("");
            GenericManager<PopupManager>.Instance.WhatsNewPopup.Add("Bug fixes:");
            GenericManager<PopupManager>.Instance.WhatsNewPopup.Add("* Fixed basic doors overlapping with troops and other elements");
            GenericManager<PopupManager>.Instance.WhatsNewPopup.Add("");
            GenericManager<PopupManager>.Instance.WhatsNewPopup.Add("Balance changes:");
            GenericManager<PopupManager>.Instance.WhatsNewPopup.Add("");
            GenericManager<PopupManager>.Instance.WhatsNewPopup.Add("Arcane shield (tier 2)");
            GenericManager<PopupManager>.Instance.WhatsNewPopup.Add("* Deploy speed increased from 6 to 8");
            GenericManager<PopupManager>.Instance.WhatsNewPopup.Add("");
            GenericManager<PopupManager>.Instance.WhatsNewPopup.Add("Arcane shield (tier 3)");
            GenericManager<PopupManager>.Instance.WhatsNewPopup.Add("* Deploy speed increased from 9 to 16");
            GenericManager<PopupManager>.Instance.WhatsNewPopup.Add("");
            GenericManager<PopupManager>.Instance.WhatsNewPopup.Add("Arcane Enchanter:");
            GenericManager<PopupManager>.Instance.WhatsNewPopup.Add("* Reduced damage per projectile mass from 1.5/3/6 to 0.5/1/2");
            GenericManager<PopupManager>.Instance.WhatsNewPopup.Add("* Reduced pull force per projectile mass from 15/30/50 to 5/10/20");
            GenericManager<PopupManager>.Instance.WhatsNewPopup.Add("* Added a projectile on projectile specific minimum trigger velocity of 30 (similar to how fire projectiles behave, but at half the value)");
            GenericManager<PopupManager>.Instance.WhatsNewPopup.Add("");
            GenericManager<PopupManager>.Instance.WhatsNewPopup.Add("Thundermound:");
            GenericManager<PopupManager>.Instance.WhatsNewPopup.Add("* Damage per projectile mass increased from 0.7/1.2/1.7 to 1/2/3");
            GenericManager<PopupManager>.Instance.WhatsNewPopup.Add("");
            GenericManager<PopupManager>.Instance.WhatsNewPopup.Add("Materials resistances:");
            GenericManager<PopupManager>.Instance.WhatsNewPopup.Add("");
            GenericManager<PopupManager>.Instance.WhatsNewPopup.Add("Iron");
            GenericManager<PopupManager>.Instance.WhatsNewPopup.Add("* Less vulnerable to fire (multipliers normalised from 0.7/0.6/0.5/0.4 to 0.5/0.5/0.5/0.45)");
            GenericManager<PopupManager>.Instance.WhatsNewPopup.Add("* More vulnerable to electric (multipliers increased from 1/1.25/1.5/2 to 2)");
            GenericManager<PopupManager>.Instance.WhatsNewPopup.Add("");
            GenericManager<PopupManager>.Instance.WhatsNewPopup.Add("Stone");
            GenericManager<PopupManager>.Instance.WhatsNewPopup.Add("* More vulnerable to fire (up to 2 across all tiers)");
            GenericManager<PopupManager>.Instance.WhatsNewPopup.Add("* Less vulnerable to arcane (down to 1.5 across all tiers)");
            GenericManager<PopupManager>.Instance.WhatsNewPopup.Add("");
            GenericManager<PopupManager>.Instance.WhatsNewPopup.Add("Wood");
            GenericManager<PopupManager>.Instance.WhatsNewPopup.Add("* Less vulnerable to arcane (down to 0.5 across all tiers)");
            GenericManager<PopupManager>.Instance.WhatsNewPopup.Add("");
            GenericManager<PopupManager>.Instance.WhatsNewPopup.Add("Crystal");
            GenericManager<PopupManager>.Instance.WhatsNewPopup.Add("* Less vulnerable to everything. All tiers now take just 20% of any elemental damage. Remains conductible (Allows a shock to move through to adjacent walls)");
            GenericManager<PopupManager>.Instance.WhatsNewPopup.End(Environment.NewLine);
            FinalizeMigration(previousMigrationCode, newMigrationCode);
        }

        private void Migration_1_1_9(string previousMigrationCode, string newMigrationCode)
        {
            // From-version 1.1.7. A code of 1.1.9 skips, because 9 exceeds 7.
            if (CheckMigrationRequirement(previousMigrationCode))
            {
                return;
            }
            GenericManager<JobManager>.Instance.ReadActiveJobsFromKingdomData();
            foreach (var activeJob in GenericManager<JobManager>.Instance.GetActiveJobs())
            {
                // Only the first FarmJobSlow1 job in the list is handled: it is marked ready,
                // removed, and the kingdom is saved before the loop ends. With none left, the step
                // just advances the code, and no spirit points are paid here.
                if (activeJob.JobIdentifier == JobIdentifier.FarmJobSlow1)
                {
                    activeJob.JobReady = true;
                    GenericManager<JobManager>.Instance.RemoveReadyJob(activeJob);
                    GenericManager<KingdomManager>.Instance.SaveKingdomData();
                    break;
                }
            }
            FinalizeMigration(previousMigrationCode, newMigrationCode);
        }

        private void Migration_1_1_45(string previousMigrationCode, string newMigrationCode)
        {
            // From-version 1.1.9. A code of 1.1.45 skips, because 45 exceeds 9, even though 45
            // sorts before 9 when compared as text.
            if (CheckMigrationRequirement(previousMigrationCode))
            {
                return;
            }
            GenericManager<PopupManager>.Instance.WhatsNewPopup.Add(newMigrationCode);
            GenericManager<PopupManager>.Instance.WhatsNewPopup.Add("New feature: Rewind");
            GenericManager<PopupManager>.Instance.WhatsNewPopup.Add("Lost a close match that could’ve gone either way? Had a crazy cool combination with your opponent? You can now opt-in to rewind time from end of battle to → start of battle! Any experience gained will be kept, but the rest of the outcomes are up in the air…");
            GenericManager<PopupManager>.Instance.WhatsNewPopup.Add("");
            GenericManager<PopupManager>.Instance.WhatsNewPopup.Add("General changes:");
            GenericManager<PopupManager>.Instance.WhatsNewPopup.Add("Added details of damage received from physical/arcane/fire/electric to all materials’ descriptions");
            GenericManager<PopupManager>.Instance.WhatsNewPopup.Add("");
            GenericManager<PopupManager>.Instance.WhatsNewPopup.Add("Balance changes:");
            GenericManager<PopupManager>.Instance.WhatsNewPopup.Add("");
            GenericManager<PopupManager>.Instance.WhatsNewPopup.Add("Weapons:");
            GenericManager<PopupManager>.Instance.WhatsNewPopup.Add("");
            GenericManager<PopupManager>.Instance.WhatsNewPopup.Add("Ballista (Tier 1):");
            GenericManager<PopupManager>.Instance.WhatsNewPopup.Add("* Power Score Cost reduced from 20 to 19");
            GenericManager<PopupManager>.Instance.WhatsNewPopup.Add("");
            GenericManager<PopupManager>.Instance.WhatsNewPopup.Add("Peregrine (Ballista Tier 3):");
            GenericManager<PopupManager>.Instance.WhatsNewPopup.Add("* Power Score Cost increased from 101 to 113");
            GenericManager<PopupManager>.Instance.WhatsNewPopup.Add("");
            GenericManager<PopupManager>.Instance.WhatsNewPopup.Add("Mongoose (Ballista Tier 4):");
            GenericManager<PopupManager>.Instance.WhatsNewPopup.Add("* Power Score Cost increased from 404 to 419");
            GenericManager<PopupManager>.Instance.WhatsNewPopup.Add("* HP increased from 1500 to 1700");
            GenericManager<PopupManager>.Instance.WhatsNewPopup.Add("* Damage multiplier reduced from 3 to 2.9");
            GenericManager<PopupManager>.Instance.WhatsNewPopup.Add("* Cooldown time increased from 1.5 to 1.7");
            GenericManager<PopupManager>.Instance.WhatsNewPopup.Add("");
            GenericManager<PopupManager>.Instance.WhatsNewPopup.Add("Hippo (Cannon Tier 4):");
            GenericManager<PopupManager>.Instance.WhatsNewPopup.Add("* Power Score Cost increased from 566 to 575");
            GenericManager<PopupManager>.Instance.WhatsNewPopup.Add("* HP decreased from 2500 to 2300");
            GenericManager<PopupManager>.Instance.WhatsNewPopup.Add("");
            GenericManager<PopupManager>.Instance.WhatsNewPopup.Add("Branta (Catapult Tier 3):");
            GenericManager<PopupManager>.Instance.WhatsNewPopup.Add("* Power Score Cost increased from 140 to 200");
            GenericManager<PopupManager>.Instance.WhatsNewPopup.Add("* Cooldown increased from 3.5 to 4");
            GenericManager<PopupManager>.Instance.WhatsNewPopup.Add("");
            GenericManager<PopupManager>.Instance.WhatsNewPopup.Add("Warthog (Catapult Tier 4):");
            GenericManager<PopupManager>.Instance.WhatsNewPopup.Add("* Power Score Cost increased from 320 to 400");
            GenericManager<PopupManager>.Instance.WhatsNewPopup.Add("* Cooldown increased from 3 to 3.5");
            GenericManager<PopupManager>.Instance.WhatsNewPopup.Add("");
            GenericManager<PopupManager>.Instance.WhatsNewPopup.Add("Mantis (Trebuchet Tier 2):");
            GenericManager<PopupManager>.Instance.WhatsNewPopup.Add("* Cooldown increased from 6 to 6.5");
            GenericManager<PopupManager>.Instance.WhatsNewPopup.Add("");
            GenericManager<PopupManager>.Instance.WhatsNewPopup.Add("Albatross (Trebuchet Tier 3):");
            GenericManager<PopupManager>.Instance.WhatsNewPopup.Add("* Power Score Cost increased from 160 to 320");
            GenericManager<PopupManager>.Instance.WhatsNewPopup.Add("* HP reduced from 1500 to 1300");
            GenericManager<PopupManager>.Instance.WhatsNewPopup.Add("* Cooldown increased from 5 to 6");
            GenericManager<PopupManager>.Instance.WhatsNewPopup.Add("");
            GenericManager<PopupManager>.Instance.WhatsNewPopup.Add("Grizzly (Trebuchet Tier 4):");
            GenericManager<PopupManager>.Instance.WhatsNewPopup.Add("* Power Score Cost reduced from 606 to 600");
            GenericManager<PopupManager>.Instance.WhatsNewPopup.Add("* Cooldown increased from 4 to 5.5");
            GenericManager<PopupManager>.Instance.WhatsNewPopup.Add("");
            GenericManager<PopupManager>.Instance.WhatsNewPopup.Add("Materials:");
            GenericManager<PopupManager>.Instance.WhatsNewPopup.Add("");
            GenericManager<PopupManager>.Instance.WhatsNewPopup.Add("Crystal Room (Tier 1):");
            GenericManager<PopupManager>.Instance.WhatsNewPopup.Add("* HP increased from 300 to 1000");
            GenericManager<PopupManager>.Instance.WhatsNewPopup.Add("* Now takes 300% damage from physical projectiles");
            GenericManager<PopupManager>.Instance.WhatsNewPopup.Add("* Weight increased from 700 to 2000");
            GenericManager<PopupManager>.Instance.WhatsNewPopup.Add("");
            GenericManager<PopupManager>.Instance.WhatsNewPopup.Add("Ruby Room (Crystal Tier 2):");
            GenericManager<PopupManager>.Instance.WhatsNewPopup.Add("* HP increased from 600 to 3000");
            GenericManager<PopupManager>.Instance.WhatsNewPopup.Add("* Now takes 300% damage from physical projectiles");
            GenericManager<PopupManager>.Instance.WhatsNewPopup.Add("* Weight increased from 700 to 4000");
            GenericManager<PopupManager>.Instance.WhatsNewPopup.Add("");
            GenericManager<PopupManager>.Instance.WhatsNewPopup.Add("Pristine Crystal (Crystal Tier 3):");
            GenericManager<PopupManager>.Instance.WhatsNewPopup.Add("* HP increased from 1000 to 6000");
            GenericManager<PopupManager>.Instance.WhatsNewPopup.Add("* Now takes 300% damage from physical projectiles");
            GenericManager<PopupManager>.Instance.WhatsNewPopup.Add("* Weight increased from 1400 to 6000");
            GenericManager<PopupManager>.Instance.WhatsNewPopup.Add("");
            GenericManager<PopupManager>.Instance.WhatsNewPopup.Add("Night Iron (Iron Tier 2):");
            GenericManager<PopupManager>.Instance.WhatsNewPopup.Add("* Local weapon HP boost down from +50% to +25%");
            GenericManager<PopupManager>.Instance.WhatsNewPopup.Add("* Added local troop HP boost of +20%");
            GenericManager<PopupManager>.Instance.WhatsNewPopup.Add("* Added local troop movement speed debuff -20%");
            GenericManager<PopupManager>.Instance.WhatsNewPopup.Add("* Added global troop HP bonus of +5%");
            GenericManager<PopupManager>.Instance.WhatsNewPopup.Add("");
            GenericManager<PopupManager>.Instance.WhatsNewPopup.Add("Crimson Alloy (Iron Tier 3):");
            GenericManager<PopupManager>.Instance.WhatsNewPopup.Add("* Power Score Cost increased from 120 to 130");
            GenericManager<PopupManager>.Instance.WhatsNewPopup.Add("* Local weapon HP boost down from +100% to +50%");
            GenericManager<PopupManager>.Instance.WhatsNewPopup.Add("* Global weapon HP bonus up from +20% to 2+5%");
            GenericManager<PopupManager>.Instance.WhatsNewPopup.Add("* Added local troop HP boost of +30%");
            GenericManager<PopupManager>.Instance.WhatsNewPopup.Add("* Added local troop movement speed debuff -30%");
            GenericManager<PopupManager>.Instance.WhatsNewPopup.Add("* Added global troop HP bonus of +10%");
            GenericManager<PopupManager>.Instance.WhatsNewPopup.Add("");
            GenericManager<PopupManager>.Instance.WhatsNewPopup.Add("Brass Clad (Iron Tier 4):");
            GenericManager<PopupManager>.Instance.WhatsNewPopup.Add("* Power Score Cost increased from 322 to 333");
            GenericManager<PopupManager>.Instance.WhatsNewPopup.Add("* Local weapon HP boost down from +200% to +100%");
            GenericManager<PopupManager>.Instance.WhatsNewPopup.Add("* Global weapon HP bonus up from +40% to +50%");
            GenericManager<PopupManager>.Instance.WhatsNewPopup.Add("* Added local troop HP boost of +50%");
            GenericManager<PopupManager>.Instance.WhatsNewPopup.Add("* Added local troop movement speed debuff -40%");
            GenericManager<PopupManager>.Instance.WhatsNewPopup.Add("* Added global troop HP bonus of +15%");
            GenericManager<PopupManager>.Instance.WhatsNewPopup.Add("");
            GenericManager<PopupManager>.Instance.WhatsNewPopup.Add("Spellbound Basalt (Stone Tier 3):");
            GenericManager<PopupManager>.Instance.WhatsNewPopup.Add("* Power Score Cost increased from 47 to 77");
            GenericManager<PopupManager>.Instance.WhatsNewPopup.Add("* HP increased from 1500 to 2100");
            GenericManager<PopupManager>.Instance.WhatsNewPopup.Add("");
            GenericManager<PopupManager>.Instance.WhatsNewPopup.Add("Rimestone (Stone Tier 4):");
            GenericManager<PopupManager>.Instance.WhatsNewPopup.Add("* HP decreased from 4750 to 3900");
            GenericManager<PopupManager>.Instance.WhatsNewPopup.End(Environment.NewLine);
            FinalizeMigration(previousMigrationCode, newMigrationCode);
        }

        private void Migration_1_2_4(string previousMigrationCode, string newMigrationCode)
        {
            // From-version 1.1.45. A code of 1.2.4 skips on its middle part, 2 against 1.
            if (CheckMigrationRequirement(previousMigrationCode))
            {
                return;
            }
            GenericManager<PopupManager>.Instance.WhatsNewPopup.Add(newMigrationCode);
            GenericManager<PopupManager>.Instance.WhatsNewPopup.Add("New resource: Scrap");
            GenericManager<PopupManager>.Instance.WhatsNewPopup.Add("");
            GenericManager<PopupManager>.Instance.WhatsNewPopup.Add("Used for making weapons upgrades with the workshop");
            GenericManager<PopupManager>.Instance.WhatsNewPopup.Add("");
            GenericManager<PopupManager>.Instance.WhatsNewPopup.Add("New building: Workshop");
            GenericManager<PopupManager>.Instance.WhatsNewPopup.Add("");
            GenericManager<PopupManager>.Instance.WhatsNewPopup.Add("Customize your weapons! You can now fine tune your favorite weapons specifically towards what you want from them and even name them. Choose your upgrades from four different archetypes:");
            GenericManager<PopupManager>.Instance.WhatsNewPopup.Add("");
            GenericManager<PopupManager>.Instance.WhatsNewPopup.Add("* BEAST: Heavier projectiles and more force (works great also with improving elemental damage)");
            GenericManager<PopupManager>.Instance.WhatsNewPopup.Add("* FERVOR: Reduces cooldown and faster attacks!");
            GenericManager<PopupManager>.Instance.WhatsNewPopup.Add("* TALON: Improves damage modifier");
            GenericManager<PopupManager>.Instance.WhatsNewPopup.Add("* IMPERVIUS: Greatly increases weapon HP");
            GenericManager<PopupManager>.Instance.WhatsNewPopup.Add("");
            GenericManager<PopupManager>.Instance.WhatsNewPopup.Add("Each upgrade can be applied up to 10 times and the power score of the weapon will increase in proportion. Each upgrade requires scrap and consumes a weapon of the same tier matching the upgrade archetype.");
            GenericManager<PopupManager>.Instance.WhatsNewPopup.Add("");
            GenericManager<PopupManager>.Instance.WhatsNewPopup.Add("New building: Tavern");
            GenericManager<PopupManager>.Instance.WhatsNewPopup.Add("");
            GenericManager<PopupManager>.Instance.WhatsNewPopup.Add("Tavern is similar resource generating building like the Hamlet and the Field, but with a wild card twist -- it can yield almost anything! A random selection of adventures will be available periodically, and whether you choose to send more workers on those adventures will affect the success chance instead of duration. Upgrading the tavern will also increase ALL EXP GAIN percentually with each star, +2% per star on tier 1, +3% per star on tier2 and +4% per star on tier3, the boni from stars of previous tiers will be included normally.");
            GenericManager<PopupManager>.Instance.WhatsNewPopup.End(Environment.NewLine);
            FinalizeMigration(previousMigrationCode, newMigrationCode);
        }

        /// <summary>
        /// Merges inventory weapon entries that share an Identifier into one entry with the summed
        /// quantity. It queues no notes.
        /// </summary>
        private void Migration_1_2_9(string previousMigrationCode, string newMigrationCode)
        {
            // From-version 1.2.4. A code of 1.2.9 skips, because 9 exceeds 4.
            if (CheckMigrationRequirement(previousMigrationCode))
            {
                return;
            }
            var playerInventory = GenericManager<SaveLoadManager>.Instance.CurrentInventoryData;
            // The outer index stops at 1, because an entry at index 0 has no lower entry to merge
            // into; any duplicates of it are folded into it from higher indices. Trace [A:2, B:1,
            // A:3]: i=2 matches j=0, so A becomes 5 and index 2 is removed, leaving [A:5, B:1].
            // For [A:1, A:2, A:3] the entries fold down to a single A:6.
            for (int i = playerInventory.Weapons.Count - 1; i > 0; i--)
            {
                for (int j = playerInventory.Weapons.Count - 1; j >= 0; j--)
                {
                    if (i == j)
                    {
                        continue;
                    }
                    if (playerInventory.Weapons[i].Identifier.Equals(playerInventory.Weapons[j].Identifier))
                    {
                        // The later entry's quantity is added to the match and the later entry is
                        // removed. The break then moves to i-1, whose index is unaffected by a
                        // removal above it.
                        playerInventory.Weapons[j].Quantity += playerInventory.Weapons[i].Quantity;
                        playerInventory.Weapons.RemoveAt(i);
                        break;
                    }
                }
            }
            FinalizeMigration(previousMigrationCode, newMigrationCode);
        }

        private void Migration_1_2_16(string previousMigrationCode, string newMigrationCode)
        {
            // From-version 1.2.9. A code of 1.2.16 skips, because 16 exceeds 9.
            if (CheckMigrationRequirement(previousMigrationCode))
            {
                return;
            }
            GenericManager<PopupManager>.Instance.WhatsNewPopup.Add(newMigrationCode);
            GenericManager<PopupManager>.Instance.WhatsNewPopup.Add("Class 3/Class 4 treasures:");
            GenericManager<PopupManager>.Instance.WhatsNewPopup.Add("* Loot tables improved greatly");
            GenericManager<PopupManager>.Instance.WhatsNewPopup.Add("* Can now drop tier 3 and 4 weapons and materials");
            GenericManager<PopupManager>.Instance.WhatsNewPopup.Add("");
            GenericManager<PopupManager>.Instance.WhatsNewPopup.Add("Workshop:");
            GenericManager<PopupManager>.Instance.WhatsNewPopup.Add("* Scrap yield for scrapping materials of tiers 2-4 has been significantly improved (higher tier = bigger modifier on yield)");
            GenericManager<PopupManager>.Instance.WhatsNewPopup.Add("* Scrap cost for high tier upgrades has been significantly reduced");
            GenericManager<PopupManager>.Instance.WhatsNewPopup.Add("");
            GenericManager<PopupManager>.Instance.WhatsNewPopup.Add("Bug fixes:");
            GenericManager<PopupManager>.Instance.WhatsNewPopup.Add("* power score going above the limit in certain cases with upgraded weapons");
            GenericManager<PopupManager>.Instance.WhatsNewPopup.Add("* merge screen visual being overlapped by build indicators");
            GenericManager<PopupManager>.Instance.WhatsNewPopup.Add("* unclaimed rewards prompt coming up even if rewards were already accepted");
            GenericManager<PopupManager>.Instance.WhatsNewPopup.Add("* tavern tier 3 EXP adventure being shorter than intended");
            GenericManager<PopupManager>.Instance.WhatsNewPopup.End(Environment.NewLine);
            FinalizeMigration(previousMigrationCode, newMigrationCode);
        }
        private void Migration_1_3_0(string previousMigrationCode, string newMigrationCode)
        {
            // From-version 1.2.16. A code of 1.3.0 skips on its middle part, 3 against 2.
            if (CheckMigrationRequirement(previousMigrationCode))
            {
                return;
            }
            GenericManager<PopupManager>.Instance.WhatsNewPopup.Add(newMigrationCode);
            GenericManager<PopupManager>.Instance.WhatsNewPopup.Add("This update includes a much requested feature: You can now play against your friends!");
            GenericManager<PopupManager>.Instance.WhatsNewPopup.Add("");
            GenericManager<PopupManager>.Instance.WhatsNewPopup.Add("In the Castle building screen you will find the new “Challenge” button. Simply enter any name tag in the text field and select which castle to use to see how you fare against them. Your own name tag is displayed in the same screen for convenience. Name tag can be changed from profile (click on avatar in main menu)");
            GenericManager<PopupManager>.Instance.WhatsNewPopup.Add("");
            GenericManager<PopupManager>.Instance.WhatsNewPopup.Add("Balance changes:");
            GenericManager<PopupManager>.Instance.WhatsNewPopup.Add("");
            GenericManager<PopupManager>.Instance.WhatsNewPopup.Add("Arcane Enchanters mini black hole (when two arcane shots collide) has been changed from 3 sec duration across all tiers to 0.3/0.6/0.9 and the pull forces from 600 to 600/800/1000. This was done to prevent the game from crashing when too many arcane enchanted high tier ballistas were in play.");
            GenericManager<PopupManager>.Instance.WhatsNewPopup.End(Environment.NewLine);
            FinalizeMigration(previousMigrationCode, newMigrationCode);
        }

        private void Migration_1_4_4(string previousMigrationCode, string newMigrationCode)
        {
            // From-version 1.3.0. A code of 1.4.4 skips on its middle part, 4 against 3.
            if (CheckMigrationRequirement(previousMigrationCode))
            {
                return;
            }
            GenericManager<PopupManager>.Instance.WhatsNewPopup.Add(newMigrationCode);
            GenericManager<PopupManager>.Instance.WhatsNewPopup.Add("New feature: Leaderboards!");
            GenericManager<PopupManager>.Instance.WhatsNewPopup.Add("Finally you can show off your supremacy in game! Leaderboards are global, real time ranking across 7 different power score brackets and based on online matchmaking win streak. Now you can show everyone who is the real ruler of the seven seas!");
            GenericManager<PopupManager>.Instance.WhatsNewPopup.Add("");
            GenericManager<PopupManager>.Instance.WhatsNewPopup.Add("Leaderboards reset every week and feature the 100 top castles of the following power score ranges:");
            GenericManager<PopupManager>.Instance.WhatsNewPopup.Add("300 – 600");
            GenericManager<PopupManager>.Instance.WhatsNewPopup.Add("601 – 900");
            GenericManager<PopupManager>.Instance.WhatsNewPopup.Add("901 – 1500");
            GenericManager<PopupManager>.Instance.WhatsNewPopup.Add("1501 – 3000");
            GenericManager<PopupManager>.Instance.WhatsNewPopup.Add("3001 – 6000");
            GenericManager<PopupManager>.Instance.WhatsNewPopup.Add("6001 – 9000");
            GenericManager<PopupManager>.Instance.WhatsNewPopup.Add("9000 – max");
            GenericManager<PopupManager>.Instance.WhatsNewPopup.Add("The current standings for each leaderboards are updated every 15 minutes.");
            GenericManager<PopupManager>.Instance.WhatsNewPopup.Add("");
            GenericManager<PopupManager>.Instance.WhatsNewPopup.Add("New content: Halloween Gauntlet 2021");
            GenericManager<PopupManager>.Instance.WhatsNewPopup.Add("The beloved gauntlet game mode makes it’s return with 20 all new castles to defeat. Gauntlet is a game mode where your castle doesn’t get repaired between opponents. While the event runs once per day you will receive moonstones for each successive opponent you beat in the gauntlet run so do your best!");
            GenericManager<PopupManager>.Instance.WhatsNewPopup.Add("");
            GenericManager<PopupManager>.Instance.WhatsNewPopup.Add("New feature: Boosted battle");
            GenericManager<PopupManager>.Instance.WhatsNewPopup.Add("If you are short on resources you can watch a rewarded ad before a match to make it yield scrap, gold and moonstone in addition to the normal treasures and experience. The feature is available below 10 bread and can be used 6 times per day. Scrap yield scales based on the enemy castle and gold yield scales based on your town tier.");
            GenericManager<PopupManager>.Instance.WhatsNewPopup.Add("");
            GenericManager<PopupManager>.Instance.WhatsNewPopup.Add("General changes:");
            GenericManager<PopupManager>.Instance.WhatsNewPopup.Add("* Melee troops now accumulate individually +1% siege damage for every second on the battlefield");
            GenericManager<PopupManager>.Instance.WhatsNewPopup.Add("* Projectile mass is now more accurately represented in the physics simulation");
            GenericManager<PopupManager>.Instance.WhatsNewPopup.Add("* Added a tier upgrade available text indicator when a kingdom building is at 5 stars and there exists a higher tier for that building");
            GenericManager<PopupManager>.Instance.WhatsNewPopup.Add("");
            GenericManager<PopupManager>.Instance.WhatsNewPopup.Add("Bug fixes:");
            GenericManager<PopupManager>.Instance.WhatsNewPopup.Add("* Tier 2 archers no longer shoot at the hill when they spawn to defend against archers");
            GenericManager<PopupManager>.Instance.WhatsNewPopup.Add("* Fixed arcane shields becoming permanently deactivated by arcane enchants");
            GenericManager<PopupManager>.Instance.WhatsNewPopup.Add("");
            GenericManager<PopupManager>.Instance.WhatsNewPopup.Add("Balance changes:");
            GenericManager<PopupManager>.Instance.WhatsNewPopup.Add("");
            GenericManager<PopupManager>.Instance.WhatsNewPopup.Add("Arcane Shield (Tier 1)");
            GenericManager<PopupManager>.Instance.WhatsNewPopup.Add("* Duration reduced from 4 to 3.5 seconds");
            GenericManager<PopupManager>.Instance.WhatsNewPopup.Add("");
            GenericManager<PopupManager>.Instance.WhatsNewPopup.Add("Arcane Shield (Tier 2)");
            GenericManager<PopupManager>.Instance.WhatsNewPopup.Add("* Duration reduced from 4.5 to 4 seconds");
            GenericManager<PopupManager>.Instance.WhatsNewPopup.Add("");
            GenericManager<PopupManager>.Instance.WhatsNewPopup.Add("Arcane Shield (Tier 3)");
            GenericManager<PopupManager>.Instance.WhatsNewPopup.Add("* Duration reduced from 5 to 4.5 seconds");
            GenericManager<PopupManager>.Instance.WhatsNewPopup.End(Environment.NewLine);
            FinalizeMigration(previousMigrationCode, newMigrationCode);
        }

        private void Migration_1_4_17(string previousMigrationCode, string newMigrationCode)
        {
            // From-version 1.4.4. A code of 1.4.17 skips, because 17 exceeds 4.
            if (CheckMigrationRequirement(previousMigrationCode))
            {
                return;
            }
            GenericManager<PopupManager>.Instance.WhatsNewPopup.Add(newMigrationCode);
            GenericManager<PopupManager>.Instance.WhatsNewPopup.Add("Bug fixes:");
            GenericManager<PopupManager>.Instance.WhatsNewPopup.Add("* Fixed Boosted Battles not resetting. There should now be normally 6 available every day (note: bread count needs to be below 10 to access them)");
            GenericManager<PopupManager>.Instance.WhatsNewPopup.Add("* Fixed an exploit with game timers, as a part of the fix all timers that were running on the old system have been instantly completed");
            GenericManager<PopupManager>.Instance.WhatsNewPopup.End(Environment.NewLine);

            // The notes are queued first. Then each building's running job has its start time
            // moved 2000 years before the current local time, so any duration measured from that
            // start has long passed. Jobs not linked to a building by GUID are not touched.
            GenericManager<JobManager>.Instance.ReadActiveJobsFromKingdomData();
            foreach (var building in GenericManager<KingdomManager>.Instance.KingdomData.Buildings)
            {
                foreach (var activeJob in GenericManager<JobManager>.Instance.GetActiveJobs())
                {
                    if (activeJob.GUID == building.ActiveJobGUID)
                    {
                        activeJob.ManipulateJobStartTime(DateTime.Now.AddYears(-2000));
                        break;
                    }
                }
            }
            // A single save after all buildings stores the shifted start times.
            GenericManager<KingdomManager>.Instance.SaveKingdomData();
            FinalizeMigration(previousMigrationCode, newMigrationCode);
        }

        /// <summary>
        /// Acts only when the first-tutorial flag is 0, and then it is a plain version bump from
        /// 1.4.17 to 1.4.29 with no data change. With any other flag value it returns false and
        /// leaves the code where it was. Migration does not read its return value.
        /// </summary>
        private bool Migration_1_4_29(string previousMigrationCode, string newMigrationCode)
        {
            if (GenericManager<PlayerManager>.Instance.PlayerData.ActivateFirstTutorial == 0)
            {
                if (CheckMigrationRequirement(previousMigrationCode))
                {
                    return false;
                }
                FinalizeMigration(previousMigrationCode, newMigrationCode);
                return true;
            }
            return false;
        }

        private bool Migration_1_5_0(string previousMigrationCode, string newMigrationCode)
        {
            // From-version 1.4.29. A code of 1.5.0 skips on its middle part, 5 against 4, while
            // 1.4.17 runs because 17 is below 29.
            if (CheckMigrationRequirement(previousMigrationCode))
            {
                return false;
            }

            // These defaults are used when there is no store data: no purchases and an empty
            // expired list.
            bool hasPurchases = false;
            List<string> expiredProducts = new List<string>();

            // Only these two values survive from the old store data; everything else in it is
            // dropped when it is replaced below. The expired list is carried over as the same List
            // object, not a copy.
            if (GenericManager<SaveLoadManager>.Instance.CurrentStoreData != null)
            {
                hasPurchases = GenericManager<SaveLoadManager>.Instance.CurrentStoreData.HasPurchases;
                expiredProducts = GenericManager<SaveLoadManager>.Instance.CurrentStoreData.ExpiredProductIds;
            }

            // A new StoreData is put in place, the purchase handler is marked uninitialized, and
            // then features and products are initialized again, in that order. The 1.6.2 step
            // repeats the same three calls.
            GenericManager<SaveLoadManager>.Instance.CurrentStoreData = new StoreData();
            GenericManager<ProductManager>.Instance.PurchaseHandler.IsInitialized = false;
            GenericManager<FeatureManager>.Instance.Initialize();
            GenericManager<ProductManager>.Instance.Initialize();
            // The two kept values are written back after both Initialize calls, so they replace
            // whatever those calls left in these fields.
            GenericManager<SaveLoadManager>.Instance.CurrentStoreData.HasPurchases = hasPurchases;
            GenericManager<SaveLoadManager>.Instance.CurrentStoreData.ExpiredProductIds = expiredProducts;

            // Saves with false before the code advances. The step returns true when it ran and
            // false when its guard skipped, a value Migration does not use.
            GenericManager<SaveLoadManager>.Instance.Save(false);
            FinalizeMigration(previousMigrationCode, newMigrationCode);
            return true;
        }

        private void Migration_1_6_2(string previousMigrationCode, string newMigrationCode)
        {
            // From-version 1.5.0. A code of 1.6.2 skips on its middle part, 6 against 5.
            if (CheckMigrationRequirement(previousMigrationCode))
            {
                return;
            }

            // The timed bundle list is replaced with an empty one before the product system is
            // initialized again, so that initialization starts with no active timed bundles.
            GenericManager<SaveLoadManager>.Instance.CurrentStoreData.ActiveTimedBundles = new List<TimedBundleInfo>();
            GenericManager<ProductManager>.Instance.PurchaseHandler.IsInitialized = false;
            GenericManager<FeatureManager>.Instance.Initialize();
            GenericManager<ProductManager>.Instance.Initialize();

            // Saves with the same false argument as the 1.5.0 step, before the notes are queued.
            GenericManager<SaveLoadManager>.Instance.Save(false);

            GenericManager<PopupManager>.Instance.WhatsNewPopup.Add(newMigrationCode);
            GenericManager<PopupManager>.Instance.WhatsNewPopup.Add("Happy Pride Month!");
            GenericManager<PopupManager>.Instance.WhatsNewPopup.Add("* Tweaks from chests and store.");
            GenericManager<PopupManager>.Instance.WhatsNewPopup.Add("* Electric enchant conduct radius");
            GenericManager<PopupManager>.Instance.WhatsNewPopup.Add("   reduced from 3.7 to 3.1415927.");
            GenericManager<PopupManager>.Instance.WhatsNewPopup.End(Environment.NewLine);

            FinalizeMigration(previousMigrationCode, newMigrationCode);
        }

        private void Migration_1_6_7(string previousMigrationCode, string newMigrationCode)
        {
            // From-version 1.6.2. A code of 1.6.7 skips, because 7 exceeds 2.
            if (CheckMigrationRequirement(previousMigrationCode))
            {
                return;
            }

            GenericManager<PopupManager>.Instance.WhatsNewPopup.Add(newMigrationCode);
            GenericManager<PopupManager>.Instance.WhatsNewPopup.Add("Hello kings and queens!");
            GenericManager<PopupManager>.Instance.WhatsNewPopup.Add("Thank you all for the feedback we have get!");
            GenericManager<PopupManager>.Instance.WhatsNewPopup.Add("We have fixed many nasty bugs in this update:");
            GenericManager<PopupManager>.Instance.WhatsNewPopup.Add("* Fixed unable to challenge against own castle.");
            GenericManager<PopupManager>.Instance.WhatsNewPopup.Add("* Fixed matchmaking when change castle.");
            GenericManager<PopupManager>.Instance.WhatsNewPopup.Add("* And many other minor fixes and tweaks.");
            GenericManager<PopupManager>.Instance.WhatsNewPopup.End(Environment.NewLine);

            FinalizeMigration(previousMigrationCode, newMigrationCode);
        }

        /// <summary>
        /// Last step in the chain. Its target, 1.7.0, is the code a fully migrated save ends with,
        /// and the from-version of any step added after it.
        /// </summary>
        private void Migration_1_7_0(string previousMigrationCode, string newMigrationCode)
        {
            // From-version 1.6.7. A code of 1.7.0 skips on its middle part, 7 against 6, so
            // running the pass again adds no notes.
            if (CheckMigrationRequirement(previousMigrationCode))
            {
                return;
            }

            GenericManager<PopupManager>.Instance.WhatsNewPopup.Add(newMigrationCode);
            GenericManager<PopupManager>.Instance.WhatsNewPopup.Add("Happy Halloween!");
            GenericManager<PopupManager>.Instance.WhatsNewPopup.Add("* Special Halloween offer in store!");
            GenericManager<PopupManager>.Instance.WhatsNewPopup.Add("* Halloween gauntlet is activated!");
            GenericManager<PopupManager>.Instance.WhatsNewPopup.Add("* Many minor fixes and tweaks.");
            GenericManager<PopupManager>.Instance.WhatsNewPopup.End(Environment.NewLine);

            FinalizeMigration(previousMigrationCode, newMigrationCode);
        }

        /// <summary>
        /// The single place where a step moves the shared code forward. A step that returns before
        /// calling it leaves the code as it found it, and the next guard is then compared against
        /// that older code.
        /// </summary>
        private void FinalizeMigration(string previous, string next)
        {
            Debug.Log($"Run migration for{previous}->{next}");
            _currentMigrationCode = next;
        }

        /// <summary>
        /// Returns true to mean skip. It walks the parts of expectedVersion and returns true as
        /// soon as a part of the compared code is larger than the same part of expectedVersion; a
        /// smaller part does not stop the walk. With current 0.4.12 and expected 0.3.90: 0 equals 0
        /// and 4 exceeds 3, so the result is true. With current 0.3.83 and expected 0.3.90 no part
        /// is larger, so the result is false and the step runs.
        /// </summary>
        private bool CheckMigrationRequirement(string expectedVersion, string requiredVersion = "")
        {
            var expected = expectedVersion.Split('.').Select(item => int.Parse(item)).ToList();
            // With no requiredVersion, as in every call here, the running code is compared. Both
            // strings must be dot-separated integers: int.Parse throws on an empty or non-numeric
            // part, and the compared code needs at least as many parts as expectedVersion, or
            // indexing runs past the end of its list.
            var required = !string.IsNullOrEmpty(requiredVersion)
                ? requiredVersion.Split('.').Select(item => int.Parse(item)).ToList()
                : _currentMigrationCode.Split('.').Select(item => int.Parse(item)).ToList();

            for (int i = 0; i < expected.Count; i++)
            {
                // The inequality test is implied by the greater-than test, so together they mean
                // only that the compared part is above the expected part.
                if (required[i] != expected[i] && required[i] > expected[i])
                {
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// A numeric part-by-part comparison that decides at the first differing part, unlike the
        /// guard above. A null or empty a is never higher. Examples: 0.3.36 against 0.3.25 is true
        /// at the last part; 0.3.9 against 0.3.25 is false, since 9 is below 25 as a number; equal
        /// codes give false.
        /// </summary>
        [Obsolete("Use Semver library (Plugins/Semver, namespace Semver)")]
        public static bool IsHigherVersion(string a, string b)
        {
            if (string.IsNullOrEmpty(a))
            {
                return false;
            }

            var savedVersion = a.Split('.').Select(item => int.Parse(item)).ToList();
            var comparedVersion = b.Split('.').Select(item => int.Parse(item)).ToList();

            // Only a's parts are walked, so b needs at least as many parts, and parts of b beyond
            // a's length are ignored: 1.0 against 1.0.5 gives false.
            for (int i = 0; i < savedVersion.Count; i++)
            {
                if (savedVersion[i] > comparedVersion[i])
                {
                    return true;
                }
                else if (savedVersion[i] < comparedVersion[i])
                {
                    return false;
                }
            }

            return false;
        }

        /// <summary>
        /// Wipes progress back to the starting layout and saves. Order matters in a few places: the
        /// key-value store is reset first; the job manager re-reads jobs only after the kingdom
        /// lists are emptied, so it holds none; and the starting items are added only after the
        /// inventory lists are cleared, so they are all the inventory holds.
        /// </summary>
        public void ResetGame(string source)
        {
            print("Reset game by " + source);
            ResetKeyValueStore();

            // All saved castles are removed here. The only castle restored is the one saved into
            // slot 0 near the end.
            GenericManager<SaveLoadManager>.Instance.CurrentPlayerCastles.Clear();

            #region Reset player inventory
            InventoryData playerInventory = GenericManager<SaveLoadManager>.Instance.CurrentInventoryData;
            playerInventory.Interiors.Clear();
            playerInventory.Weapons.Clear();
            playerInventory.RoomBlocks.Clear();
            playerInventory.Decorations.Clear();
            #endregion

            #region Reset player kingdom
            KingdomData playerKingdom = GenericManager<SaveLoadManager>.Instance.CurrentKingdomData;
            playerKingdom.Buildings.Clear();
            playerKingdom.ActiveJobs.Clear();
            playerKingdom.JobSettingsGroups.Clear();
            // Re-reading from the emptied kingdom data brings the job manager's active jobs in
            // line with the empty lists above.
            GenericManager<JobManager>.Instance.ReadActiveJobsFromKingdomData();
            #endregion

            #region Add initial resources
            // Starting stock is four tier 1 wood blocks and a catapult weapon.
            GenericManager<InventoryManager>.Instance.AddRoomBlock(4, BlockMaterial.WoodT1);
            GenericManager<InventoryManager>.Instance.AddWeapon(1, 1, TowerTopArmStatus.Catapult);

            #endregion
            #region Reset player data
            PlayerData playerData = GenericManager<SaveLoadManager>.Instance.CurrentPlayerData;
            // Win streaks and the selected blueprint go to 0. Level, blueprint count and tutorial
            // flag come from StartingValues, and the tutorial flag decides later whether the
            // 1.4.29 step acts.
            playerData.WinStreak = 0;
            playerData.LongestWinStreak = 0;
            playerData.CurrentCastleBlueprint = 0;
            playerData.PlayerLevel = _startingValues.PlayerLevel;
            playerData.AmountOfCastleBlueprints = _startingValues.AmountOfCastleBlueprints;
            playerData.ActivateFirstTutorial = _startingValues.ActivateFirstTutorial;
            #endregion

            #region Reset player resources
            PlayerResourceData playerResources = GenericManager<SaveLoadManager>.Instance.CurrentPlayerResources;
            // Gold, spirit points, chest points, experience and scrap are set directly to their
            // starting values; spirit points take the StartingValues field named BattlePoints.
            playerResources.Gold = _startingValues.Gold;
            playerResources.SpiritPoints = _startingValues.BattlePoints;
            playerResources.ChestPoints = _startingValues.ChestPoints;
            playerResources.Experience = _startingValues.PlayerExperience;
            playerResources.Scrap = _startingValues.Scrap;

            // Make sure we don't give too many gems
            GenericManager<ResourceManager>.Instance.SubtractHardCurrency(playerResources.Gems, "Reward", "ResetGame");
            // Works together with the subtraction above. With 120 gems held and a starting value
            // of 50, 120 is subtracted and 50 added, so the count ends at 50 rather than 170,
            // provided both calls change the same Gems value that was read here.
            GenericManager<ResourceManager>.Instance.AddHardCurrency(_startingValues.Gems, "Reward", "ResetGame");
            #endregion

            #region Reset chest data
            // Chest state goes back to unopened, with no rewards and no selected slots.
            ChestData chestData = GenericManager<SaveLoadManager>.Instance.CurrentChestData;
            chestData.Opened = false;
            chestData.Rewards.Clear();
            chestData.SelectedSlotIndices.Clear();
            #endregion

            // The first castle from the text assets is saved into slot 0 after the castle list was
            // cleared, so the reset save starts with that castle in slot 0.
            GenericManager<CastleSaveLoader>.Instance.SaveTextAssetCastleToPlayerManager(_castleTextAssets.GetPlayerFirstCastle(), 0);

            // One save at the end covers every change above, with true as its argument.
            GenericManager<SaveLoadManager>.Instance.Save(true);
        }

        /// <summary>
        /// Keeps two social flags across the save manager's store reset. IsDeclined and
        /// WasAuthenticated are read first and written back afterwards, so whatever the reset does
        /// to them, they end with their earlier values. Called by ResetGame and by the 0.3.55,
        /// 0.3.79 and 0.3.83 steps.
        /// </summary>
        private void ResetKeyValueStore()
        {
            bool declined = GenericManager<SocialManager>.Instance.IsDeclined;
            bool authenticated = GenericManager<SocialManager>.Instance.WasAuthenticated;
            GenericManager<SaveLoadManager>.Instance.ResetKeyValueStore();
            GenericManager<SocialManager>.Instance.IsDeclined = declined;
            GenericManager<SocialManager>.Instance.WasAuthenticated = authenticated;
        }
    }
}
