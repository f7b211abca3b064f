/*
 * Runs the castle-building game state. Each frame Update reads the shared StateManager and calls
 * BeginState, RunState or ExitState. BeginState shows room interiors, frames the camera on the
 * castle, builds grid cells if none exist, refreshes counts and power, and records a baseline of
 * the player's saved castles. RunState tracks the cell under the pointer and leaves for
 * ExitBuilding once another state is requested. ExitState saves the castle and hands over to the
 * kingdom. SaveCurrentCastle compares against the baseline from InitCurrentCastle, so BeginState
 * must run before a save can detect a change.
 */
using System;
using UnityEngine;
using Newtonsoft.Json;
using UnityUtilities;

namespace SiegeCastles {
  public class CastleBuildManager : ImmortalSingletonBase<CastleBuildManager>, IStateManager
  {
    /// <summary>
    /// Cell visibility from the last applied frame; RunState touches every cell only on the frame
    /// this differs from _gridCellsVisibleCurrent.
    /// </summary>
    private bool _gridCellsVisiblePrev;
    private bool _gridCellsVisibleCurrent;

    [SerializeField]
    private CastleFileSavingSlots _castleFileSavingSlots;
    [SerializeField]
    protected BuildingArea _buildingArea;
    [SerializeField]
    private GameObject _cellPrefab;
    [SerializeField]
    protected GameObject _buildCanvas;

    public Castle Castle;
    protected CastlePowerBarController _castlePowerBarController;
    protected int _currentPowerScore;
    private DateTime _buildingStartTime;
    /// <summary>
    /// Hash of the serialized CurrentPlayerCastles, taken by InitCurrentCastle and compared in
    /// SaveCurrentCastle to detect edits.
    /// </summary>
    private int _existingCastleHash;
    /// <summary>
    /// Blueprint slot selected when the baseline was taken; a slot switch alone counts as a change
    /// even if the hash matches.
    /// </summary>
    private int _startCastleSlot;

    [HideInInspector]
    public CastleGridCell CurrentlyOverCell;
    [SerializeField]
    private LayerMask GridCellsLayerMask;

    [SerializeField]
    private global::Screenshot _screenshot;
    /// <summary>
    /// When true, Update returns at once, so no state method or debug key runs.
    /// </summary>
    [HideInInspector]
    public bool IsDisabled = false;
    /// <summary>
    /// True while grid statuses were set by hand through SetGridBuildable(int) or SetGridBlocked
    /// rather than computed by Castle.UpdateGridStatus.
    /// </summary>
    [HideInInspector]
    public bool IsOverride = false;

    protected virtual void Awake()
    {
      // Registers this instance so code using GenericManager<CastleBuildManager>.Instance,
      // including this class's own UpdateCurrentlyOverCell and RefreshMergeIcons, reaches it.
      GenericManager<CastleBuildManager>.Instance = this;
      // The true argument lets the search include inactive children, since the build canvas may
      // start disabled.
      _castlePowerBarController = _buildCanvas.GetComponentInChildren<CastlePowerBarController>(true);
    }

