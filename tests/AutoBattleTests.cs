using System.IO;
using System.Linq;
using Newtonsoft.Json.Linq;
using PlayFab;
using SiegeCastles.Host;
using TMPro;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.StandIn;
using UnityUtilities;
using Xunit;

namespace SiegeCastles.Tests
{
    /// <summary>The auto battle, through the host: from the Kingdom's battle button to a result, its rewards and back.</summary>
    public class AutoBattleTests
    {
        private static string NewDataFolder() => Path.Combine(Path.GetTempPath(), "sc-test-" + Path.GetRandomFileName());

        private static bool InScene(string scene, GameState state) =>
            SceneManager.GetActiveScene().name == scene && GameHost.CurrentState == state;

        private static AutoBattleManager Battle => (AutoBattleManager)BattleManagerBase.Instance;

        private static PlayerData Player => GenericManager<PlayerManager>.Instance.PlayerData;

        private static PlayerResourceData Resources => GenericManager<PlayerManager>.Instance.PlayerResourceData;

        /// <summary>A returning player (first-time experience ended, saved) boots again in the folder and reaches the Kingdom.</summary>
        private static string ReturningPlayerInTheKingdom()
        {
            string data = NewDataFolder();
            BootTests.BootNewPlayerToTutorial(data);
            GenericManager<TutorialManager>.Instance.EndFirstTimeExperience();
            Engine.SetApplicationFocus(false);
            GameHost.Boot(data);
            Assert.True(Engine.RunUntil(() => InScene("Kingdom", GameState.Kingdom), 3000), "reached the Kingdom");
            return data;
        }

        /// <summary>Taps the named button as soon as it is shown.</summary>
        private static void Tap(string button, int maxFrames = 1000)
        {
            bool tapped = false;
            Assert.True(Engine.RunUntil(() => tapped = tapped || GameHost.Tap(button), maxFrames), button + " tapped");
        }

        /// <summary>From the Kingdom, the battle button; runs until the fight is on.</summary>
        private static void GoToAutoBattle()
        {
            Tap("GoToAutoBattle");
            Assert.True(Engine.RunUntil(() => InScene("AutoBattle", GameState.Battle) && Battle.BattleState == BattleState.OnBattle, 1500), "the fight began");
        }

        private static void RunToBattleOver() =>
            Assert.True(Engine.RunUntil(() => Battle.BattleState == BattleState.BattleOver || Battle.BattleState == BattleState.BattleOverExit, 9000), "the battle ended");

        /// <summary>The match results the matchmaking stand-in holds (its state file in the data folder).</summary>
        private static JArray ReportedMatches() =>
            (JArray)JObject.Parse(File.ReadAllText(PlayFabStandInServer.StateFilePath))["Matchmaking"]["Matches"];

        [Fact]
        public void AutoBattleFromTheKingdomFightsToAResultGivesTheRewardsAndReturnsWithThemSaved()
        {
            string data = ReturningPlayerInTheKingdom();
            int chestPoints = Resources.ChestPoints;
            int experience = Resources.Experience;
            int spiritPoints = Resources.SpiritPoints;

            GoToAutoBattle();
            Castle player = Battle.Castles[0], opponent = Battle.Castles[1];
            float opponentHP = opponent.Rooms.Sum(room => room.RoomHP) + opponent.Weapons.Count;
            RunToBattleOver();

            // The weapons fired and the game's own damage code decided the battle.
            BattleResultState result = Battle.BattleResultState;
            Assert.Contains(result, new[] { BattleResultState.Victory, BattleResultState.Defeat, BattleResultState.Draw });
            Assert.True(player.ThroneRoom.Destroyed || !player.HasOffence || opponent.ThroneRoom.Destroyed || !opponent.HasOffence);
            Assert.True(opponent.Rooms.Where(room => room != null).Sum(room => room.RoomHP) + opponent.RemainingWeapons < opponentHP, "the opponent was hit");

            // Rewards as the ResourceManager counts them, the spirit points the battle took, the win streak, the banner.
            ResourceManager resources = GenericManager<ResourceManager>.Instance;
            int battlePoints = spiritPoints - Resources.SpiritPoints;
            Assert.True(battlePoints > 0);
            Assert.Equal(chestPoints + resources.ChestPointsGainedFromBattle(result, battlePoints), Resources.ChestPoints);
            Assert.True(Resources.Experience > experience || Player.PlayerLevel > 1);
            Assert.Equal(result == BattleResultState.Victory ? 1 : 0, Player.WinStreak);
            Assert.Equal(1, GenericManager<SaveLoadManager>.Instance.CurrentPlayerData.MatchesPlayed);
            Assert.Equal(result.ToString(), GameObject.Find("BattleResultText").GetComponent<TextMeshProUGUI>().text);
            Assert.True(GameObject.Find("NextBattle").activeInHierarchy);
            Engine.Run(60);
            Assert.Equal((int)result, (int)ReportedMatches().Single()["Result"]);

            // Back in the Kingdom the resource display shows the new chest points, and the next start finds them saved.
            Tap("BackToKingdom");
            Assert.True(Engine.RunUntil(() => InScene("Kingdom", GameState.Kingdom), 1500), "back in the Kingdom");
            int savedChestPoints = Resources.ChestPoints;
            Assert.StartsWith(savedChestPoints + "/", GameObject.Find("Resource_ChestPoints").GetComponentInChildren<TextMeshProUGUI>().text);
            Engine.SetApplicationFocus(false);
            GameHost.Boot(data);
            Assert.True(Engine.RunUntil(() => InScene("Kingdom", GameState.Kingdom), 3000), "reached the Kingdom again");
            Assert.Equal(savedChestPoints, Resources.ChestPoints);
            Assert.Equal(1, GenericManager<SaveLoadManager>.Instance.CurrentPlayerData.MatchesPlayed);
            Assert.Equal(result == BattleResultState.Victory ? 1 : 0, Player.WinStreak);
        }

