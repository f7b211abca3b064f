using System.Collections.Generic;
using UnityEngine;
using UnityEngine.StandIn;
using UnityEngine.UI;

namespace SiegeCastles.Host
{
    /// <summary>
    /// The parts every battle scene holds (AutoBattle here; Battle, PvEBattle, GauntletBattle and DebugBattleNewAI can call
    /// <see cref="BuildBattleScene"/> the same way), and the battle prefabs: the Castle and the Cloud (PrefabList), the
    /// themed islands (ThemedIslandData) and battle environments (ThemedBattleEnvironmentData).
    /// The player's castle stands at (-LeftX, 0) and the opponent's at (+LeftX, 0); each island's ground is a static collider
    /// under its castle's first row, the two meeting in the middle, as the islands do once they have crashed together.
    /// </summary>
    public static partial class Scenes
    {
        public const string CastlePrefab = "Castle";
        public const string CloudPrefab = "Cloud";
        /// <summary>ThemedIslandData.IslandPrefab names: "BattleIsland_Grass_LeftToRight" …</summary>
        public const string BattleIslandPrefix = "BattleIsland_";
        /// <summary>ThemedBattleEnvironmentData.EnvironmentPrefab names: "BattleEnvironment_Grass" …</summary>
        public const string BattleEnvironmentPrefix = "BattleEnvironment_";

        private const float CastleSpawnX = 30f;
        private const float IslandWidth = 60f;
        private const float GroundThickness = 10f;

        /// <summary>What a battle scene builder gets back to wire its manager's own fields.</summary>
        public sealed class BattleSceneParts
        {
            public Canvas ControlCanvas;
            public Canvas EndCanvas;
            public GameObject RewardContent;
            public AIPlayerAgentBeta AgentA;
            public AIPlayerAgentBeta AgentB;
        }

        public static void RegisterBattlePrefabs()
        {
            GameObject castleObject = Engine.CreatePrefab(CastlePrefab);
            Castle castle = castleObject.AddComponent<Castle>();
            castle.GlobalEffects = new Effects();
            castle.ClearRoomData();
            LinkCastleAssets(castle);
            GameHost.AddPrefab(castleObject);

            GameObject cloud = Engine.CreatePrefab(CloudPrefab, typeof(SpriteRenderer));
            cloud.AddComponent<Cloud>().SpeedModifier = 0.05f;
            GameHost.AddPrefab(cloud);

            foreach (IslandTheme theme in new[] { IslandTheme.Grass, IslandTheme.Winter, IslandTheme.Autumn })
            {
                foreach (CastleDirection side in new[] { CastleDirection.LeftToRight, CastleDirection.RightToLeft })
                {
                    GameObject island = Engine.CreatePrefab(BattleIslandPrefix + theme + "_" + side);
                    IslandPrefabAnimatorReferences references = island.AddComponent<IslandPrefabAnimatorReferences>();
                    references.IslandThemeAnimator = IslandAnimator("Theme", island.transform);
                    references.IslandBackgroundNearAnimator = IslandAnimator("BackgroundNear", island.transform);
                    references.IslandForegroundSurfaceAnimator = IslandAnimator("ForegroundSurface", island.transform);
                    // The ground, tagged for the projectiles' ground hits; it reaches the middle, where the other island begins.
                    GameObject ground = GameHost.Make("Ground", island.transform);
                    ground.tag = "Ground" + theme + "A01";
                    BoxCollider2D collider = ground.AddComponent<BoxCollider2D>();
                    collider.size = new Vector2(IslandWidth, GroundThickness);
                    float towardsMiddle = side == CastleDirection.LeftToRight ? 1f : -1f;
                    ground.transform.localPosition = new Vector3(towardsMiddle * (IslandWidth / 2f - CastleSpawnX), -Castle.GridSizeY / 2f - GroundThickness / 2f, 0f);
                    GameHost.AddPrefab(island);
                }

                GameObject environment = Engine.CreatePrefab(BattleEnvironmentPrefix + theme);
                EnvironmentPrefabAnimatorReferences environmentReferences = environment.AddComponent<EnvironmentPrefabAnimatorReferences>();
                environmentReferences.ThemeAnimator = IslandAnimator("Theme", environment.transform);
                environmentReferences.WaterPlaneAnimator = IslandAnimator("WaterPlane", environment.transform);
                GameHost.AddPrefab(environment);
            }
            TroopPrefabs.Register();
        }

