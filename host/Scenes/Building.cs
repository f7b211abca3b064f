using System;
using System.Collections.Generic;
using System.Linq;
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.StandIn;
using UnityEngine.UI;

namespace SiegeCastles.Host
{
    /// <summary>
    /// The Kingdom scene's castle-building mode (GameState.BeginBuilding/Building/ExitBuilding): the CastleBuildManager with
    /// its BuildingArea and grid-cell prefab, the ItemVessel that carries a dragged item, and the build canvas with the power
    /// bar and the InventoryController (tabs, item views by ItemGroupType, cells, description, the demolish, merge, scrap,
    /// workshop, challenge, sort/order/group and back buttons, the blueprint toggles, the merge popup and the orders views).
    /// The build canvas starts hidden; CastleBuildManager.BeginState shows it.
    /// </summary>
    public static partial class Scenes
    {
        public const string GridCellPrefab = "CastleGridCell";
        public const string InventoryCellPrefab = "InventoryCell";
        public const string WeaponSettingsViewPrefab = "WeaponSettingsView";
        public const string InteriorsSettingsViewPrefab = "InteriorsSettingsView";

        /// <summary>The layer of the grid cells (CastleBuildManager.GridCellsLayerMask).</summary>
        public const string GridCellsLayer = "GridCells";

        /// <summary>The item groups of each inventory view, in the order the view shows them (InventoryItemView sorts by this order).</summary>
        private static readonly Dictionary<InventoryItemType, ItemGroupType[]> s_itemGroups = new Dictionary<InventoryItemType, ItemGroupType[]>
        {
            [InventoryItemType.RoomBlockItem] = new[] { ItemGroupType.RoomsWoods, ItemGroupType.RoomsStones, ItemGroupType.RoomsIrons, ItemGroupType.RoomsCrystals },
            [InventoryItemType.InteriorItem] = new[]
            {
                ItemGroupType.InteriorsFootmen, ItemGroupType.InteriorsPikemen, ItemGroupType.InteriorsArchers, ItemGroupType.InteriorsArcaneShields,
                ItemGroupType.InteriorsOffensiveSpells, ItemGroupType.InteriorsPassive, ItemGroupType.InteriorsArcaneElements,
                ItemGroupType.InteriorsFireElements, ItemGroupType.InteriorsElectricElements,
            },
            [InventoryItemType.WeaponItem] = new[] { ItemGroupType.WeaponsCatapults, ItemGroupType.WeaponsBallistae, ItemGroupType.WeaponsCannons, ItemGroupType.WeaponsTrebutchets },
            [InventoryItemType.DecorationItem] = new[] { ItemGroupType.Decorations },
        };

        /// <summary>Registers the building mode's prefabs: the grid cell, the inventory cell and the two orders views.</summary>
        public static void RegisterBuildingPrefabs()
        {
            GameHost.AddPrefab(BuildGridCell());
            GameHost.AddPrefab(BuildInventoryCell());
            GameObject weaponSettings = Engine.CreatePrefab(WeaponSettingsViewPrefab);
            weaponSettings.SetActive(false); // its OnEnable reads the selected tower top: it waits closed
            weaponSettings.AddComponent<WeaponSettingsView>();
            GameHost.AddPrefab(weaponSettings);
            GameObject interiorSettings = Engine.CreatePrefab(InteriorsSettingsViewPrefab);
            interiorSettings.SetActive(false);
            interiorSettings.AddComponent<InteriorsSettingsView>();
            GameHost.AddPrefab(interiorSettings);
        }

