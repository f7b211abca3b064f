using UnityEngine;
using UnityEngine.StandIn;

namespace SiegeCastles.Host
{
    /// <summary>
    /// The garrisons and their troops as the project's prefabs hold them (PrefabList._footmanGarrisons, _pikemanGarrisons,
    /// _footmanPrefabs, _pikemanPrefabs, _archerPrefabs by tier: "Garrison_Footmen_T1", "Footman_T1", "Archer_T1" …; the
    /// archers shoot ArcherProjectile arrows), what troops meet: the throne room's "Throne" trigger and the projectiles'
    /// ProjectileInfantryHitter; and the project's physics layers for troops.
    /// A troop stands with its feet at its position; its capsule is tagged "Trooper" on the layer "Troops", which walks
    /// through castle walls (as the troops walk along the castle floors) and stands on the ground; a trigger in front of it
    /// (HitBox2D) reports what it meets to Trooper.OnFighting.
    /// </summary>
    public static class TroopPrefabs
    {
        public const string TroopsLayer = "Troops";
        private const int Tiers = 3;
        private const float ShootingRange = 40f;    // an archer's range detector
        private const float ShootingClip = 1.5f;    // an archer's shot: launch at 0.6 s, reload at 1 s

        public static void Register()
        {
            int troops = LayerMask.NameToLayer(TroopsLayer);
            foreach (string walls in new[] { "Walls", "WallsNoClipProjectiles", "Debris" })
            {
                Physics2D.IgnoreLayerCollision(troops, LayerMask.NameToLayer(walls));
            }

            foreach (RoomInterior interior in new[] { RoomInterior.Footmen, RoomInterior.Pikemen })
            {
                string troop = interior == RoomInterior.Footmen ? "Footman" : "Pikeman";
                for (int tier = 1; tier <= Tiers; tier++)
                {
                    GameHost.AddPrefab(BuildGarrison($"Garrison_{interior}_T{tier}"));
                    GameHost.AddPrefab(BuildTrooper($"{troop}_T{tier}"));
                }
            }
            ArcherProjectile arrow = BuildArrow();
            for (int tier = 1; tier <= Tiers; tier++)
            {
                GameHost.AddPrefab(BuildArcher($"Archer_T{tier}", arrow));
            }

            // The throne the troops besiege.
            GameObject throne = GameHost.Prefab(RoomPrefabs.ThroneRoom);
            throne.tag = "Throne";
            BoxCollider2D throneTrigger = throne.AddComponent<BoxCollider2D>();
            throneTrigger.isTrigger = true;
            throneTrigger.size = new Vector2(Castle.GridSizeX, Castle.GridSizeY);

            // The projectiles' infantry hitters: on the prefabs the weapons reload from, and on the ammo each weapon starts loaded with.
            foreach (string projectile in new[] { "CatapultProjectile", "BallistaProjectile", "CannonProjectile", "TrebuchetProjectile" })
            {
                AddInfantryHitter(GameHost.Prefab(projectile).GetComponent<Projectile>());
            }
            foreach (TowerWeaponBase weapon in GameHost.Prefab(RoomPrefabs.TowerTop).GetComponentsInChildren<TowerWeaponBase>(true))
            {
                AddInfantryHitter(weapon.LoadedAmmo.GetComponent<Projectile>());
            }
        }

        private static void AddInfantryHitter(Projectile projectile)
        {
            GameObject hitterObject = GameHost.Make("InfantryHitter", projectile.transform);
            CircleCollider2D trigger = hitterObject.AddComponent<CircleCollider2D>();
            trigger.isTrigger = true;
            trigger.radius = 0.6f;
            hitterObject.AddComponent<ProjectileInfantryHitter>()._projectile = projectile;
        }

        /// <summary>A garrison: its captain (who casts as a troop leaves), its cooldown bar and frame.</summary>
        private static GameObject BuildGarrison(string name)
        {
            GameObject go = Engine.CreatePrefab(name);
            Garrison garrison = go.AddComponent<Garrison>();
            garrison.Animator = go.AddComponent<Animator>();
            GameObject captain = GameHost.Make("Captain", go.transform);
            captain.transform.localPosition = new Vector3(0f, -1.5f, 0f);
            Animator captainAnimator = captain.AddComponent<Animator>();
            captainAnimator.AddState("Idle", 1f, "Idle");
            captainAnimator.AddState("Cast", 0.5f, "Cast");
            captainAnimator.AddTransition("Cast", "Cast", true);
            captainAnimator.AddTransition("Cast", "Idle", false);
            GameHost.Set(garrison, "_characterRootNode", captain.transform);
            GameHost.Set(garrison, "_characterAnimator", captainAnimator);
            garrison.CharacterRootNodeLocations = new System.Collections.Generic.List<float>();
            InteriorPrefabs.Frame(garrison);
            return go;
        }

