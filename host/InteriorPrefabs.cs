using UnityEngine;
using UnityEngine.Rendering;
using UnityEngine.StandIn;

namespace SiegeCastles.Host
{
    /// <summary>
    /// The interiors' prefabs that PrefabList names by tier besides the garrisons: the arcane shield (ArcaneBubble with its
    /// bubble), the black hole (BlackHole, its threat detector, and the BlackHoleEffect it opens), no-clip (NoClip), the star
    /// caller (StarCaller and the AsteroidBattle meteors it calls), and the three element rooms (ElementInterior); and the
    /// project's layer matrix for them: the bubble's collider meets only projectiles on "ProjectileCollideBubble" (a projectile
    /// takes that layer once it has left its own side's bubble), and a no-clip room's walls ("WallsNoClipProjectiles") let
    /// those projectiles through while they still stand on the ground and on the rooms below.
    /// </summary>
    public static class InteriorPrefabs
    {
        private const int Tiers = 3;
        private const float BubbleRadius = 10f;         // the shield's reach is ShieldSize × this
        private const float ThreatRadius = 10f;         // a body this close to the black hole's room opens it

        public static void Register()
        {
            int bubble = LayerMask.NameToLayer("BubbleCollider");
            int projectiles = LayerMask.NameToLayer("ProjectileCollideBubble");
            for (int layer = 0; layer < 32; layer++)
            {
                Physics2D.IgnoreLayerCollision(bubble, layer, layer != projectiles);
            }
            Physics2D.IgnoreLayerCollision(LayerMask.NameToLayer("WallsNoClipProjectiles"), projectiles);

            GameObject effect = BuildBlackHoleEffect();
            GameObject asteroid = BuildAsteroid();
            GameHost.AddPrefab(effect);
            GameHost.AddPrefab(asteroid);
            GameHost.AddPrefab(BuildBlackHole("BlackHole_T1", effect));
            GameHost.AddPrefab(BuildStarCaller("StarCaller_T1", asteroid));
            GameObject noClip = Engine.CreatePrefab("NoClip");
            noClip.AddComponent<NoClip>();
            GameHost.AddPrefab(noClip);
            for (int tier = 1; tier <= Tiers; tier++)
            {
                GameHost.AddPrefab(BuildArcaneShield($"ArcaneShield_T{tier}"));
                foreach (string element in new[] { "ArcaneElement", "FireElement", "ElectricElement" })
                {
                    GameHost.AddPrefab(BuildElement($"{element}_T{tier}"));
                }
            }
        }

        /// <summary>What every active interior shows in battle: its cooldown bar and the battle frame bar (the player's side only).</summary>
        internal static void Frame(ActiveInteriorBase interior)
        {
            Animator cooldown = GameHost.Make("CooldownBar", interior.transform).AddComponent<Animator>();
            cooldown.AddState("SC_UIBI_FrameBar_Main_Idle_01", 1f);
            cooldown.AddState("SC_UI_Powerbar_Main_Cooldown_01", 1f);
            GameHost.Set(interior, "_cooldownAnimator", cooldown);
            GameObject frame = GameHost.Make("SC_BattleInterior_FrameBar", interior.transform);
            frame.SetActive(false);
            GameHost.Set(interior, "_sC_BattleInterior_FrameBar", frame);
        }

        /// <summary>
        /// The arcane shield: its animator (state by "state"), and the bubble (unparented when the room is made): its sprite and
        /// mesh, the solid collider on "BubbleCollider" tagged "SpecialArcaneShield", and the trigger tagged "ArcaneBubbleTrigger"
        /// that tells a projectile it was launched inside; both off until the shield is up.
        /// </summary>
        private static GameObject BuildArcaneShield(string name)
        {
            GameObject go = Engine.CreatePrefab(name);
            ArcaneBubble shield = go.AddComponent<ArcaneBubble>();
            shield.Animator = go.AddComponent<Animator>();
            shield.Animator.AddState("SC_Core_CRI_ArcaneShield_Cooldown_01", 1f);
            Frame(shield);
            GameObject bubble = GameHost.Make("Bubble", go.transform);
            bubble.AddComponent<ArcaneBubbleShield>().ArcaneBubble = shield;
            GameHost.Set(shield, "_bubble", bubble.transform);
            GameHost.Set(shield, "_sRend", bubble.AddComponent<SpriteRenderer>());
            GameHost.Set(shield, "_mRenderer", bubble.AddComponent<MeshRenderer>());
            GameHost.Set(shield, "_growthCurve", AnimationCurve.Linear(0f, 0f, 1f, 1f));
            GameHost.Set(shield, "_cC2D", Circle("BubbleCollider", bubble.transform, "BubbleCollider", "SpecialArcaneShield", BubbleRadius, false));
            GameHost.Set(shield, "_cC2DTrigger", Circle("BubbleTrigger", bubble.transform, "Ignore Raycast", "ArcaneBubbleTrigger", BubbleRadius, true));
            return go;
        }

