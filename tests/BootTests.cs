using System;
using System.IO;
using System.Linq;
using Newtonsoft.Json.Linq;
using SiegeCastles.Host;
using TMPro;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.StandIn;
using UnityUtilities;
using Xunit;
using Object = UnityEngine.Object;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace SiegeCastles.Tests
{
    /// <summary>The start, through the host: a new player reaches the Tutorial, a returning one the Kingdom.</summary>
    public class BootTests
    {
        internal static string NewDataFolder() => Path.Combine(Path.GetTempPath(), "sc-test-" + Path.GetRandomFileName());

        /// <summary>Boots the host and fixes the draws (Unity's player seeds Random anew at each launch), so a test's run does not vary.</summary>
        internal static void Boot(string data)
        {
            GameHost.Boot(data);
            UnityEngine.Random.InitState(12345);
        }

        /// <summary>Carries out a host line (waiting up to frames for it), then runs a few frames.</summary>
        internal static void Do(string line, int frames = 200)
        {
            bool done = false;
            Assert.True(Engine.RunUntil(() => done = done || GameHost.Do(line), frames), line);
            Engine.Run(3);
        }

        internal static bool InScene(string scene, GameState state) =>
            SceneManager.GetActiveScene().name == scene && GameHost.CurrentState == state;

        /// <summary>Boots a new player in the folder, accepts the privacy policy and runs to the Tutorial.</summary>
        internal static void BootNewPlayerToTutorial(string data)
        {
            Boot(data);
            bool accepted = false;
            Assert.True(Engine.RunUntil(() => accepted = accepted || GameHost.Tap("AcceptPrivacyPolicy"), 1000), "privacy policy shown");
            Assert.True(Engine.RunUntil(() => InScene("Tutorial", GameState.Tutorial), 3000), "reached the Tutorial");
        }

        [Fact]
        public void NewPlayerLogsInStartsANewGameAndReachesTheTutorial()
        {
            BootNewPlayerToTutorial(NewDataFolder());

            Assert.False(string.IsNullOrEmpty(GenericManager<PlayFabManager>.Instance.PlayFabId));
            var saves = GenericManager<SaveLoadManager>.Instance;
            Assert.Equal("1.7.0", saves.LastStoredMigrationVersion);
            Assert.Contains(saves.CurrentPlayerCastles.PlayerCastlesData[0].SavedCastleRooms, room => room != null && room.RoomBlockType != RoomBlockType.Empty);
            StartingValues start = GameHost.Assets.Get<StartingValues>("StartingValues");
            Assert.True(GenericManager<ResourceManager>.Instance.GetResource(ResourceType.Gold, out int gold));
            Assert.Equal(start.Gold, gold);
            Assert.Equal(1, GenericManager<PlayerManager>.Instance.PlayerData.ActivateFirstTutorial);

            // The save reaches the cloud, and the cloud's version is then known to be current.
            WaitForCloudSave();
        }

        /// <summary>Runs until the local save has reached the cloud (the game checks every 10 s on its own clock).</summary>
        internal static void WaitForCloudSave() =>
            Assert.True(Engine.RunUntil(() => GenericManager<SaveLoadManager>.Instance.SaveVersion == GenericManager<PlayFabManager>.Instance.GetCurrentCloudSaveVersion(), 1500), "saved to the cloud");

        /// <summary>A new player ends the first-time experience and leaves the app (which saves); returns the gold.</summary>
        internal static int PlayThroughFirstTimeExperience(string data, Action beforeLeaving = null)
        {
            BootNewPlayerToTutorial(data);
            GenericManager<TutorialManager>.Instance.EndFirstTimeExperience();
            beforeLeaving?.Invoke();
            Engine.SetApplicationFocus(false);
            GenericManager<ResourceManager>.Instance.GetResource(ResourceType.Gold, out int gold);
            return gold;
        }

        /// <summary>Starts the game in the folder and runs to the Kingdom.</summary>
        internal static void BootToKingdom(string data)
        {
            Boot(data);
            Assert.True(Engine.RunUntil(() => InScene("Kingdom", GameState.Kingdom), 3000), "reached the Kingdom");
        }

        /// <summary>
        /// A returning player (first-time experience ended) boots again and reaches the Kingdom; returns the data folder.
        /// beforeLeaving changes the game before the player leaves (and it saves); whileAway, the servers' state before the next start.
        /// </summary>
        internal static string BootReturningPlayerToKingdom(Action beforeLeaving = null, Action<JObject> whileAway = null)
        {
            string data = NewDataFolder();
            PlayThroughFirstTimeExperience(data, beforeLeaving);
            if (whileAway != null)
            {
                EditServerState(data, whileAway);
            }
            BootToKingdom(data);
            return data;
        }

        /// <summary>Changes the PlayFab stand-in's state file in the folder (accounts, title data, the matchmaking server).</summary>
        internal static void EditServerState(string data, Action<JObject> edit)
        {
            string path = Path.Combine(data, "playfab-state.json");
            JObject state = JObject.Parse(File.ReadAllText(path));
            edit(state);
            File.WriteAllText(path, state.ToString());
        }

        /// <summary>Stops both AIs, so that only the test's blow decides the battle.</summary>
        internal static void HoldFire()
        {
            foreach (AIPlayerAgentBeta agent in Object.FindObjectsOfType<AIPlayerAgentBeta>())
            {
                agent.Active = false;
            }
        }

        /// <summary>Runs until the end screen's rewards fly to their counters (the pop-up canvas's ResourceAnimator shows its icons).</summary>
        internal static bool RewardsFly()
        {
            ResourceAnimator animator = GenericManager<PopupManager>.Instance.ResourceAnimator;
            object prefab = GameHost.Get(animator, "_iconPrefab");
            return Engine.RunUntil(() => animator.GetComponentsInChildren<UnityEngine.UI.Image>().Any(icon => icon != prefab), 150);
        }

        internal static void DestroyThrone(Castle castle) =>
            castle.Rooms.Single(room => room.RoomData.RoomInterior == RoomInterior.KingsRoom).RoomHP = 0f;

        [Fact]
        public void ReturningPlayerLoadsTheSaveAndReachesTheKingdom()
        {
            string data = NewDataFolder();
            int gold = PlayThroughFirstTimeExperience(data);

            Boot(data);

            Assert.True(Engine.RunUntil(() => InScene("Kingdom", GameState.Kingdom), 3000), "reached the Kingdom");
            Assert.Equal(gold.ToString(), GameObject.Find("Resource_Gold").GetComponentInChildren<TextMeshProUGUI>().text);
            Assert.Equal(6, KingdomStateManager.Instance.Castle.Rooms.Count); // the saved first castle

        }

        [Fact]
        public void TheEndOfTheFirstTimeExperienceIsSavedAtOnce()
        {
            string data = NewDataFolder();
            BootNewPlayerToTutorial(data);
            // The new game's gems reach PlayFab first (each answer saves).
            Assert.True(Engine.RunUntil(() => GenericManager<PlayerManager>.Instance.PlayerResourceData.NotResolvedHardCurrencyChanges.Count == 0, 300), "gems resolved");
            GenericManager<TutorialManager>.Instance.EndFirstTimeExperience();
            Engine.Run(30);

            BootToKingdom(data); // the app stopped before any later save (no focus lost)
            Assert.Equal(0, GenericManager<PlayerManager>.Instance.PlayerData.ActivateFirstTutorial);
        }

        [Fact]
        public void PlayerWhoseLocalSaveIsLostGetsItBackFromTheCloud()
        {
            string data = NewDataFolder();
            int gold = PlayThroughFirstTimeExperience(data);
            Engine.SetApplicationFocus(true); // the player comes back: the save reaches the cloud (checked every 10 s)
            WaitForCloudSave();
            File.Delete(Path.Combine(data, "SaveData"));
            File.Delete(Path.Combine(data, "SaveData-backup"));

            Boot(data);

            bool accepted = false;
            Assert.True(Engine.RunUntil(() => accepted = accepted || GameHost.Tap("AcceptPrivacyPolicy"), 1000), "privacy policy shown");
            Assert.True(Engine.RunUntil(() => InScene("Kingdom", GameState.Kingdom), 3000), "reached the Kingdom");
            Assert.True(GenericManager<ResourceManager>.Instance.GetResource(ResourceType.Gold, out int restored));
            Assert.Equal(gold, restored);
        }
    }
}
