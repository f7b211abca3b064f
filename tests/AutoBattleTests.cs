using System;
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
using static SiegeCastles.Tests.BootTests;
using Object = UnityEngine.Object;

namespace SiegeCastles.Tests
{
    /// <summary>The auto battle, through the host: from the Kingdom's battle button to a result, its rewards and back.</summary>
    public class AutoBattleTests
    {
        private static AutoBattleManager Battle => (AutoBattleManager)BattleManagerBase.Instance;

        private static PlayerData Player => GenericManager<PlayerManager>.Instance.PlayerData;

        private static PlayerResourceData Resources => GenericManager<PlayerManager>.Instance.PlayerResourceData;

        /// <summary>A returning player in the Kingdom; whileAway changes what the matchmaking server came to hold while the player was away.</summary>
        private static string ReturningPlayerInTheKingdom(Action<JObject> whileAway = null) =>
            BootReturningPlayerToKingdom(whileAway: whileAway == null ? null : state => whileAway((JObject)state["Matchmaking"]));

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
            int battlePoints = (int)GameHost.Get(Battle, "_battlePointsInBattle"); // the spirit points the battle took
            Assert.Equal(resources.GetSpiritPointsToBattle(), battlePoints);
            Assert.Equal(chestPoints + resources.ChestPointsGainedFromBattle(result, battlePoints), Resources.ChestPoints);
            Assert.True(Resources.Experience > experience || Player.PlayerLevel > 1);
            Assert.Equal(result == BattleResultState.Victory ? 1 : 0, Player.WinStreak);
            Assert.Equal(1, GenericManager<SaveLoadManager>.Instance.CurrentPlayerData.MatchesPlayed);
            Assert.Equal(result.ToString(), GameObject.Find("BattleResultText").GetComponent<TextMeshProUGUI>().text);
            Assert.True(GameObject.Find("NextBattle").activeInHierarchy);
            Assert.True(RewardsFly(), "the rewards fly to their counters");
            Engine.Run(60);
            Assert.Equal((int)result, (int)ReportedMatches().Single()["Result"]);

            // Back in the Kingdom the resource display shows the new chest points, and the next start finds them saved.
            Tap("BackToKingdom");
            Assert.True(Engine.RunUntil(() => InScene("Kingdom", GameState.Kingdom), 1500), "back in the Kingdom");
            int savedChestPoints = Resources.ChestPoints;
            Assert.StartsWith(savedChestPoints + "/", GameObject.Find("Resource_ChestPoints").GetComponentInChildren<TextMeshProUGUI>().text);
            Engine.SetApplicationFocus(false);
            BootToKingdom(data);
            Assert.Equal(savedChestPoints, Resources.ChestPoints);
            Assert.Equal(1, GenericManager<SaveLoadManager>.Instance.CurrentPlayerData.MatchesPlayed);
            Assert.Equal(result == BattleResultState.Victory ? 1 : 0, Player.WinStreak);
        }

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
        /// a defeat; experience 2, 0.2 and 0.1 of the power ratio's share (so a draw earns a tenth and a defeat a twentieth of a victory's); the win streak grows only on a victory; a boosted battle adds gold, gems and scrap.
        /// </summary>
        [Theory]
        [InlineData("opponent throne", BattleResultState.Victory, 24, false)]
        [InlineData("opponent throne", BattleResultState.Victory, 24, true)]
        [InlineData("player throne", BattleResultState.Defeat, 2, false)]
        [InlineData("opponent weapons", BattleResultState.Victory, 24, false)]
        [InlineData("player weapons", BattleResultState.Defeat, 2, false)]
        [InlineData("both thrones", BattleResultState.Draw, 3, false)]
        [InlineData("both weapons", BattleResultState.Draw, 3, false)]
        [InlineData("opponent weapons, then the player's throne within the leniency", BattleResultState.Draw, 3, false)]
        [InlineData("player weapons, then the opponent's throne within the leniency", BattleResultState.Draw, 3, false)]
        public void EndConditionsDecideTheResultAndItsRewards(string blow, BattleResultState expected, int chestPointsGained, bool boosted)
        {
            ReturningPlayerInTheKingdom();
            GenericManager<SaveLoadManager>.Instance.CurrentPlayerData.BoostedBattleActivated = boosted; // as the boosted-battle ad leaves it
            Player.PlayerLevel = 10; // the battle's experience brings no level-up, whose rewards would mix in
            int chestPoints = Resources.ChestPoints;
            int gold = Resources.Gold, gems = Resources.Gems, scrap = Resources.Scrap;
            GoToAutoBattle();
            HoldFire();
            Player.WinStreak = 2;
            Castle player = Battle.Castles[0], opponent = Battle.Castles[1];
            int playerPower = player.GetPowerScore(), opponentPower = opponent.GetPowerScore();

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
            int gained = resources.ExperienceGainedFromBattle(expected, playerPower, opponentPower);
            int victory = resources.ExperienceGainedFromBattle(BattleResultState.Victory, playerPower, opponentPower);
            float share = expected == BattleResultState.Victory ? 1f : expected == BattleResultState.Draw ? 0.1f : 0.05f;
            Assert.InRange(gained, victory * share - 1f, victory * share + 1f);
            Assert.Equal(expected == BattleResultState.Victory ? 3 : 0, Player.WinStreak);

            // A boosted battle adds 3 × the Town's tier + 1 gold, 2 gems and log base 5 of the opponent's power × power / 30 scrap.
            Engine.Run(30); // the gems reach the PlayFab balance on a later frame
            Assert.Equal(gold + (boosted ? 1 : 0), Resources.Gold);
            Assert.Equal(gems + (boosted ? 2 : 0), Resources.Gems);
            Assert.Equal(scrap + (boosted ? Mathf.RoundToInt(Mathf.Log(opponentPower, 5f) * opponentPower / 30f) : 0), Resources.Scrap);
            Assert.False(GenericManager<SaveLoadManager>.Instance.CurrentPlayerData.BoostedBattleActivated);
        }
    
