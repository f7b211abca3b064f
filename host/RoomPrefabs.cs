using System;
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.StandIn;

namespace SiegeCastles.Host
{
    /// <summary>
    /// The castle prefabs a Unity project holds: the room and the tower top that RoomBlockItemData.RoomPrefab / TowerTopPrefab
    /// name (one of each, shared by every BlockMaterial), the King's throne room and its gate (PrefabList), the four
    /// weapons in four tiers as inactive children of the tower top (TowerTop.Catapult … TrebuchetT4, as the game switches
    /// them on), and the projectile prefabs the weapons reload with (PrefabList.Prefabs by AllPrefabs).
    /// A room spans one castle cell (Castle.GridSizeX × GridSizeY) around its position, its collider on a CastleBrick child,
    /// its Rigidbody2D kinematic: the kingdom keeps the castle still, Castle.InitializeCastleForBattle lets it fall.
    /// </summary>
    public static class RoomPrefabs
    {
        public const string Room = "Room";
        public const string TowerTop = "TowerTop";
        public const string ThroneRoom = "ThroneRoom";
        public const string ThroneroomGate = "ThroneroomGate";

        private sealed class WeaponKind
        {
            public string Name;            // TowerTop field for tier 1; Name + "T2" … for the others
            public Type Weapon;
            public Type Handler;           // WeaponAnimationEventHandlerBase, on the weapon's Animator object
            public Type Projectile;
            public ProjectileType ProjectileType;
            public string ProjectileName => Projectile.Name;   // "CatapultProjectile" …, as AllPrefabs names them
        }

        private static readonly WeaponKind[] s_weapons =
        {
            new WeaponKind { Name = "Catapult", Weapon = typeof(Catapult), Handler = typeof(CatapultAnimationEventHandler), Projectile = typeof(CatapultProjectile), ProjectileType = ProjectileType.BoulderLike },
            new WeaponKind { Name = "Ballista", Weapon = typeof(Ballista), Handler = typeof(BallistaAnimationEventHandler), Projectile = typeof(BallistaProjectile), ProjectileType = ProjectileType.ArrowLike },
            new WeaponKind { Name = "Cannon", Weapon = typeof(Cannon), Handler = typeof(CannonAnimationEventHandler), Projectile = typeof(CannonProjectile), ProjectileType = ProjectileType.BoulderLike },
            new WeaponKind { Name = "Trebuchet", Weapon = typeof(Trebuchet), Handler = typeof(TrebuchetAnimationEventHandler), Projectile = typeof(TrebuchetProjectile), ProjectileType = ProjectileType.BoulderLike },
        };

        private const int WeaponTiers = 4;

        private static float CellWidth => Castle.GridSizeX;
        private static float CellHeight => Castle.GridSizeY;

        public static void Register()
        {
            GameHost.AddPrefab(BuildRoom());
            GameHost.AddPrefab(BuildTowerTop());
            GameHost.AddPrefab(BuildThroneRoom());
            GameHost.AddPrefab(Engine.CreatePrefab(ThroneroomGate, typeof(SpriteRenderer)));
            foreach (WeaponKind kind in s_weapons)
            {
                GameHost.AddPrefab(BuildProjectile(kind, null));
            }
        }

        // ------------------------------------------------------------------ rooms

