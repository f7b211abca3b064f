/*
 * Drives a tower-top room. It shows one of sixteen preplaced weapon objects, chosen from the room
 * data's ArmStatus and WeaponTier (four kinds, tiers 1 to 4), and keeps Castle.Weapons in step
 * with what is shown. CheckRoomSurroundings calls UpdateRoomAppearance, which selects the weapon,
 * passes the upgrades to the archetypes, and then shows or hides the side pieces, cone and roof
 * according to neighbouring grid cells. When the room is destroyed in battle, its weapon is hidden
 * and the castle's remaining weapon count drops. SetPhantom and RemovePhantom switch child bricks
 * between collision layers and tint child sprites, guarded by the inherited PhantomApplied flag.
 */
using System.Collections.Generic;
using UnityEngine;

namespace SiegeCastles
{
    /// <summary>
    /// Controls top of tower logic where weapons are added
    /// </summary>
    public class TowerTop : CastleRoomBase
    {
        [Header("Tower Top")]
        [SerializeField]
        private GameObject _towerTop;

        [SerializeField]
        private GameObject _towerTopCone;

        [SerializeField]
        private GameObject _towerTopRoof;

        [SerializeField]
        private GameObject _towerTopLeftSide;

        [SerializeField]
        private GameObject _towerTopRightSide;

        /// <summary>
        /// Tier 1 weapons. The code expects each weapon object to carry a TowerWeaponBase
        /// component, which it fetches with GetComponent.
        /// </summary>
        public GameObject Catapult;
        public GameObject Ballista;
        public GameObject Trebuchet;
        public GameObject Cannon;

        public GameObject BallistaT2;
        public GameObject CatapultT2;
        public GameObject CannonT2;
        public GameObject TrebuchetT2;

        public GameObject BallistaT3;
        public GameObject CatapultT3;
        public GameObject CannonT3;
        public GameObject TrebuchetT3;

        public GameObject BallistaT4;
        public GameObject CatapultT4;
        public GameObject CannonT4;
        public GameObject TrebuchetT4;

        /// <summary>
        /// The weapon object currently shown, or null when the room is unarmed or after LoseWeapon.
        /// </summary>
        public TowerWeaponBase CurrentWeapon;

        [Space]
        [SerializeField]
        private Archetypes _archetypes;

        /// <summary>
        /// Looks up the cell at row Y - 1 in the same column on each read.
        /// </summary>
        public RoomData RoomBelow
        {
            get => Castle.GetRoomData(RoomData.Y - 1, RoomData.X);
        }

        public override void Awake()
        {
            base.Awake();
        }

        public override void Start()
        {
            base.Start();
        }

        /// <summary>
        /// Maps a weapon kind and a tier from 1 to 4 to its object; for example, Cannon with tier 3
        /// gives CannonT3. Any other combination returns null and logs a warning unless the kind is
        /// NotArmed, so an armed room with tier 0 logs a warning and gets no weapon.
        /// </summary>
        private GameObject GetWeaponReference(TowerTopArmStatus weaponType, int tier)
        {
            switch(weaponType)
            {
                case TowerTopArmStatus.Catapult:
                    switch(tier)
                    {
                        case 1: return Catapult;
                        case 2: return CatapultT2;
                        case 3: return CatapultT3;
                        case 4: return CatapultT4;
                    }
                    break;
                case TowerTopArmStatus.Ballista:
                    switch (tier)
                    {
                        case 1: return Ballista;
                        case 2: return BallistaT2;
                        case 3: return BallistaT3;
                        case 4: return BallistaT4;
                    }
                    break;
                case TowerTopArmStatus.Cannon:
                    switch (tier)
                    {
                        case 1: return Cannon;
                        case 2: return CannonT2;
                        case 3: return CannonT3;
                        case 4: return CannonT4;
                    }
                    break;
                case TowerTopArmStatus.Trebutchet:
                    switch (tier)
                    {
                        case 1: return Trebuchet;
                        case 2: return TrebuchetT2;
                        case 3: return TrebuchetT3;
                        case 4: return TrebuchetT4;
                    }
                    break;
            }

            if (weaponType != TowerTopArmStatus.NotArmed)
            {
                Debug.LogWarning("TowerTop.GetWeaponReference called with a misconfigured weapon-tier combo: " + weaponType + ", tier " + tier);
            }
            return null;
        }