        [Fact]
        public void RematchForGemsReplaysTheSameOpponentAndReportsItsResult()
        {
            ReturningPlayerInTheKingdom();
            GoToAutoBattle();
            HoldFire();
            string opponentCastle = JsonOf(Battle.Castles[1]);
            DestroyThrone(Battle.Castles[0]);
            RunToBattleOver();
            Assert.Equal(BattleResultState.Defeat, Battle.BattleResultState);
            int gems = Resources.Gems;
            int chestPoints = Resources.ChestPoints;

            Tap("RematchBattle");
            Tap("Confirm");
            // The loading popup covers the screen while the gems are taken: it catches a tap on the end screen's NextBattle.
            Assert.True(Engine.RunUntil(() => GameObject.Find("VisualElements") != null, 10), "loading");
            Assert.False(GameHost.Tap("NextBattle"));
            Assert.True(Engine.RunUntil(() => Battle.BattleState == BattleState.OnBattle, 1500), "the rematch began");

            Assert.Equal(gems - 3, Resources.Gems);
            Assert.Equal(chestPoints - GenericManager<ResourceManager>.Instance.ChestPointsGainedFromBattle(BattleResultState.Defeat, 6), Resources.ChestPoints);
            Assert.Equal(opponentCastle, JsonOf(Battle.Castles[1]));
            Assert.False(Battle.Castles[0].ThroneRoom.Destroyed);
            Assert.Equal(Battle.Castles[0].Rooms.Count, GenericManager<SaveLoadManager>.Instance.CurrentPlayerCastles.PlayerCastlesData[0].SavedCastleRooms.Length);
            RunToBattleOver();
            Engine.Run(60);
            JArray matches = ReportedMatches();
            Assert.Equal(2, matches.Count);
            Assert.Equal((int)Battle.BattleResultState, (int)matches[1]["Result"]);
        }

        private static string JsonOf(Castle castle) =>
            string.Join(";", castle.Rooms.Where(room => room != null).Select(room => $"{room.RoomData.Y},{room.RoomData.X},{room.RoomData.RoomBlockType},{room.RoomData.ArmStatus}").OrderBy(room => room));

        [Fact]
        public void NextBattleLoadsANewAutoBattleThatTakesSpiritPointsAndFightsToAResult()
        {
            ReturningPlayerInTheKingdom();
            GoToAutoBattle();
            RunToBattleOver();
            AutoBattleManager first = Battle;

            Tap("NextBattle");
            Assert.True(Engine.RunUntil(() => Battle != first && InScene("AutoBattle", GameState.Battle) && Battle.BattleState == BattleState.OnBattle, 1500), "the next battle began");
            Assert.Equal(GenericManager<ResourceManager>.Instance.GetSpiritPointsToBattle(), (int)GameHost.Get(Battle, "_battlePointsInBattle"));
            RunToBattleOver();
            Assert.Equal(2, GenericManager<SaveLoadManager>.Instance.CurrentPlayerData.MatchesPlayed);
            Engine.Run(60);
            Assert.Equal(2, ReportedMatches().Count(match => (int)match["Result"] != 0));
        }
    
