/*
 * Represents one cell of the castle building grid: it reads and edits the RoomData that Castle
 * holds at (_Ypos, _Xpos), decides whether the currently carried or selected inventory item may be
 * placed there, and shows that verdict as a sprite. UpdateGridStatus first resets Status to Empty.
 * It then checks item stock and power score, and lets a per-layer rule raise the status to
 * Buildable or Blocked before UpdateVisualAppearance redraws. OnActivate, run when the player acts
 * on the cell, either strips one layer in demolish mode or places the selected item through
 * BuildRoom, ChangeWeapon, ChangeInterior or ChangeDecoration. Those methods write RoomData, ask
 * Castle to update and reselect the matching inventory slot. The static SelectedCell is shared by
 * all cells, so switching one indicator on switches the previous one off.
 */
using System;
using UnityEngine;
using UnityUtilities;

namespace SiegeCastles
{
    public class CastleGridCell : MonoBehaviour
    {
        /// <summary>
        /// Indexed by the integer value of Status, so it needs an entry for each GridStatus value a
        /// cell can take.
        /// </summary>
        [SerializeField]
        private Sprite[] _statusSprite;
        /// <summary>
        /// Supplies CastleRoomOIL, the sorting order of room sprites; a cell is drawn one step
        /// below or one step above it.
        /// </summary>
        [SerializeField]
        private OrdersInLayer _ordersInLayer;

        public SpriteRenderer SRend { get; private set; }
        public GridStatus Status;
        /// <summary>
        /// Column and row of this cell; GetRoomData passes them to Castle as (row, column).
        /// </summary>
        public int _Xpos;
        public int _Ypos;

        public Castle Castle;
        /// <summary>
        /// Only affects Buildable cells: when false, they stay hidden and their animator stays off.
        /// </summary>
        public bool CellsVisible;

        [SerializeField]
        private Animator _animator;
        [SerializeField]
        private GameObject _indicator;

        public float AlphaForSelected = 0.5f;

        /// <summary>
        /// Shared by all cells: the cell whose indicator was last switched on, or null.
        /// </summary>
        public static CastleGridCell SelectedCell { get; private set; }

        private Collider2D _collider;

        /// <summary>
        /// _collider is cached in Awake, so this must not be called before the cell has awoken.
        /// </summary>
        public void SetCollider(bool value)
        {
            _collider.enabled = value;
        }

        /// <summary>
        /// The previously selected cell's indicator is switched off first. Passing false also sets
        /// SelectedCell to null even when a different cell held it; that cell's indicator has
        /// already been turned off by the first step.
        /// </summary>
        public void SetIndicator(bool value)
        {
            if (SelectedCell != null)
            {
                SelectedCell._indicator.SetActive(false);
            }

            SelectedCell = value ? this : null;
            _indicator.SetActive(value);
        }
        public static void HideIndicator()
        {
            if (SelectedCell != null)
            {
                SelectedCell._indicator.SetActive(false);
            }
            SelectedCell = null;
        }
        /// <summary>
        /// Caches the components later used by SetCollider and UpdateVisualAppearance; both must be
        /// on the same GameObject.
        /// </summary>
        private void Awake()
        {
            SRend = GetComponent<SpriteRenderer>();
            _collider = GetComponent<Collider2D>();
        }

        /// <summary>
        /// Computes the first status once every object has awoken; if
        /// InventoryController.InvController is still null, UpdateGridStatus leaves Status
        /// unchanged.
        /// </summary>
        private void Start()
        {
            UpdateGridStatus();
        }