        /// <summary>
        /// A grid cell: the status sprite (one per GridStatus), its collider on the grid layer (one castle cell), the Animator
        /// with the "On" flag, and child 0, the selection indicator.
        /// </summary>
        private static GameObject BuildGridCell()
        {
            GameObject prefab = Engine.CreatePrefab(GridCellPrefab, typeof(SpriteRenderer));
            prefab.layer = LayerMask.NameToLayer(GridCellsLayer);
            GameObject indicator = GameHost.Make("Indicator", prefab.transform);
            indicator.AddComponent<SpriteRenderer>();
            indicator.SetActive(false);
            BoxCollider2D collider = prefab.AddComponent<BoxCollider2D>();
            collider.size = new Vector2(Castle.GridSizeX, Castle.GridSizeY);
            collider.isTrigger = true;
            collider.enabled = false; // BeginState switches the colliders on
            Animator animator = prefab.AddComponent<Animator>();
            animator.AddState("Off", 1f, "Off");
            CastleGridCell cell = prefab.AddComponent<CastleGridCell>();
            GameHost.Set(cell, "_animator", animator);
            GameHost.Set(cell, "_indicator", indicator);
            GameHost.Set(cell, "_statusSprite", Enum.GetNames(typeof(GridStatus)).Select(status => (Sprite)AssetLoader.BlankArt(typeof(Sprite), "GridCell" + status)).ToArray());
            prefab.AddComponent<HostName>();
            GameHost.AfterLoad(() => GameHost.Set(cell, "_ordersInLayer", GameHost.Assets.Get<OrdersInLayer>("OrdersInLayer")));
            return prefab;
        }

        /// <summary>
        /// An inventory cell: icon, selection frame, free count, power cost, upgrade badges, and the EventTrigger whose
        /// PointerDown/PointerUp entries call InventoryCellController.PointerDown/PointerUp.
        /// </summary>
        private static GameObject BuildInventoryCell()
        {
            GameObject prefab = Engine.CreatePrefab(InventoryCellPrefab, typeof(RectTransform));
            prefab.AddComponent<Image>();
            InventoryCellController cell = prefab.AddComponent<InventoryCellController>();
            GameHost.Set(cell, "_image", GameHost.Make("Icon", prefab.transform, ui: true).AddComponent<Image>());
            GameHost.Set(cell, "_selection", GameHost.Make("Selection", prefab.transform, ui: true).AddComponent<Image>());
            GameHost.Set(cell, "_quantity", Text("Quantity", prefab.transform));
            GameHost.Set(cell, "_powerCost", Text("PowerCost", prefab.transform));
            GameHost.Set(cell, "_itemPowerCost", Text("ItemPowerCost", prefab.transform));
            GameHost.Set(cell, "_archetypes", ArchetypeBadges(prefab.transform));
            EventTrigger trigger = prefab.AddComponent<EventTrigger>();
            PointerRelay relay = prefab.AddComponent<PointerRelay>();
            trigger.triggers.Add(TriggerEntry(EventTriggerType.PointerDown, relay.Down));
            trigger.triggers.Add(TriggerEntry(EventTriggerType.PointerUp, relay.Up));
            prefab.AddComponent<HostName>();
            return prefab;
        }

