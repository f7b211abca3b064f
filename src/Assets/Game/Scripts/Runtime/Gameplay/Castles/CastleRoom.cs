/*
 * Drives one room block of the castle grid, keeping its interior and decoration objects, floor and
 * wall pieces, merge button and right-hand physics joint in step with its RoomData.
 * CheckRoomSurroundings is the main refresh. It compares RoomData with what is instantiated and
 * rebuilds what differs, then works out whether the room is on the ground, hanging or resting on a
 * room, and finally sets floors, walls, the pillar and the joint. MergeRooms and UnMergeRooms,
 * triggered from MergeButton, flip the join flags on both rooms and ask Castle to update.
 * SetPhantom and RemovePhantom swap the bricks' collision layer and tint the sprites, passing the
 * change on to a tower top above.
 */
using UnityEngine;
using UnityUtilities;

namespace SiegeCastles
{
    public class CastleRoom : CastleRoomBase
    {
        [SerializeField]
        private GameObject _leftWall;
        [SerializeField]
        private GameObject _rightWall;
        [SerializeField]
        private GameObject _interiorWall;
        [SerializeField]
        private GameObject _exteriorWall;
        [SerializeField]
        private GameObject _pillar;
        [SerializeField]
        private GameObject _groundFloor;
        [SerializeField]
        private GameObject _hangingFloor;
        [SerializeField]
        private GameObject _roomFloor;
        [SerializeField]
        private GameObject _ceilingArc;
        /// <summary>
        /// Horizontal joint to the room on the right. UpdateRoomJoint enables and connects it only
        /// while RoomData.JoinedToRight is set.
        /// </summary>
        public FixedJoint2D Joint;
        [SerializeField]
        private MergeButton _mergeButton;
        [SerializeField]
        private PrefabList _prefablist;
        [Tooltip("Transform and origin point to possible interior to become child")]
        [SerializeField]
        private Transform _interiorAnchor;
        /// <summary>
        /// Interior object spawned under _interiorAnchor, or null when there is none.
        /// CheckRoomSurroundings compares its InteriorType and Tier with RoomData to decide whether
        /// to rebuild it.
        /// </summary>
        public InteriorBase CurrentInteriorBase;
        /// <summary>
        /// Written by UpdateGroundedStatus and read by UpdateRoomParts, so the status must be
        /// computed first.
        /// </summary>
        private GroundedStatus _groundedStatus;
        /// <summary>
        /// Data the current decoration was built from, compared with RoomData to detect a change.
        /// It has to be set whenever _decoration exists.
        /// </summary>
        private DecorationItemData _decorationData;
        private GameObject _decoration;

        public override void Awake()
        {
            base.Awake();
        }

        public override void Start()
        {
            base.Start();

            // Building states hide the exterior wall so the interior shows, and kingdom states
            // show the exterior. Any other state leaves the walls as they are.
            switch (GenericManager<StateManager>.Instance.CurrentState)
            {
                case GameState.BeginKingdom:
                    ShowInterior(false);
                    break;
                case GameState.Kingdom:
                    ShowInterior(false);
                    break;
                case GameState.BeginBuilding:
                    ShowInterior(true);
                    break;
                case GameState.Building:
                    ShowInterior(true);
                    break;
            }
        }

        /// <summary>
        /// Footmen, Pikemen and Archers get a usage of 25 and BlackHole gets 500; other interiors
        /// stay null. Existing data is kept rather than overwritten, and an Empty interior clears
        /// it. Runs at the end of CreateInterior.
        /// </summary>
        private void InitializeInteriorPriorityData()
        {
            if (RoomData.RoomInterior == RoomInterior.Empty)
            {
                RoomData.InteriorUsageData = null;
                return;
            }

            if (RoomData.InteriorUsageData != null)
            {
                return;
            }

            switch (RoomData.RoomInterior)
            {
                case RoomInterior.Footmen:
                    RoomData.InteriorUsageData = new InteriorUsageData { RoomInterior = RoomInterior.Footmen, InteriorUsage = 25 };
                    break;
                case RoomInterior.Pikemen:
                    RoomData.InteriorUsageData = new InteriorUsageData { RoomInterior = RoomInterior.Pikemen, InteriorUsage = 25 };
                    break;
                case RoomInterior.Archers:
                    RoomData.InteriorUsageData = new InteriorUsageData { RoomInterior = RoomInterior.Archers, InteriorUsage = 25 };
                    break;
                case RoomInterior.BlackHole:
                    RoomData.InteriorUsageData = new InteriorUsageData { RoomInterior = RoomInterior.BlackHole, InteriorUsage = 500 };
                    break;
            }
        }