        /// <summary>Stops both AIs, so that only the test's blow decides the battle.</summary>
        private static void HoldFire()
        {
            foreach (AIPlayerAgentBeta agent in Object.FindObjectsOfType<AIPlayerAgentBeta>())
            {
                agent.Active = false;
            }
        }

        private static void DestroyThrone(Castle castle) =>
            castle.Rooms.Single(room => room.RoomData.RoomInterior == RoomInterior.KingsRoom).RoomHP = 0f;

        private static void DestroyWeapons(Castle castle)
        {
            foreach (TowerWeaponBase weapon in castle.Weapons.Where(weapon => weapon != null && weapon.gameObject.activeInHierarchy))
            {
                weapon.DealDamage(100000f);
            }
        }

        /// <summary>
        /// The end conditions, the draw rules (GameIsDraw within the 3 s leniency) and the rewards of each result: a lost throne
        /// or a castle without offence gives the other side the win; both thrones, both offences, or the winner's own throne lost
        /// during the leniency, a draw. Chest points: the battle's 6 spirit points × 4 on a victory, × 0.5 on a draw, × 0.25 on
        /// a defeat; experience 2, 0.2 and 0.1 of the power ratio's share (so a draw earns a tenth and a defeat a twentieth of a victory's); the win streak grows only on a victory.
        /// </summary>
        [Theory]
        [InlineData("opponent throne", BattleResultState.Victory, 24)]
        [InlineData("player throne", BattleResultState.Defeat, 2)]
        [InlineData("opponent weapons", BattleResultState.Victory, 24)]
        [InlineData("player weapons", BattleResultState.Defeat, 2)]
        [InlineData("both thrones", BattleResultState.Draw, 3)]
        [InlineData("both weapons", BattleResultState.Draw, 3)]
        [InlineData("opponent weapons, then the player's throne within the leniency", BattleResultState.Draw, 3)]
        [InlineData("player weapons, then the opponent's throne within the leniency", BattleResultState.Draw, 3)]
        public void EndConditionsDecideTheResultAndItsRewards(string blow, BattleResultState expected, int chestPointsGained)
        {
            ReturningPlayerInTheKingdom();
            int chestPoints = Resources.ChestPoints;
            GoToAutoBattle();
            HoldFire();
            Player.WinStreak = 2;
            Castle player = Battle.Castles[0], opponent = Battle.Castles[1];

            switch (blow)
            {
                case "opponent throne": DestroyThrone(opponent); break;
                case "player throne": DestroyThrone(player); break;
                case "opponent weapons": DestroyWeapons(opponent); break;
                case "player weapons": DestroyWeapons(player); break;
                case "both thrones": DestroyThrone(opponent); DestroyThrone(player); break;
                case "both weapons": DestroyWeapons(opponent); DestroyWeapons(player); break;
                case "opponent weapons, then the player's throne within the leniency": DestroyWeapons(opponent); Engine.Run(45); DestroyThrone(player); break;
                case "player weapons, then the opponent's throne within the leniency": DestroyWeapons(player); Engine.Run(45); DestroyThrone(opponent); break;
            }
            RunToBattleOver();

            Assert.Equal(expected, Battle.BattleResultState);
            Assert.Equal(chestPoints + chestPointsGained, Resources.ChestPoints);
            ResourceManager resources = GenericManager<ResourceManager>.Instance;
            int gained = resources.ExperienceGainedFromBattle(expected, player.GetPowerScore(), opponent.GetPowerScore());
            int victory = resources.ExperienceGainedFromBattle(BattleResultState.Victory, player.GetPowerScore(), opponent.GetPowerScore());
            float share = expected == BattleResultState.Victory ? 1f : expected == BattleResultState.Draw ? 0.1f : 0.05f;
            Assert.InRange(gained, victory * share - 1f, victory * share + 1f);
            Assert.Equal(expected == BattleResultState.Victory ? 3 : 0, Player.WinStreak);
        }
    }
}