        /// <summary>
        /// Builds the building mode into the Kingdom scene. Returns the build canvas, its back-to-kingdom button, the panel
        /// blocker and the inventory's scroll view, which the first-time tutorial points at.
        /// </summary>
        private static (Canvas canvas, GameObject returnButton, GameObject panelBlocker, ScrollRect inventoryScroll) BuildBuilding(Castle castle, Workshop workshop)
        {
            Canvas canvas = UiRoot("BuildingInventoryCanvas");
            CastlePowerBarController powerBar = GameHost.Make("CastlePowerBar", canvas.transform, ui: true).AddComponent<CastlePowerBarController>();
            powerBar.FillBar = GameHost.Make("Fill", powerBar.transform, ui: true).AddComponent<Image>();
            powerBar.CurrentValueText = Text("Current", powerBar.transform);
            powerBar.MaxValueText = Text("Max", powerBar.transform);
            powerBar.ValueChangeAnimationCurve = AnimationCurve.Linear(0f, 0f, 1f, 1f);
            powerBar.ValueChangeAnimationLength = 0.5f;
            GameObject panelBlocker = GameHost.Make("BuildingPanelBlocker", canvas.transform, ui: true);
            panelBlocker.SetActive(false);

            // The building area over the castle's grid (Castle.Width × Height cells around the castle's position); the cells go under it.
            GameObject areaObject = GameHost.Make("BuildingArea");
            areaObject.SetActive(false);
            areaObject.transform.position = castle.transform.position;
            areaObject.layer = LayerMask.NameToLayer("Ignore Raycast");
            BoxCollider2D areaCollider = areaObject.AddComponent<BoxCollider2D>();
            areaCollider.isTrigger = true;
            areaCollider.size = new Vector2(Castle.Width * Castle.GridSizeX, Castle.Height * Castle.GridSizeY);
            areaCollider.offset = new Vector2(0f, (Castle.Height - 1) * Castle.GridSizeY / 2f);
            BuildingArea area = areaObject.AddComponent<BuildingArea>();

            GameObject managerObject = GameHost.Make("CastleBuildManager");
            managerObject.SetActive(false);
            CastleBuildManager manager = managerObject.AddComponent<CastleBuildManager>();
            manager.Castle = castle;
            GameHost.Set(manager, "_buildingArea", area);
            GameHost.Set(manager, "_cellPrefab", GameHost.Prefab(GridCellPrefab));
            GameHost.Set(manager, "_buildCanvas", canvas.gameObject);
            GameHost.Set(manager, "GridCellsLayerMask", (LayerMask)(1 << LayerMask.NameToLayer(GridCellsLayer)));
            GameHost.Set(manager, "_castleFileSavingSlots", GameHost.Assets.FirstOfType(typeof(CastleFileSavingSlots)));
            GameHost.Set(manager, "_screenshot", managerObject.AddComponent<Screenshot>());
            managerObject.SetActive(true);

            // The dragged item's image, following the pointer.
            ItemVessel vessel = GameHost.Make("ItemVessel", canvas.transform, ui: true).AddComponent<ItemVessel>();
            Image vesselImage = vessel.gameObject.AddComponent<Image>();
            vesselImage.enabled = false;
            GameHost.Set(vessel, "_image", vesselImage);

            // The inventory panel: made inactive so that its references are set before its Awake (which hides it again).
            GameObject inventoryObject = GameHost.Make("Inventory", canvas.transform, ui: true);
            inventoryObject.SetActive(false);
            InventoryController inventory = inventoryObject.AddComponent<InventoryController>();
            Transform panel = inventory.transform;
            GameHost.Set(inventory, "_exteriorButton", TabButton("TabPressed(0)", panel, () => inventory.TabPressed(0)));
            GameHost.Set(inventory, "_interiorButton", TabButton("TabPressed(1)", panel, () => inventory.TabPressed(1)));
            GameHost.Set(inventory, "_weaponsButton", TabButton("TabPressed(2)", panel, () => inventory.TabPressed(2)));
            GameHost.Set(inventory, "_decorationsButton", TabButton("TabPressed(3)", panel, () => inventory.TabPressed(3)));
            GameHost.Set(inventory, "_settingsButton", TabButton("TabPressed(4)", panel, () => inventory.TabPressed(4)));
            GameHost.Set(inventory, "_demolishButton", TabButton("DemolishButtonPressed", panel, inventory.DemolishButtonPressed));
            GameHost.Set(inventory, "_demolishText", Text("DemolishText", panel));
            Button kingdomButton = TabButton("GoToKingdom", panel, inventory.GoToKingdom);
            GameHost.Set(inventory, "_kingdomButton", kingdomButton);
            GameHost.Set(inventory, "_mergeButton", TabButton("MergeButtonPressed", panel, inventory.MergeButtonPressed));
            GameHost.Set(inventory, "_workshopButton", TabButton("WorkshopButtonPressed", panel, inventory.WorkshopButtonPressed).gameObject);
            GameHost.Set(inventory, "_challengeButton", TabButton("ChallengeButtonPressed", panel, inventory.ChallengeButtonPressed).gameObject);
            GameHost.Set(inventory, "_workshopPopup", workshop);
            GameHost.Set(inventory, "_groupButton", OwnButton<InventoryGroupButton>("InventoryGroupButton", panel));
            GameHost.Set(inventory, "_scrapButton", OwnButton<InventoryScrapButton>("InventoryScrapButton", panel));
            OwnButton<InventorySortingButton>("InventorySortingButton", panel);
            InventoryOrdersButton orders = OwnButton<InventoryOrdersButton>("InventoryOrdersButton", panel);
            GameHost.Make("Ascending", orders.transform, ui: true);  // child 0 shows while ascending, child 1 while descending
            GameHost.Make("Descending", orders.transform, ui: true);
            GameHost.Set(inventory, "_defaultTabColorNotSelected", new Color(1f, 1f, 1f, 0.5f));
            GameHost.Set(inventory, "_defaultTabColorSelected", Color.white);
            GameHost.Set(inventory, "_demolishTabColorActive", Color.red);

            // One toggle per castle blueprint slot: switching it on loads that blueprint.
            ToggleGroup castleSelection = GameHost.Make("CastleSelectionGroup", panel, ui: true).AddComponent<ToggleGroup>();
            int slots = GameHost.Assets.Get<StartingValues>("StartingValues").AmountOfCastleBlueprints;
            for (int slot = 1; slot <= slots; slot++)
            {
                int number = slot;
                Toggle toggle = GameHost.Make($"LoadPlayerCastle({number})", castleSelection.transform, ui: true).AddComponent<Toggle>();
                toggle.group = castleSelection;
                toggle.onValueChanged.AddListener(on =>
                {
                    if (on)
                    {
                        inventory.LoadPlayerCastle(number);
                    }
                });
            }
            inventory.CastleSelectionGroup = castleSelection;

            // The item panel: a scroll view whose content holds one view per item kind, each with its item groups; and the description.
            inventory.ItemPanel = (RectTransform)GameHost.Make("ItemPanel", panel, ui: true).transform;
            ScrollRect scroll = GameHost.Make("InventoryScrollView", inventory.ItemPanel, ui: true).AddComponent<ScrollRect>();
            scroll.content = (RectTransform)GameHost.Make("Content", scroll.transform, ui: true).transform;
            inventory._inventoryView = scroll;
            inventory._inventoryContent = scroll.content.gameObject.AddComponent<ContentSizeFitter>();
            GameHost.Set(inventory, "_roomBlocksView", ItemView("RoomBlocksView", scroll.content, InventoryItemType.RoomBlockItem));
            GameHost.Set(inventory, "_interiorsView", ItemView("InteriorsView", scroll.content, InventoryItemType.InteriorItem));
            GameHost.Set(inventory, "_weaponsView", ItemView("WeaponsView", scroll.content, InventoryItemType.WeaponItem));
            GameHost.Set(inventory, "_decorationsView", ItemView("DecorationsView", scroll.content, InventoryItemType.DecorationItem));
            GameHost.Set(inventory, "_settingsView", GameHost.Make("SettingsView", scroll.content, ui: true).transform);
            GameObject description = GameHost.Make("InventoryDescription", panel, ui: true);
            inventory._descriptionContent = description.AddComponent<ContentSizeFitter>();
            GameHost.Set(inventory, "_itemName", Text("ItemName", description.transform));
            GameHost.Set(inventory, "_itemDescriptionText", Text("ItemDescription", description.transform));
            GameHost.Set(inventory, "_inventoryGridCellPrefab", GameHost.Prefab(InventoryCellPrefab));
            GameHost.Set(inventory, "_weaponSettingsViewPrefab", GameHost.Prefab(WeaponSettingsViewPrefab));
            GameHost.Set(inventory, "_interiorsSettingsViewPrefab", GameHost.Prefab(InteriorsSettingsViewPrefab));
            inventory.MergePopup = BuildMergePopup(canvas.transform);
            inventoryObject.SetActive(true); // InventoryController.Awake (when the scene wakes): builds the cells, then hides the panel

            // The canvas is awake with the scene (the inventory registers itself and hides), then hidden until BeginState shows it.
            canvas.gameObject.AddComponent<BuildCanvasAnimation>().Panel = inventoryObject;
            return (canvas, kingdomButton.gameObject, panelBlocker, scroll);
        }