    protected virtual void Update()
    {
      if(IsDisabled) {
        return;
      }

      // A merge in progress pauses building, including the debug save keys below.
      if (GenericManager<StateManager>.Instance.MergeState) {
        return;
      }

      switch (GenericManager<StateManager>.Instance.CurrentState)
      {
        case GameState.BeginBuilding:
          BeginState();
          break;
        case GameState.Building:
          RunState();
          break;
        case GameState.ExitBuilding:
          ExitState();
          break;
        default:
          break;
      }

      // save current castle blueprint
      if (Utility.GetDebugKeyDown("1"))
      {
        // Keys 1 to 9 write to blueprint slots 0 to 8 and key 0 writes to slot 9; each saves the
        // live room grid and facing direction.
        GenericManager<CastleSaveLoader>.Instance.SaveCastleAsJson(_castleFileSavingSlots.CastleBlueprints[0], this.Castle.Y_XRoomGrid, this.Castle.CastleDirection);
      }

      if (Utility.GetDebugKeyDown("2"))
      {
        GenericManager<CastleSaveLoader>.Instance.SaveCastleAsJson(_castleFileSavingSlots.CastleBlueprints[1], this.Castle.Y_XRoomGrid, this.Castle.CastleDirection);
      }

      if (Utility.GetDebugKeyDown("3"))
      {
        GenericManager<CastleSaveLoader>.Instance.SaveCastleAsJson(_castleFileSavingSlots.CastleBlueprints[2], this.Castle.Y_XRoomGrid, this.Castle.CastleDirection);
      }

      if (Utility.GetDebugKeyDown("4"))
      {
        GenericManager<CastleSaveLoader>.Instance.SaveCastleAsJson(_castleFileSavingSlots.CastleBlueprints[3], this.Castle.Y_XRoomGrid, this.Castle.CastleDirection);
      }

      if (Utility.GetDebugKeyDown("5"))
      {
        GenericManager<CastleSaveLoader>.Instance.SaveCastleAsJson(_castleFileSavingSlots.CastleBlueprints[4], this.Castle.Y_XRoomGrid, this.Castle.CastleDirection);
      }

      if (Utility.GetDebugKeyDown("6"))
      {
        GenericManager<CastleSaveLoader>.Instance.SaveCastleAsJson(_castleFileSavingSlots.CastleBlueprints[5], this.Castle.Y_XRoomGrid, this.Castle.CastleDirection);
      }

      if (Utility.GetDebugKeyDown("7"))
      {
        GenericManager<CastleSaveLoader>.Instance.SaveCastleAsJson(_castleFileSavingSlots.CastleBlueprints[6], this.Castle.Y_XRoomGrid, this.Castle.CastleDirection);
      }

      if (Utility.GetDebugKeyDown("8"))
      {
        GenericManager<CastleSaveLoader>.Instance.SaveCastleAsJson(_castleFileSavingSlots.CastleBlueprints[7], this.Castle.Y_XRoomGrid, this.Castle.CastleDirection);
      }

      if (Utility.GetDebugKeyDown("9"))
      {
        GenericManager<CastleSaveLoader>.Instance.SaveCastleAsJson(_castleFileSavingSlots.CastleBlueprints[8], this.Castle.Y_XRoomGrid, this.Castle.CastleDirection);
      }

      if (Utility.GetDebugKeyDown("0"))
      {
        GenericManager<CastleSaveLoader>.Instance.SaveCastleAsJson(_castleFileSavingSlots.CastleBlueprints[9], this.Castle.Y_XRoomGrid, this.Castle.CastleDirection);
      }

      if (Utility.GetDebugKeyDown("p"))
      {
        GenericManager<ResourceManager>.Instance.PowerScoreCheat = true;
      }
    }

    private void UpdateCurrentlyOverCell()
    {
      // Cleared first so the field stays null on frames where the pointer is over no grid-cell
      // collider.
      GenericManager<CastleBuildManager>.Instance.CurrentlyOverCell = null;
      Collider2D hit = Physics2D.OverlapPoint(InputManager.GetPointerPositionInWorld(), GridCellsLayerMask);

      if (hit != null) // we have something!
      {
        GenericManager<CastleBuildManager>.Instance.CurrentlyOverCell = hit.transform.GetComponent<CastleGridCell>();
      }
    }