        public override void OnRemove()
        {
            base.OnRemove();
            RemoveInterior();
            RemoveDecoration();
        }

        protected override void Update()
        {
            base.Update();
        }

        /// <summary>
        /// Removal is tried before creation so that a changed interior or decoration gets replaced.
        /// For example, an Archers tier 1 object with RoomData now at tier 2 makes interiorChanged
        /// true, so the old object is destroyed and a tier 2 one is created. The grounded status is
        /// set before UpdateRoomParts reads it.
        /// </summary>
        public override void CheckRoomSurroundings()
        {
            base.CheckRoomSurroundings();
            ToggleRoomMergeIcons(true);
            // Index 0 marks a room joined to its right neighbour and 1 an unjoined one, matching
            // MergeRooms and UnMergeRooms.
            _mergeButton.SetSprite(RoomData.JoinedToRight ? 0 : 1);

            var interiorMissing = CurrentInteriorBase == null && RoomData.RoomInterior != RoomInterior.Empty;
            var interiorObsolete = CurrentInteriorBase != null && RoomData.RoomInterior == RoomInterior.Empty;
            var interiorChanged = CurrentInteriorBase != null && RoomData.RoomInterior != RoomInterior.Empty
                && (RoomData.RoomInterior != CurrentInteriorBase.InteriorType || RoomData.InteriorTier != CurrentInteriorBase.Tier);

            if (interiorObsolete || interiorChanged)
            {
                RemoveInterior();
            }

            if (interiorMissing || interiorChanged)
            {
                CreateInterior();
            }

            var decorationMissing = _decoration == null && RoomData.Decoration != Decoration.Empty;
            var decorationObsolete = _decoration != null && RoomData.Decoration == Decoration.Empty;
            // Reading _decorationData here relies on CreateDecoration having set it whenever
            // _decoration exists.
            var decorationChanged = _decoration != null && RoomData.Decoration != Decoration.Empty
                && (RoomData.Decoration != _decorationData.Decoration || RoomData.DecorationTier != _decorationData.Tier);

            if (decorationObsolete || decorationChanged)
            {
                RemoveDecoration();
            }

            if (decorationMissing || decorationChanged)
            {
                CreateDecoration();
            }

            UpdateGroundedStatus();
            UpdateRoomParts();
        }

        /// <summary>
        /// Y 0 is the ground row. Above it, an Empty cell or a tower top below makes the room
        /// Hanging, and any other block below means it rests on a room. The grid is indexed
        /// directly, so Y and X must lie inside Castle.Y_XRoomGrid.
        /// </summary>
        private void UpdateGroundedStatus()
        {
            if (RoomData.Y == 0)
            {
                _groundedStatus = GroundedStatus.Grounded;
                return;
            }

            var roomBelow = Castle.Y_XRoomGrid[RoomData.Y - 1, RoomData.X];

            if (roomBelow.RoomBlockType == RoomBlockType.Empty || roomBelow.RoomBlockType == RoomBlockType.TowerTop)
            {
                _groundedStatus = GroundedStatus.Hanging;
                return;
            }

            _groundedStatus = GroundedStatus.OnTopOfRoom;
        }

        /// <summary>
        /// The button shows only when all of these hold: the caller passes true, the room is above
        /// the ground row, the game is in a building state, nothing is selected in the inventory or
        /// vessel, and a room block is on the right. For example, with an item picked the button
        /// stays hidden even while building.
        /// </summary>
        public void ToggleRoomMergeIcons(bool active)
        {
            var currentState = GenericManager<StateManager>.Instance.CurrentState;
            var inBuilding = currentState == GameState.Building || currentState == GameState.BeginBuilding;

            if (RoomData.Y == 0 || !inBuilding)
            {
                active = false;
            }

            // The selection checks are skipped if either singleton is missing.
            if (InventoryController.InvController != null && ItemVessel.ItemVesselRef != null)
            {
                var layerSelected = InventoryController.InvController.SelectedLayer != default;
                var itemSelected = InventoryController.InvController.CurrentlySelectedItem != null;
                var vesselInUse = ItemVessel.ItemVesselRef.Function != default;

                if (layerSelected || itemSelected || vesselInUse)
                {
                    active = false;
                }
            }

            var roomRight = Castle.GetRoomData(RoomData.Y, RoomData.X + 1);
            var hasRoomRight = roomRight != null && roomRight.RoomBlockType == RoomBlockType.RoomBlock;

            if (_mergeButton != null)
            {
                _mergeButton.gameObject.SetActive(hasRoomRight && active);
            }
        }

