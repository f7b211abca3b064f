/*
 * Keeps a castle's grid of RoomData, indexed [y, x] with row 0 at the bottom, and the room objects
 * built from it. UpdateCastle is the main rebuild path. It validates the grid, destroys rooms
 * whose data is flagged or no longer points at a room, creates rooms for cells that lack one,
 * fixes join flags and refreshes the neighbours and grid cells. Validation drops unsupported
 * cells, forces the bottom-centre king's room and places tower tops. For battle,
 * InitializeCastleForBattle frees the rooms to physics and totals their effects. The weapon list
 * is then cycled, polled for readiness and thinned by nulling entries, while the offence
 * properties decide when the castle counts as beaten. Y_XRoomGrid must be filled, by ClearRoomData
 * or by loaded data, before any grid method runs.
 */
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.IO;
using UnityEngine;
using UnityUtilities;

namespace SiegeCastles
{
    [Serializable]
    public class Castle : MonoBehaviour
    {
        public ThroneRoom ThroneRoom;
        public Effects GlobalEffects;
        public int RemainingWeapons;
        public AvatarType ActiveAvatar;
        public PrefabList PrefabList;
        public CastleID ID;
        public bool AutoCastle;

        public List<CastleGridCell> GridCells = new List<CastleGridCell>();
        public List<CastleRoomBase> Rooms = new List<CastleRoomBase>();
        public List<TowerWeaponBase> Weapons = new List<TowerWeaponBase>();
        public List<InteriorBase> Interiors = new List<InteriorBase>();
        public List<StarCaller> StarCallerList = new List<StarCaller>();

        public List<BaseTrooper> AttackingTrooper = new List<BaseTrooper>();
        public List<Projectile> FlyingCatapultProjectiles = new List<Projectile>();
        public List<Projectile> FlyingTrebuchetProjectiles = new List<Projectile>();
        public List<Projectile> FlyingBallistaProjectiles = new List<Projectile>();
        public List<Projectile> FlyingCannonProjectiles = new List<Projectile>();
        public List<Projectile> FlyingStarCallerProjectiles = new List<Projectile>();

        /// <summary>
        /// World size of one cell; a room for cell (y, x) is placed x*GridSizeX from the grid's
        /// left edge and y*GridSizeY above the castle origin.
        /// </summary>
        public static float GridSizeX = 6f;
        public static float GridSizeY = 5f;

        /// <summary>
        /// Grid size in cells: Y_XRoomGrid is [Height, Width], so 6 rows of 5 columns, and column 2
        /// is the centre used by ForceKingsRoom.
        /// </summary>
        public static int Width = 5;
        public static int Height = 6;

        private string _savingFilePath;
        private string _savingFileDirectory;
        public CastleFileSavingSlots CastleFileSavingSlots;

        /// <summary>
        /// Row-first grid: the first index is y and the second is x, which is the order every
        /// method here passes.
        /// </summary>
        public RoomData[,] Y_XRoomGrid;

        public CastleDirection CastleDirection;

        public float WeaponPower;
        public Vector2 WeaponDirection;
        /// <summary>
        /// Index into Weapons for the selected weapon; it persists between SwitchNextWeapon calls
        /// and starts at 0.
        /// </summary>
        private int _currentWeaponIndex;
        /// <summary>
        /// Cached by UpdatePositionOfClosestRoomToEnemyCastle; it stays at its default until that
        /// method runs.
        /// </summary>
        private Vector3 _positionOfClosestRoomToEnemyCastle;

        public TowerWeaponBase CurrentWeapon;
        public WeaponInputState WeaponInputState;

        /// <summary>
        /// Reads the saved grid data rather than live objects: true as soon as any cell holds a
        /// garrison or an arm of any kind.
        /// </summary>
        public bool DataHasOffence
        {
            get
            {
                for (int y = 0; y < Height; y++)
                {
                    for (int x = 0; x < Width; x++)
                    {
                        if (Y_XRoomGrid[y, x].IsGarrison || Y_XRoomGrid[y, x].ArmStatus != TowerTopArmStatus.None)
                        {
                            return true;
                        }
                    }
                }

                return false;
            }
        }

        /// <summary>
        /// Live battle check: any weapon left, troops in the field or in a stocked garrison, or an
        /// activated black hole or star caller keeps the castle in play.
        /// </summary>
        public bool HasOffence
        {
            get
            {
                return RemainingWeapons > 0 || HasTotalTroopsLeft() || HasActivatedBlackHole() || HasActivatedStarCaller();
            }
        }