    public virtual void BeginState()
    {
      // While a transition runs nothing happens and the state stays BeginBuilding, so Update
      // retries on later frames until the transition ends.
      if (!GenericManager<TransitionManager>.Instance.InTransition)
      {

        GenericManager<PopupManager>.Instance.AlwaysOnlinePopup.ToggleAutoActive(GenericManager<FeatureManager>.Instance.ShouldForceOnline(AlwaysOnlineLocation.CastleBuilding));
        GenericManager<AnalyticsManager>.Instance.SendAnalyticsCastleBuildingStarted();
        GenericManager<AudioManager>.Instance.PlayMusic(MusicType.BuildingMusic, 3f);

        foreach(CastleRoomBase room in Castle.Rooms)
        {
          room.ShowInterior(true);
          CastleRoom cRoom = room.GetComponent<CastleRoom>();
          if(cRoom)
          {
            cRoom.ToggleRoomMergeIcons(true);
          }
        }

        // The camera aspect is clamped to the range from 4:3 to 16:9 and mapped to t between 0 and
        // 1, and the camera size blends from 26 down to 20. For example, 16:10 gives t = (1.6 −
        // 1.333) / 0.444 ≈ 0.6 and a size of 26 − 6 × 0.6 = 22.4, so wider screens get a smaller
        // size.
        float maxAspectRatio = 16.0f / 9.0f;
        float minAspectRatio = 4.0f / 3.0f;
        float t = (Mathf.Clamp(GenericManager<TransitionManager>.Instance.MainCamera.aspect, minAspectRatio, maxAspectRatio) - minAspectRatio) / (maxAspectRatio - minAspectRatio);
        int maxFinalCameraSize = 26;
        int minFinalCameraSize = 20;
        float blendedFinalCameraSize = Mathf.Lerp(maxFinalCameraSize, minFinalCameraSize, t);

        _buildCanvas.SetActive(true);

        // Switching to Building here keeps this setup from running again, because the next Update
        // dispatches to RunState instead.
        GenericManager<StateManager>.Instance.ChangeCurrentState(GameState.Building);
        GenericManager<StateManager>.Instance.ChangeNextState(NextGameState.StayInCurrentState);

        GenericManager<TransitionManager>.Instance.OrderTransition(0.5f, 0f);
        // Aims the camera at the middle of the castle's Width × Height footprint, measured in grid
        // units from the castle's position.
        Vector3 cameraPosition = new Vector3(
          Castle.transform.position.x + (Castle.Width / 2f) * Castle.GridSizeX,
          Castle.transform.position.y + Castle.GridSizeY * (Castle.Height / 2f),
          GenericManager<TransitionManager>.Instance.MainCamera.transform.position.z
        );

        GenericManager<TransitionManager>.Instance.OrderOffScreenCameraShift(cameraPosition, blendedFinalCameraSize);

        _buildingArea.gameObject.SetActive(true);

        // Cells are built once and kept; DestroyCells empties GridCells so that the next entry
        // rebuilds them.
        if(Castle.GridCells.Count == 0) {
          this.CreateGrid(Castle.transform.position.y,Castle.transform.position.x);
        }

        foreach(CastleGridCell cell in Castle.GridCells) {
          cell.SetCollider(true);
        }

        // Counts and power must be current before the inventory selection below reads them.
        OnCastleChanged();

        // Takes the baseline that SaveCurrentCastle later compares against.
        InitCurrentCastle();
        _buildingStartTime = TimeManager.GetCurrentTime();

        InventoryController.InvController.SetCastleSelections(!GenericManager<TutorialManager>.Instance.FirstTimeExperienceActive);
        InventoryController.InvController.SetCastleToggleIsOn(GenericManager<PlayerManager>.Instance.PlayerData.CurrentCastleBlueprint);
        InventoryController.InvController.SelectInventory();

        if(GenericManager<PopupManager>.Instance.ChallengePopup.State == NextGameState.ToBuilding) {
          InventoryController.InvController.ChallengeButtonPressed();
        }
      }
    }

    public void BuildForge() {
      // Only a castle scoring at least 200 unlocks the forge, and only while the forge's tier is
      // still 0 or below, so repeat calls grant nothing more.
      if(Castle.GetPowerScore() >= 200) {
        var forgeData = GenericManager<KingdomManager>.Instance.KingdomData.Buildings[(int)BuildingType.Forge];
        if(forgeData.Tier <= 0) {
          forgeData.Tier = 1;
          forgeData.UpgradeLevel = 1;
          GenericManager<InventoryManager>.Instance.AddRoomBlock(3, BlockMaterial.WoodT1, true, false);
          GenericManager<AnalyticsManager>.Instance.SendAnalyticsBuilding(AnalyticsManager.ProgressionStatus.Complete, JobType.BuildingTierUpgrade, forgeData);
          GenericManager<KingdomManager>.Instance.SaveKingdomData();
        }
      }
    }

    public void InitCurrentCastle() {
      // Serializes all player castles and keeps only the string's hash. SaveCurrentCastle repeats
      // this to tell whether anything changed.
      _existingCastleHash = JsonConvert.SerializeObject(GenericManager<SaveLoadManager>.Instance.CurrentPlayerCastles).GetHashCode();
      _startCastleSlot = GenericManager<PlayerManager>.Instance.PlayerData.CurrentCastleBlueprint;
    }