        /// <summary>
        /// Unregisters the current weapon's component from Castle.Weapons; the weapon object's
        /// active state is left unchanged.
        /// </summary>
        public override void OnRemove()
        {
            base.OnRemove();
            GameObject weaponRef = GetWeaponReference(RoomData.ArmStatus, RoomData.WeaponTier);

            if (weaponRef != null)
            {
                Castle.Weapons.Remove(weaponRef.GetComponent<TowerWeaponBase>());
            }
        }

        /// <summary>
        /// Runs the base destruction first, then drops the weapon through LoseWeapon.
        /// </summary>
        protected override void DestroyRoomInBattle()
        {
            base.DestroyRoomInBattle();
            LoseWeapon();
        }

        /// <summary>
        /// Decrements RemainingWeapons only while a weapon is current and then clears
        /// CurrentWeapon, so a second call does not count the weapon twice. The weapon is hidden
        /// but stays in Castle.Weapons, and the archetypes get null upgrades.
        /// </summary>
        public void LoseWeapon()
        {
            if (CurrentWeapon != null)
            {
                Castle.RemainingWeapons--;
                CurrentWeapon.gameObject.SetActive(false);
                CurrentWeapon = null;
            }

            if (_archetypes != null)
            {
                _archetypes.SetValues(null);
            }
        }

        public override void CheckRoomSurroundings()
        {
            base.CheckRoomSurroundings();

            UpdateRoomAppearance();
        }

        /// <summary>
        /// Looks up the item data for the current kind and tier, and drops the priorities when none
        /// exists. Otherwise it builds an array only when none exists yet, with one entry per
        /// available target set to Normal rather than the class default Ignore. An existing array
        /// is kept unchanged.
        /// </summary>
        public void InitializeWeaponPriorityData()
        {
            WeaponItemData weaponData = ItemDataStore.Reference.WeaponData(RoomData.ArmStatus, RoomData.WeaponTier);
            if (weaponData == null)
            {
                RoomData.WeaponPriorityData = null;
                return;
            }

            if (weaponData.AvailableTargets.Length > 0 && RoomData.WeaponPriorityData == null)
            {
                RoomData.WeaponPriorityData = new WeaponPriorityData[weaponData.AvailableTargets.Length];
                for(int i = 0; i < weaponData.AvailableTargets.Length; ++i)
                {
                    RoomData.WeaponPriorityData[i] = new WeaponPriorityData
                    {
                        WeaponTarget = weaponData.AvailableTargets[i],
                        WeaponTargetPriority = WeaponTargetPriority.Normal,
                    };
                }
            }
        }

        /// <summary>
        /// Each side piece shows only where IsThereRoomAtPosition finds no room next to this one,
        /// so a tower top between two rooms has both sides hidden.
        /// </summary>
        public void UpdateRoomAppearance()
        {
            UpdateActiveWeapon();

            if (_archetypes != null)
            {
                _archetypes.SetValues(RoomData.Upgrades);
            }

            bool isRight = IsThereRoomAtPosition(RoomData.Y, RoomData.X + 1);
            bool isLeft = IsThereRoomAtPosition(RoomData.Y, RoomData.X - 1);

            _towerTopRightSide.SetActive(!isRight);
            _towerTopLeftSide.SetActive(!isLeft);

            CheckBuildCone();
            CheckBuildRoof();
        }