        /// <summary>
        /// The castle is beaten either when it has nothing left to attack with or when its throne
        /// room is destroyed.
        /// </summary>
        public bool IsDestroyed
        {
            get 
            {
                return !HasOffence || ThroneRoom.Destroyed;
            }
        }

        /// <summary>
        /// Returns the first weapon matching both type and tier; entries nulled by
        /// RemoveWeaponInBattle are skipped, and null is returned when none match.
        /// </summary>
        public TowerWeaponBase GetWeapon(TowerTopArmStatus towerTopArmStatus, int tier)
        {
            return Weapons.Find(o => o != null && o.WeaponType == towerTopArmStatus && o.Tier == tier);
        }

        private void Awake()
        {
            // The directory is always built, but a file path is chosen only outside battle, from
            // the first blueprint slot.
            _savingFileDirectory = Path.Combine(Application.persistentDataPath, "StreamingFiles", "Castles");

            if (StateManager.Instance.CurrentState != GameState.Battle)
            {
                _savingFilePath = Path.Combine(_savingFileDirectory, CastleFileSavingSlots.CastleBlueprints[0]);
            }
        }

        /// <summary>
        /// Replaces the whole grid with empty cells, each created with its own y and x so later
        /// neighbour lookups can use block.Y and block.X.
        /// </summary>
        public void ClearRoomData()
        {
            Y_XRoomGrid = new RoomData[Height, Width];

            for (int y = 0; y < Height; y++)
            {
                for (int x = 0; x < Width; x++)
                {
                    Y_XRoomGrid[y, x] = new RoomData(y, x, RoomBlockType.Empty);
                }
            }
        }

        public void ShowInterior(bool showInterior)
        {
            foreach (CastleRoomBase room in Rooms)
            {
                room.ShowInterior(showInterior);
            }
        }

        public void ShowDecorations(bool value)
        {
            foreach (CastleRoomBase room in Rooms)
            {
                room.ShowDecoration(value);
            }
        }

        /// <summary>
        /// Unlike the bool overload, decides per room, showing the interior only where the room's
        /// data has one.
        /// </summary>
        public void ShowInterior()
        {
            foreach (CastleRoomBase room in Rooms)
            {
                room.ShowInterior(room.RoomData.RoomInterior != RoomInterior.None);
            }
        }

        /// <summary>
        /// Counts troopers already attacking first, then any garrison with troops left; both kinds
        /// keep the castle's offence alive.
        /// </summary>
        public bool HasTotalTroopsLeft()
        {
            if (AttackingTrooper.Count > 0)
            {
                return true;
            }

            foreach (InteriorBase interior in Interiors)
            {
                if (interior.IsGarrison)
                {
                    if (((Garrison)interior).TroopsLeft > 0)
                    {
                        return true;
                    }
                }
            }

            return false;
        }

        /// <summary>
        /// Like HasTotalTroopsLeft but ignores troopers already in the field, so it only reports
        /// troops still waiting in garrisons.
        /// </summary>
        public bool HasTroopsLeftInGarrisons()
        {
            for (int i = 0; i < Interiors.Count; i++)
            {
                if (Interiors[i].IsGarrison && ((Garrison)Interiors[i]).TroopsLeft > 0)
                {
                    return true;
                }
            }

            return false;
        }

        public bool HasActivatedBlackHole()
        {
            foreach (InteriorBase interiorBase in Interiors)
            {
                if (interiorBase.IsBlackHole && ((BlackHole)interiorBase).IsActivated)
                {
                    return true;
                }
            }

            return false;
        }

        public bool HasActivatedStarCaller()
        {
            foreach (InteriorBase interiorBase in Interiors)
            {
                if (interiorBase.IsStarCaller && ((StarCaller)interiorBase).IsActivated)
                {
                    return true;
                }
            }

            return false;
        }

        public bool HasReadyWeapon()
        {
            return ReturnReadyWeapon() != null;
        }


        /// <summary>
        /// Scans only the first RemainingWeapons entries and returns the first one whose cooldown
        /// has reached its CoolDownTime, or null when none is ready.
        /// </summary>
        public TowerWeaponBase ReturnReadyWeapon()
        {
            for (int i = 0; i < RemainingWeapons; i++)
            {
                if (Weapons[i] != null && Weapons[i].CoolDown >= Weapons[i].CoolDownTime)
                {
                    return Weapons[i];
                }
            }

            return null;
        }