        private static GameObject BuildRoom()
        {
            GameObject room = Engine.CreatePrefab(Room);
            Rigidbody2D body = Body(room);
            FixedJoint2D joint = room.AddComponent<FixedJoint2D>();   // the join to the room on the right (CastleRoom.UpdateRoomJoint)
            joint.enabled = false;
            CastleRoom castleRoom = room.AddComponent<CastleRoom>();
            castleRoom.LocalEffects = new Effects();
            castleRoom.RB2D = body;
            castleRoom.Joint = joint;
            Brick(room.transform, new Vector2(CellWidth, CellHeight), Vector2.zero);

            float halfW = CellWidth / 2f, halfH = CellHeight / 2f;
            GameHost.Set(castleRoom, "_exteriorWall", Part("ExteriorWall", room.transform, Vector2.zero));
            GameHost.Set(castleRoom, "_interiorWall", Part("InteriorWall", room.transform, Vector2.zero));
            GameHost.Set(castleRoom, "_leftWall", Part("LeftWall", room.transform, new Vector2(-halfW + 0.25f, 0f)));
            GameHost.Set(castleRoom, "_rightWall", Part("RightWall", room.transform, new Vector2(halfW - 0.25f, 0f)));
            GameHost.Set(castleRoom, "_groundFloor", Part("GroundFloor", room.transform, new Vector2(0f, -halfH)));
            GameHost.Set(castleRoom, "_hangingFloor", Part("HangingFloor", room.transform, new Vector2(0f, -halfH)));
            GameHost.Set(castleRoom, "_roomFloor", Part("RoomFloor", room.transform, new Vector2(0f, -halfH)));
            GameHost.Set(castleRoom, "_ceilingArc", Part("CeilingArc", room.transform, new Vector2(0f, halfH - 0.25f)));
            // The pillar between two joined rooms; its collider is switched off while they are joined.
            GameObject pillar = Part("Pillar", room.transform, new Vector2(halfW, 0f));
            BoxCollider2D pillarCollider = pillar.AddComponent<BoxCollider2D>();
            pillarCollider.size = new Vector2(1f, CellHeight);
            pillarCollider.enabled = false;
            pillar.SetActive(false);
            GameHost.Set(castleRoom, "_pillar", pillar);
            GameHost.Set(castleRoom, "_interiorAnchor", GameHost.Make("InteriorAnchor", room.transform).transform);

            // The merge toggle shown in building mode between this room and the one on its right.
            GameObject mergeObject = GameHost.Make("MergeButton", room.transform);
            mergeObject.AddComponent<SpriteRenderer>();
            mergeObject.AddComponent<BoxCollider2D>().isTrigger = true; // OnMouseDown
            MergeButton mergeButton = mergeObject.AddComponent<MergeButton>();
            GameHost.Set(mergeButton, "_castleRoom", castleRoom);
            mergeObject.SetActive(false);
            GameHost.Set(castleRoom, "_mergeButton", mergeButton);

            LinkAsset(castleRoom, "_prefablist", "PrefabList");
            LinkAsset(mergeButton, "_spriteList", "MergeButtonSprites");
            return room;
        }

        private static GameObject BuildTowerTop()
        {
            GameObject top = Engine.CreatePrefab(TowerTop);
            Rigidbody2D body = Body(top);
            TowerTop towerTop = top.AddComponent<TowerTop>();
            towerTop.LocalEffects = new Effects();
            towerTop.RB2D = body;
            // The tower top is the lower half of its cell; the weapon stands on it.
            Brick(top.transform, new Vector2(CellWidth, CellHeight / 2f), new Vector2(0f, -CellHeight / 4f));

            float halfW = CellWidth / 2f;
            GameHost.Set(towerTop, "_towerTop", Part("TowerTopBase", top.transform, new Vector2(0f, -CellHeight / 4f)));
            GameHost.Set(towerTop, "_towerTopCone", Part("Cone", top.transform, new Vector2(0f, 0.5f)));
            GameHost.Set(towerTop, "_towerTopRoof", Part("Roof", top.transform, new Vector2(0f, 0.5f)));
            GameHost.Set(towerTop, "_towerTopLeftSide", Part("LeftSide", top.transform, new Vector2(-halfW + 0.25f, 0f)));
            GameHost.Set(towerTop, "_towerTopRightSide", Part("RightSide", top.transform, new Vector2(halfW - 0.25f, 0f)));

            // The upgrade badges (Archetypes.SetValues shows them when the weapon has upgrades).
            GameObject archetypesObject = GameHost.Make("Archetypes", top.transform);
            archetypesObject.transform.localPosition = new Vector3(0f, -CellHeight / 4f, 0f);
            Archetypes archetypes = archetypesObject.AddComponent<Archetypes>();
            var badges = new List<Archetype>();
            foreach (ArcheType type in new[] { ArcheType.Beast, ArcheType.Talon, ArcheType.Fervor, ArcheType.Impervius })
            {
                GameObject badgeObject = GameHost.Make(type.ToString(), archetypesObject.transform);
                Archetype badge = badgeObject.AddComponent<Archetype>();
                badge.Type = type;
                GameHost.Set(badge, "_text", GameHost.Make("Text", badgeObject.transform).AddComponent<TextMeshProUGUI>());
                badgeObject.SetActive(false);
                badges.Add(badge);
            }
            GameHost.Set(archetypes, "_archetypes", badges);
            archetypesObject.SetActive(false);
            GameHost.Set(towerTop, "_archetypes", archetypes);

            // The weapons, all inactive: TowerTop.UpdateActiveWeapon switches on the one of RoomData.ArmStatus/WeaponTier.
            GameObject weaponsObject = GameHost.Make("Weapons", top.transform);
            TowerWeaponRoot root = weaponsObject.AddComponent<TowerWeaponRoot>();
            root.CoolDownBar = Part("CoolDownBar", weaponsObject.transform, new Vector2(0f, 3f));
            root.CoolDownRadialFill = root.CoolDownBar.GetComponent<SpriteRenderer>();
            root.CoolDownBar.SetActive(false);
            root.PowerVector = Part("PowerVector", weaponsObject.transform, new Vector2(0f, 1f));
            root.PowerVectorSRend = root.PowerVector.GetComponent<SpriteRenderer>();
            root.PowerVector.SetActive(false);
            root.SelectedIndicator = Part("SelectedIndicator", weaponsObject.transform, new Vector2(0f, 3.5f));
            root.SelectedIndicator.SetActive(false);
            foreach (WeaponKind kind in s_weapons)
            {
                for (int tier = 1; tier <= WeaponTiers; tier++)
                {
                    string field = tier == 1 ? kind.Name : kind.Name + "T" + tier;
                    GameObject weapon = BuildWeapon(kind, field, weaponsObject.transform);
                    weapon.SetActive(false);
                    GameHost.Set(towerTop, field, weapon);
                }
            }
            return top;
        }

