/*
 * Drives drag and drop of inventory items onto and around the castle grid. Each frame, Update
 * turns mouse-button down, hold and release into OnStartDrag, OnDrag and OnDrop, unless the vessel
 * is disabled, in merge state, or the settings layer is selected. A drag that starts away from any
 * grid cell while an inventory cell is pressed becomes a drag from the inventory. During a drag
 * the vessel shows the item's sprite and follows the pointer. On release the item is built on,
 * removed from or moved between cells through CastleBuildManager's current cell, then the grid
 * status and merge icons are refreshed and the vessel resets.
 */
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
namespace SiegeCastles
{
    public class ItemVessel : MonoBehaviour
    {
        /// <summary>
        /// Set in Awake; if several instances exist, the last one to wake is the one referenced.
        /// </summary>
        public static ItemVessel ItemVesselRef;

        public InventoryItem Item = null;

        [SerializeField]
        private Image _image;

        /// <summary>
        /// The cell under the pointer when the button went down; null when the press was not over a
        /// cell.
        /// </summary>
        private CastleGridCell _startingCell = null;

        public UserFunction Function = UserFunction.None;

        public InventoryCellController CurrentlyDraggedItemController = null;

        /// <summary>
        /// Checked first in Update; while true, no input is handled. InventoryScrapButton sets it
        /// while its popup is open.
        /// </summary>
        public bool IsDisabled = false ;

        [SerializeField]
        private UnityEvent _onStart;
        [SerializeField]
        private UnityEvent _onDrag;
        [SerializeField]
        private UnityEvent _onDrop;