        public Vector3 GetPositionOfClosestRoomToEnemyCastle()
        {
            return _positionOfClosestRoomToEnemyCastle;
        }

        /// <summary>
        /// The side is taken from the throne room's x sign: a throne at x &gt; 0 means the castle
        /// faces left, otherwise right. The room furthest toward the enemy is then picked, and its
        /// y is replaced by the throne's height. Example: throne at x = -20 with rooms at -26 and
        /// -14 gives x = -14.
        /// </summary>
        public void UpdatePositionOfClosestRoomToEnemyCastle()
        {
            CastleDirection castleDirection = CastleDirection.LeftToRight;
            if (ThroneRoom.transform.position.x > 0)
            {
                castleDirection = CastleDirection.RightToLeft;
            }

            Vector3 positionOfClosestRoom = ThroneRoom.transform.position;

            foreach (CastleRoomBase roomBase in Rooms)
            {
                if (castleDirection == CastleDirection.LeftToRight && roomBase.transform.position.x > positionOfClosestRoom.x)
                {
                    positionOfClosestRoom = roomBase.transform.position;
                }
                else if (castleDirection == CastleDirection.RightToLeft && roomBase.transform.position.x < positionOfClosestRoom.x)
                {
                    positionOfClosestRoom = roomBase.transform.position;
                }
            }

            // Only the horizontal reach matters; the height is pinned to the throne room's.
            positionOfClosestRoom.y = ThroneRoom.transform.position.y;

            _positionOfClosestRoomToEnemyCastle = positionOfClosestRoom;
        }

        /// <summary>
        /// Same scan as ReturnReadyWeapon, restricted to ready Ballista weapons.
        /// </summary>
        public TowerWeaponBase ReturnReadyBlockShotWeapon()
        {
            for (int i = 0; i < RemainingWeapons; i++)
            {
                if (Weapons[i] != null && Weapons[i].CoolDown >= Weapons[i].CoolDownTime && Weapons[i].WeaponType == TowerTopArmStatus.Ballista)
                {
                    return Weapons[i];
                }
            }

            return null;
        }

        /// <summary>
        /// Bounds-checked access: any coordinate outside 0..Width-1 or 0..Height-1 returns null,
        /// e.g. (6, 0), because Height is 6. Callers use this to probe neighbours past the edges.
        /// </summary>
        public RoomData GetRoomData(int y, int x)
        {
            if (x < 0 || y < 0 || x > Width - 1 || y > Height - 1)
            {
                return null;
            }
            return Y_XRoomGrid[y, x];
        }

        /// <summary>
        /// The order matters. Unsupported cells are cleared first, then the king's cell is forced
        /// back, then tower tops are placed above the blocks that remain. The room objects are
        /// checked only after all three, against the corrected data.
        /// </summary>
        public void ValidateAndFixCastleData()
        {
            CheckRoomSupport();
            ForceKingsRoom();
            SetTowerTops();
            
            // Walks backwards so RemoveAt does not shift rooms that are still to be checked.
            for (int i = Rooms.Count - 1; i >= 0 ; i--)
            {
                var r = Rooms[i];
                var data = r.RoomData;
                bool outdated = data.Room != null && data.Room.HasCriticalChange;
                bool destroyed = data.Room == null;

                if (outdated || destroyed)
                {
                    // OnRemove runs before the room leaves the list and its GameObject is
                    // destroyed.
                    r.OnRemove();
                    Rooms.RemoveAt(i);
                    Destroy(r.gameObject);
                }
            }
        }