        /// <summary>
        /// Starts drag behavior when an item to the cell and the planned conditions are met.
        /// </summary>
        /// <param name="status">The status of the required grid cell.</param>
        private void TransmitDataToItemVessel(GridStatus status)
        {
            RoomData roomData = GetRoomData();

            bool roomIsNotKingsRoom = roomData.RoomBlockType == RoomBlockType.RoomBlock && roomData.RoomInterior != RoomInterior.KingsRoom;
            bool roomHasWeapons = roomData.RoomBlockType == RoomBlockType.TowerTop &&
                                  roomData.ArmStatus != TowerTopArmStatus.NotArmed;

            // When ActivateFirstTutorial equals 1, the method returns before touching the item
            // vessel, so nothing can be picked up from the castle in that state.
            bool firstTutorialCompleted = GenericManager<PlayerManager>.Instance.PlayerData.ActivateFirstTutorial == 1;

            if (firstTutorialCompleted)
                return;

            // Only removable content can be picked up: a room block other than the king's room, or
            // an armed tower top. The vessel switches to DragFromCastle. The cell's content is
            // preselected unless a drag is already running. Castle then refreshes the grid, and
            // UpdateGridStatus treats a DragFromCastle carry as both affordable and in stock.
            if (roomIsNotKingsRoom || roomHasWeapons)
            {
                ItemVessel.ItemVesselRef.Function = UserFunction.DragFromCastle;
                if (ItemVessel.ItemVesselRef.CurrentlyDraggedItemController == null) 
                    SelectPriorityInventoryLayer(false);
                Castle.UpdateGridStatus();
            }
        }

        /// <summary>
        /// Selects the inventory item that stands for what this cell holds; block types other than
        /// RoomBlock and TowerTop select nothing.
        /// </summary>
        public void SelectPriorityInventoryLayer(bool onlySelectable)
        {
            var selectedRoomData = GetRoomData();

            switch (selectedRoomData.RoomBlockType)
            {
                case RoomBlockType.RoomBlock:
                    SelectPriorityRoomBlock(onlySelectable);
                    break;
                case RoomBlockType.TowerTop:
                    SelectPriorityTowerTop();
                    break;
                default:
                    break;
            }
        }

        /// <summary>
        /// Chooses which layer of a room block to preselect, each as an item of count 1 that points
        /// back to this cell. With ShowInteriors on, the order is interior, then decoration, then
        /// the bare block. With it off, decoration comes before interior. Setting onlySelectable
        /// skips decorations, so a room with only a decoration falls through to the block item.
        /// </summary>
        private void SelectPriorityRoomBlock(bool onlySelectable)
        {
            var roomData = GetRoomData();

            // Runs first so that if no branch below selects anything (a bare block during a drag
            // with ShowInteriors on), no earlier selection is left behind.
            InventoryController.InvController.UnSelectInventory();
            if (InventoryController.InvController.ShowInteriors)
            {
                if (RoomHasInterior())
                {
                    InventoryController.InvController.SelectedItems[(int)InventoryItemType.InteriorItem] = new InteriorInventoryItem(1, roomData.InteriorTier, roomData.RoomInterior, this);
                    InventoryController.InvController.SelectInventory(InventoryItemType.InteriorItem);
                }
                else if (RoomHasDecoration() && !onlySelectable)
                {
                    InventoryController.InvController.SelectedItems[(int)InventoryItemType.DecorationItem] = new DecorationInventoryItem(1, roomData.DecorationTier, roomData.Decoration, this);
                    InventoryController.InvController.SelectInventory(InventoryItemType.DecorationItem);
                }
                else
                {
                    if (ItemVessel.ItemVesselRef.CurrentlyDraggedItemController == null)
                    {
                        // Room block items always carry tier 0; only the material tells them
                        // apart.
                        InventoryController.InvController.SelectedItems[(int)InventoryItemType.RoomBlockItem] = new RoomBlockInventoryItem(1, 0, roomData.BlockMaterial, this);
                        InventoryController.InvController.SelectInventory(InventoryItemType.RoomBlockItem);
                    }
                }
            }
            else
            {
                if (RoomHasDecoration() && !onlySelectable)
                {
                    InventoryController.InvController.SelectedItems[(int)InventoryItemType.DecorationItem] = new DecorationInventoryItem(1, roomData.DecorationTier, roomData.Decoration, this);
                    InventoryController.InvController.SelectInventory(InventoryItemType.DecorationItem);
                }
                else if (RoomHasInterior())
                {
                    InventoryController.InvController.SelectedItems[(int)InventoryItemType.InteriorItem] = new InteriorInventoryItem(1, roomData.InteriorTier, roomData.RoomInterior, this);
                    InventoryController.InvController.SelectInventory(InventoryItemType.InteriorItem);
                }
                else
                {
                    InventoryController.InvController.SelectedItems[(int)InventoryItemType.RoomBlockItem] = new RoomBlockInventoryItem(1, 0, roomData.BlockMaterial, this);
                    InventoryController.InvController.SelectInventory(InventoryItemType.RoomBlockItem);
                }
            }
        }