        /// <summary>
        /// The Forge's merge popup, closed. Its Animator: Idle → (Merge) the merge animation, whose end event calls Ready and
        /// leads to Inspect ((Skip) jumps there) → (Claim) Idle. One merge slot per item the Forge takes (3).
        /// </summary>
        private static MergePopup BuildMergePopup(Transform parent)
        {
            GameObject popupObject = GameHost.Make("MergePopup", parent, ui: true);
            popupObject.SetActive(false);
            Animator animator = popupObject.AddComponent<Animator>();
            animator.AddState("Idle", 1f, "Idle");
            animator.AddState("Merging", 2f, "MergeActivated", "Inspect");
            animator.AddState("Inspect", 1f, "Inspect");
            animator.AddTransition("Merge", "Merging");
            animator.AddTransition("Skip", "Inspect");
            animator.AddTransition("Claim", "Idle");
            animator.AddTriggerEvent("Merge", 2f, "Ready");
            MergePopup popup = popupObject.AddComponent<MergePopup>();
            ResultSlot result = GameHost.Make("ResultSlot", popupObject.transform, ui: true).AddComponent<ResultSlot>();
            GameHost.Set(result, "_glow", GameHost.Make("Glow", result.transform, ui: true).AddComponent<Image>());
            GameHost.Set(result, "_icon", GameHost.Make("Icon", result.transform, ui: true).AddComponent<Image>());
            GameHost.Set(result, "_score", Text("Score", result.transform));
            GameHost.Set(popup, "_resultSlot", result);
            var slots = new MergeSlot[3];
            for (int i = 0; i < slots.Length; i++)
            {
                slots[i] = GameHost.Make("MergeSlot" + i, popupObject.transform, ui: true).AddComponent<MergeSlot>();
                GameHost.Set(slots[i], "_icon", GameHost.Make("Icon", slots[i].transform, ui: true).AddComponent<Image>());
                GameHost.Set(slots[i], "_score", Text("Score", slots[i].transform));
                GameHost.Set(slots[i], "_archetypes", ArchetypeBadges(slots[i].transform));
            }
            GameHost.Set(popup, "_mergeSlots", slots);
            ScrapDisplay scrap = GameHost.Make("ScrapDisplay", popupObject.transform, ui: true).AddComponent<ScrapDisplay>();
            GameHost.Set(scrap, "_text", Text("Text", scrap.transform));
            scrap.gameObject.SetActive(false);
            GameHost.Set(popup, "_scrapDisplay", scrap);
            GameHost.MakeButton("Merge", popupObject.transform, popup.Merge);
            GameHost.MakeButton("Close", popupObject.transform, popup.Close);
            return popup;
        }