        public void UpdateCastle()
        {
            ValidateAndFixCastleData();

            // Builds an object for every non-empty cell with no room; CreateRoom itself skips
            // empty cells.
            for (int y = 0; y < Height; y++)
            {
                for (int x = 0; x < Width; x++)
                {
                    RoomData room = GetRoomData(y, x);
                    if (room == null)
                    {
                        continue;
                    }

                    if (room.Room == null)
                    {
                        CreateRoom(y, x);
                    }
                }
            }

            // Join flags can only be cleared here, never set. The bottom row is never joined.
            // Higher rows keep a flag only while the neighbour on that side is a RoomBlock, and at
            // the grid edge the missing neighbour leaves the flag as it was.
            for (int y = 0; y < Height; y++)
            {
                for (int x = 0; x < Width; x++)
                {
                    RoomData roomData = GetRoomData(y, x);

                    if (y == 0)
                    {
                        roomData.JoinedToRight = false;
                        roomData.JoinedToLeft = false;
                    }
                    else
                    {
                        RoomData rightRoomData = GetRoomData(y, x + 1);
                        RoomData leftRoomData = GetRoomData(y, x - 1);

                        if (rightRoomData != null)
                        {
                            roomData.JoinedToRight &= rightRoomData.RoomBlockType == RoomBlockType.RoomBlock;
                        }

                        if (leftRoomData != null)
                        {
                            roomData.JoinedToLeft &= leftRoomData.RoomBlockType == RoomBlockType.RoomBlock;
                        }
                    }
                }
            }

            // Drops weapon and interior settings from cells that no longer have a weapon or
            // interior, so stale settings do not outlive their item.
            for (int y = 0; y < Height; y++)
            {
                for (int x = 0; x < Width; x++)
                {
                    RoomData room = GetRoomData(y, x);

                    if (room.ArmStatus == TowerTopArmStatus.None)
                    {
                        room.WeaponPriorityData = null;
                    }

                    if (room.RoomInterior == RoomInterior.None)
                    {
                        room.InteriorUsageData = null;
                    }
                }
            }

            // Runs after all rooms exist, so each room sees its final neighbours.
            CheckRoomSurroundings();

            UpdateGridStatus();

            if (CastleBuildManager.Instance)
            {
                CastleBuildManager.Instance.OnCastleChanged();
            }
        }

        public void CheckRoomSurroundings()
        {
            foreach (CastleRoomBase roomBase in Rooms)
            {
                roomBase.CheckRoomSurroundings();
            }
        }

        /// <summary>
        /// Kept as fields and cleared at the start of each CheckRoomSupport call.
        /// </summary>
        List<RoomData> _supportCheckBoundary = new List<RoomData>();
        HashSet<RoomData> _supportCheckVisited = new HashSet<RoomData>();

        /// <summary>
        /// Flood fill from the bottom row. Every bottom cell is seeded whatever its type, but only
        /// RoomBlocks spread: sideways to RoomBlocks and upward to any non-empty cell. Any cell the
        /// fill never reaches is cleared. Example: a block at (2,4) over two empty cells survives
        /// if (2,3) is a supported block, while a lone block at (3,0) is cleared.
        /// </summary>
        private void CheckRoomSupport()
        {
            _supportCheckBoundary.Clear();
            _supportCheckVisited.Clear();

            for (int i = 0; i < Width; i++)
            {
                var row = GetRoomData(0, i);
                if (row != null)
                {
                    _supportCheckBoundary.Add(row);
                }
            }

            while (_supportCheckBoundary.Count > 0)
            {
                // Iterates backwards over the current boundary. Cells added during the pass go to
                // the end, above i, so RemoveAt(i) does not disturb them and they are handled in
                // the next while pass.
                for (int i = _supportCheckBoundary.Count - 1; i >= 0; i--)
                {
                    var block = _supportCheckBoundary[i];
                    // A cell can be queued twice before it is processed; the HashSet makes the
                    // second visit harmless.
                    _supportCheckVisited.Add(block);
                    var block_left = GetRoomData(block.Y, block.X - 1);
                    var block_up = GetRoomData(block.Y + 1, block.X);
                    var block_right = GetRoomData(block.Y, block.X + 1);

                    if (block.RoomBlockType == RoomBlockType.RoomBlock)
                    {
                        if (block_left != null && block_left.RoomBlockType == RoomBlockType.RoomBlock && !_supportCheckVisited.Contains(block_left))
                        {
                            _supportCheckBoundary.Add(block_left);
                        }
                        if (block_right != null && block_right.RoomBlockType == RoomBlockType.RoomBlock && !_supportCheckVisited.Contains(block_right))
                        {
                            _supportCheckBoundary.Add(block_right);
                        }
                        if (block_up != null && block_up.RoomBlockType != RoomBlockType.Empty && !_supportCheckVisited.Contains(block_up))
                        {
                            _supportCheckBoundary.Add(block_up);
                        }
                    }

                    _supportCheckBoundary.RemoveAt(i);
                }
            }

            for (int y = 0; y < Height; y++)
            {
                for (int x = 0; x < Width; x++)
                {
                    var brick = GetRoomData(y, x);
                    if (brick != null && !_supportCheckVisited.Contains(brick))
                    {
                        Y_XRoomGrid[y, x].Clear();
                    }
                }
            }
        }