        /// <summary>
        /// Shows the weapon object for the current kind and tier; when there is none, hides all
        /// sixteen weapons and removes each one from Castle.Weapons.
        /// </summary>
        private void UpdateActiveWeapon()
        {
            if (GetWeaponReference(RoomData.ArmStatus, RoomData.WeaponTier) != null)
            {
                TowerWeaponBase newWeapon = GetWeaponReference(RoomData.ArmStatus, RoomData.WeaponTier).GetComponent<TowerWeaponBase>();

                // When the kind or tier changes, the old weapon is hidden and unregistered before
                // the new one is shown.
                if (CurrentWeapon != null && CurrentWeapon != newWeapon)
                {
                    CurrentWeapon.gameObject.SetActive(false);
                    Castle.Weapons.Remove(CurrentWeapon);
                    CurrentWeapon = null;
                }

                // Activation marks registration: a weapon that is already active is not added to
                // Castle.Weapons again on repeated appearance updates, and its priority data is
                // set up only when it is first shown.
                if (!newWeapon.gameObject.activeSelf)
                {
                    newWeapon.gameObject.SetActive(true);
                    Castle.Weapons.Add(newWeapon);
                    CurrentWeapon = newWeapon;
                    InitializeWeaponPriorityData();
                }

                // Mirrors the weapon on X for right-to-left castles; any other direction leaves
                // its scale unchanged.
                if (Castle.CastleDirection == CastleDirection.LeftToRight)
                {
                    newWeapon.transform.localScale = new Vector3(1, 1, 1);
                }
                else if (Castle.CastleDirection == CastleDirection.RightToLeft)
                {
                    newWeapon.transform.localScale = new Vector3(-1, 1, 1);
                }

                newWeapon.UpdateElemental(false);
            }
            else
            {
                CurrentWeapon = null;

                this.Catapult.SetActive(false);
                this.Ballista.SetActive(false);
                this.Trebuchet.SetActive(false);
                this.Cannon.SetActive(false);

                this.BallistaT2.SetActive(false);
                this.CatapultT2.SetActive(false);
                this.CannonT2.SetActive(false);
                this.TrebuchetT2.SetActive(false);

                this.BallistaT3.SetActive(false);
                this.CatapultT3.SetActive(false);
                this.CannonT3.SetActive(false);
                this.TrebuchetT3.SetActive(false);

                this.BallistaT4.SetActive(false);
                this.CatapultT4.SetActive(false);
                this.CannonT4.SetActive(false);
                this.TrebuchetT4.SetActive(false);

                Castle.Weapons.Remove(Catapult.GetComponent<TowerWeaponBase>());
                Castle.Weapons.Remove(Ballista.GetComponent<TowerWeaponBase>());
                Castle.Weapons.Remove(Trebuchet.GetComponent<TowerWeaponBase>());
                Castle.Weapons.Remove(Cannon.GetComponent<TowerWeaponBase>());

                Castle.Weapons.Remove(CatapultT2.GetComponent<TowerWeaponBase>());
                Castle.Weapons.Remove(BallistaT2.GetComponent<TowerWeaponBase>());
                Castle.Weapons.Remove(TrebuchetT2.GetComponent<TowerWeaponBase>());
                Castle.Weapons.Remove(CannonT2.GetComponent<TowerWeaponBase>());

                Castle.Weapons.Remove(CatapultT3.GetComponent<TowerWeaponBase>());
                Castle.Weapons.Remove(BallistaT3.GetComponent<TowerWeaponBase>());
                Castle.Weapons.Remove(TrebuchetT3.GetComponent<TowerWeaponBase>());
                Castle.Weapons.Remove(CannonT3.GetComponent<TowerWeaponBase>());

                Castle.Weapons.Remove(CatapultT4.GetComponent<TowerWeaponBase>());
                Castle.Weapons.Remove(BallistaT4.GetComponent<TowerWeaponBase>());
                Castle.Weapons.Remove(TrebuchetT4.GetComponent<TowerWeaponBase>());
                Castle.Weapons.Remove(CannonT4.GetComponent<TowerWeaponBase>());
            }
        }

        /// <summary>
        /// Shows the cone only on an unarmed tower top whose cells at Y + 1, X - 1 and X + 1 are
        /// each absent or Empty.
        /// </summary>
        private void CheckBuildCone()
        {
            var bottomRoom = Castle.GetRoomData(RoomData.Y + 1, RoomData.X);
            var leftRoom = Castle.GetRoomData(RoomData.Y, RoomData.X - 1);
            var rightRoom = Castle.GetRoomData(RoomData.Y, RoomData.X + 1);

            bool buildCone = bottomRoom == null || bottomRoom.RoomBlockType == RoomBlockType.Empty;
            buildCone &= RoomData.ArmStatus == TowerTopArmStatus.NotArmed;
            buildCone &= leftRoom == null || leftRoom.RoomBlockType == RoomBlockType.Empty;
            buildCone &= rightRoom == null || rightRoom.RoomBlockType == RoomBlockType.Empty;

            _towerTopCone.SetActive(buildCone);
        }