        private static MatchmakingOpponent Opponent => (MatchmakingOpponent)GameHost.Get(Battle, "_opponent");

        private static JObject MatchmakingState() => (JObject)JObject.Parse(File.ReadAllText(PlayFabStandInServer.StateFilePath))["Matchmaking"];

        /// <summary>
        /// The opponent is the castle on the server closest to the win-streak-adjusted power score (the first castle's 50 at a
        /// streak of 8 looks for 60: "Edda of the Vale", 70, rather than "Tomas the Elder", 40); the match is reported against
        /// that player, whose castle earns an AFK win when the attacker loses. With no castles on the server the opponent is a
        /// bot: the shipped castle closest to the score (at a streak of 0, 40: Castle_Bot_tier1_A) with a generated name; the
        /// closest below or above any score.
        /// </summary>
        [Fact]
        public void MatchmakingChoosesTheClosestServerCastleElseABot()
        {
            string data = ReturningPlayerInTheKingdom();
            Player.WinStreak = 8;
            GoToAutoBattle();
            Assert.Equal("Edda of the Vale", Opponent.OpponentName);
            Assert.Equal(BattleOpponentType.PvP, Opponent.OpponentType);
            Assert.Equal(70, Battle.Castles[1].GetPowerScore());
            HoldFire();
            DestroyThrone(Battle.Castles[0]);
            RunToBattleOver();
            Engine.Run(60);
            JObject server = MatchmakingState();
            JObject edda = (JObject)server["Players"]["SEEDED0000000002"];
            Assert.Equal((int)edda["PlayerId"], (int)server["Matches"].Single()["OpponentId"]);
            Assert.Equal((int)BattleResultState.Defeat, (int)server["Matches"].Single()["Result"]);
            Assert.Equal(1, (int)edda["UnclaimedAfkWins"]);

            // A server that holds no other castles: a bot.
            Engine.SetApplicationFocus(false);
            foreach (JProperty player in ((JObject)server["Players"]).Properties().Where(player => player.Name.StartsWith("SEEDED")).ToList())
            {
                player.Remove();
            }
            EditServerState(data, state => state["Matchmaking"] = server);
            BootToKingdom(data);
            GoToAutoBattle();
            Assert.Equal(BattleOpponentType.Bot, Opponent.OpponentType);
            Assert.Equal("Castle_Bot_tier1_A", Opponent.OpponentIdentifier);
            Assert.Equal(GameHost.Assets.Get<TextAsset>("Castle_Bot_tier1_A").text, Opponent.RawCastleData);
            Assert.Equal(2, Opponent.OpponentName.Split(' ').Length);
            Assert.Equal(0, (int)MatchmakingState()["Matches"].Last()["OpponentId"]);

            // The bot's castle is the shipped castle nearest to the score, whether it lies below or above it.
            CastleSaveLoader castles = GenericManager<CastleSaveLoader>.Instance;
            foreach (int score in Enumerable.Range(0, castles.PowerScores.Values.Max() + 2))
            {
                int nearest = castles.PowerScores.Values.Min(value => Math.Abs(value - score));
                Assert.Equal(nearest, Math.Abs(castles.PowerScores[castles.GetClosestCastle(score)] - score));
            }
        }
    
        /// <summary>
        /// Two defences of the player's castle won while away: the Kingdom shows the AFK reward popup; Accept claims them on
        /// the server and gives log10(2^10 + 100) × (Town tier, at least 1) = 3 gold; the double-reward ad doubles the gold
        /// and adds a gem per win (at most 3).
        /// </summary>
        [Theory]
        [InlineData("Accept", 3, 0)]
        [InlineData("PlayAdOnDoubleAFKReward", 6, 2)]
        public void AfkWinsAreClaimedFromThePopupForGold(string button, int gold, int gems)
        {
            ReturningPlayerInTheKingdom(server =>
            {
                foreach (JObject player in ((JObject)server["Players"]).Properties().Select(player => player.Value).Where(player => !((string)player["PlayerIdentifier"]).StartsWith("SEEDED")))
                {
                    player["UnclaimedAfkWins"] = 2;
                }
            });
            int goldBefore = Resources.Gold;
            int gemsBefore = Resources.Gems;
            AFKMatchRewardPopup popup = GenericManager<PopupManager>.Instance.AFKMatchRewardPopup;
            Assert.True(Engine.RunUntil(() => popup.gameObject.activeInHierarchy, 600), "the AFK reward popup is shown");

            Tap(button);
            Assert.True(Engine.RunUntil(() => !popup.gameObject.activeInHierarchy, 300), "the popup closed");

            Assert.Equal(goldBefore + gold, Resources.Gold);
            Assert.Equal(gemsBefore + gems, Resources.Gems);
            Engine.Run(30);
            Assert.Equal(0, (int)MatchmakingState()["Players"][GenericManager<PlayFabManager>.Instance.PlayFabId]["UnclaimedAfkWins"]);
        }
    