        /// <summary>
        /// Builds the weapon item from ArmStatus without checking that the top is armed; within
        /// this class it is reached only through TransmitDataToItemVessel, which requires an armed
        /// top.
        /// </summary>
        private void SelectPriorityTowerTop()
        {
            var roomData = GetRoomData();

            InventoryController.InvController.SelectedItems[(int)InventoryItemType.WeaponItem] = new WeaponInventoryItem(1, roomData.WeaponTier, roomData.ArmStatus, roomData.Upgrades, roomData.Name, this);
            InventoryController.InvController.SelectInventory(InventoryItemType.WeaponItem);
        }

        /// <summary>
        /// Ignored for Blocked cells, during a merge, and outside the Building state.
        /// </summary>
        public void OnActivate()
        {
            if (Status == GridStatus.Blocked)
            {
                return;
            }

            if (GenericManager<StateManager>.Instance.MergeState)
            {
                return;
            }
            if (GenericManager<StateManager>.Instance.CurrentState != GameState.Building)
            {
                return;
            }

            var roomData = GetRoomData();
            InventoryController invController = InventoryController.InvController;
            // Each activation strips one layer, outermost first: decoration, then interior, then
            // weapon, then the room itself. A king's room never changes here. RoomHasInterior is
            // true for it, but ChangeInterior returns without edits when the current interior is
            // KingsRoom.
            if (invController.DemolishModeActive)
            {
                if (RoomHasDecoration())
                {
                    ChangeDecoration(Decoration.Empty, 0);
                }
                else if (RoomHasInterior())
                {
                    ChangeInterior(RoomInterior.Empty, 0);
                }
                else if (RoomHasWeapon())
                {
                    ChangeWeapon(TowerTopArmStatus.NotArmed, 0, true, null, null);
                }
                else
                {
                    RemoveRoom();
                }
            }
            else
            {
                // An occupied cell is offered for pick-up first; this can change the inventory
                // selection that the placement checks below read.
                if (roomData.RoomBlockType != RoomBlockType.Empty)
                {
                    TransmitDataToItemVessel(GridStatus.Built);
                }

                // Placement needs the Status from the last UpdateGridStatus to be Buildable, a
                // selected item that is in stock, and a selected layer that matches the item's
                // type.
                if (Status == GridStatus.Buildable && invController.CurrentlySelectedItem != null && invController.CurrentlySelectedItem.ThereIsEnoughItems())
                {
                    if (invController.SelectedLayer == InventoryItemType.RoomBlockItem && invController.CurrentlySelectedItem.ItemData.ItemType == InventoryItemType.RoomBlockItem)
                    {
                        RoomBlockInventoryItem newRoomBlock = ((RoomBlockInventoryItem)invController.CurrentlySelectedItem.ItemData);
                        // Placing the same block item over an identical room block returns here,
                        // before the final unselect check, so the selection stays.
                        if (roomData.Room != null && roomData.Room.ItemData == newRoomBlock.GetItemData() && roomData.RoomBlockType == RoomBlockType.RoomBlock)
                        {
                            return;
                        }

                        // Unlike the other layers, a room block placement does not put the item on
                        // ItemVessel.
                        newRoomBlock.GridCell = this;
                        BuildRoom(newRoomBlock.Material);
                    }
                    else if (invController.SelectedLayer == InventoryItemType.WeaponItem && invController.CurrentlySelectedItem.ItemData.ItemType == InventoryItemType.WeaponItem)
                    {
                        WeaponInventoryItem inventoryItem = (WeaponInventoryItem)invController.CurrentlySelectedItem.ItemData;
                        inventoryItem.GridCell = this;
                        // Storing the item on the vessel keeps the end check below from clearing
                        // the selection.
                        ItemVessel.ItemVesselRef.Item = inventoryItem;

                        ChangeWeapon(inventoryItem.WeaponType, inventoryItem.Tier, true, inventoryItem.Upgrades, inventoryItem.Name);
                    }
                    else if (invController.SelectedLayer == InventoryItemType.InteriorItem && invController.CurrentlySelectedItem.ItemData.ItemType == InventoryItemType.InteriorItem)
                    {
                        InteriorInventoryItem inventoryItem = (InteriorInventoryItem)invController.CurrentlySelectedItem.ItemData;
                        inventoryItem.GridCell = this;
                        ItemVessel.ItemVesselRef.Item = inventoryItem;

                        ChangeInterior(inventoryItem.Interior, inventoryItem.Tier);
                    }
                    else if (invController.SelectedLayer == InventoryItemType.DecorationItem && invController.CurrentlySelectedItem.ItemData.ItemType == InventoryItemType.DecorationItem)
                    {
                        DecorationInventoryItem inventoryItem = (DecorationInventoryItem)invController.CurrentlySelectedItem.ItemData;
                        inventoryItem.GridCell = this;
                        ItemVessel.ItemVesselRef.Item = inventoryItem;

                        ChangeDecoration(inventoryItem.Decoration, inventoryItem.Tier);
                    }
                }
                else if (Status == GridStatus.Empty && InventoryController.InvController.SelectedLayer != InventoryItemType.SettingsItem)
                {
                    // Activating an Empty cell, one the selected item cannot go on, clears every
                    // selection, except while the settings layer is selected.
                    InventoryController.InvController.UnSelectAllItems();
                }
            }

            // Runs after both branches: if the vessel holds no item at this point, all selections
            // are cleared.
            if (ItemVessel.ItemVesselRef.Item == null)
            {
                InventoryController.InvController.UnSelectAllItems();
            }
        }
        /// <summary>
        /// Castle takes coordinates as row first, then column.
        /// </summary>
        public RoomData GetRoomData()
        {
            return Castle.GetRoomData(_Ypos, _Xpos);
        }
        /// <summary>
        /// These checks require the matching block type first. An Empty or TowerTop slot never
        /// reports an interior or decoration, and only a TowerTop can report a weapon. A king's
        /// room counts as having an interior.
        /// </summary>
        public bool RoomHasInterior()
        {
            RoomData roomData = GetRoomData();

            return roomData.RoomBlockType == RoomBlockType.RoomBlock && roomData.RoomInterior != RoomInterior.Empty;
        }
        public bool RoomIsKingsRoom()
        {
            RoomData roomData = GetRoomData();

            return roomData.RoomBlockType == RoomBlockType.RoomBlock && roomData.RoomInterior == RoomInterior.KingsRoom;
        }
        public bool RoomHasWeapon()
        {
            RoomData roomData = GetRoomData();

            return roomData.RoomBlockType == RoomBlockType.TowerTop && roomData.ArmStatus != TowerTopArmStatus.NotArmed;
        }
        public bool RoomHasDecoration()
        {
            RoomData roomData = GetRoomData();

            return roomData.RoomBlockType == RoomBlockType.RoomBlock && roomData.Decoration != Decoration.Empty;
        }