    public virtual void ExitState()
    {
      // Reset on every ExitBuilding frame, even while this method waits for the transition to
      // finish.
      IsOverride = false;
      // Runs once, only when leaving for the kingdom with no transition active. Another NextState
      // leaves the game waiting in ExitBuilding.
      if (GenericManager<StateManager>.Instance.NextState == NextGameState.ToKingdom && !GenericManager<TransitionManager>.Instance.InTransition)
      {
        foreach(CastleGridCell cell in Castle.GridCells) {
          cell.SRend.enabled = false;
        }

        foreach(CastleRoomBase room in Castle.Rooms)
        {
          room.ShowInterior(false);
          CastleRoom cRoom = room.GetComponent<CastleRoom>();
          if(cRoom)
          {
            cRoom.ToggleRoomMergeIcons(false);
          }
        }

        // Saved before the state switch and before the inventory is cleared, while the grid still
        // holds the edited layout.
        SaveCurrentCastle(true);

        GenericManager<AnalyticsManager>.Instance.SendAnalyticsCastleBuilding(TimeManager.GetCurrentTime() - _buildingStartTime);
        // Cleared so a stale start time is not reused if a duration is measured again without
        // BeginState.
        _buildingStartTime = default(DateTime);

        GenericManager<StateManager>.Instance.ChangeCurrentState(GameState.BeginKingdom);
        GenericManager<StateManager>.Instance.ChangeNextState(NextGameState.StayInCurrentState);

        InventoryController.InvController.MergePopup.Close();
        InventoryController.InvController.SetDemolishMode(false);
        InventoryController.InvController.UnSelectInventory();

        this.Castle.UpdateGridStatus();

        foreach(CastleGridCell cell in Castle.GridCells) {
          cell.SetCollider(false);
        }

        _buildCanvas.SetActive(false);
        this.Castle.ShowInterior(false);

        // Requested last, after the build canvas and interiors are hidden.
        _screenshot.TakeShot();
      }
    }

    public virtual void SaveCurrentCastle(bool sendCastleToServer = true)
    {
      // Always writes the live grid into the player's current blueprint slot. The server-side
      // steps below are optional.
      GenericManager<CastleSaveLoader>.Instance.SaveCastleToPlayerManager(GenericManager<PlayerManager>.Instance.PlayerData.CurrentCastleBlueprint, this.Castle.Y_XRoomGrid, this.Castle.CastleDirection);

      if (!sendCastleToServer) {
        return;
      }

      // Castle data goes to matchmaking only when DataHasOffence is set and either the serialized
      // castles' hash or the selected slot differs from the baseline. The analytics event carries
      // an MD5 of the same JSON.
      if(Castle.DataHasOffence) {
        string playerCastles = JsonConvert.SerializeObject(GenericManager<SaveLoadManager>.Instance.CurrentPlayerCastles);
        int newCastleHash = playerCastles.GetHashCode();
        if(!_existingCastleHash.Equals(newCastleHash) || _startCastleSlot != GenericManager<PlayerManager>.Instance.PlayerData.CurrentCastleBlueprint) {
          GenericManager<MatchmakingManager>.Instance.StorePlayerCastleData(null);
          GenericManager<AnalyticsManager>.Instance.SendAnalyticsCastleChanged(Utility.CreateMD5(playerCastles));
        }
      }

      // Opponents are refetched whenever a send was allowed, and the baseline is reset so the next
      // save compares against what was just saved.
      GenericManager<MatchmakingManager>.Instance.FetchOpponents(null);
      InitCurrentCastle();
    }

    public void RunState()
    {
      // Any pending NextState, such as ToKingdom set by ContinueToKingdom, moves the game to
      // ExitBuilding, and ExitState takes over on the next frame.
      if (GenericManager<StateManager>.Instance.NextState != NextGameState.StayInCurrentState)
      {
        GenericManager<StateManager>.Instance.ChangeCurrentState(GameState.ExitBuilding);
      }
      else
      {
        _gridCellsVisibleCurrent = GridCellsShouldBeVisible();

        UpdateCurrentlyOverCell();

        // Mouse button 0 activates the cell found by UpdateCurrentlyOverCell this frame. Outside
        // any cell the click is ignored.
        if (InputManager.IsMouseButtonDown(0) && CurrentlyOverCell != null)
        {
          CurrentlyOverCell.OnActivate();
        }

        if (_gridCellsVisibleCurrent != _gridCellsVisiblePrev)
        {
          foreach (CastleGridCell cell in Castle.GridCells)
          {
            cell.CellsVisible = _gridCellsVisibleCurrent;
            cell.UpdateVisualAppearance();
          }

          _gridCellsVisiblePrev = _gridCellsVisibleCurrent;
        }
      }
    }