        private static GameObject BuildThroneRoom()
        {
            GameObject throneObject = Engine.CreatePrefab(ThroneRoom);
            Animator animator = throneObject.AddComponent<Animator>();
            animator.AddState("Idle", 1f, "Idle");
            ThroneRoom throne = throneObject.AddComponent<ThroneRoom>();
            throne.Animator = animator;
            Part("Throne", throneObject.transform, new Vector2(0f, -1f));
            // Troops leave the castle from here, on the floor of the room.
            throne.SpawnPoint = GameHost.Make("SpawnPoint", throneObject.transform).transform;
            throne.SpawnPoint.localPosition = new Vector3(0f, -CellHeight / 2f + 0.5f, 0f);
            // The king, standing still (no CharacterRootNodeLocations to walk between).
            GameObject king = Part("King", throneObject.transform, new Vector2(0f, -1f));
            Animator kingAnimator = king.AddComponent<Animator>();
            kingAnimator.AddState("Idle", 1f, "Idle");
            kingAnimator.AddState("Walk", 1f, "Walk");
            kingAnimator.AddTransition("Walk", "Walk", true);
            kingAnimator.AddTransition("Idle", "Idle", true);
            GameHost.Set(throne, "_characterRootNode", king.transform);
            GameHost.Set(throne, "_characterAnimator", kingAnimator);
            throne.CharacterRootNodeLocations = new List<float>();
            return throneObject;
        }

        /// <summary>Points a prefab's field at a shipped asset once the data is loaded.</summary>
        private static void LinkAsset(Component target, string field, string asset) =>
            GameHost.AfterLoad(() => GameHost.Set(target, field, GameHost.Assets.Get<ScriptableObject>(asset)));

        // ------------------------------------------------------------------ weapons