        /// <summary>
        /// Hiding the exterior wall also hides any gate or decoration parented to it.
        /// </summary>
        public override void ShowInterior(bool showInterior)
        {
            _exteriorWall.SetActive(!showInterior);
            Interior?.ShowInterior(showInterior);
        }

        public override void ShowDecoration(bool value)
        {
            if (_decoration != null)
            {
                _decoration.SetActive(value);
            }
        }

        /// <summary>
        /// _roomFloor is switched on when this room sits on a NoClip room and is not NoClip itself,
        /// and switched off in the else branch. A joined side drops its wall, and a right join
        /// shows the pillar. The joint comes last because it depends on the join flags.
        /// </summary>
        private void UpdateRoomParts()
        {
            _groundFloor.SetActive(_groundedStatus == GroundedStatus.Grounded);
            _hangingFloor.SetActive(_groundedStatus == GroundedStatus.Hanging);

            if (_groundedStatus == GroundedStatus.OnTopOfRoom && _roomFloor != null && RoomData.RoomInterior != RoomInterior.NoClip)
            {
                // OnTopOfRoom is only set when the cell below is neither Empty nor a tower top,
                // and the cast relies on that cell holding a CastleRoom.
                var roomBelow = (CastleRoom)Castle.Y_XRoomGrid[RoomData.Y - 1, RoomData.X].Room;

                if (roomBelow.RoomData.RoomInterior == RoomInterior.NoClip)
                {
                    _roomFloor.SetActive(true);
                }
            }
            else if (_roomFloor != null)
            {
                _roomFloor.SetActive(false);
            }

            _leftWall.SetActive(!RoomData.JoinedToLeft);
            _rightWall.SetActive(!RoomData.JoinedToRight);
            _pillar.SetActive(RoomData.JoinedToRight);
            UpdateRoomJoint();
        }

        /// <summary>
        /// When joined right and the neighbour's room object exists, the pillar collider is turned
        /// off and the joint binds to the neighbour's Rigidbody2D. The break limits add both
        /// materials' horizontal values: 300 here plus 200 on the right gives a break force of 500.
        /// When not joined, the joint is disconnected and disabled.
        /// </summary>
        public void UpdateRoomJoint()
        {
            if (RoomData.JoinedToRight)
            {
                var roomRight = Castle.GetRoomData(RoomData.Y, RoomData.X + 1);

                if (roomRight != null && roomRight.Room != null)
                {
                    _pillar.GetComponent<BoxCollider2D>().enabled = false;
                    Joint.enabled = true;
                    Joint.connectedBody = roomRight.Room.gameObject.GetComponent<Rigidbody2D>();

                    var rightItemData = ItemDataStore.Reference.RoomBlockData(roomRight.BlockMaterial);
                    Joint.breakForce = rightItemData.HorizontalJointBreakForce + ItemData.HorizontalJointBreakForce;
                    Joint.breakTorque = rightItemData.HorizontalJointBreakTorque + ItemData.HorizontalJointBreakTorque;
                }
            }
            else
            {
                Joint.connectedBody = null;
                Joint.enabled = false;
            }
        }