        /// <summary>
        /// An archer: a troop whose launcher holds an arrow in front of it, whose range detector (a trigger around it) reports
        /// enemy troops and the enemy throne to Trooper.OnShooting, and whose shooting clip's events launch the arrow, then
        /// reload (state "Shooting" for UnitState Shooting and SiegeShoot).
        /// </summary>
        private static GameObject BuildArcher(string name, ArcherProjectile arrow)
        {
            GameObject go = BuildTrooper(name);
            Trooper trooper = go.GetComponent<Trooper>();
            Animator animator = go.GetComponent<Animator>();
            animator.AddState("Shooting", ShootingClip, "Shooting");
            animator.AddTransition("State", "Shooting", (int)UnitState.Shooting);
            animator.AddTransition("State", "Shooting", (int)UnitState.SiegeShoot);
            animator.AddStateEvent("Shooting", 0.6f, "LaunchProjectile");
            animator.AddStateEvent("Shooting", 1.0f, "ReloadProjectile");
            ProjectileLauncher launcher = go.AddComponent<ProjectileLauncher>();
            launcher.Prefab = arrow;
            launcher.Holder = GameHost.Make("Holder", go.transform).transform;
            launcher.Holder.localPosition = new Vector3(0.7f, 1.3f, 0f);
            GameHost.Set(trooper, "_projectileLauncher", launcher);

            CircleCollider2D range = Detector<CircleCollider2D>("RangeDetector", go, trooper.OnShooting);
            range.radius = ShootingRange;
            range.offset = new Vector2(0f, 0.9f);
            GameHost.Set(trooper, "_rangeAttackDetector", range);
            return go;
        }

        /// <summary>An archer's arrow: body, collider, the ArcherProjectile (woken when launched), and its infantry hitter.</summary>
        private static ArcherProjectile BuildArrow()
        {
            GameObject go = Engine.CreatePrefab("ArcherProjectile");
            Rigidbody2D body = go.AddComponent<Rigidbody2D>();
            go.AddComponent<CircleCollider2D>().radius = 0.15f;
            ArcherProjectile arrow = go.AddComponent<ArcherProjectile>();
            arrow.ProjectileType = ProjectileType.ArrowLike;
            arrow.RB2D = body;
            arrow.enabled = false;
            RoomPrefabs.ProjectileParts(arrow);
            GameObject hitterObject = GameHost.Make("InfantryHitter", go.transform);
            CircleCollider2D trigger = hitterObject.AddComponent<CircleCollider2D>();
            trigger.isTrigger = true;
            trigger.radius = 0.3f;
            hitterObject.AddComponent<ArcherInfantryHitter>()._projectile = arrow;
            GameHost.AddPrefab(go);
            return arrow;
        }

        /// <summary>A troop: body, capsule, the Trooper with its animator (states by "State"), and its melee hit box.</summary>
        private static GameObject BuildTrooper(string name)
        {
            GameObject go = Engine.CreatePrefab(name);
            go.layer = LayerMask.NameToLayer(TroopsLayer);
            go.tag = "Trooper";
            go.AddComponent<Rigidbody2D>();
            CapsuleCollider2D capsule = go.AddComponent<CapsuleCollider2D>();
            capsule.size = new Vector2(0.8f, 1.8f);
            capsule.offset = new Vector2(0f, 0.9f);
            Animator animator = go.AddComponent<Animator>();
            animator.AddState("Moving", 1f, "Moving");
            animator.AddState("Fighting", 1f, "Fighting");
            animator.AddState("Idle", 1f, "Idle");
            animator.AddState("Dead", 1f, "Dead");
            animator.AddTransition("State", "Fighting", (int)UnitState.Fighting);
            animator.AddTransition("State", "Fighting", (int)UnitState.SiegeFight);
            animator.AddTransition("State", "Moving", (int)UnitState.Moving);
            animator.AddTransition("State", "Idle", (int)UnitState.Idle);
            animator.AddTransition("State", "Dead", (int)UnitState.Dead);
            Trooper trooper = go.AddComponent<Trooper>();
            GameHost.Set(trooper, "_animator", animator);
            trooper.GroundLayer = LayerMask.GetMask("Default");

            BoxCollider2D hitBox = Detector<BoxCollider2D>("HitBox", go, trooper.OnFighting);
            hitBox.size = new Vector2(1.2f, 1.6f);
            hitBox.offset = new Vector2(0.8f, 0.9f);
            return go;
        }

        /// <summary>A trigger on the troop's layer whose HitBox2D reports what enters it to the trooper.</summary>
        private static T Detector<T>(string name, GameObject troop, UnityEngine.Events.UnityAction<Collider2D> onEnter) where T : Collider2D
        {
            GameObject go = GameHost.Make(name, troop.transform);
            go.layer = troop.layer;
            T trigger = go.AddComponent<T>();
            trigger.isTrigger = true;
            var onTriggerEnter = new HitBox2D.OnTriggerEvent();
            onTriggerEnter.AddListener(onEnter);
            GameHost.Set(go.AddComponent<HitBox2D>(), "_onTriggerEnter", onTriggerEnter);
            return trigger;
        }
    }
}