        private static void LinkCastleAssets(Castle castle) => GameHost.AfterLoad(() =>
        {
            castle.PrefabList = GameHost.Assets.Get<PrefabList>("PrefabList");
            castle.CastleFileSavingSlots = GameHost.Assets.Get<CastleFileSavingSlots>("CastleFileSavingSlots");
        });

        /// <summary>An island or environment animator: idle, sailing in on "EnterScene", crashing on "Crash".</summary>
        private static Animator IslandAnimator(string name, Transform parent)
        {
            Animator animator = GameHost.Make(name, parent).AddComponent<Animator>();
            animator.AddState("Idle", 1f, "Idle");
            animator.AddState("Sailing", 4.5f, "Sailing", "Idle");
            animator.AddState("Crash", 0.5f, "Crash", "Idle");
            animator.AddTransition("EnterScene", "Sailing");
            animator.AddTransition("Crash", "Crash");
            return animator;
        }

        /// <summary>
        /// Builds what every battle manager reads (BattleManagerBase's fields): the castle spawn points, both island controllers,
        /// the environment with its clouds, the two AI agents, the battle control canvas, the battle end canvas with the result
        /// banner, texts, reward effect and BackToKingdom / NextBattle buttons, the reward camera and the resource animator maps.
        /// Call it with the manager's object still inactive, then set the manager's own fields and activate it.
        /// </summary>
        public static BattleSceneParts BuildBattleScene(BattleManagerBase manager)
        {
            var parts = new BattleSceneParts();

            Transform left = GameHost.Make("LeftCastleSpawnPoint").transform;
            left.position = new Vector3(-CastleSpawnX, 0f, 0f);
            Transform right = GameHost.Make("RightCastleSpawnPoint").transform;
            right.position = new Vector3(CastleSpawnX, 0f, 0f);
            GameHost.Set(manager, "_leftCastleSpawnPoint", left);
            GameHost.Set(manager, "_rightCastleSpawnPoint", right);
            GameHost.Set(manager, "_leftIslandController", IslandControllerAt("LeftIsland", left.position));
            GameHost.Set(manager, "_rightIslandController", IslandControllerAt("RightIsland", right.position));

            // The environment and the clouds that drift with the wind.
            BattleEnvironmentController environment = GameHost.Make("BattleEnvironment").AddComponent<BattleEnvironmentController>();
            GameObject cloudObject = GameHost.Make("CloudController", environment.transform);
            cloudObject.transform.position = new Vector3(0f, 10f, 0f);
            Rigidbody2D cloudBody = cloudObject.AddComponent<Rigidbody2D>();
            cloudBody.gravityScale = 0f;
            CloudController clouds = cloudObject.AddComponent<CloudController>();
            GameHost.Set(clouds, "_prefabList", GameHost.Assets.Get<PrefabList>("PrefabList"));
            GameHost.Set(environment, "_cloudController", clouds);
            GameHost.Set(environment, "Battle_Environment_Theme_Offset_Node_01", GameHost.Make("Battle_Environment_Theme_Offset_Node_01", environment.transform).transform);
            SpriteRenderer gradient = GameHost.Make("OpponentsGradient", environment.transform).AddComponent<SpriteRenderer>();
            GameHost.Set(environment, "_opponentsGradient", gradient);
            GameHost.Set(manager, "_battleEnvironmentController", environment);

            parts.AgentA = GameHost.Make("AIPlayerAgentA").AddComponent<AIPlayerAgentBeta>();
            parts.AgentB = GameHost.Make("AIPlayerAgentB").AddComponent<AIPlayerAgentBeta>();
            GameHost.Set(manager, "_aiPlayerAgentA", parts.AgentA);
            GameHost.Set(manager, "_aiPlayerAgentB", parts.AgentB);

            // The battle's control canvas (shown from BeginState until the battle is over).
            parts.ControlCanvas = UiRoot("Battle_UIControl_Canvas");
            parts.ControlCanvas.gameObject.SetActive(false);
            GameHost.Set(manager, "_battle_UIControl_Canvas", parts.ControlCanvas.gameObject);
            GameHost.Set(manager, "_windText", GameHost.Make("WindText", parts.ControlCanvas.transform, ui: true).AddComponent<Text>());

            // The battle end canvas: banner, result text, the rewards and the buttons.
            parts.EndCanvas = UiRoot("BattleEndCanvas");
            parts.EndCanvas.gameObject.SetActive(false);
            Transform end = parts.EndCanvas.transform;
            GameHost.Set(manager, "_battleEndCanvas", parts.EndCanvas.gameObject);
            GameHost.Set(manager, "_victoryBannerSpriteList", GameHost.Assets.Get<SpriteList>("VictoryBannerSprites"));
            GameHost.Set(manager, "_victoryBanner", GameHost.Make("VictoryBanner", end, ui: true).AddComponent<Image>());
            GameHost.Set(manager, "_battleResultText", Text("BattleResultText", end));
            GameObject rewardEffect = GameHost.Make("RewardEffect", end, ui: true);
            Animator rewardAnimator = rewardEffect.AddComponent<Animator>();
            rewardAnimator.AddState("Idle", 1f, "Idle");
            rewardEffect.SetActive(false);
            GameHost.Set(manager, "_rewardEffect", rewardEffect);
            parts.RewardContent = GameHost.Make("RewardContent", end, ui: true);
            parts.RewardContent.SetActive(false);
            GameHost.Set(manager, "_rewardContent", parts.RewardContent);
            manager._winStreakText = Text("WinStreakText", parts.RewardContent.transform);
            manager._chestRewardText = Text("ChestRewardText", parts.RewardContent.transform);
            manager._experienceRewardText = Text("ExperienceRewardText", parts.RewardContent.transform);
            manager._spiritConsumptionText = Text("SpiritConsumptionText", parts.RewardContent.transform);
            GameHost.MakeButton("BackToKingdom", end, manager.BackToKingdom);

            Camera rewardCamera = GameHost.Make("RewardCamera").AddComponent<Camera>();
            GameHost.Set(manager, "_rewardCamera", rewardCamera);

            var maps = new List<ResourceAnimator.ResourceAnimatorMap>();
            foreach (ResourceType type in new[] { ResourceType.ChestPoints, ResourceType.Experience, ResourceType.SpiritPoints, ResourceType.Gold, ResourceType.Gems, ResourceType.Scrap })
            {
                maps.Add(new ResourceAnimator.ResourceAnimatorMap(type, Point("ResourceStart_" + type, end), Point("ResourceEnd_" + type, end)));
            }
            GameHost.Set(manager, "_resourceAnimatorMaps", maps.ToArray());
            GameHost.Set(manager, "_prefabList", GameHost.Assets.Get<PrefabList>("PrefabList"));
            GameHost.Set(manager, "_castleTextAssets", GameHost.Assets.Get<CastleTextAssets>("CastleTextAssets"));
            GameHost.Set(manager, "WindScale", 2f);
            GameHost.Make("BattleLog").AddComponent<BattleLog>();
            return parts;
        }

        /// <summary>The battle's "NextBattle" button (BattleManagerBase._nextBattleButton), shown when the battle is over.</summary>
        public static Button NextBattleButton(BattleManagerBase manager, BattleSceneParts parts, UnityEngine.Events.UnityAction onClick)
        {
            Button next = GameHost.MakeButton("NextBattle", parts.EndCanvas.transform, onClick);
            next.gameObject.SetActive(false);
            GameHost.Set(manager, "_nextBattleButton", next);
            return next;
        }

        private static IslandController IslandControllerAt(string name, Vector3 position)
        {
            GameObject root = GameHost.Make(name);
            root.transform.position = position;
            Animator rootAnimator = IslandAnimator("Battle_Island_Master_Grp", root.transform);
            Transform offset = GameHost.Make("Battle_Island_Theme_Offset_Node_01", rootAnimator.transform).transform;
            IslandController controller = root.AddComponent<IslandController>();
            GameHost.Set(controller, "_islandRootNodeAnimator", rootAnimator);
            GameHost.Set(controller, "_battle_Island_Theme_Offset_Node_01", offset);
            return controller;
        }

    }
}