        /// <summary>
        /// The prefab is looked up by interior type and tier. If none is found, the miss is logged
        /// and nothing is created or registered. CurrentInteriorBase is set before Initialize(this)
        /// runs on the new interior.
        /// </summary>
        private void CreateInterior()
        {
            var interiorPrefab = _prefablist.GetInteriorPrefab(RoomData.RoomInterior, RoomData.InteriorTier);

            if (interiorPrefab == null)
            {
                Debug.LogError(string.Format("Could not find interior prefab {0} tier {1}", RoomData.RoomInterior, RoomData.InteriorTier));
                return;
            }

            var interiorObject = Instantiate(interiorPrefab, _interiorAnchor.transform);
            var interior = interiorObject.GetComponent<InteriorBase>();
            CurrentInteriorBase = interior;
            interior.Initialize(this);

            var blockMaterial = RoomData.BlockMaterial;

            // A king's room also becomes Castle.ThroneRoom and gets a gate on the exterior wall
            // that matches the block material. Materials not listed in the switch fall back to the
            // generic ThroneroomGate.
            if (interior.InteriorType == RoomInterior.KingsRoom)
            {
                Castle.ThroneRoom = interiorObject.GetComponent<ThroneRoom>();

                GameObject gatePrefab = null;

                switch (blockMaterial)
                {
                    case BlockMaterial.CrystalT1:
                        gatePrefab = _prefablist.GetFromAllPrefabs(AllPrefabs.ThroneroomGateCrystalT1);
                        break;
                    case BlockMaterial.CrystalT2:
                        gatePrefab = _prefablist.GetFromAllPrefabs(AllPrefabs.ThroneroomGateCrystalT2);
                        break;
                    case BlockMaterial.CrystalT3:
                        gatePrefab = _prefablist.GetFromAllPrefabs(AllPrefabs.ThroneroomGateCrystalT3);
                        break;
                    case BlockMaterial.IronT3:
                        gatePrefab = _prefablist.GetFromAllPrefabs(AllPrefabs.ThroneroomGateIronT3);
                        break;
                    case BlockMaterial.StoneT3:
                        gatePrefab = _prefablist.GetFromAllPrefabs(AllPrefabs.ThroneroomGateStoneT3);
                        break;
                    case BlockMaterial.WoodT3:
                        gatePrefab = _prefablist.GetFromAllPrefabs(AllPrefabs.ThroneroomGateWoodT3);
                        break;
                    case BlockMaterial.IronT4:
                        gatePrefab = _prefablist.GetFromAllPrefabs(AllPrefabs.ThroneroomGateIronT4);
                        break;
                    case BlockMaterial.StoneT4:
                        gatePrefab = _prefablist.GetFromAllPrefabs(AllPrefabs.ThroneroomGateStoneT4);
                        break;
                    case BlockMaterial.WoodT4:
                        gatePrefab = _prefablist.GetFromAllPrefabs(AllPrefabs.ThroneroomGateWoodT4);
                        break;
                }

                if (gatePrefab == null)
                {
                    gatePrefab = _prefablist.GetFromAllPrefabs(AllPrefabs.ThroneroomGate);
                }

                Instantiate(gatePrefab, _exteriorWall.transform);
            }
            else if (interior.InteriorType == RoomInterior.StarCaller)
            {
                Castle.StarCallerList.Add(interior.GetComponent<StarCaller>());
            }

            // Each created interior is registered in Castle.Interiors before its usage data is
            // set.
            Castle.Interiors.Add(interior);
            InitializeInteriorPriorityData();
        }

        /// <summary>
        /// A king's room is left in place here. A NoClip interior first has its phantom layer and
        /// tint undone. The interior is unregistered from Castle.Interiors before it is destroyed
        /// and the reference cleared.
        /// </summary>
        private void RemoveInterior()
        {
            if (CurrentInteriorBase == null)
            {
                return;
            }

            if (CurrentInteriorBase.InteriorType == RoomInterior.KingsRoom)
            {
                return;
            }

            if (CurrentInteriorBase.InteriorType == RoomInterior.NoClip)
            {
                RemovePhantom();
            }

            Castle.Interiors.Remove(CurrentInteriorBase);
            Destroy(CurrentInteriorBase.gameObject);
            CurrentInteriorBase = null;
        }

        /// <summary>
        /// When decoration data exists for the type and tier, its prefab is spawned on the exterior
        /// wall, so it is hidden along with that wall. Otherwise the miss is logged and nothing is
        /// spawned.
        /// </summary>
        private void CreateDecoration()
        {
            _decorationData = ItemDataStore.Reference.DecorationData(RoomData.Decoration, RoomData.DecorationTier);

            if (_decorationData != null)
            {
                _decoration = Instantiate(_decorationData.DecorationPrefab, _exteriorWall.transform);
                return;
            }

            Debug.LogError(string.Format("Could not find decoration data {0} tier {1}", RoomData.Decoration, RoomData.DecorationTier));
        }