        /// <summary>
        /// A castle out of weapons sends its garrison's footmen at once: they walk to the enemy throne room and besiege it
        /// (2.5 HP a second each, growing 1% a second) until it falls, and the castle whose troops took it wins.
        /// </summary>
        [Fact]
        public void GarrisonTroopsWalkToTheEnemyThroneAndBesiegeItToVictory()
        {
            ReturningPlayerInTheKingdom();
            RoomData garrisonRoom = GenericManager<SaveLoadManager>.Instance.CurrentPlayerCastles.PlayerCastlesData[0].SavedCastleRooms.Single(room => room != null && room.Y == 0 && room.X == 1);
            garrisonRoom.RoomInterior = RoomInterior.Footmen;
            garrisonRoom.InteriorTier = 1;
            GoToAutoBattle();
            Object.FindObjectsOfType<AIPlayerAgentBeta>().Single(agent => agent.Castle == Battle.Castles[1]).Active = false;
            Castle player = Battle.Castles[0], opponent = Battle.Castles[1];
            CastleRoomBase throne = opponent.Rooms.Single(room => room.RoomData.RoomInterior == RoomInterior.KingsRoom);
            DestroyWeapons(player);

            bool besieged = false;
            Assert.True(Engine.RunUntil(() =>
            {
                besieged |= player.AttackingTrooper.Any(troop => troop != null && troop.UnitState == UnitState.SiegeFight) && throne.RoomHP < 100f;
                return Battle.BattleState == BattleState.BattleOver;
            }, 9000), "the battle ended");

            Assert.True(besieged, "troops besieged the throne");
            Assert.True(opponent.ThroneRoom.Destroyed);
            Assert.Equal(BattleResultState.Victory, Battle.BattleResultState);
        }
    
        /// <summary>A castle stronger than the player's level and town allow (here 110 over 100) may not go to battle: an error shows.</summary>
        [Fact]
        public void GoToAutoBattleIsRefusedWhileTheCastleIsOverTheMaximumPowerScore()
        {
            ReturningPlayerInTheKingdom();
            Castle castle = KingdomStateManager.Instance.Castle;
            castle.Y_XRoomGrid[0, 1].RoomInterior = RoomInterior.Footmen;
            castle.Y_XRoomGrid[0, 1].InteriorTier = 1;
            castle.Y_XRoomGrid[0, 3].RoomInterior = RoomInterior.Pikemen;
            castle.Y_XRoomGrid[0, 3].InteriorTier = 1;
            Assert.True(castle.GetPowerScore() > GenericManager<ResourceManager>.Instance.GetMaxPowerScore());

            Tap("GoToAutoBattle");
            Engine.Run(90);

            Assert.True(InScene("Kingdom", GameState.Kingdom));
            ErrorMessagePopup error = GenericManager<PopupManager>.Instance.ErrorMessagePopup;
            Assert.True(error.gameObject.activeInHierarchy);
            Assert.Equal(GenericManager<TranslationService>.Instance.Get(LocalizationKey.KingdomEnterBattleCastleInvalidPower),
                ((TextMeshProUGUI)GameHost.Get(error, "_displayMessage")).text);
        }
    