        private void Awake()
        {
            ItemVesselRef = this;
        }
        /// <summary>
        /// Returns to the idle state: no drag function, no starting cell, image hidden. It does not
        /// clear Item or CurrentlyDraggedItemController.
        /// </summary>
        public void Reset()
        {
            Function = UserFunction.None;
            _startingCell = null;
            _image.enabled = false;
        }
        /// <summary>
        /// The three input checks are independent, so on the frame of a press both OnStartDrag and
        /// OnDrag can run, and OnDrop runs on the release frame.
        /// </summary>
        private void Update()
        {
            if (IsDisabled)
            {
                return;
            }

            if (UnityUtilities.GenericManager<StateManager>.Instance.MergeState)
            {
                return;
            }

            if(InventoryController.InvController.SelectedLayer == InventoryItemType.SettingsItem) 
            {
                return;
            }

            if (InputManager.IsMouseButtonDown(0))
            {
                OnStartDrag();
            }
            if (InputManager.IsMouseButton(0))
            {
                OnDrag();
            }
            if (InputManager.IsMouseButtonUp(0))
            {
                OnDrop();
            }
        }
        /// <summary>
        /// Clears the SelectedItems slot for the item's type: 1 for interior, 2 for weapon, 3 for
        /// decoration. Room blocks and a null Item leave all slots unchanged.
        /// </summary>
        public void Unselect()
        {
            if(Item != null)
            {
                switch(Item.ItemType)
                {
                    case InventoryItemType.InteriorItem:
                        InventoryController.InvController.SelectedItems[1] = null;
                        break;
                    case InventoryItemType.WeaponItem:
                        InventoryController.InvController.SelectedItems[2] = null;
                        break;
                    case InventoryItemType.DecorationItem:
                        InventoryController.InvController.SelectedItems[3] = null;
                        break;
                }
            }
        }
        /// <summary>
        /// Function is switched to DragFromInventory only here; otherwise it keeps its value, which
        /// Reset returns to None after each drop. _onStart is invoked on every press, whatever the
        /// outcome.
        /// </summary>
        private void OnStartDrag()
        {
            _startingCell = UnityUtilities.GenericManager<CastleBuildManager>.Instance.CurrentlyOverCell;
            if (_startingCell == null && CurrentlyDraggedItemController != null && CurrentlyDraggedItemController.IsPointerDown)
            {
                Function = UserFunction.DragFromInventory;
            }
            _onStart?.Invoke();
        }
        /// <summary>
        /// The sprite is refreshed and moved only when an item is set, a drag mode is active and
        /// the input manager reports a drag. _onDrag fires on every held frame.
        /// </summary>
        private void OnDrag()
        {
            if(Item != null && Function != UserFunction.None && UnityUtilities.GenericManager<InputManager>.Instance.UserIsDragging())
            {
                UpdateImage(Item);
                JumpToMousePosition();
            }
            _onDrag?.Invoke();
        }
        /// <summary>
        /// A missing cell or a cursor outside the building area counts as a drop outside the grid;
        /// otherwise the drop is inside.
        /// </summary>
        private void OnDrop()
        {
            bool onGrid = UnityUtilities.GenericManager<CastleBuildManager>.Instance.CursorInBuildingArea();
            if (UnityUtilities.GenericManager<CastleBuildManager>.Instance.CurrentlyOverCell == null || !onGrid)
            {
                DropOutsideGrid();
            }
            else if (onGrid)
            {
                DropInsideGrid();
            }
            // If the pressed inventory cell has run out of items, it stops being the dragged
            // controller.
            if (CurrentlyDraggedItemController != null && !CurrentlyDraggedItemController.ThereIsEnoughItems())
            {
                CurrentlyDraggedItemController = null;
                Reset();
            }
            // After every drop the grid status is updated and Reset clears Function and
            // _startingCell and hides the image before the next press.
            UnityUtilities.GenericManager<CastleBuildManager>.Instance.Castle.UpdateGridStatus();
            Reset();
            UnityUtilities.GenericManager<CastleBuildManager>.Instance.RefreshMergeIcons();
            _onDrop?.Invoke();
        }
        /// <summary>
        /// Does nothing while CastleBuildManager is in override mode.
        /// </summary>
        private void DropOutsideGrid()
        {
            if (UnityUtilities.GenericManager<CastleBuildManager>.Instance.IsOverride)
            {
                return;
            }

            // Dragging off the grid from a castle cell removes what was there, except from the
            // king's room. A drag with no starting cell, or from the king's room, returns before
            // items are unselected.
            if (Function == UserFunction.DragFromCastle)
            {
                if (_startingCell == null)
                {
                    return;
                }

                if(_startingCell.RoomIsKingsRoom())
                {
                    return;
                }
                else
                {
                    RemoveByDrag(true);
                }
            }
            else 
            {
                // Releasing over the item panel, the merge button or the kingdom button keeps the
                // current selection; any other spot outside the grid unselects everything.
                if(InventoryController.InvController.CursorInItemPanel)
                {
                    return;
                }
                else if(InventoryController.InvController.CursorInMergeButton)
                {
                    return;
                }
                else if(InventoryController.InvController.CursorInKingdomButton)
                {
                    return;
                }
            }

            InventoryController.InvController.UnSelectAllItems();
        }
        private void DropInsideGrid()
        {
            // From the inventory, a buildable cell gets the item of the selected layer if the
            // dragged cell still has items. A non-buildable cell goes to RemoveByDrag, which
            // returns early without a starting cell.
            if (Function == UserFunction.DragFromInventory)
            {
                if (UnityUtilities.GenericManager<CastleBuildManager>.Instance.CurrentlyOverCell.Status == GridStatus.Buildable)
                {
                    if (CurrentlyDraggedItemController.ThereIsEnoughItems())
                    {
                        BuildByDrag(InventoryController.InvController.SelectedLayer);
                    }
                }
                else
                {
                    RemoveByDrag(true);
                }
            }
            else if (Function == UserFunction.DragFromCastle)
            {
                // From the castle, dropping back on the starting cell changes nothing.
                if (UnityUtilities.GenericManager<CastleBuildManager>.Instance.CurrentlyOverCell == _startingCell)
                {
                    return;
                }

                // The old cell is cleared first, with updateCastle only when the target is not
                // buildable, since otherwise BuildByDrag follows. The build uses the item's own
                // type, not the selected layer.
                bool buildable = UnityUtilities.GenericManager<CastleBuildManager>.Instance.CurrentlyOverCell.Status == GridStatus.Buildable;
                RemoveByDrag(buildable ? false : true);
                if (buildable)
                {
                    BuildByDrag(Item.ItemType);
                }
                else if(CurrentlyDraggedItemController == null)
                {
                    InventoryController.InvController.UnSelectAllItems();
                }
            }
        }
        /// <summary>
        /// Resets the starting cell's content for the item's type: the room is removed, the weapon
        /// is set to NotArmed, and interior and decoration are set to Empty, each with tier 0.
        /// </summary>
        private void RemoveByDrag(bool updateCastle)
        {
            if (_startingCell == null)
            {
                return;
            }

            switch (Item.ItemType)
            {
                case InventoryItemType.RoomBlockItem:
                    _startingCell.RemoveRoom(updateCastle);
                    break;
                case InventoryItemType.WeaponItem:
                    _startingCell.ChangeWeapon(TowerTopArmStatus.NotArmed, 0, updateCastle);
                    break;
                case InventoryItemType.InteriorItem:
                    _startingCell.ChangeInterior(RoomInterior.Empty, 0, updateCastle);
                    break;
                case InventoryItemType.DecorationItem:
                    _startingCell.ChangeDecoration(Decoration.Empty, 0, updateCastle);
                    break;
            }
        }
        private void BuildByDrag(InventoryItemType itemType)
        {
            if (Item == null)
            {
                return;
            }

            // Units in use are compared with the owned quantity only for drags that are not from
            // the castle. For example, Quantity 2 with 2 placed refuses a third from the
            // inventory, but moving a placed one between cells is allowed.
            int count = UnityUtilities.GenericManager<InventoryManager>.Instance.GetUsedCount(Item.ItemType, Item.Identifier);
            bool isDrag = Function == UserFunction.DragFromCastle;
            if (count >= Item.Quantity && !isDrag)
            {
                return;
            }

            // itemType chooses the branch while Item is cast to the matching class, so the two
            // must agree. Weapons carry tier, upgrades and name; rooms carry only their material.
            switch (itemType)
            {
                case InventoryItemType.RoomBlockItem:
                    RoomBlockInventoryItem rbItem = (RoomBlockInventoryItem)Item;
                    UnityUtilities.GenericManager<CastleBuildManager>.Instance.CurrentlyOverCell.BuildRoom(rbItem.Material);
                    break;
                case InventoryItemType.WeaponItem:
                    WeaponInventoryItem wItem = (WeaponInventoryItem)Item;
                    UnityUtilities.GenericManager<CastleBuildManager>.Instance.CurrentlyOverCell.ChangeWeapon(wItem.WeaponType, wItem.Tier, true, wItem.Upgrades, wItem.Name);
                    break;
                case InventoryItemType.InteriorItem:
                    InteriorInventoryItem iItem = (InteriorInventoryItem)Item;
                    UnityUtilities.GenericManager<CastleBuildManager>.Instance.CurrentlyOverCell.ChangeInterior(iItem.Interior, iItem.Tier);
                    break;
                case InventoryItemType.DecorationItem:
                    DecorationInventoryItem dItem = (DecorationInventoryItem)Item;
                    UnityUtilities.GenericManager<CastleBuildManager>.Instance.CurrentlyOverCell.ChangeDecoration(dItem.Decoration, dItem.Tier);
                    break;
            }
        }
        private void JumpToMousePosition()
        {
            transform.position = InputManager.GetPointerPositionInWorld();
        }
        /// <summary>
        /// Picks the sprite from ItemDataStore by type and tier. An item type with no case keeps
        /// the previous sprite, yet the image is still enabled.
        /// </summary>
        public void UpdateImage(InventoryItem item)
        {
            switch (item.ItemType)
            {
                case InventoryItemType.RoomBlockItem:
                    RoomBlockInventoryItem rbItem = (RoomBlockInventoryItem)item;
                    _image.sprite = ItemDataStore.Reference.RoomBlockSprite(rbItem.Material);
                    break;
                case InventoryItemType.InteriorItem:
                    InteriorInventoryItem iItem = (InteriorInventoryItem)item;
                    _image.sprite = ItemDataStore.Reference.InteriorSprite(iItem.Interior, iItem.Tier);
                    break;
                case InventoryItemType.WeaponItem:
                    WeaponInventoryItem wItem = (WeaponInventoryItem)item;
                    _image.sprite = ItemDataStore.Reference.WeaponSprite(wItem.WeaponType, wItem.Tier);
                    break;
                case InventoryItemType.DecorationItem:
                    DecorationInventoryItem dItem = (DecorationInventoryItem)item;
                    _image.sprite = ItemDataStore.Reference.DecorationSprite(dItem.Decoration, dItem.Tier);
                    break;
            }
            _image.enabled = true;
        }
    }
}