        private void RemoveDecoration()
        {
            if (_decoration != null)
            {
                _decorationData = null;
                Destroy(_decoration);
            }
        }

        /// <summary>
        /// PhantomApplied turns repeat calls into no-ops. Direct children with a CastleBrick move
        /// to the WallsNoClipProjectiles layer, every SpriteRenderer under each child takes the
        /// given colour, and a tower top directly above gets the same treatment.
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
                if (child.GetComponent<CastleBrick>() && child.gameObject.layer != LayerMask.NameToLayer("WallsNoClipProjectiles"))
                {
                    child.gameObject.layer = LayerMask.NameToLayer("WallsNoClipProjectiles");
                }

                var spriteRenderers = child.GetComponentsInChildren<SpriteRenderer>();
                if (spriteRenderers != null)
                {
                    foreach (var spriteRenderer in spriteRenderers)
                    {
                        spriteRenderer.color = phantomAlpha;
                    }
                }
            }

            var roomAbove = Castle.GetRoomData(RoomData.Y + 1, RoomData.X);
            if (roomAbove != null && roomAbove.RoomBlockType == RoomBlockType.TowerTop)
            {
                roomAbove.Room.GetComponent<TowerTop>().SetPhantom(phantomAlpha);
            }
        }

        /// <summary>
        /// Reverses SetPhantom: bricks go back to the Walls layer, sprite colours are reset, and a
        /// tower top above is restored when its room object exists. RemoveInterior calls this
        /// before destroying a NoClip interior.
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
                if (child.GetComponent<CastleBrick>() && child.gameObject.layer == LayerMask.NameToLayer("WallsNoClipProjectiles"))
                {
                    child.gameObject.layer = LayerMask.NameToLayer("Walls");
                }

                var spriteRenderers = child.GetComponentsInChildren<SpriteRenderer>();
                if (spriteRenderers != null)
                {
                    foreach (var spriteRenderer in spriteRenderers)
                    {
                        spriteRenderer.color = new Color(255f, 255f, 255f, 1f);
                    }
                }
            }

            var roomAbove = Castle.GetRoomData(RoomData.Y + 1, RoomData.X);
            if (roomAbove != null && roomAbove.RoomBlockType == RoomBlockType.TowerTop && roomAbove.Room != null)
            {
                ((TowerTop)roomAbove.Room).RemovePhantom();
            }
        }

        /// <summary>
        /// Only acts when a room block is on the right. It sets the flags on both rooms that
        /// UpdateRoomParts reads to hide the facing walls, then calls Castle.UpdateCastle.
        /// </summary>
        public void MergeRooms()
        {
            var roomRight = Castle.GetRoomData(RoomData.Y, RoomData.X + 1);

            if (roomRight == null)
            {
                return;
            }

            if (roomRight.RoomBlockType == RoomBlockType.RoomBlock)
            {
                var rightCastleRoom = roomRight.Room.GetComponent<CastleRoom>();
                RoomData.JoinedToRight = true;
                rightCastleRoom.RoomData.JoinedToLeft = true;
                _mergeButton.SetSprite(0);
                Castle.UpdateCastle();
            }
        }

        /// <summary>
        /// Mirrors MergeRooms, clearing both flags under the same right-neighbour check.
        /// </summary>
        public void UnMergeRooms()
        {
            var roomRight = Castle.GetRoomData(RoomData.Y, RoomData.X + 1);

            if (roomRight == null || roomRight.RoomBlockType != RoomBlockType.RoomBlock)
            {
                return;
            }

            var rightCastleRoom = roomRight.Room.GetComponent<CastleRoom>();
            RoomData.JoinedToRight = false;
            rightCastleRoom.RoomData.JoinedToLeft = false;
            _mergeButton.SetSprite(1);
            Castle.UpdateCastle();
        }

        /// <summary>
        /// Joins a new room on both sides: to the right through MergeRooms, and to the left by
        /// having a left room block merge into this one.
        /// </summary>
        public void MergeAtInstantiation()
        {
            MergeRooms();

            var roomLeft = Castle.GetRoomData(RoomData.Y, RoomData.X - 1);

            if (roomLeft != null && roomLeft.RoomBlockType == RoomBlockType.RoomBlock)
            {
                roomLeft.Room.GetComponent<CastleRoom>().MergeRooms();
            }
        }
    }
}