        /// <summary>
        /// Scans the row outward from this column in both directions. Each scan stops at the first
        /// cell that CheckRoofBuildable rejects, and its flag ends true only if that cell was a
        /// Wall. The roof appears when both scans end on walls. Example: a Wall at X - 2, unarmed
        /// tower tops at X - 1 and X with non-wall cells at Y + 1, and a Wall at X + 1 give a roof;
        /// an Empty cell between them, an armed top or reaching the edge of the row leaves the roof
        /// hidden.
        /// </summary>
        private void CheckBuildRoof()
        {
            bool bFoundLeftSide = false;
            bool bFoundRightSide = false;

            // The left scan starts at this room's own column, so an armed tower top stops it at
            // once and never gets a roof.
            for (int i = RoomData.X; i >= 0; --i)
            {
                if (!CheckRoofBuildable(RoomData.Y, i, out bFoundLeftSide))
                    break;
            }

            for (int i = RoomData.X + 1; i < SiegeCastles.Castle.Width; ++i)
            {
                if (!CheckRoofBuildable(RoomData.Y, i, out bFoundRightSide))
                    break;
            }

            bool bBuildRoof = bFoundLeftSide && bFoundRightSide;

            _towerTopRoof.SetActive(bBuildRoof);
        }

        /// <summary>
        /// Applies once until RemovePhantom runs. It visits only direct children: bricks move to
        /// the layer named WallsNoClipProjectiles, and every child sprite takes the given color.
        /// </summary>
        public void SetPhantom(Color phantomAlpha)
        {
            if (PhantomApplied)
            {
                return;
            }

            PhantomApplied = true;

            foreach (Transform child in transform)
            {
                if (child.GetComponent<CastleBrick>())
                {
                    child.gameObject.layer = LayerMask.NameToLayer("WallsNoClipProjectiles");
                }

                SpriteRenderer spriteRenderer = child.GetComponent<SpriteRenderer>();
                if (spriteRenderer != null)
                {
                    spriteRenderer.color = phantomAlpha;
                }
            }
        }

        /// <summary>
        /// Reverses SetPhantom by putting bricks back on the Walls layer and giving each direct
        /// child sprite a fixed color rather than the one it had before.
        /// </summary>
        public void RemovePhantom()
        {
            if (!PhantomApplied)
            {
                return;
            }

            PhantomApplied = false;
            foreach (Transform child in transform)
            {
                if (child.GetComponent<CastleBrick>())
                {
                    child.gameObject.layer = LayerMask.NameToLayer("Walls");
                }

                SpriteRenderer spriteRenderer = child.GetComponent<SpriteRenderer>();
                if (spriteRenderer != null)
                {
                    spriteRenderer.color = new Color(255, 255, 255, 1);
                }
            }
        }

        /// <summary>
        /// Decides whether the roof scan continues past column x. A Wall ends the scan with
        /// foundSide true. An Empty cell, an armed cell, or a cell at row Y + 1 that is absent or a
        /// Wall ends it with foundSide false. Any other cell lets the scan continue.
        /// </summary>
        private bool CheckRoofBuildable(int y, int x, out bool foundSide)
        {
            foundSide = false;

            RoomData roomData = Castle.GetRoomData(y, x);
            if (roomData.RoomBlockType == RoomBlockType.Wall)
            {
                foundSide = true;
                return false;
            }

            if (roomData.RoomBlockType == RoomBlockType.Empty)
            {
                return false;
            }

            if (roomData.ArmStatus != TowerTopArmStatus.NotArmed)
            {
                return false;
            }

            // Uses this tower top's own Y, which equals y because CheckBuildRoof always passes
            // RoomData.Y.
            var bottomRoom = Castle.GetRoomData(RoomData.Y + 1, x);
            if (bottomRoom == null || bottomRoom.RoomBlockType == RoomBlockType.Wall)
            {
                return false;
            }
            return true;
        }
    }
}