        // ------------------------------------------------------------------ helpers


        /// <summary>A button whose image is its target graphic (the inventory tints its tabs).</summary>
        private static Button TabButton(string name, Transform parent, UnityEngine.Events.UnityAction onClick)
        {
            Button button = GameHost.MakeButton(name, parent, onClick);
            button.targetGraphic = button.GetComponent<Image>();
            return button;
        }

        /// <summary>A button with a component that adds its own click listener (sorting, orders, group and scrap buttons).</summary>
        private static T OwnButton<T>(string name, Transform parent) where T : Component
        {
            GameObject go = GameHost.Make(name, parent, ui: true);
            go.SetActive(false);
            Button button = go.AddComponent<Button>();
            button.targetGraphic = go.AddComponent<Image>();
            T component = go.AddComponent<T>();
            if (!(component is InventoryOrdersButton))
            {
                GameHost.Set(component, "_text", Text("Text", go.transform));
            }
            go.SetActive(true);
            return component;
        }

        private static InventoryItemView ItemView(string name, Transform parent, InventoryItemType type)
        {
            GameObject view = GameHost.Make(name, parent, ui: true);
            foreach (ItemGroupType groupType in s_itemGroups[type])
            {
                GameObject groupObject = GameHost.Make(groupType.ToString(), view.transform, ui: true);
                InventoryItemGroup group = groupObject.AddComponent<InventoryItemGroup>();
                group.Type = groupType;
                group.Group = GameHost.Make("Items", groupObject.transform, ui: true).transform;
            }
            return view.AddComponent<InventoryItemView>();
        }

