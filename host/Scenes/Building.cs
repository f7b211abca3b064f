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
        public const string WorkshopItemPrefab = "WorkshopItem";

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
            GameObject weaponSettings = Engine.CreatePrefab(WeaponSettingsViewPrefab, typeof(RectTransform));
            weaponSettings.SetActive(false); // its OnEnable reads the selected tower top: it waits closed
            weaponSettings.AddComponent<WeaponSettingsView>();
            foreach (WeaponTarget target in Enum.GetValues(typeof(WeaponTarget)))
            {
                WeaponSettingsGroup group = SettingsGroup<WeaponSettingsGroup>(target.ToString(), weaponSettings.transform,
                    Enum.GetNames(typeof(WeaponTargetPriority)).Select(priority => target + priority));
                GameHost.Set(group, "_weaponTarget", target);
            }
            GameHost.AddPrefab(weaponSettings);
            GameObject interiorSettings = Engine.CreatePrefab(InteriorsSettingsViewPrefab, typeof(RectTransform));
            interiorSettings.SetActive(false);
            interiorSettings.AddComponent<InteriorsSettingsView>();
            foreach (RoomInterior troops in new[] { RoomInterior.Footmen, RoomInterior.Pikemen, RoomInterior.Archers })
            {
                InteriorSettingsGroup group = SettingsGroup<InteriorSettingsGroup>(troops.ToString(), interiorSettings.transform,
                    new[] { 10, 25, 100, 200 }.Select(usage => troops + "Usage" + usage));
                GameHost.Set(group, "_RoomInterior", troops);
            }
            GameHost.AddPrefab(interiorSettings);
            // The footmen's and pikemen's garrisons, which fight in battle, are TroopPrefabs'.
            GameHost.AddPrefab(BuildGarrison(RoomInterior.Archers + "Garrison"));
            GameHost.AddPrefab(Engine.CreatePrefab("Decoration_Banner", typeof(SpriteRenderer))); // the banners' DecorationPrefab, on a room's wall
            GameHost.AddPrefab(BuildWorkshopItem(Engine.CreatePrefab(WorkshopItemPrefab, typeof(RectTransform))));
            GameHost.Prefab(WorkshopItemPrefab).AddComponent<HostName>(); // the list's weapons are named after their item
        }

        /// <summary>
        /// An orders group: its text and its four toggles in a toggle group, each calling the group's OnChanged(its index)
        /// when it changes (the editor's persistent calls), named for host lines (e.g. KingHigh, FootmenUsage200).
        /// </summary>
        private static T SettingsGroup<T>(string name, Transform parent, IEnumerable<string> toggleNames) where T : Component
        {
            GameObject groupObject = GameHost.Make(name, parent, ui: true);
            groupObject.SetActive(false);
            groupObject.AddComponent<ToggleGroup>();
            int index = 0;
            foreach (string toggleName in toggleNames)
            {
                GameObject toggleObject = GameHost.Make(toggleName, groupObject.transform, ui: true);
                Toggle toggle = toggleObject.AddComponent<Toggle>();
                ToggleRelay relay = toggleObject.AddComponent<ToggleRelay>();
                relay.Index = index++;
                toggle.onValueChanged.AddListener(relay.Changed);
                toggleObject.AddComponent<EventTrigger>().triggers.Add(TriggerEntry(EventTriggerType.PointerClick, relay.Click));
            }
            T group = groupObject.AddComponent<T>();
            GameHost.Set(group, "_priorityText", Text("Priority", groupObject.transform));
            return group;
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
        /// The archers' garrison interior (PrefabList's ArchersGarrison, one for every tier): the Garrison
        /// with its animators and its battle frame bar, and the troop standing in the room.
        /// </summary>
        private static GameObject BuildGarrison(string name)
        {
            GameObject prefab = Engine.CreatePrefab(name);
            Animator animator = prefab.AddComponent<Animator>();
            animator.AddState("Idle", 1f, "Idle");
            Garrison garrison = prefab.AddComponent<Garrison>();
            garrison.Animator = animator;
            garrison.CharacterRootNodeLocations = new List<float>();
            GameObject troop = GameHost.Make("Troop", prefab.transform);
            troop.AddComponent<SpriteRenderer>();
            Animator troopAnimator = troop.AddComponent<Animator>();
            troopAnimator.AddState("Idle", 1f, "Idle");
            GameHost.Set(garrison, "_characterRootNode", troop.transform);
            GameHost.Set(garrison, "_characterAnimator", troopAnimator);
            Animator cooldown = GameHost.Make("Cooldown", prefab.transform).AddComponent<Animator>();
            cooldown.AddState("Idle", 1f, "Idle");
            GameHost.Set(garrison, "_cooldownAnimator", cooldown);
            GameObject frameBar = GameHost.Make("FrameBar", prefab.transform);
            frameBar.SetActive(false);
            GameHost.Set(garrison, "_sC_BattleInterior_FrameBar", frameBar);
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
            trigger.triggers.Add(TriggerEntry(EventTriggerType.PointerClick, relay.Click));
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
                // The event system hands a click on the toggle to Toggle.OnPointerClick; the host's pointer reaches EventTriggers.
                EventTrigger click = toggle.gameObject.AddComponent<EventTrigger>();
                click.triggers.Add(TriggerEntry(EventTriggerType.PointerClick, data => toggle.OnPointerClick(data as PointerEventData)));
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

            BuildWorkshop(workshop);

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
            Popups.AddButtons(popup);
            return popup;
        }

        /// <summary>
        /// A weapon as the workshop shows it (icon, power, free count, upgrade badges); a press calls WorkshopItem.OnClick.
        /// </summary>
        private static GameObject BuildWorkshopItem(GameObject go)
        {
            go.AddComponent<Image>();
            WorkshopItem item = go.AddComponent<WorkshopItem>();
            item.Frame = GameHost.Make("Frame", go.transform, ui: true);
            item.Frame.SetActive(false);
            GameHost.Set(item, "_image", GameHost.Make("Icon", go.transform, ui: true).AddComponent<Image>());
            GameHost.Set(item, "_power", Text("Power", go.transform));
            GameHost.Set(item, "_count", Text("Count", go.transform));
            GameHost.Set(item, "_arches", ArchetypeBadges(go.transform));
            go.AddComponent<Button>().onClick.AddListener(item.OnClick);
            return go;
        }

        /// <summary>
        /// The Workshop panel on a canvas of its own (shown from the kingdom and from the building mode): the weapon to
        /// upgrade, the archetype toggles, the weapon to consume, the results with their price, the weapon list popup and
        /// the result popup. Its buttons: WorkshopUpgrade.ShowPopup, WorkshopConsume.ShowPopup, WorkshopResults.ShowPopup,
        /// CloseWorkshop; the list's weapons are named Workshop_ + the item (Workshop_CatapultT1).
        /// </summary>
        private static void BuildWorkshop(Workshop workshop)
        {
            workshop.transform.SetParent(UiRoot("WorkshopCanvas").transform, false);
            Transform panel = workshop.transform;

            WorkshopItemPopup list = GameHost.Make("WorkshopItemPopup", panel, ui: true).AddComponent<WorkshopItemPopup>();
            ContentSizeFitter content = GameHost.Make("Content", list.transform, ui: true).AddComponent<ContentSizeFitter>();
            GameHost.Set(list, "_content", content);
            foreach (TowerTopArmStatus type in new[] { TowerTopArmStatus.Catapult, TowerTopArmStatus.Ballista, TowerTopArmStatus.Cannon, TowerTopArmStatus.Trebutchet })
            {
                GameObject groupObject = GameHost.Make(type + "Group", content.transform, ui: true);
                WorkshopItemGroup group = groupObject.AddComponent<WorkshopItemGroup>();
                group.Type = type;
                GameHost.Set(group, "_item", GameHost.Prefab(WorkshopItemPrefab).GetComponent<WorkshopItem>());
                GameHost.Set(group, "_group", GameHost.Make("Items", groupObject.transform, ui: true).transform);
            }
            list.gameObject.SetActive(false);

            WorkshopResultPopup resultPopup = GameHost.Make("WorkshopResultPopup", panel, ui: true).AddComponent<WorkshopResultPopup>();
            GameHost.Set(resultPopup, "_item", BuildWorkshopItem(GameHost.Make("ResultItem", resultPopup.transform, ui: true)).GetComponent<WorkshopItem>());
            TMP_InputField nameInput = GameHost.Make("WeaponNameInput", resultPopup.transform, ui: true).AddComponent<TMP_InputField>();
            nameInput.onValueChanged.AddListener(resultPopup.SetName);
            GameHost.Set(resultPopup, "_input", nameInput);
            Popups.AddButtons(resultPopup);
            resultPopup.gameObject.SetActive(false);

            WorkshopUpgrade upgrade = GameHost.Make("WorkshopUpgrade", panel, ui: true).AddComponent<WorkshopUpgrade>();
            GameHost.Set(upgrade, "_item", BuildWorkshopItem(GameHost.Make("UpgradedItem", upgrade.transform, ui: true)).GetComponent<WorkshopItem>());
            GameHost.Set(upgrade, "_button", GameHost.MakeButton("WorkshopUpgrade.ShowPopup", upgrade.transform, upgrade.ShowPopup));
            GameHost.Set(upgrade, "_popup", list);

            WorkshopArchetypes archetypes = GameHost.Make("WorkshopArchetypes", panel, ui: true).AddComponent<WorkshopArchetypes>();
            ToggleGroup archetypeGroup = GameHost.Make("Toggles", archetypes.transform, ui: true).AddComponent<ToggleGroup>();
            foreach (ArcheType type in new[] { ArcheType.Beast, ArcheType.Talon, ArcheType.Fervor, ArcheType.Impervius })
            {
                GameObject toggleObject = GameHost.Make(type.ToString(), archetypeGroup.transform, ui: true);
                Toggle toggle = toggleObject.AddComponent<Toggle>();
                toggle.group = archetypeGroup;
                WorkshopArchetype archetype = toggleObject.AddComponent<WorkshopArchetype>();
                archetype.Type = type;
                toggle.onValueChanged.AddListener(archetype.OnChanged);
                toggleObject.AddComponent<EventTrigger>().triggers.Add(TriggerEntry(EventTriggerType.PointerClick, data => toggle.OnPointerClick(data as PointerEventData)));
            }
            GameHost.Set(archetypes, "_group", archetypeGroup);

            WorkshopConsume consume = GameHost.Make("WorkshopConsume", panel, ui: true).AddComponent<WorkshopConsume>();
            GameHost.Set(consume, "_item", BuildWorkshopItem(GameHost.Make("ConsumedItem", consume.transform, ui: true)).GetComponent<WorkshopItem>());
            GameHost.Set(consume, "_button", GameHost.MakeButton("WorkshopConsume.ShowPopup", consume.transform, consume.ShowPopup));
            GameHost.Set(consume, "_popup", list);

            WorkshopResults results = GameHost.Make("WorkshopResults", panel, ui: true).AddComponent<WorkshopResults>();
            VerticalLayoutGroup resultRows = GameHost.Make("Results", results.transform, ui: true).AddComponent<VerticalLayoutGroup>();
            foreach (ResultType type in Enum.GetValues(typeof(ResultType)))
            {
                WorkshopResult row = GameHost.Make(type.ToString(), resultRows.transform, ui: true).AddComponent<WorkshopResult>();
                row.Type = type;
                GameHost.Set(row, "_current", Text("Current", row.transform));
                GameHost.Set(row, "_change", Text("Change", row.transform));
                GameHost.Set(row, "_after", Text("After", row.transform));
            }
            GameHost.Set(results, "_group", resultRows);
            GameHost.Set(results, "_button", GameHost.MakeButton("WorkshopResults.ShowPopup", results.transform, results.ShowPopup));
            GameHost.Set(results, "_popup", resultPopup);

            WorkshopScrap price = GameHost.Make("WorkshopScrap", panel, ui: true).AddComponent<WorkshopScrap>();
            GameHost.Set(price, "_text", Text("Price", price.transform));
            GameHost.MakeButton("CloseWorkshop", panel, () => workshop.gameObject.SetActive(false));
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
    /// InventoryCellController.PointerDown/PointerUp on the same object, kept by each instantiated cell). A click calls
    /// both, so that a click sent to the cell (tutorial 2's, past its raycast blocker) selects it as a tap does.
    /// </summary>
    public class PointerRelay : MonoBehaviour
    {
        public void Down(BaseEventData eventData) => GetComponent<InventoryCellController>().PointerDown();

        public void Up(BaseEventData eventData) => GetComponent<InventoryCellController>().PointerUp();

        public void Click(BaseEventData eventData)
        {
            Down(eventData);
            Up(eventData);
        }
    }

    /// <summary>
    /// An orders toggle's wiring as the editor stores it: in its group, a change calls the group's OnChanged(index), and
    /// the event system hands a click to Toggle.OnPointerClick (the host's pointer reaches EventTriggers).
    /// </summary>
    public class ToggleRelay : MonoBehaviour
    {
        public int Index;

        private void Awake() => GetComponent<Toggle>().group = transform.parent.GetComponent<ToggleGroup>();

        public void Changed(bool isOn) => transform.parent.SendMessage("OnChanged", Index);

        public void Click(BaseEventData eventData) => GetComponent<Toggle>().OnPointerClick(eventData as PointerEventData);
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
            WorkshopItem weapon = GetComponent<WorkshopItem>();
            if (weapon != null && weapon.ItemData != null)
            {
                name = "Workshop_" + ItemName(weapon.ItemData);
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