    /// <summary>
    /// Builds Height rows of Width cells, starting at y and rising by GridSizeY per row. Width/2 is
    /// integer division: with Width 4, GridSizeX 2 and x 0, the columns sit at −4, −2, 0 and 2.
    /// Cells are added row by row, so list index = Y × Width + X.
    /// </summary>
    public void CreateGrid(float y, float x) {
      float spawnY = y;
      float spawnX = x;
      for (int Ygrid = 0; Ygrid < Castle.Height; Ygrid++)
      {
        for (int Xgrid = 0; Xgrid < Castle.Width; Xgrid++)
        {
          CastleGridCell cell = Instantiate(
            _cellPrefab,
            new Vector2(spawnX - ((Castle.Width / 2) * Castle.GridSizeX) + Xgrid * Castle.GridSizeX, spawnY),
            Quaternion.identity, _buildingArea.transform
          ).GetComponent<CastleGridCell>();
          // Grid coordinates let each cell locate its room data regardless of where it sits in the
          // world.
          cell._Xpos = Xgrid;
          cell._Ypos = Ygrid;

          cell.Castle = Castle;
          Castle.GridCells.Add(cell);
        }

        spawnY += Castle.GridSizeY;
      }
    }

    /// <summary>
    /// Recounts inventory first and then recomputes power, which in turn updates cell availability,
    /// before all cells redraw.
    /// </summary>
    public void OnCastleChanged()
    {
      UpdateInventoryUsedCounts();
      UpdateCastlePowerScore();

      InventoryController.InvController.UpdateVisualAppearanceInAllCells();
    }

    public void UpdateInventoryUsedCounts()
    {
      // Counts are rebuilt from zero on each call, so removed rooms stop counting without separate
      // bookkeeping.
      GenericManager<InventoryManager>.Instance.ClearUsedCounts();

      for (int Y = 0; Y < Castle.Height; ++Y)
      {
        for (int X = 0; X < Castle.Width; ++X)
        {
          RoomData grid = Castle.GetRoomData(Y, X);

          if (grid != null)
          {
            switch (grid.RoomBlockType)
            {
              case RoomBlockType.RoomBlock:
                GenericManager<InventoryManager>.Instance.IncrementUsedCount(InventoryItemType.RoomBlockItem, grid.GetInventoryItemIdentifier(InventoryItemType.RoomBlockItem));

                // Interiors and decorations of the KingsRoom are not counted as used inventory.
                if (grid.RoomInterior != RoomInterior.None && grid.RoomInterior != RoomInterior.KingsRoom)
                {
                  GenericManager<InventoryManager>.Instance.IncrementUsedCount(InventoryItemType.InteriorItem, grid.GetInventoryItemIdentifier(InventoryItemType.InteriorItem));
                }

                if (grid.Decoration != Decoration.None && grid.RoomInterior != RoomInterior.KingsRoom)
                {
                  GenericManager<InventoryManager>.Instance.IncrementUsedCount(InventoryItemType.DecorationItem, grid.GetInventoryItemIdentifier(InventoryItemType.DecorationItem));
                }

                break;
              case RoomBlockType.TowerTop:

                // A tower top counts a weapon only when it is armed. Other block types add
                // nothing.
                if (grid.ArmStatus != TowerTopArmStatus.None)
                {
                  GenericManager<InventoryManager>.Instance.IncrementUsedCount(InventoryItemType.WeaponItem, grid.GetInventoryItemIdentifier(InventoryItemType.WeaponItem));
                }

                break;
            }
          }
        }
      }

      InventoryController.InvController.UpdateUsedCounts();

    }

    public void RefreshMergeIcons()
    {
      foreach(CastleRoomBase room in GenericManager<CastleBuildManager>.Instance.Castle.Rooms)
      {
        // Rooms of type RoomBlock are treated as CastleRoom and have their merge icons re-enabled.
        if(room.RoomData.RoomBlockType == RoomBlockType.RoomBlock)
        {
          ((CastleRoom)room).ToggleRoomMergeIcons(true);
        }
      }
    }