        /// <summary>
        /// Non-Buildable cells sort one step under room sprites and are hidden, so only placement
        /// targets can ever be seen. Buildable cells sort above rooms and show only while
        /// CellsVisible is set. The tint is reset to white at AlphaForSelected on each call.
        /// </summary>
        public void UpdateVisualAppearance()
        {
            SRend.color = new Color(1, 1, 1, AlphaForSelected);
            SRend.sprite = _statusSprite[(int)Status];

            if (Status != GridStatus.Buildable)
            {
                SRend.sortingOrder = _ordersInLayer.CastleRoomOIL - 1;
                SRend.enabled = false;
                _animator.SetBool("On", false);
            }
            else
            {
                SRend.sortingOrder = _ordersInLayer.CastleRoomOIL + 1;
                SRend.enabled = CellsVisible;
                _animator.SetBool("On", CellsVisible);
            }
        }

        /// <summary>
        /// Only assigns the field; UpdateVisualAppearance must run for the change to be seen.
        /// </summary>
        public void ChangeGridStatus(GridStatus status)
        {
            Status = status;
        }
        /// <summary>
        /// Starts from Empty, so any failed check below leaves the cell Empty instead of keeping a
        /// stale Buildable status.
        /// </summary>
        public void UpdateGridStatus()
        {
            if (InventoryController.InvController == null)
            {
                return;
            }

            InventoryItemType selectedLayer = InventoryController.InvController.SelectedLayer;
            var roomData = GetRoomData();

            ChangeGridStatus(GridStatus.Empty);

            InventoryItem selectedItem = null;
            bool isSufficient = false;
            bool thereAreEnoughItems = false;

            // A carried item on the vessel takes precedence over the inventory selection. During a
            // drag, stock comes from the drag controller. A DragFromCastle carry moves an existing
            // piece, so it counts as affordable and in stock. A vessel item with neither condition
            // leaves both flags false.
            if (ItemVessel.ItemVesselRef.Item != null)
            {
                selectedItem = ItemVessel.ItemVesselRef.Item;

                if (ItemVessel.ItemVesselRef.CurrentlyDraggedItemController != null)
                {
                    thereAreEnoughItems = ItemVessel.ItemVesselRef.CurrentlyDraggedItemController.ThereIsEnoughItems();
                }
                else if (ItemVessel.ItemVesselRef.Function == UserFunction.DragFromCastle)
                {
                    isSufficient = true;
                    thereAreEnoughItems = true;
                }
            }
            else if (InventoryController.InvController != null && InventoryController.InvController.CurrentlySelectedItem != null)
            {
                selectedItem = InventoryController.InvController.CurrentlySelectedItem.ItemData;
                thereAreEnoughItems = InventoryController.InvController.CurrentlySelectedItem.ThereIsEnoughItems();
            }

            int itemPowerScore = 0;
            if (selectedItem != null)
            {
                // A weapon's cost depends on its upgrades; every other item uses its flat
                // PowerScoreCost.
                if (selectedItem.ItemType == InventoryItemType.WeaponItem)
                {
                    var item = (WeaponItemData)selectedItem.GetItemData();
                    itemPowerScore = item.GetPowerScore(((WeaponInventoryItem)selectedItem).Upgrades);
                }
                else
                {
                    itemPowerScore = selectedItem.GetItemData().PowerScoreCost;
                }
            }

            // During a drag, the cost is checked as a replacement of what this cell already holds
            // on the selected layer. A block dropped onto a tower top is measured against the
            // weapon layer instead. A failing check also clears ItemVessel.Item, so cells updated
            // after this one see no carried item.
            if (ItemVessel.ItemVesselRef.CurrentlyDraggedItemController != null)
            {
                try
                {
                    int currentPowerScore = Castle.GetPowerScore(selectedLayer, roomData.Y, roomData.X);
                    if (selectedLayer == InventoryItemType.RoomBlockItem && roomData.RoomBlockType == RoomBlockType.TowerTop)
                    {
                        currentPowerScore = Castle.GetPowerScore(InventoryItemType.WeaponItem, roomData.Y, roomData.X);
                    }
                    isSufficient = selectedItem != null && GenericManager<CastleBuildManager>.Instance.SufficientReplacementPowerScore(itemPowerScore, currentPowerScore);
                    if (!isSufficient || !thereAreEnoughItems)
                    {
                        ItemVessel.ItemVesselRef.Item = null;
                    }
                }
                catch (Exception e)
                {
                    Debug.LogError("Unable to get room data due to an error " + e.Message);
                }
            }

            // The cell passes if either the replacement check or the plain power score check
            // succeeds.
            isSufficient = isSufficient || (selectedItem != null && GenericManager<CastleBuildManager>.Instance.SufficientPowerScore(itemPowerScore));
            // The layer rule can raise the status only when no merge is under way, the cost is
            // covered and stock exists; SettingsItem and any other layer keep Empty.
            if (!GenericManager<StateManager>.Instance.MergeState && isSufficient && thereAreEnoughItems)
            {
                switch (selectedLayer)
                {
                    case InventoryItemType.RoomBlockItem:
                        UpdateGridStatusRoomBlockLayer();
                        break;
                    case InventoryItemType.InteriorItem:
                        UpdateGridStatusInteriorLayer();
                        break;
                    case InventoryItemType.WeaponItem:
                        UpdateGridStatusWeaponLayer();
                        break;
                    case InventoryItemType.DecorationItem:
                        UpdateGridStatusDecorationLayer();
                        break;
                }
            }
            // Always redraws, even when the status stayed Empty.
            UpdateVisualAppearance();
        }
        /// <summary>
        /// Room blocks can never go in the top row, which becomes Blocked. An existing room block
        /// can be rebuilt. An empty slot needs support: the bottom row, or a room block to the
        /// left, right or below. Each flag ORs in the one before it, so the last flag holds the
        /// result. Example: x=3, y=2 with a block only at (3,1): left and right are false,
        /// bottomRoomBuilt is true, so the cell becomes Buildable. Tower tops and rooms above give
        /// no support.
        /// </summary>
        private void UpdateGridStatusRoomBlockLayer()
        {
            if (_Ypos == Castle.Height - 1)
            {
                ChangeGridStatus(GridStatus.Blocked);
            }
            else
            {
                RoomData myRoomData = GetRoomData();
                if (myRoomData != null && myRoomData.RoomBlockType == RoomBlockType.RoomBlock)
                {
                    ChangeGridStatus(GridStatus.Buildable);
                }
                else
                {
                    bool bottomRow = _Ypos == 0;
                    RoomData roomDataLeft = Castle.GetRoomData(_Ypos, _Xpos - 1);
                    bool leftRoomBuilt = bottomRow || (roomDataLeft != null && roomDataLeft.RoomBlockType == RoomBlockType.RoomBlock);
                    RoomData roomDataRight = Castle.GetRoomData(_Ypos, _Xpos + 1);
                    bool rightRoomBuilt = leftRoomBuilt || (roomDataRight != null && roomDataRight.RoomBlockType == RoomBlockType.RoomBlock);
                    RoomData roomDataBottom = Castle.GetRoomData(_Ypos - 1, _Xpos);
                    bool bottomRoomBuilt = rightRoomBuilt || (roomDataBottom != null && roomDataBottom.RoomBlockType == RoomBlockType.RoomBlock);

                    if (bottomRoomBuilt)
                    {
                        ChangeGridStatus(GridStatus.Buildable);
                    }
                }
            }
        }
        /// <summary>
        /// Weapons can go only on tower tops, armed or not.
        /// </summary>
        private void UpdateGridStatusWeaponLayer()
        {
            RoomData myRoomData = GetRoomData();
            if (myRoomData != null && myRoomData.RoomBlockType == RoomBlockType.TowerTop)
            {
                ChangeGridStatus(GridStatus.Buildable);
            }
        }
        /// <summary>
        /// Interiors and decorations both need a room block that is not the king's room.
        /// </summary>
        private void UpdateGridStatusInteriorLayer()
        {
            RoomData myRoomData = GetRoomData();
            if (myRoomData != null && myRoomData.RoomBlockType == RoomBlockType.RoomBlock && myRoomData.RoomInterior != RoomInterior.KingsRoom)
            {
                ChangeGridStatus(GridStatus.Buildable);
            }
        }
        private void UpdateGridStatusDecorationLayer()
        {
            RoomData myRoomData = GetRoomData();
            if (myRoomData != null && myRoomData.RoomBlockType == RoomBlockType.RoomBlock && myRoomData.RoomInterior != RoomInterior.KingsRoom)
            {
                ChangeGridStatus(GridStatus.Buildable);
            }
        }