        /// <summary>
        /// Every non-RoomBlock cell directly above a RoomBlock becomes a tower top of the block's
        /// material. The bottom row never becomes one, and top-row blocks get none because row
        /// Height is out of bounds.
        /// </summary>
        private void SetTowerTops()
        {
            for (int y = 0; y < Height; y++)
            {
                for (int x = 0; x < Width; x++)
                {
                    RoomData block = GetRoomData(y, x);
                    if (block != null && block.RoomBlockType == RoomBlockType.RoomBlock)
                    {
                        RoomData up = GetRoomData(y + 1, x);
                        if (up != null && up.RoomBlockType != RoomBlockType.RoomBlock)
                        {
                            // A cell that is already a tower top of the same material is left
                            // untouched, so its weapon survives; otherwise the cell is cleared
                            // with ClearRetainWeapon before being retyped.
                            if (up.RoomBlockType != RoomBlockType.TowerTop || up.BlockMaterial != block.BlockMaterial)
                            {
                                up.ClearRetainWeapon();
                                up.RoomBlockType = RoomBlockType.TowerTop;
                                up.BlockMaterial = block.BlockMaterial;
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// The bottom-centre cell (0, 2) always ends up holding the king's room. If it is empty it
        /// becomes a RoomBlock of the first available material, falling back to enum value 0 when
        /// that material is None.
        /// </summary>
        private void ForceKingsRoom()
        {
            RoomData roomData = GetRoomData(0, 2);

            if (roomData.RoomBlockType == RoomBlockType.Empty)
            {
                roomData.RoomBlockType = RoomBlockType.RoomBlock;
                BlockMaterial firstAvailableMaterial = InventoryManager.Instance.GetFirstAvailableBlockMaterial();
                roomData.BlockMaterial = firstAvailableMaterial != BlockMaterial.None? firstAvailableMaterial : 0;
            }
            roomData.RoomInterior = RoomInterior.KingsRoom;
        }

        /// <summary>
        /// Instantiates the prefab for the cell's material and type, unparented, then lets a
        /// mergeable CastleRoom merge with its neighbours.
        /// </summary>
        private void CreateRoom(int y, int x)
        {
            var roomData = GetRoomData(y, x);
            if (roomData.RoomBlockType == RoomBlockType.Empty)
            {
                return;
            }

            var prefab = ItemDataStore.Reference.RoomBlockData(roomData.BlockMaterial).GetRoomPrefab(roomData.RoomBlockType);
            // Width / 2 is integer division, giving 2, so with GridSizeX 6 column 0 sits at
            // origin.x - 12, column 4 at +12, and row 3 sits 15 above origin.y.
            Vector2 castlePosition = new Vector2(transform.position.x - (Width / 2 * GridSizeX) + (x * GridSizeX), transform.position.y + y * GridSizeY);

            var room = Instantiate(prefab, castlePosition, Quaternion.identity).GetComponent<CastleRoomBase>();

            room.Castle = this;
            room.Initialize(roomData);

            var mergeableRoom = room.GetComponent<CastleRoom>();
            if (mergeableRoom)
            {
                mergeableRoom.MergeAtInstantiation();
            }

            Rooms.Add(room);
        }

        /// <summary>
        /// Does nothing while the build manager is overriding the grid display.
        /// </summary>
        public void UpdateGridStatus()
        {
            if (CastleBuildManager.Instance != null && CastleBuildManager.Instance.IsOverride)
            {
                return;
            }

            foreach (CastleGridCell cell in GridCells)
            {
                cell.UpdateGridStatus();
            }
        }

        public void ToggleRoomMergeIcons(bool active)
        {
            foreach (CastleRoomBase roomBase in Rooms)
            {
                // RoomBlock rooms are cast to CastleRoom, so every RoomBlock room is expected to
                // be one.
                if(roomBase.RoomData.RoomBlockType == RoomBlockType.RoomBlock)
                {
                    ((CastleRoom)roomBase).ToggleRoomMergeIcons(active);
                }
            }
        }

        /// <summary>
        /// Called to arm the castle: the count equals the list length, including any entries
        /// already nulled.
        /// </summary>
        public void SetRemainingWeapons()
        {
            RemainingWeapons = Weapons.Count;
        }

        /// <summary>
        /// Reads the grid directly, so (y, x) must be in range. Unlike CreateRoom, the room is
        /// parented under the castle and does not merge; null or empty cells are skipped.
        /// </summary>
        public void CreateRoomFromLoadedData(int y, int x)
        {
            RoomData roomData = Y_XRoomGrid[y, x];
            if (roomData == null || roomData.RoomBlockType == RoomBlockType.Empty)
            {
                return;
            }

            var prefab = ItemDataStore.Reference.RoomBlockData(roomData.BlockMaterial).GetRoomPrefab(roomData.RoomBlockType);
            Vector3 roomPosition = new Vector2(transform.position.x - (Width / 2 * GridSizeX) + (x * GridSizeX), transform.position.y + y * GridSizeY);
            var room = Instantiate(prefab, roomPosition, Quaternion.identity, transform).GetComponent<CastleRoomBase>();

            room.Castle = this;
            room.Initialize(roomData);
            Rooms.Add(room);
        }

        /// <summary>
        /// Unparents every room and makes its body non-kinematic so each falls and collides on its
        /// own, then totals effects and caches the enemy-facing position.
        /// </summary>
        public void InitializeCastleForBattle()
        {
            foreach (CastleRoomBase toBattleRoom in Rooms)
            {
                toBattleRoom.transform.parent = null;
                toBattleRoom.RB2D.isKinematic = false;
            }

            CountRoomEffects();
            UpdatePositionOfClosestRoomToEnemyCastle();
        }

        /// <summary>
        /// Global effects are reset and summed from RoomBlock materials only, while every room,
        /// tower tops included, gets its own material's local effects. The interior pass runs
        /// afterwards so each interior sees the finished totals; weapons with no type are skipped.
        /// </summary>
        public void CountRoomEffects()
        {
            GlobalEffects.NullifyEffects();

            foreach (CastleRoomBase roomBase in Rooms)
            {
                if (roomBase.RoomData.RoomBlockType == RoomBlockType.RoomBlock)
                {
                    GlobalEffects.AddEffects(ItemDataStore.Reference.RoomBlockData(
                        roomBase.RoomData.BlockMaterial).GlobalEffects);
                }

                roomBase.LocalEffects.NullifyEffects();
                roomBase.LocalEffects.AddEffects(ItemDataStore.Reference.RoomBlockData(
                    roomBase.RoomData.BlockMaterial).LocalEffects);
            }

            foreach (CastleRoomBase roomBase in Rooms)
            {
                if (roomBase.RoomData.RoomBlockType == RoomBlockType.RoomBlock && roomBase.RoomData.RoomInterior != RoomInterior.None)
                {
                    ((CastleRoom)roomBase).CurrentInteriorBase.CheckEffects();
                }
            }

            foreach (TowerWeaponBase weapon in Weapons)
            {
                if(weapon == null || weapon.WeaponType == TowerTopArmStatus.None)
                {
                    continue;
                }
                weapon.CheckEffects();
            }
        }
        
        /// <summary>
        /// Selects the weapon at the current index, 0 unless SwitchNextWeapon has moved it; nothing
        /// happens if that slot is null.
        /// </summary>
        public void SetDefaultCurrentWeapon()
        {
            if (Weapons.Count > 0 && Weapons[_currentWeaponIndex] != null)
            {
                Weapons[_currentWeaponIndex].Selected = true;
                CurrentWeapon = Weapons[_currentWeaponIndex];
            }
        }

        /// <summary>
        /// Nulls the slot instead of removing it, so the list length and every other weapon's index
        /// stay the same.
        /// </summary>
        public void RemoveWeaponInBattle(TowerWeaponBase weapon)
        {
            for (int i = 0; i < Weapons.Count; i++)
            {
                if (Weapons[i] == weapon)
                {
                    Weapons[i] = null;
                    break;
                }
            }
        }

        /// <summary>
        /// Steps forward with wrap-around, skipping null slots, for at most Weapons.Count steps.
        /// Example: [A, null, C] at index 0 steps to 1 and then to 2, and C is selected. If the
        /// search wraps all the way round, as with [A, null, null], it returns and leaves the
        /// selection unchanged, with the index back where it started.
        /// </summary>
        public void SwitchNextWeapon()
        {
            if (Weapons.Count == 0)
            {
                return;
            }

            int loopSafePrevention = 0;

            do
            {
                _currentWeaponIndex = (_currentWeaponIndex + 1) % Weapons.Count;
                loopSafePrevention++;
            }
            while (Weapons[_currentWeaponIndex] == null && loopSafePrevention < Weapons.Count);

            if (loopSafePrevention >= Weapons.Count)
            {
                return;
            }

            foreach (TowerWeaponBase weapon in Weapons)
            {
                if (weapon != null)
                {
                    weapon.Selected = false;
                    CurrentWeapon = null;
                    
                }
            }
            Weapons[_currentWeaponIndex].Selected = true;
            CurrentWeapon = Weapons[_currentWeaponIndex];
        }

        /// <summary>
        /// Resets power and input only during an active battle and only from the Launch state.
        /// </summary>
        public void Launched()
        {
            if (BattleManagerBase.Instance.BattleState == BattleState.OnBattle && WeaponInputState == WeaponInputState.Launch)
            {
                WeaponInputState = WeaponInputState.Idle;
                WeaponPower = 0f;
            }
        }

        public int GetPowerScore()
        {
            int totalScore = 0;

            for (int y = 0; y < Height; y++)
            {
                for (int x = 0; x < Width; x++)
                {
                    totalScore += GetPowerScore(y, x);
                }
            }

            return totalScore;
        }

        /// <summary>
        /// Scores one cell. A RoomBlock scores its material cost plus its interior cost, with the
        /// king's room free. A tower top with a weapon scores the weapon's cost for its tier and
        /// upgrades, and any other cell scores 0.
        /// </summary>
        public int GetPowerScore( int y, int x)
        {
            int score = 0;

            RoomData roomData = GetRoomData(y, x);

            if (roomData.RoomBlockType == RoomBlockType.RoomBlock)
            {
                RoomBlockItemData itemData = ItemDataStore.Reference.RoomBlockData(roomData.BlockMaterial);
                score += itemData.PowerScoreCost;

                if (roomData.RoomInterior != RoomInterior.None && roomData.RoomInterior != RoomInterior.KingsRoom)
                {
                    InteriorItemData interiorData = ItemDataStore.Reference.InteriorData(roomData.RoomInterior, roomData.InteriorTier);
                    score += interiorData.PowerScoreCost;
                }
            }
            else if (roomData.RoomBlockType == RoomBlockType.TowerTop && roomData.ArmStatus != TowerTopArmStatus.None)
            {
                WeaponItemData itemData = ItemDataStore.Reference.WeaponData(roomData.ArmStatus, roomData.WeaponTier);
                score += itemData.GetPowerScore(roomData.Upgrades);
            }

            return score;
        }

        /// <summary>
        /// Scores only the part of the cell matching the given item type, returning 0 when the cell
        /// lacks that kind of item.
        /// </summary>
        public int GetPowerScore(InventoryItemType itemType, int y, int x)
        {
            RoomData roomData = GetRoomData(y, x);

            switch (itemType)
            {
                case InventoryItemType.RoomBlockItem:
                    {
                        if (roomData.RoomBlockType == RoomBlockType.RoomBlock)
                        {
                            return ItemDataStore.Reference.RoomBlockData(roomData.BlockMaterial).PowerScoreCost;
                        }
                        break;
                    }
                case InventoryItemType.InteriorItem:
                    {
                        if (roomData.RoomBlockType == RoomBlockType.RoomBlock && roomData.RoomInterior != RoomInterior.None && roomData.RoomInterior != RoomInterior.KingsRoom)
                        {
                            return ItemDataStore.Reference.InteriorData(roomData.RoomInterior, roomData.InteriorTier).PowerScoreCost;
                        }
                        break;
                    }
                case InventoryItemType.WeaponItem:
                    {
                        if (roomData.RoomBlockType == RoomBlockType.TowerTop && roomData.ArmStatus != TowerTopArmStatus.None)
                        {
                            return ItemDataStore.Reference.WeaponData(roomData.ArmStatus, roomData.WeaponTier).GetPowerScore(roomData.Upgrades);
                        }
                        break;
                    }
            }

            return 0;
        }

        /// <summary>
        /// Removes every room object backwards, calling OnRemove before Destroy; the grid data is
        /// left untouched.
        /// </summary>
        public void DestroyRooms()
        {
            for (int i = Rooms.Count - 1; i >= 0; i--)
            {
                var r = Rooms[i];
                r.OnRemove();
                Rooms.RemoveAt(i);
                Destroy(r.gameObject);
            }
        }
    }
}