        private static Archetypes ArchetypeBadges(Transform parent)
        {
            GameObject archetypesObject = GameHost.Make("Archetypes", parent, ui: true);
            Archetypes archetypes = archetypesObject.AddComponent<Archetypes>();
            var badges = new List<Archetype>();
            foreach (ArcheType type in new[] { ArcheType.Beast, ArcheType.Talon, ArcheType.Fervor, ArcheType.Impervius })
            {
                GameObject badgeObject = GameHost.Make(type.ToString(), archetypesObject.transform, ui: true);
                Archetype badge = badgeObject.AddComponent<Archetype>();
                badge.Type = type;
                GameHost.Set(badge, "_text", Text("Text", badgeObject.transform));
                badgeObject.SetActive(false);
                badges.Add(badge);
            }
            GameHost.Set(archetypes, "_archetypes", badges);
            archetypesObject.SetActive(false);
            return archetypes;
        }

        private static EventTrigger.Entry TriggerEntry(EventTriggerType type, UnityEngine.Events.UnityAction<BaseEventData> call)
        {
            var entry = new EventTrigger.Entry { eventID = type };
            entry.callback.AddListener(call);
            return entry;
        }
    }

    /// <summary>
    /// The inventory cell prefab's EventTrigger entries as the editor stores them (persistent calls of
    /// InventoryCellController.PointerDown/PointerUp on the same object, kept by each instantiated cell).
    /// </summary>
    public class PointerRelay : MonoBehaviour
    {
        public void Down(BaseEventData eventData) => GetComponent<InventoryCellController>().PointerDown();

        public void Up(BaseEventData eventData) => GetComponent<InventoryCellController>().PointerUp();
    }

    /// <summary>
    /// Names an instantiated grid cell or inventory cell after what it stands for, so host lines can point at it:
    /// grid cells "Cell_Y_X" (row from the bottom, column from the left), inventory cells "Item_" + the item
    /// (WoodT1, CatapultT1, FootmenT1, …; an upgraded weapon adds its upgrades and its name).
    /// </summary>
    public class HostName : MonoBehaviour
    {
        private void Start()
        {
            CastleGridCell gridCell = GetComponent<CastleGridCell>();
            if (gridCell != null)
            {
                name = $"Cell_{gridCell._Ypos}_{gridCell._Xpos}";
                return;
            }
            InventoryCellController cell = GetComponent<InventoryCellController>();
            if (cell != null && cell.ItemData != null)
            {
                name = "Item_" + ItemName(cell.ItemData);
            }
        }

        public static string ItemName(InventoryItem item)
        {
            switch (item)
            {
                case RoomBlockInventoryItem block:
                    return block.Material.ToString();
                case WeaponInventoryItem weapon:
                    string upgrades = weapon.AnyUpgrade() ? "_" + string.Join("", weapon.Upgrades) : "";
                    string named = string.IsNullOrEmpty(weapon.Name) ? "" : "_" + weapon.Name.Replace(' ', '_');
                    return $"{weapon.WeaponType}T{weapon.Tier}{upgrades}{named}";
                case InteriorInventoryItem interior:
                    return $"{interior.Interior}T{interior.Tier}";
                case DecorationInventoryItem decoration:
                    return $"{decoration.Decoration}T{decoration.Tier}";
                default:
                    return item.ItemType.ToString();
            }
        }
    }

    /// <summary>
    /// The build canvas's animation: once the scene has woken, the canvas hides until CastleBuildManager.BeginState shows it,
    /// and the inventory panel (which hides itself in its Awake) shows with the canvas.
    /// </summary>
    public class BuildCanvasAnimation : MonoBehaviour
    {
        public GameObject Panel;
        private bool _woken;

        private void Start()
        {
            _woken = true;
            gameObject.SetActive(false);
        }

        private void OnEnable()
        {
            if (_woken)
            {
                Panel.SetActive(true);
            }
        }
    }
}