        /// <summary>
        /// A weapon: the TowerWeaponBase with a trigger collider (projectiles find the weapon through it), its Animator with the
        /// animation event handler on one child (trigger "launch": Launch, then CreateNewAmmo), the launch and bullet points,
        /// and its first loaded projectile at the bullet point.
        /// </summary>
        private static GameObject BuildWeapon(WeaponKind kind, string name, Transform parent)
        {
            GameObject go = GameHost.Make(name, parent);
            go.transform.localPosition = new Vector3(0f, 1f, 0f);
            BoxCollider2D hitBox = go.AddComponent<BoxCollider2D>();
            hitBox.isTrigger = true;
            hitBox.size = new Vector2(3f, 2f);
            TowerWeaponBase weapon = (TowerWeaponBase)go.AddComponent(kind.Weapon);

            GameObject animationObject = GameHost.Make("Animation", go.transform);
            Animator animator = animationObject.AddComponent<Animator>();
            animator.AddState("Idle", 1f, "Idle");
            animator.AddState("Launch", 1.2f, "Launch", "Idle");
            animator.AddTransition("launch", "Launch");
            animator.AddTriggerEvent("launch", 0.4f, "Launch");
            animator.AddTriggerEvent("launch", 1.0f, "CreateNewAmmo");
            Component handler = animationObject.AddComponent(kind.Handler);
            GameHost.Set(handler, "_towerWeaponBase", weapon);
            SpriteRenderer sprite = animationObject.AddComponent<SpriteRenderer>();
            weapon.Animator = animator;
            weapon.ElementalEffectOutlineSprites = new List<SpriteRenderer> { sprite };

            Transform launchAngle = GameHost.Make("LaunchAngle", go.transform).transform;
            launchAngle.localRotation = Quaternion.Euler(0f, 0f, 45f);
            weapon.LaunchAngle = launchAngle;
            GameObject bulletPoint = GameHost.Make("BulletCreationPoint", go.transform);
            bulletPoint.transform.localPosition = new Vector3(0f, 1f, 0f);
            weapon.BulletCreationPoint = bulletPoint;
            weapon.ProjectileLaunchPoint = GameHost.Make("ProjectileLaunchPoint", go.transform).transform;
            weapon.ProjectileLaunchPoint.localPosition = new Vector3(0f, 1f, 0f);
            weapon.CenterTargetPoint = GameHost.Make("CenterTargetPoint", go.transform);
            weapon.LoadedAmmo = BuildProjectile(kind, bulletPoint.transform);

            LinkAsset(weapon, "PrefabList", "PrefabList");
            return go;
        }

        /// <summary>
        /// A projectile as it waits in its weapon: the Projectile disabled and its collider off (the launch handler enables
        /// the one and StartTimers the other), with its sprite, elemental effect root and trail.
        /// </summary>
        private static GameObject BuildProjectile(WeaponKind kind, Transform parent)
        {
            GameObject go = parent == null ? Engine.CreatePrefab(kind.ProjectileName) : GameHost.Make(kind.ProjectileName, parent);
            CircleCollider2D collider = go.AddComponent<CircleCollider2D>();
            collider.radius = 0.5f;
            collider.enabled = false;
            Projectile projectile = (Projectile)go.AddComponent(kind.Projectile);
            projectile.ProjectileType = kind.ProjectileType;
            projectile.enabled = false;
            ProjectileParts(projectile);
            return go;
        }

        /// <summary>What every projectile shows: its sprite, the elemental effect root and its trail (off until launched).</summary>
        internal static void ProjectileParts(Projectile projectile)
        {
            GameHost.Set(projectile, "_mainSprite", GameHost.Make("Sprite", projectile.transform).AddComponent<SpriteRenderer>());
            GameHost.Set(projectile, "_elementalEffectRoot", GameHost.Make("ElementalEffectRoot", projectile.transform));
            TrailRenderer trail = GameHost.Make("Trail", projectile.transform).AddComponent<TrailRenderer>();
            trail.enabled = false;
            projectile.TrailBasic = trail;
        }

        // ------------------------------------------------------------------ parts

        private static Rigidbody2D Body(GameObject go)
        {
            go.layer = LayerMask.NameToLayer("Walls");
            Rigidbody2D body = go.AddComponent<Rigidbody2D>();
            body.isKinematic = true;
            return body;
        }

        /// <summary>The room's collider, on a CastleBrick child (DestroyRoomInBattle frees it as debris; NoClip moves its layer).</summary>
        private static void Brick(Transform room, Vector2 size, Vector2 offset)
        {
            GameObject brick = GameHost.Make("Brick", room);
            brick.layer = LayerMask.NameToLayer("Walls");
            BoxCollider2D collider = brick.AddComponent<BoxCollider2D>();
            collider.size = size;
            collider.offset = offset;
            brick.AddComponent<CastleBrick>();
        }

        private static GameObject Part(string name, Transform parent, Vector2 position)
        {
            GameObject part = GameHost.Make(name, parent);
            part.transform.localPosition = position;
            part.AddComponent<SpriteRenderer>();
            return part;
        }
    }
}
