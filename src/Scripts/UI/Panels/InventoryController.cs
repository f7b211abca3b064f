/*
 * Runs the castle-building inventory panel. On Awake it registers itself in a static field,
 * creates one cell per stored room block, interior, weapon and decoration item, instantiates the
 * two settings views, and hides its own GameObject. Tab presses go to SelectInventory, which shows
 * a single view, puts that layer's remembered item back into the shared ItemVessel, and refreshes
 * cells, description, merge tint, castle grid and the list of orderable rooms. The settings tab
 * works differently: each press steps through a queue of rooms that are garrisons or have an arm
 * status. Other entry points handle merging, demolish mode, switching castle blueprints and the
 * workshop and challenge popups; while a popup is open, building input is blocked until its
 * Disabled event fires.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using UnityUtilities;
using Debug = UnityEngine.Debug;


namespace SiegeCastles
{
    public class InventoryController : MonoBehaviour
    {
        /// <summary>
        /// Assigned in Awake, so the panel can be reached through this field even while its
        /// GameObject is inactive.
        /// </summary>
        public static InventoryController InvController;
        /// <summary>
        /// SetSelectedTabColor indexes this array by the integer value of an InventoryItemType. The
        /// slot order Awake fills (exterior, interior, weapons, decorations, settings) must
        /// therefore match that enum's numbering.
        /// </summary>
        private Button[] _buttons = new Button[5];

        /// <summary>
        /// Index into _orderableRooms of the room the next settings-tab press will select.
        /// ResetOrderablesQueue sets it back to 0 once it reaches the list's count.
        /// </summary>
        public int CurrentOrderable => _currentOrderable;
        public List<CastleRoomBase> OrderableRooms => _orderableRooms;

        [SerializeField] private Button _weaponsButton;
        [SerializeField] private Button _exteriorButton;
        [SerializeField] private Button _interiorButton;
        [SerializeField] private Button _decorationsButton;
        [SerializeField] private Button _settingsButton;
        [SerializeField] private Button _demolishButton;
        [Space]
        [SerializeField] private Button _kingdomButton;
        [Space]
        [SerializeField] private InventoryGroupButton _groupButton;
        [SerializeField] private InventoryScrapButton _scrapButton;
        [Space]
        [SerializeField] private GameObject _workshopButton;
        [SerializeField] private Workshop _workshopPopup;
        [Space]
        [SerializeField] private GameObject _challengeButton;
        [Space]
        public ToggleGroup CastleSelectionGroup;
        [Space]
        public RectTransform ItemPanel;
        [Space]
        [SerializeField] public ScrollRect _inventoryView;
        [SerializeField] public ContentSizeFitter _inventoryContent;
        [SerializeField] public ContentSizeFitter _descriptionContent;
        [SerializeField] private InventoryItemView _weaponsView;
        [SerializeField] private InventoryItemView _roomBlocksView;
        [SerializeField] private InventoryItemView _interiorsView;
        [SerializeField] private InventoryItemView _decorationsView;
        [SerializeField] Transform _settingsView;
        [Tooltip("GiveReference")]
        [SerializeField] private TextMeshProUGUI _itemName;
        [Tooltip("GiveReference")]
        [SerializeField] private TextMeshProUGUI _itemDescriptionText;
        [Tooltip("GiveReference")]
        [SerializeField] private Button _mergeButton;
        [Tooltip("GiveReference")]
        public MergePopup MergePopup;
        [SerializeField] private GameObject _inventoryGridCellPrefab;
        [SerializeField] private GameObject _weaponSettingsViewPrefab;
        private GameObject _weaponSettingsView;
        [SerializeField] private GameObject _interiorsSettingsViewPrefab;
        private GameObject _interiorsSettingsView;        

        public List<InventoryCellController> UICells = new List<InventoryCellController>();

        /// <summary>
        /// Half alpha marks the merge button as unavailable. UpdateMergeButton only swaps these
        /// tints and never changes the button's interactable state.
        /// </summary>
        private Color _buttonInactiveColor = new Color(1, 1, 1, 0.5f);
        private Color _buttonActiveColor = new Color(1, 1, 1, 1);

        [HideInInspector]
        public InventoryItem[] SelectedItems = new InventoryItem[5];

        /// <summary>
        /// Written at the end of SelectInventory. The refresh calls made inside that method
        /// therefore still see the previous layer.
        /// </summary>
        public InventoryItemType SelectedLayer;
        /// <summary>
        /// While true, the demolish tab has the selected tint and _demolishText is shown. Any tab
        /// press turns it off.
        /// </summary>
        public bool DemolishModeActive = false;

        [HideInInspector] public InventoryCellController CurrentlySelectedItem;
        /// <summary>
        /// Recomputed each frame in Update by hit-testing the pointer against the panel rect. The
        /// value is kept unchanged while a transition is running.
        /// </summary>
        [HideInInspector] public bool CursorInItemPanel;
        [HideInInspector] public bool CursorInMergeButton;
        [HideInInspector] public bool CursorInKingdomButton;

        [SerializeField] TextMeshProUGUI _demolishText;
        [SerializeField] Color _defaultTabColorNotSelected;
        [SerializeField] Color _defaultTabColorSelected;
        [SerializeField] Color _demolishTabColorActive;

        [HideInInspector]
        public bool ShowInteriors = false;

        /// <summary>
        /// Rebuilt from the castle's room list by UpdateOrderableItems, keeping the castle's room
        /// order.
        /// </summary>
        List<CastleRoomBase> _orderableRooms = new List<CastleRoomBase>();
        private int _currentOrderable;


        /// <summary>
        /// Returns false instead of failing when no KingdomStateManager instance exists yet.
        /// </summary>
        public bool IsWorkshopBuilded => KingdomStateManager.Instance != null && KingdomStateManager.Instance.KingdomController.IsBuilded(BuildingType.Workshop);

        /// <summary>
        /// Deactivating the object in the last line triggers OnDisable, which calls
        /// UnSelectInventory and touches both settings views. InitializeInventory must therefore
        /// run first so those views exist.
        /// </summary>
        void Awake()
        {
            InvController = this;
            _buttons[0] = _exteriorButton;
            _buttons[1] = _interiorButton;
            _buttons[2] = _weaponsButton;
            _buttons[3] = _decorationsButton;
            _buttons[4] = _settingsButton;
            SelectedLayer = InventoryItemType.RoomBlockItem;
            InitializeInventory();
            SetTabColor(_demolishButton, _defaultTabColorNotSelected);
            gameObject.SetActive(false);
        }

        // Update is called once per frame
        void Update()
        {
            // Hit tests are skipped while a transition runs, so the three cursor flags keep their
            // last values.
            if (GenericManager<TransitionManager>.Instance != null && !GenericManager<TransitionManager>.Instance.InTransition)
            {
                // The pointer's world position is converted into the panel's local space because
                // rect.Contains works in local coordinates.
                Vector3 localPoint = ItemPanel.InverseTransformPoint(InputManager.GetPointerPositionInWorld());
                CursorInItemPanel = ItemPanel.rect.Contains(localPoint);

                var mergeButtonRect = _mergeButton.transform as RectTransform;
                localPoint = mergeButtonRect.InverseTransformPoint(InputManager.GetPointerPositionInWorld());
                CursorInMergeButton = mergeButtonRect.rect.Contains(localPoint);

                var kingdomButtonRect = _kingdomButton.transform as RectTransform;
                localPoint = kingdomButtonRect.InverseTransformPoint(InputManager.GetPointerPositionInWorld());
                CursorInKingdomButton = kingdomButtonRect.rect.Contains(localPoint);
            }
        }

        /// <summary>
        /// Hiding the panel clears the inventory selection and the grid indicator.
        /// </summary>
        void OnDisable()
        {
            UnSelectInventory();
            CastleGridCell.HideIndicator();
        }
        void OnEnable()
        {
            // The workshop and tutorial state can change while the panel is hidden, so button
            // visibility is re-evaluated each time it opens.
            ShowWorkshopButton();
            ShowChallengeButton();
        }

        /// <summary>
        /// Fills the four item views in order, adds the settings views, then rebuilds the layout.
        /// With nothing selected yet, the description shows the translated select-item prompt and
        /// the merge button gets the inactive tint.
        /// </summary>
        void InitializeInventory()
        {
            CreateInventoryView(GenericManager<InventoryManager>.Instance.InventoryData.RoomBlocks, _roomBlocksView);
            CreateInventoryView(GenericManager<InventoryManager>.Instance.InventoryData.Interiors, _interiorsView);
            CreateInventoryView(GenericManager<InventoryManager>.Instance.InventoryData.Weapons, _weaponsView);
            CreateInventoryView(GenericManager<InventoryManager>.Instance.InventoryData.Decorations, _decorationsView);
            CreateSettingsView(_settingsView);
            RefreshContent(_inventoryContent);
            UpdateDescription();
            UpdateMergeButton();
        }

        /// <summary>
        /// Clears the vessel's own selection and item. Unselect is called before Item is nulled,
        /// and Reset runs last.
        /// </summary>
        public void UnselectCastleGrid()
        {
            if (ItemVessel.ItemVesselRef != null)
            {
                ItemVessel.ItemVesselRef.Unselect();
                ItemVessel.ItemVesselRef.CurrentlyDraggedItemController = null;
                ItemVessel.ItemVesselRef.Item = null;
                ItemVessel.ItemVesselRef.Reset();
            }
            CastleGridCell.HideIndicator();
        }

        public void UnSelectAllItems()
        {
            UnselectCastleGrid();
            UnSelectInventory();
        }

        /// <summary>
        /// Clears only the panel-side selection. ItemVessel.Item is left in place, unlike in
        /// UnselectCastleGrid, so the description can still fall back to it.
        /// </summary>
        public void UnSelectInventory()
        {
            SetCurrentlySelectedItem(null);
            _weaponSettingsView.SetActive(false);
            _interiorsSettingsView.SetActive(false);
            if (ItemVessel.ItemVesselRef != null)
            {
                ItemVessel.ItemVesselRef.CurrentlyDraggedItemController = null;
            }
            foreach (var cell in UICells)
            {
                cell.SetSelected(false);
                cell.UpdateVisualAppearance();
            }
            if (UnityUtilities.GenericManager<CastleBuildManager>.Instance != null)
            {
                UnityUtilities.GenericManager<CastleBuildManager>.Instance.RefreshMergeIcons();
            }
            UpdateDescription();
            UpdateMergeButton();
        }

        public void UpdateUsedCounts()
        {
            foreach (var cell in UICells)
            {
                cell.UpdateUsedCount();
            }
        }

        /// <summary>
        /// Only rebuilds the orderable-room list and the settings tab state. Cell visuals are not
        /// touched.
        /// </summary>
        public void UpdateCellAvailability()
        {
            UpdateOrderableItems();
        }

        public void UpdateVisualAppearanceInAllCells()
        {
            foreach (var cell in UICells)
            {
                cell.UpdateVisualAppearance();
            }
        }

        /// <summary>
        /// Tinted active only when the Forge unlock is owned and the selected stack has enough free
        /// copies to merge. A click while inactive still reaches MergeButtonPressed, which shows
        /// the reason.
        /// </summary>
        public void UpdateMergeButton()
        {
            bool mergePossible= CurrentlySelectedItem != null && MergePossibleInStack(CurrentlySelectedItem.ItemData);
            if (GenericManager<UnlockManager>.Instance.PlayerHasUnlock(Unlock.Forge) && mergePossible)
            {
                _mergeButton.targetGraphic.color = _buttonActiveColor;
            }
            else
            {
                _mergeButton.targetGraphic.color = _buttonInactiveColor;
            }
        }

        /// <summary>
        /// The name starts as the translated select-item prompt and the text as empty. A selected
        /// cell wins over the vessel's item. Weapons with a non-blank custom Name show that name
        /// instead of the translated one.
        /// </summary>
        public void UpdateDescription()
        {
            InventoryItem item = null;
            GenericManager<TranslationService>.Instance.Set(_itemName, LocalizationKey.CastleSelectItem);
            _itemDescriptionText.text = string.Empty;
            if (CurrentlySelectedItem != null)
            {
                item = CurrentlySelectedItem.ItemData;
                string description = item.GetLocalizedDescription();
                _itemDescriptionText.text = description;
            }
            else if (ItemVessel.ItemVesselRef != null && ItemVessel.ItemVesselRef.Item != null)
            {
                item = ItemVessel.ItemVesselRef.Item;
                _itemDescriptionText.text = item.GetLocalizedDescription();
            }
            if (item != null)
            {
                if (item.ItemType == InventoryItemType.WeaponItem)
                {
                    // The cast relies on an item whose ItemType is WeaponItem always being a
                    // WeaponInventoryItem.
                    WeaponInventoryItem weapon = (WeaponInventoryItem)item;
                    if (!string.IsNullOrWhiteSpace(weapon.Name))
                    {
                        _itemName.text = weapon.Name;
                    }
                    else
                    {
                        GenericManager<TranslationService>.Instance.Set(_itemName, item.GetItemNameKey());
                    }
                }
                else
                {
                    GenericManager<TranslationService>.Instance.Set(_itemName, item.GetItemNameKey());
                }
            }

            // The description length may have changed, so its fitter is rebuilt.
            RefreshContent(_descriptionContent);
        }



        /// <summary>
        /// A room is orderable when it is a garrison or has any arm status other than None. These
        /// are the same two conditions the SettingsItem case in SelectInventory uses to choose the
        /// interior or weapon settings view.
        /// </summary>
        bool IsOrderableItem(CastleRoomBase room)
        {
            return room.RoomData.IsGarrison || room.RoomData.ArmStatus != TowerTopArmStatus.None;
        }
        void UpdateOrderableItems()
        {
            _orderableRooms.Clear();
            foreach (var room in GenericManager<CastleBuildManager>.Instance.Castle.Rooms)
            {
                if (IsOrderableItem(room))
                {
                    _orderableRooms.Add(room);
                }
            }
            // The settings tab is tinted and clickable only when at least one orderable room
            // exists.
            SetSettingsButton(_orderableRooms.Count > 0);
        }
        /// <summary>
        /// Deselects the previous cell before storing the new one; null simply clears the
        /// selection. Scrap is enabled only for room blocks with unused copies. For example,
        /// Quantity 3 with 2 used leaves 1 free, so scrap is enabled; with 3 used it stays
        /// disabled.
        /// </summary>
        public void SetCurrentlySelectedItem(InventoryCellController inventoryCellController)
        {
            if (CurrentlySelectedItem != null)
            {
                CurrentlySelectedItem.SetSelected(false);
            }
            _scrapButton.Button.interactable = false;
            CurrentlySelectedItem = inventoryCellController;
            if (CurrentlySelectedItem != null)
            {
                CurrentlySelectedItem.SetSelected(true);
                InventoryItem data = CurrentlySelectedItem.ItemData;
                if (data.ItemType == InventoryItemType.RoomBlockItem)
                {
                    var usedCount = GenericManager<InventoryManager>.Instance.GetUsedCount(data.ItemType, data.Identifier);
                    if (data.Quantity - usedCount > 0)
                    {
                        _scrapButton.Button.interactable = true;
                    }
                }
            }
        }

        /// <summary>
        /// Any tab press exits demolish mode. The settings tab does not call SelectInventory
        /// directly; SelectNextOrderable picks a room first and then opens that layer.
        /// </summary>
        public void TabPressed(int itemType)
        {
            SetDemolishMode(false);
            if (itemType == (int)InventoryItemType.SettingsItem)
            {
                UnSelectInventory();
                SelectNextOrderable();
                return;
            }
            UnSelectInventory();
            SelectInventory((InventoryItemType) itemType);
        }

        /// <summary>
        /// The fitter is disabled around an immediate layout rebuild and then re-enabled, so the
        /// new size applies in this frame.
        /// </summary>
        void RefreshContent(ContentSizeFitter content)
        {
            if (content != null)
            {
                content.enabled = false;
                LayoutRebuilder.ForceRebuildLayoutImmediate(content.transform as RectTransform);
                content.enabled = true;
            }
        }

        public void RebuildLayout()
        {
            RefreshContent(_inventoryContent);
        }

        public void SelectInventory()
        {
            SelectInventory(SelectedLayer);
        }

        /// <summary>
        /// The scroll jumps to the top only when no cell is selected, so an existing selection
        /// keeps its scroll position.
        /// </summary>
        public void SelectInventory(InventoryItemType itemType)
        {
            SetSelectedTabColor(itemType);
            if (CurrentlySelectedItem == null)
            {
                _inventoryView.verticalNormalizedPosition = 1;
            }

            // Every view and side button is hidden and scrap is disabled first. The switch then
            // turns on only the parts that belong to the chosen layer.
            _roomBlocksView.gameObject.SetActive(false);
            _interiorsView.gameObject.SetActive(false);
            _weaponsView.gameObject.SetActive(false);
            _decorationsView.gameObject.SetActive(false);
            _settingsView.gameObject.SetActive(false);
            _groupButton.gameObject.SetActive(false);
            _scrapButton.gameObject.SetActive(false);
            _scrapButton.Button.interactable = false;
            CastleGridCell.HideIndicator();

            switch (itemType)
            {
                case InventoryItemType.RoomBlockItem:
                    ShowInteriors = true;
                    _roomBlocksView.gameObject.SetActive(true);
                    // Restores the remembered room block into the vessel. A null slot clears the
                    // vessel's item.
                    ItemVessel.ItemVesselRef.Item = SelectedItems[0];
                    if (IsWorkshopBuilded)
                    {
                        _scrapButton.gameObject.SetActive(true);
                    }
                    break;
                case InventoryItemType.InteriorItem:
                    ShowInteriors = true;
                    _interiorsView.gameObject.SetActive(true);
                    ItemVessel.ItemVesselRef.Item = SelectedItems[1];
                    // The cast assumes slot 1 holds an InteriorInventoryItem. The indicator is
                    // shown only for interiors that are selectable in castle build.
                    if (ItemVessel.ItemVesselRef.Item != null && ((InteriorInventoryItem)ItemVessel.ItemVesselRef.Item).Interior.IsSelectableInCastleBuild())
                    {
                        ItemVessel.ItemVesselRef.Item.GridCell.SetIndicator(true);
                    }
                    break;
                case InventoryItemType.WeaponItem:
                    ShowInteriors = false;
                    _weaponsView.gameObject.SetActive(true);
                    ItemVessel.ItemVesselRef.Item = SelectedItems[2];
                    if (ItemVessel.ItemVesselRef.Item != null)
                    {
                        ItemVessel.ItemVesselRef.Item.GridCell.SetIndicator(true);
                    }
                    break;
                case InventoryItemType.DecorationItem:
                    ShowInteriors = false;
                    _decorationsView.gameObject.SetActive(true);
                    ItemVessel.ItemVesselRef.Item = SelectedItems[3];
                    break;
                // Expects the vessel to already hold an item here. Its type picks the view:
                // interiors in a garrison room get the interior settings, and weapons in an armed
                // room get the weapon settings.
                case InventoryItemType.SettingsItem:

                    _weaponSettingsView.SetActive(false);
                    _interiorsSettingsView.SetActive(false);
                    var roomData = ItemVessel.ItemVesselRef.Item.GridCell.GetRoomData();
                    switch (ItemVessel.ItemVesselRef.Item.ItemType)
                    {
                        case InventoryItemType.InteriorItem:
                            if (roomData.IsGarrison)
                            {
                                ItemVessel.ItemVesselRef.Item.GridCell.SetIndicator(true);
                                _settingsView.gameObject.SetActive(true);
                                _interiorsSettingsView.SetActive(true);
                                ShowInteriors = true;
                            }
                            break;
                        case InventoryItemType.WeaponItem:
                            if (roomData.ArmStatus != TowerTopArmStatus.None)
                            {
                                ItemVessel.ItemVesselRef.Item.GridCell.SetIndicator(true);
                                _settingsView.gameObject.SetActive(true);
                                _weaponSettingsView.SetActive(true);
                                ShowInteriors = false;
                            }
                            break;
                    }
                    break;
            }

            // Castle updates are skipped when no CastleBuildManager exists, so the panel still
            // works on its own.
            if (GenericManager<CastleBuildManager>.Instance != null)
            {
                GenericManager<CastleBuildManager>.Instance.Castle.ShowInterior(ShowInteriors);
            }

            UpdateExistingCells();
            UpdateVisualAppearanceInAllCells();
            UpdateDescription();
            UpdateMergeButton();
            // Assigned after the refresh calls above but before UpdateGroupButton, which reads it
            // to decide whether the group button should appear.
            SelectedLayer = itemType;
            if (GenericManager<CastleBuildManager>.Instance != null)
            {
                GenericManager<CastleBuildManager>.Instance.Castle.UpdateGridStatus();
                GenericManager<CastleBuildManager>.Instance.RefreshMergeIcons();
            }
            UpdateOrderableItems();
            SetSettingsButton(_orderableRooms.Count > 0);
            // The group button was hidden at the top and reappears only for the weapon layer when
            // upgrades exist.
            UpdateGroupButton();
        }

        /// <summary>
        /// Resets every tab to the unselected tint, then highlights the one at the item type's
        /// index.
        /// </summary>
        void SetSelectedTabColor(InventoryItemType itemType)
        {
            foreach (var button in _buttons)
            {
                SetTabColor(button, _defaultTabColorNotSelected);
            }
            SetTabColor(_buttons[(int)itemType], _defaultTabColorSelected);
        }

        public void SetSettingsButton(bool value)
        {
            var tabColor = value ? _defaultTabColorSelected : _defaultTabColorNotSelected;
            SetTabColor(_settingsButton, tabColor);
            SetInteractable(_settingsButton, value);
        }

        /// <summary>
        /// Works in two steps. First it looks for the first grid cell whose first child is active
        /// and matches a room at the same X and Y; if one is found and the settings layer is not
        /// already open, it opens settings for that room. Otherwise it selects the grid cell of the
        /// room at _currentOrderable, opens settings and advances the queue.
        /// </summary>
        void SelectNextOrderable()
        {
            UnSelectInventory();
            var castle = GenericManager<CastleBuildManager>.Instance.Castle;

            var allRooms = castle.Rooms;
            CastleRoomBase enabledRoom = null;

            UpdateOrderableItems();

            // Rooms can be removed between presses. For example, a queue index of 4 with only 2
            // orderable rooms wraps back to 0.
            if (_currentOrderable >= _orderableRooms.Count)
            {
                ResetOrderablesQueue();
            }
            
            foreach (var cell in castle.GridCells)
            {
                // Only the first cell with an active first child is examined. The loop stops there
                // whether or not a room matched.
                if (cell.transform.GetChild(0).gameObject.activeSelf)
                {
                    int cellXPos = cell._Xpos;
                    int cellYPos = cell._Ypos;

                    foreach (var room in allRooms)
                    {
                        if (room.RoomData.X == cellXPos && room.RoomData.Y == cellYPos)
                        {
                            enabledRoom = room;
                            break;
                        }
                    }
                    break;
                }
            }
            
            
            if (enabledRoom != null && SelectedLayer != InventoryItemType.SettingsItem)
            {
                SelectInventory(InventoryItemType.SettingsItem);
                // The queue moves to just after the matched room. If the room sits at index 1, the
                // next press starts at 2; IndexOf returning -1 gives 0.
                _currentOrderable = _orderableRooms.IndexOf(enabledRoom) + 1;
                if (_currentOrderable >= _orderableRooms.Count)
                {
                    ResetOrderablesQueue();
                }
                return;
            }

            var nextOrderableRoom = _orderableRooms[_currentOrderable];
            int xPos = nextOrderableRoom.RoomData.X;
            int yPos = nextOrderableRoom.RoomData.Y;

            foreach (var cell in castle.GridCells)
            {
                if (cell._Xpos == xPos && cell._Ypos == yPos)
                {
                    cell.SelectPriorityInventoryLayer(true);
                    break;
                }
            }

            SelectInventory(InventoryItemType.SettingsItem);
            // With 3 orderable rooms and an index of 2, room 2 is selected, the index becomes 3,
            // and it wraps to 0.
            _currentOrderable++;
            if (_currentOrderable >= _orderableRooms.Count)
            {
                ResetOrderablesQueue();
            }

        }

        /// <summary>
        /// Checks run in this order: first the missing Forge, then a non-mergeable stack, then too
        /// few free copies. With nothing selected, mergePossible and isMergeable are both false, so
        /// the non-mergeable message is shown. A mergeable stack with too few free copies reaches
        /// the last branch.
        /// </summary>
        public void MergeButtonPressed()
        {
            bool forgeUnlocked = GenericManager<UnlockManager>.Instance.PlayerHasUnlock(Unlock.Forge);
            bool mergePossible = (CurrentlySelectedItem != null) && MergePossibleInStack(CurrentlySelectedItem.ItemData);
            bool isMergeable = (CurrentlySelectedItem != null) && CurrentlySelectedItem.ItemData.GetMergeable();
            if (forgeUnlocked && mergePossible)
            {
                MergePopup.Open();
                UpdateDescription();
                UpdateMergeButton();
            }
            else if (!forgeUnlocked)
            {
                GenericManager<PopupManager>.Instance.ErrorMessagePopup.ShowPopup(LocalizationKey.CastleInventoryErrorNoForge, 3);
            }
            else if (forgeUnlocked && !isMergeable)
            {
                GenericManager<PopupManager>.Instance.ErrorMessagePopup.ShowPopup(LocalizationKey.CastleInventoryNonMergeable, 3);
            }
            else if (forgeUnlocked && !mergePossible)
            {
                GenericManager<PopupManager>.Instance.ErrorMessagePopup.ShowPopup(LocalizationKey.CastleInventoryErrorLessThan3, 3);
            }
        }

        /// <summary>
        /// Clears every selection, then toggles demolish mode.
        /// </summary>
        public void DemolishButtonPressed()
        {
            UnSelectAllItems();
            SetDemolishMode(!DemolishModeActive);
        }

        void SetTabColor(Button button, Color color)
        {
            button.targetGraphic.color = color;
        }
        void SetInteractable(Button button, bool value)
        {
            button.interactable = value;
        }

        void ResetOrderablesQueue()
        {
            _currentOrderable = 0;
        }

        public void SetDemolishMode(bool active)
        {
            var tabColor = active ? _defaultTabColorSelected : _defaultTabColorNotSelected;
            SetTabColor(_demolishButton, tabColor);
            DemolishModeActive = active;
            _demolishText.GetComponent<TextMeshProUGUI>().enabled = active;
        }

        /// <summary>
        /// Creates one cell per list entry, in list order.
        /// </summary>
        public void CreateInventoryView<T>(List<T> inventoryItems, InventoryItemView itemView) where T : InventoryItem
        {
            for (var i = 0; i < inventoryItems.Count; i++)
            {
                CellCreation(inventoryItems[i], itemView);
            }
        }

        /// <summary>
        /// Each settings view is instantiated once under parent. Afterwards they are only shown or
        /// hidden.
        /// </summary>
        void CreateSettingsView(Transform parent)
        {
            _weaponSettingsView = Instantiate(_weaponSettingsViewPrefab,parent);
            _interiorsSettingsView = Instantiate(_interiorsSettingsViewPrefab, parent);
        }

        /// <summary>
        /// Iterates backwards so RemoveAt does not skip the next cell. Cells whose quantity is 0 or
        /// less are destroyed, and a selected one is unselected first so the panel never keeps a
        /// destroyed selection.
        /// </summary>
        public void UpdateExistingCells()
        {
            for (int i = UICells.Count - 1; i >= 0; i--)
            {
                var cellController = UICells[i];
                if (cellController.ItemData.Quantity <= 0)
                {
                    if (CurrentlySelectedItem == cellController)
                    {
                        UnSelectInventory();
                    }
                    Destroy(cellController.gameObject);
                    UICells.RemoveAt(i);
                }
            }
            foreach (var cell in UICells)
            {
                cell.UpdateVisualAppearance();
            }
            _roomBlocksView.UpdateActiveStates();
            _interiorsView.UpdateActiveStates();
            _weaponsView.UpdateActiveStates();
            _decorationsView.UpdateActiveStates();
            RefreshContent(_inventoryContent);
        }

        /// <summary>
        /// Removes every cell, unlike UpdateExistingCells, which only removes empty ones. The list
        /// is empty after the loop, so the following foreach does nothing.
        /// </summary>
        public void DestroyExistingCells()
        {
            for (var i = UICells.Count - 1; i >= 0; i--)
            {
                var cellController = UICells[i];
                if (CurrentlySelectedItem == cellController)
                {
                    UnSelectInventory();
                }
                Destroy(cellController.gameObject);
                UICells.RemoveAt(i);
            }
            foreach (var cell in UICells)
            {
                cell.UpdateVisualAppearance();
            }
            _roomBlocksView.UpdateActiveStates();
            _interiorsView.UpdateActiveStates();
            _weaponsView.UpdateActiveStates();
            _decorationsView.UpdateActiveStates();
            RefreshContent(_inventoryContent);
        }
        /// <summary>
        /// enoughItemsForMerge is actually true when there are too few free copies. Free copies
        /// come from CurrentlySelectedItem.UsedCount, so the caller must have a cell selected. For
        /// example, Quantity 5, UsedCount 2 and 3 needed gives 3 &lt; 3 = false, so the method
        /// returns true.
        /// </summary>
        public bool MergePossibleInStack(InventoryItem stack)
        {
            bool mergeable = stack.GetMergeable();
            bool enoughItemsForMerge = (stack.Quantity - CurrentlySelectedItem.UsedCount) < stack.GetQuantityNeededForMerge();
            if (mergeable && !enoughItemsForMerge)
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// Item types without a case, such as SettingsItem, fall back to the room block view.
        /// </summary>
        public void AddNewCell(InventoryItem itemData, InventoryItemType type)
        {
            InventoryItemView itemView = _roomBlocksView;
            switch (type)
            {
                case InventoryItemType.RoomBlockItem: itemView = _roomBlocksView;
                    break;
                case InventoryItemType.InteriorItem: itemView = _interiorsView;
                    break;
                case InventoryItemType.WeaponItem: itemView = _weaponsView;
                    break;
                case InventoryItemType.DecorationItem: itemView = _decorationsView;
                    break;
            }
            CellCreation(itemData, itemView);
            RefreshContent(_inventoryContent);
        }

        /// <summary>
        /// The prefab is instantiated with no parent; placing it is left to itemView.AddItem. The
        /// cell is also added to UICells so that bulk refresh and removal reach it.
        /// </summary>
        void CellCreation(InventoryItem itemData, InventoryItemView itemView)
        {
            var cell = Instantiate(_inventoryGridCellPrefab).GetComponent<InventoryCellController>();
            cell.ItemData = itemData;
            cell.UpdateVisualAppearance();
            UICells.Add(cell);
            itemView.AddItem(cell);
        }

        /// <summary>
        /// Acts on the toggles that are children at call time.
        /// </summary>
        public void SetCastleSelections(bool value)
        {
            foreach (var toggle in CastleSelectionGroup.GetComponentsInChildren<Toggle>())
            {
                toggle.interactable = value;
            }
        }
        /// <summary>
        /// An index beyond the child count is ignored.
        /// </summary>
        public void SetCastleToggleIsOn(int index)
        {
            if (CastleSelectionGroup.transform.childCount > index)
            {
                CastleSelectionGroup.transform.GetChild(index).GetComponent<Toggle>().isOn = true;
            }
        }

        /// <summary>
        /// number is 1-based: 1 selects blueprint 0, and 0 or less clamps to 0. Nothing happens if
        /// the blueprint is already current or has no saved castle. The current castle is saved
        /// under the old index before switching, and the new one is saved after loading.
        /// </summary>
        public void LoadPlayerCastle(int number)
        {
            int newCastle = Mathf.Clamp(number - 1, 0, int.MaxValue);
            if (newCastle != GenericManager<PlayerManager>.Instance.PlayerData.CurrentCastleBlueprint &&
                GenericManager<SaveLoadManager>.Instance.CurrentPlayerCastles.PlayerCastlesData.Length > newCastle)
            {
                GenericManager<CastleBuildManager>.Instance.SaveCurrentCastle(false);
                GenericManager<PlayerManager>.Instance.PlayerData.CurrentCastleBlueprint = newCastle;
                LoadPlayerCastle();
                GenericManager<CastleBuildManager>.Instance.SaveCurrentCastle(true);
                GenericManager<MatchmakingManager>.Instance.CachedOpponent = null;
            }
        }

        /// <summary>
        /// A fresh SelectedItems array stops the previous castle's items from being restored. The
        /// settings layer is swapped for room blocks because the orderable queue described the old
        /// castle's rooms. The UI is refreshed only while the panel is active.
        /// </summary>
        void LoadPlayerCastle()
        {
            SelectedItems = new InventoryItem[5];
            if (SelectedLayer == InventoryItemType.SettingsItem)
            {
                SelectedLayer = InventoryItemType.RoomBlockItem;
            }
            if (gameObject.activeSelf)
            {
                SelectInventory();
                UnSelectAllItems();
            }
            ResetOrderablesQueue();
            KingdomStateManager.Instance.LoadCastle();
        }


        public void ShowWorkshopButton()
        {
            if (IsWorkshopBuilded)
            {
                _workshopButton.SetActive(true);
            }
            else
            {
                _workshopButton.SetActive(false);
            }
        }
        public void ShowChallengeButton()
        {
            // The challenge button appears only when ActivateFirstTutorial is 0.
            if(GenericManager<PlayerManager>.Instance.PlayerData.ActivateFirstTutorial == 0)
            {
                _challengeButton.SetActive(true);
            }
            else
            {
                _challengeButton.SetActive(false);
            }

        }
        #region ButtonActions

        /// <summary>
        /// The handler is subscribed before the popup opens so its Disabled event restores vessel
        /// and build input. The handler unsubscribes itself, so each subscription serves one close.
        /// </summary>
        public void WorkshopButtonPressed()
        {
            Workshop.Disabled += WorkshopPopupDisabled;
            ItemVessel.ItemVesselRef.IsDisabled = true;
            GenericManager<CastleBuildManager>.Instance.IsDisabled = true;
            _workshopPopup.gameObject.SetActive(true);
        }

        public void WorkshopPopupDisabled()
        {
            Workshop.Disabled -= WorkshopPopupDisabled;
            ItemVessel.ItemVesselRef.IsDisabled = false;
            GenericManager<CastleBuildManager>.Instance.IsDisabled = false;
        }


        public void ChallengeButtonPressed()
        {
            ChallengePopup.Disabled += ChallengePopupDisabled;
            ItemVessel.ItemVesselRef.IsDisabled = true;
            GenericManager<CastleBuildManager>.Instance.IsDisabled = true;
            // The castle is saved before the challenge popup opens.
            GenericManager<CastleBuildManager>.Instance.SaveCurrentCastle(true);
            GenericManager<PopupManager>.Instance.ChallengePopup.State = NextGameState.ToBuilding;
            GenericManager<PopupManager>.Instance.ChallengePopup.ShowPopup();
        }

        private void ChallengePopupDisabled()
        {
            ChallengePopup.Disabled -= ChallengePopupDisabled;
            ItemVessel.ItemVesselRef.IsDisabled = false;
            GenericManager<CastleBuildManager>.Instance.IsDisabled = false;
        }

        public void UpdateGroupButton()
        {
            if (SelectedLayer == InventoryItemType.WeaponItem && GenericManager<InventoryManager>.Instance.AnyUpgrades())
            {
                _groupButton.gameObject.SetActive(true);
            }
        }

        /// <summary>
        /// Sorts every weapon group held by the weapons view.
        /// </summary>
        public void UpdateWeaponGroup()
        { 
            foreach(var group in _weaponsView.Groups.Values)
            {
                group.Sort();
            }
        }
        
        /// <summary>
        /// Saves the castle and the whole game and drops the cached opponent before starting the
        /// transition.
        /// </summary>
        public void GoToKingdom()
        {
            GenericManager<CastleBuildManager>.Instance.SaveCurrentCastle(false);
            GenericManager<SaveLoadManager>.Instance.Save(false);
            GenericManager<MatchmakingManager>.Instance.CachedOpponent = null;
            GenericManager<TransitionManager>.Instance.OrderTransition(0.5f, 1f);
            KingdomStateManager.Instance.GoToKingdom();
        }

        /// <summary>
        /// Uses the same disable-and-restore pattern as WorkshopButtonPressed, but with its own
        /// handler and the kingdom's workshop entry point.
        /// </summary>
        public void GoToWorkshop()
        {
            Workshop.Disabled += WorkshopDisabled;
            ItemVessel.ItemVesselRef.IsDisabled = true;
            GenericManager<CastleBuildManager>.Instance.IsDisabled = true;
            KingdomStateManager.Instance.GoToWorkshop();
        }

        void WorkshopDisabled()
        {
            Workshop.Disabled -= WorkshopDisabled;
            ItemVessel.ItemVesselRef.IsDisabled = false;
            GenericManager<CastleBuildManager>.Instance.IsDisabled = false;
        }
        #endregion
        /// <summary>
        /// Shows or hides the whole ItemVessel object.
        /// </summary>
        public void ItemVesselActive(bool value)
        {
            ItemVessel.ItemVesselRef.gameObject.SetActive(value);
        }
    }
}