    public virtual void UpdateCastlePowerScore()
    {
      _currentPowerScore = Castle.GetPowerScore();
      int maxPowerScore = GenericManager<ResourceManager>.Instance.GetMaxPowerScore();

      // Feeds the power bar with the score taken from the castle's current layout and the player's
      // maximum.
      _castlePowerBarController.SetPower(_currentPowerScore, maxPowerScore, false);
      InventoryController.InvController.UpdateCellAvailability();
    }
    public void ContinueToKingdom()
    {
      GenericManager<SaveLoadManager>.Instance.Save(false);
      GenericManager<MatchmakingManager>.Instance.CachedOpponent = null;

      // ExitState runs only after TransitionManager reports the transition as finished.
      GenericManager<TransitionManager>.Instance.OrderTransition(0.5f, 1f);
      GenericManager<StateManager>.Instance.ChangeNextState(NextGameState.ToKingdom);
    }

    bool GridCellsShouldBeVisible()
    {
      // The grid is shown while an item is selected or a user function other than None is active.
      return (ItemVessel.ItemVesselRef.Function != UserFunction.None || InventoryController.InvController.CurrentlySelectedItem != null);
    }

    public bool CursorInBuildingArea()
    {
      return _buildingArea.BoxCollider2D.bounds.Contains(InputManager.GetPointerPositionInWorld());
    }

    /// <summary>
    /// Checks the item's cost against the power left. With a maximum of 300 and a current 250, 50
    /// remains, so an item costing 60 fails.
    /// </summary>
    public virtual bool SufficientPowerScore(int itemPowerScore)
    {
      int maxPowerScore = GenericManager<ResourceManager>.Instance.GetMaxPowerScore();
      int remainingPower = maxPowerScore - _currentPowerScore;
      return (remainingPower >= itemPowerScore);
    }

    /// <summary>
    /// Only the cost difference must fit: replacing a 20-point item with a 60-point one needs 40,
    /// which fits in 50 remaining.
    /// </summary>
    public virtual bool SufficientReplacementPowerScore(int itemPowerScore, int existingScore)
    {
      int maxPowerScore = GenericManager<ResourceManager>.Instance.GetMaxPowerScore();
      int remainingPower = maxPowerScore - _currentPowerScore;
      return (remainingPower >= itemPowerScore - existingScore);
    }

    /// <summary>
    /// Drops any manual override and lets the castle recompute every cell's status.
    /// </summary>
    public void UpdateGridStatus() {
      IsOverride = false;
      Castle.UpdateGridStatus();
    }

    public void SetGridBuildable() {
      IsOverride = false;
      Castle.UpdateGridStatus();
    }

    /// <summary>
    /// index counts children of the building area in sibling order. When the area holds only cells
    /// from CreateGrid, this matches the row-major order Y × Width + X. Only that one cell becomes
    /// buildable, and every other child is blocked.
    /// </summary>
    public void SetGridBuildable(int index) {
      IsOverride = true;
      for(int i = 0; i < _buildingArea.transform.childCount; i++) {
        CastleGridCell cell = _buildingArea.transform.GetChild(i).GetComponent<CastleGridCell>();
        if(i == index) {
          cell.ChangeGridStatus(GridStatus.Buildable);
        }
        else {
          cell.ChangeGridStatus(GridStatus.Blocked);
        }
        cell.UpdateVisualAppearance();
      }
    }

    public void SetGridBlocked() {
      IsOverride = true;

      // The castle grid selection is cleared before every cell is marked blocked.
      InventoryController.InvController.UnselectCastleGrid();

      for(int i = 0; i < _buildingArea.transform.childCount; i++) {
        CastleGridCell cell = _buildingArea.transform.GetChild(i).GetComponent<CastleGridCell>();
        cell.ChangeGridStatus(GridStatus.Blocked);
        cell.UpdateVisualAppearance();
      }
    }

    public void DestroyCells() {
      // Destroy takes effect at the end of the frame, so the cell objects still exist this frame.
      // GridCells is emptied immediately, so a later BeginState rebuilds the grid.
      foreach(Transform t in _buildingArea.transform) {
        Destroy(t.gameObject);
      }

      Castle.GridCells.Clear();
    }
  }
}