        /// <summary>The black hole: the effect it opens, and the threat detector, a trigger around the room.</summary>
        private static GameObject BuildBlackHole(string name, GameObject effect)
        {
            GameObject go = Engine.CreatePrefab(name);
            BlackHole blackHole = go.AddComponent<BlackHole>();
            blackHole.BlackHoleEffectPrefab = effect;
            Frame(blackHole);
            CircleCollider2D detector = Circle("ThreatDetector", go.transform, "Ignore Raycast", null, ThreatRadius, true);
            detector.enabled = true;
            GameHost.Set(detector.gameObject.AddComponent<BlackHoleThreatDetector>(), "blackhole", blackHole);
            return go;
        }

        /// <summary>The black hole in the sky: its sprite and the inner and outer rings, triggers that catch the bodies it pulls.</summary>
        private static GameObject BuildBlackHoleEffect()
        {
            GameObject go = Engine.CreatePrefab("BlackHoleEffect");
            BlackHoleEffect effect = go.AddComponent<BlackHoleEffect>();
            GameHost.Set(effect, "_sRend", go.AddComponent<SpriteRenderer>());
            GameHost.Set(effect, "_growthCurve", AnimationCurve.Linear(0f, 0f, 1f, 1f));
            foreach (BlackHoleRingType ring in new[] { BlackHoleRingType.InnerRing, BlackHoleRingType.OuterRing })
            {
                CircleCollider2D trigger = Circle(ring == BlackHoleRingType.InnerRing ? "InnerTrigger" : "OuterTrigger", go.transform, "Ignore Raycast", null, 1f, true);
                BlackHoleCatcher catcher = trigger.gameObject.AddComponent<BlackHoleCatcher>();
                GameHost.Set(catcher, "_blackHole", effect);
                GameHost.Set(catcher, "_ringType", ring);
                GameHost.Set(effect, ring == BlackHoleRingType.InnerRing ? "_innerTrigger" : "_outerTrigger", trigger);
            }
            return go;
        }

        private static GameObject BuildStarCaller(string name, GameObject asteroid)
        {
            GameObject go = Engine.CreatePrefab(name);
            StarCaller starCaller = go.AddComponent<StarCaller>();
            GameHost.Set(starCaller, "_starCallerProjectile", asteroid);
            Frame(starCaller);
            return go;
        }

        /// <summary>
        /// A star caller's meteor: the projectile's body and collider (off while it rises), its sprite, trail and sorting group,
        /// the flames, and the troop killer (the projectiles' infantry hitter, off until it falls). It carries the catapult's
        /// ammo data, which gives it its gravity as it rises.
        /// </summary>
        private static GameObject BuildAsteroid()
        {
            GameObject go = Engine.CreatePrefab("AsteroidBattle");
            Rigidbody2D body = go.AddComponent<Rigidbody2D>();
            go.AddComponent<CircleCollider2D>().enabled = false;
            AsteroidBattle asteroid = go.AddComponent<AsteroidBattle>();
            asteroid.ProjectileType = ProjectileType.BoulderLike;
            asteroid.RB2D = body;
            RoomPrefabs.ProjectileParts(asteroid);
            GameHost.Set(asteroid, "sortingGroup", go.AddComponent<SortingGroup>());
            GameHost.Set(asteroid, "FlameParticleRoot", GameHost.Make("Flames", go.transform));
            CircleCollider2D troopKiller = Circle("TroopKiller", go.transform, "Default", null, 1f, true);
            troopKiller.gameObject.AddComponent<ProjectileInfantryHitter>()._projectile = asteroid;
            GameHost.Set(asteroid, "troopKiller", troopKiller);
            GameHost.AfterLoad(() => asteroid.WeaponItemData = GameHost.Assets.Get<WeaponItemData>("Weapon_Catapult_T1"));
            return go;
        }

        /// <summary>An element room: the arrow pointing at the weapon above, which the building mode shows.</summary>
        private static GameObject BuildElement(string name)
        {
            GameObject go = Engine.CreatePrefab(name);
            GameObject arrow = GameHost.Make("ElementEffectArrow", go.transform);
            arrow.transform.localPosition = new Vector3(0f, Castle.GridSizeY / 2f - 1f, 0f);
            ElementInterior element = go.AddComponent<ElementInterior>();
            GameHost.Set(element, "_elementEffectArrow", arrow.AddComponent<SpriteRenderer>());
            return go;
        }

        private static CircleCollider2D Circle(string name, Transform parent, string layer, string tag, float radius, bool trigger)
        {
            GameObject go = GameHost.Make(name, parent);
            go.layer = LayerMask.NameToLayer(layer);
            if (tag != null)
            {
                go.tag = tag;
            }
            CircleCollider2D collider = go.AddComponent<CircleCollider2D>();
            collider.radius = radius;
            collider.isTrigger = trigger;
            collider.enabled = false;
            return collider;
        }
    }
}