        /// <summary>
        /// Builds a room with the BlockMaterial in RoomBlockMaterial.
        /// </summary>
        /// <param name="material">Current RoomBlockMaterial</param>
        public void BuildRoom(BlockMaterial material)
        {
            RoomData roomData = GetRoomData();

            // The reset runs before the writes below, so the new material, block type and null
            // Upgrades are what remain.
            roomData.ClearRetainInteriorAndDecoration();

            roomData.BlockMaterial = material;
            roomData.RoomBlockType = RoomBlockType.RoomBlock;
            roomData.Upgrades = null;

            // Called unconditionally here, unlike in RemoveRoom and the Change methods.
            Castle.UpdateCastle();
        }
        /// <summary>
        /// Removes the RoomData, with a check for a King's Room.
        /// </summary>
        public void RemoveRoom(bool updateCastle = true)
        {
            RoomData roomData = GetRoomData();

            // The king's room cannot be removed this way; the call returns without changes.
            if (roomData.RoomBlockType == RoomBlockType.RoomBlock && roomData.RoomInterior == RoomInterior.KingsRoom)
            {
                return;
            }

            roomData.Clear();

            // Passing false lets a caller clear several cells and then update the castle once.
            if (updateCastle)
            {
                Castle.UpdateCastle();
            }
        }
        /// <summary>
        /// Only tower tops accept weapons; any other block type returns without changes. Switching
        /// to NotArmed also drops WeaponPriorityData.
        /// </summary>
        public void ChangeWeapon(TowerTopArmStatus weaponType, int tier, bool updateCastle = true, int[] upgrades = null, string name = null)
        {
            RoomData roomData = GetRoomData();

            if (roomData.RoomBlockType != RoomBlockType.TowerTop)
            {
                return;
            }

            roomData.ArmStatus = weaponType;
            roomData.WeaponTier = tier;
            roomData.Upgrades = upgrades;

            roomData.Name = name;

            if (weaponType == TowerTopArmStatus.NotArmed)
            {
                roomData.WeaponPriorityData = null;
            }

            if (updateCastle)
            {
                Castle.UpdateCastle();
            }

            // After the edit, the indicator is hidden and the weapon slot is cleared. It is then
            // refilled with an item describing the new weapon, so the inventory follows the cell.
            // Removing the weapon leaves the slot empty.
            CastleGridCell.HideIndicator();

            InventoryController.InvController.SelectedItems[(int)InventoryItemType.WeaponItem] = null;
            if (weaponType != TowerTopArmStatus.NotArmed)
            {
                InventoryController.InvController.SelectedItems[(int)InventoryItemType.WeaponItem] = new WeaponInventoryItem(1, roomData.WeaponTier, roomData.ArmStatus, roomData.Upgrades, roomData.Name, this);
                InventoryController.InvController.SelectInventory(InventoryItemType.WeaponItem);
            }
        }
        /// <summary>
        /// The king's room can be neither replaced nor placed, because both the current and the
        /// requested interior are checked.
        /// </summary>
        public void ChangeInterior(RoomInterior roomInterior, int tier, bool updateCastle = true)
        {
            RoomData roomData = GetRoomData();

            if (roomData.RoomBlockType != RoomBlockType.RoomBlock)
            {
                return;
            }
            if (roomData.RoomInterior == RoomInterior.KingsRoom)
            {
                return;
            }
            if (roomInterior == RoomInterior.KingsRoom)
            {
                return;
            }
            // InteriorUsageData survives only while the interior type stays the same, as in a tier
            // change; any other type discards it.
            if (roomData.InteriorUsageData != null && roomData.InteriorUsageData.RoomInterior != roomInterior)
            {
                roomData.InteriorUsageData = null;
            }

            roomData.RoomInterior = roomInterior;
            roomData.InteriorTier = tier;
            // Upgrades are reset by interior, decoration and block changes alike.
            roomData.Upgrades = null;

            if (updateCastle)
            {
                Castle.UpdateCastle();
            }

            // Same post-edit steps as ChangeWeapon, applied to the interior slot.
            CastleGridCell.HideIndicator();

            InventoryController.InvController.SelectedItems[(int)InventoryItemType.InteriorItem] = null;
            if (roomInterior != RoomInterior.Empty)
            {
                InventoryController.InvController.SelectedItems[(int)InventoryItemType.InteriorItem] = new InteriorInventoryItem(1, roomData.InteriorTier, roomData.RoomInterior, this);
                InventoryController.InvController.SelectInventory(InventoryItemType.InteriorItem);
            }
        }
        /// <summary>
        /// Needs a room block other than the king's room; unlike ChangeInterior, the requested
        /// value is not checked.
        /// </summary>
        public void ChangeDecoration(Decoration decoration, int tier, bool updateCastle = true)
        {
            RoomData roomData = GetRoomData();

            if (roomData.RoomBlockType != RoomBlockType.RoomBlock)
            {
                return;
            }
            if (roomData.RoomInterior == RoomInterior.KingsRoom)
            {
                return;
            }

            roomData.Decoration = decoration;
            roomData.DecorationTier = tier;
            roomData.Upgrades = null;

            if (updateCastle)
            {
                Castle.UpdateCastle();
            }

            CastleGridCell.HideIndicator();

            InventoryController.InvController.SelectedItems[(int)InventoryItemType.DecorationItem] = null;
            if (decoration != Decoration.Empty)
            {
                InventoryController.InvController.SelectedItems[(int)InventoryItemType.DecorationItem] = new DecorationInventoryItem(1, roomData.DecorationTier, roomData.Decoration, this);
                InventoryController.InvController.SelectInventory(InventoryItemType.DecorationItem);
            }
        }
    }
}