        /// <summary>
        /// Two catapults of one tier, one with three Beast upgrades (ammo 1.3 × as heavy): each one's projectiles carry its own
        /// upgrades, so their mass and damage are their weapon's.
        /// </summary>
        [Fact]
        public void EachWeaponsProjectilesCarryItsOwnUpgrades()
        {
            ReturningPlayerInTheKingdom();
            RoomData[] rooms = GenericManager<SaveLoadManager>.Instance.CurrentPlayerCastles.PlayerCastlesData[0].SavedCastleRooms;
            RoomData upgraded = rooms.Single(room => room != null && room.Y == 1 && room.X == 1);
            (upgraded.ArmStatus, upgraded.WeaponTier, upgraded.Upgrades) = (TowerTopArmStatus.Catapult, 1, new[] { 0, 3, 0, 0, 0 }); // by ArcheType: three Beast
            GoToAutoBattle();
            Object.FindObjectsOfType<AIPlayerAgentBeta>().Single(agent => agent.Castle == Battle.Castles[1]).Active = false;
            Castle player = Battle.Castles[0];

            var seen = new System.Collections.Generic.HashSet<Projectile>();
            var launched = new System.Collections.Generic.Dictionary<int, float>(); // the first shot's mass by its weapon's column, seen at launch
            Assert.True(Engine.RunUntil(() =>
            {
                foreach (Projectile shot in player.FlyingCatapultProjectiles.Where(shot => shot != null && shot.RB2D != null && seen.Add(shot)).ToList())
                {
                    TowerWeaponBase weapon = player.Weapons.OrderBy(w => Mathf.Abs(w.transform.position.x - shot.transform.position.x)).First();
                    if (!launched.ContainsKey(weapon.TowerTop.RoomData.X))
                    {
                        launched[weapon.TowerTop.RoomData.X] = shot.RB2D.mass;
                    }
                }
                return launched.Count == 2;
            }, 1500), "both catapults fired");

            Assert.Equal(1.3f, launched[1], 3);
            Assert.Equal(1f, launched[2], 3);
        }
        /// <summary>
        /// A castle holding every special room and archers (iron rooms, a catapult above each element room; the README's castle
        /// building run places them) fights: the no-clip room turns phantom, the shield goes up against the opponent's shots, each element's
        /// projectiles burst, the black hole opens, the archers (orders: all at once) go out; then, both sides holding fire, the
        /// archers' arrows and the star caller's meteors fight on to the result. The host's battle log shows each act, and no
        /// exception is logged.
        /// </summary>
        [Fact]
        public void EverySpecialRoomAndTheArchersActInABattleFoughtToAResult()
        {
            ReturningPlayerInTheKingdom();
            Player.PlayerLevel = 30; // the castle's power within the limit
            RoomData Room(int y, int x, RoomInterior interior, bool armed = false) =>
                new RoomData(y, x, interior == RoomInterior.Empty ? RoomBlockType.TowerTop : RoomBlockType.RoomBlock, BlockMaterial.IronT4)
                {
                    RoomInterior = interior, InteriorTier = interior > RoomInterior.KingsRoom ? 1 : 0,
                    ArmStatus = armed ? TowerTopArmStatus.Catapult : TowerTopArmStatus.NotArmed, WeaponTier = armed ? 1 : 0,
                };
            RoomData archers = Room(0, 0, RoomInterior.Archers);
            archers.InteriorUsageData = new InteriorUsageData { RoomInterior = RoomInterior.Archers, InteriorUsage = 200 };
            GenericManager<SaveLoadManager>.Instance.CurrentPlayerCastles.PlayerCastlesData[0].SavedCastleRooms = new[]
            {
                archers, Room(0, 1, RoomInterior.ArcaneShield), Room(0, 2, RoomInterior.KingsRoom), Room(0, 3, RoomInterior.ElectricElement),
                Room(0, 4, RoomInterior.NoClip), Room(1, 0, RoomInterior.StarCaller), Room(1, 1, RoomInterior.BlackHole),
                Room(1, 2, RoomInterior.ArcaneElement), Room(2, 1, RoomInterior.FireElement), Room(1, 3, RoomInterior.Empty, true),
                Room(1, 4, RoomInterior.Empty), Room(2, 0, RoomInterior.Empty), Room(2, 2, RoomInterior.Empty, true), Room(3, 1, RoomInterior.Empty, true),
            };
            var log = new System.Collections.Generic.List<string>();
            Application.LogCallback record = (text, stack, type) => log.Add(type == LogType.Exception ? "exception " + text : text);
            Application.logMessageReceived += record;
            bool Logged(string line) => log.Any(text => text.StartsWith("[battle] " + line));

            GoToAutoBattle();
            string[] first = { "A NoClip (0,4) makes its room phantom", "A ArcaneShield (0,1) up", "A Fire ", "A Arcane ", "A Electric ", "A BlackHole (1,1) opens", "A sends Archer_T1" };
            Assert.True(Engine.RunUntil(() => first.All(Logged), 1500), "not logged: " + string.Join(", ", first.Where(line => !Logged(line))));
            HoldFire();
            RunToBattleOver();
            Application.logMessageReceived -= record;

            Assert.Contains(Battle.BattleResultState, new[] { BattleResultState.Victory, BattleResultState.Defeat, BattleResultState.Draw });
            Assert.True(Logged("A StarCaller (1,0) calls 8 meteors"), "meteors");
            Assert.True(Logged("A Archer_T1's arrow hits B "), "an arrow hit");
            Assert.DoesNotContain(log, text => text.StartsWith("exception"));
        }
    }
}
