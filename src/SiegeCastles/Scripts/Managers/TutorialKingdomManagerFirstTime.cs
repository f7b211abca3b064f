/*
 * Runs two scripted first-time tutorials in the kingdom scene as per-frame state machines built on
 * the shared TutorialManager.TutorialState. Awake and Update pick the same branch: tutorial 1
 * while PlayerData.ActivateFirstTutorial is 1, otherwise tutorial 2 until
 * PlayerData.Tutorial2Completed is set. Each frame the matching Update method checks the current
 * game state and tutorial state, shows or hides navigation UI, places an animated pointing finger
 * on the next target and moves the state forward. Dialogue end callbacks and a coroutine that
 * watches for clicks provide the other transitions. There is only one finger object, so each
 * Activate call moves it and replaces its camera, layer and scale; the last tutorial 1 dialogue
 * ends the tutorial and disables this GameObject.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using BayatGames.SaveGameFree;
using DG.Tweening;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using UnityUtilities;

namespace SiegeCastles
{
    /// <summary>
    /// Singleton placed in the scene. Every serialized reference below is used without a null
    /// check, so each one has to be assigned in the inspector for the step that uses it to run.
    /// </summary>
    public class TutorialKingdomManagerFirstTime : ImmortalSingletonBase<TutorialKingdomManagerFirstTime>
    {
        /// <summary>
        /// Its Rooms and Weapons counts are the conditions that move the tutorial 1 building steps
        /// forward.
        /// </summary>
        [Tooltip("Here reference To playerCastle")] 
        [SerializeField] private Castle _castle;

        /// <summary>
        /// Read for RewardSlots, ChestData.SelectedSlotIndices and AcceptRewardsButton when the
        /// chest steps place the finger.
        /// </summary>
        [Tooltip("Here reference To chest")]
        [SerializeField] private Chest _chest;
        
        /// <summary>
        /// Holds the ActivateTap and ActivateDrag bools that the finger methods set and clear.
        /// </summary>
        [Tooltip("Here reference To Left Island animator")] 
        [SerializeField] private Animator _firstExperienceAnimator;
        
        /// <summary>
        /// Kept hidden at the start of tutorial 1. EnableSpecificUI, the end of the chest dialogue
        /// and ResetTutorialEffects show it again.
        /// </summary>
        [SerializeField] private GameObject _kingdomUIMotherPanel;
        [SerializeField] private GameObject _screenSpaceUI;
        [SerializeField] private GameObject _optionsPanel;
        
        [Tooltip("Here reference To ReturnToKingdomButton in BuildingInventoryCanvas")]
        [SerializeField] private GameObject _returnToKingdomButton;
        
        /// <summary>
        /// Active while the player has to drag from the inventory, and hidden again once the
        /// required blocks are placed.
        /// </summary>
        [SerializeField] private GameObject _buildingPanelBlocker;
        
        [Tooltip("Here reference To FirstExperience TutorialFinger")]
        [SerializeField] private RectTransform _tutorialFinger;
        /// <summary>
        /// Its worldCamera is reassigned on every finger activation. In the Transform overload its
        /// RectTransform sizeDelta is also the area that the finger position is mapped into.
        /// </summary>
        [Tooltip("Here reference To FirstExperience TutorialFinger")]
        [SerializeField] private Canvas _tutorialFingerCanvas;
        
        /// <summary>
        /// Toggled only by tutorial 2. PointerClicker checks every raycast hit, not just the top
        /// one, so the highlighted target can still be clicked while this blocker covers the
        /// screen.
        /// </summary>
        [Tooltip("Here reference To _tutorial raycast blocker")]
        [SerializeField] private GameObject _tutorialRaycastBlocker;
        
        /// <summary>
        /// Its content is scrolled back to local y 0 when tutorial 2 prepares the inventory.
        /// </summary>
        [Tooltip("Here reference To _tutorial raycast blocker")]
        [SerializeField] private ScrollRect _inventoryScrollView;

        [Space]
        
        [Tooltip("Here reference To Reward Chest Camera")]
        [SerializeField] private Camera _rewardChestCamera;

        [Space]

        [Tooltip("Here reference To TapHereToBuild")]
        [SerializeField] private Transform _tapHereToBuildPoint;
        [Tooltip("Here reference To DragFromHerePoint")]
        [SerializeField] private RectTransform _dragFromHerePoint;
        
        [Tooltip("Here reference To TapHereToChangeInventoryTab")] 
        [SerializeField] private RectTransform _tapHereToChangeInventoryTab;
        [Tooltip("Here reference To TapHereToReturnKingdomFromBuilding")]
        [SerializeField] private RectTransform _tapHereToReturnKingdomFromBuilding;
        
        [Tooltip("Here reference To TapHereToBeginBattle")] 
        [SerializeField] private RectTransform _tapHereToBeginBattle;
        [Tooltip("Here reference To TapHereToStartChest")] 
        [SerializeField] private RectTransform _tapHereToBeginChest;
        [Tooltip("Here reference To TapHereToOpenChest")]
        [SerializeField] private RectTransform _tapHereToOpenChest;
        [Tooltip("Here reference To TapHereToOpenKingdom")]
        [SerializeField] private RectTransform _tapHereToOpenKingdom;
        [Tooltip("Here reference To TapHereToOpenBuilding")]
        [SerializeField] private RectTransform _tapHereToOpenBuilding;
        [Tooltip("Here reference To TapHereToConfirmFarmConstruction")]
        [SerializeField] private Transform _tapHereToConfirmFarmConstruction;
        
        [Header("UIElements")]
        [SerializeField] private GameObject _toChestButton;
        [SerializeField] private GameObject _toStoreButton;
        [SerializeField] private GameObject _toSocialButton;
        [SerializeField] private GameObject _toCastleButton;
        [SerializeField] private GameObject _toKingdomButton;
        [SerializeField] private GameObject _toBuildingButton;
        [SerializeField] private GameObject _toBattleButton;
        [SerializeField] private GameObject _toLeaderboardButton;
        [SerializeField] private GameObject _storeHCButton;
        [SerializeField] private GameObject _profilePanel;
        /// <summary>
        /// Hidden when the chest opens and shown again once the rewards are accepted, so the player
        /// cannot leave the chest early.
        /// </summary>
        [Tooltip("Here reference To _chestReturnToKingdomButton in ChestCanvas")]
        [SerializeField] private GameObject _chestReturnToKingdomButton;
        
        [Header("Tutorial 2")] 
        [SerializeField] private Button _TapHereToSelectWalls;
        [SerializeField] private RectTransform _TapHereToSelectMerge;
        [SerializeField] private RectTransform _TapHereToStartMerge;
        /// <summary>
        /// Its Button component is switched off while a merge is pending and switched back on when
        /// the popup is ready, so the popup can only be closed at that point.
        /// </summary>
        [SerializeField] private Button _TapHereToCloseMerge;

        /// <summary>
        /// The camera and scale from the last full ActivateTutorialFinger call, reused by the
        /// two-argument overload.
        /// </summary>
        private Camera _tutorialFingerCamera;

        private Vector3 _tutorialFingerScale;

        /// <summary>
        /// Grows only while tutorial 2 is in Tutorial2State2, to delay the first block prompt by
        /// one second.
        /// </summary>
        private float _elapsedTime;

        /// <summary>
        /// The running PointerClicker coroutine, or null. At most one is tracked at a time.
        /// </summary>
        private Coroutine _pointerClickerCoroutine;

        /// <summary>
        /// Only the first instance registers and runs setup. A later one returns straight away and
        /// neither touches the canvas nor starts a dialogue.
        /// </summary>
        private void Awake()
        {
            if (GenericManager<TutorialKingdomManagerFirstTime>.Instance != null) return;
                GenericManager<TutorialKingdomManagerFirstTime>.Instance = this;

            // Until a finger activation picks another camera, the finger canvas renders through
            // the main camera.
            _tutorialFingerCanvas.worldCamera = GenericManager<TransitionManager>.Instance.MainCamera;

            // The same selection as in Update, so setup and per-frame logic always follow the same
            // tutorial.
            if (GenericManager<PlayerManager>.Instance.PlayerData.ActivateFirstTutorial == 1)
            {
                AwakeTutorial1();
            }
            else if (!GenericManager<PlayerManager>.Instance.PlayerData.Tutorial2Completed)
            {
                AwakeTutorial2();
            }
        }

        /// <summary>
        /// Sets up tutorial 1: the screen-space UI is shown, the options and kingdom panels are
        /// hidden, and the store hard-currency button stops responding while its object stays
        /// visible.
        /// </summary>
        private void AwakeTutorial1()
        {
            _screenSpaceUI.SetActive(true);
            _optionsPanel.SetActive(false);
            _kingdomUIMotherPanel.SetActive(false);
            _storeHCButton.GetComponent<Button>().enabled = false;
            
            // ReturnToKingdomFromBattle means the scene was loaded again after the tutorial
            // battle, so the third dialogue is played here instead of the opening one. Both use
            // the same end handler, which branches on the state.
            if (GenericManager<TutorialManager>.Instance.TutorialState == TutorialState.ReturnToKingdomFromBattle)
            {
                GenericManager<DialogueManager>.Instance.StartDialogue(DialogueType.KingdomTutorialDialogue3,
                    OnTutorial1DialogueProgressing);
            }
            else
            {
                GenericManager<DialogueManager>.Instance.StartDialogue(DialogueType.KingdomTutorialDialogue1,
                    OnTutorial1DialogueProgressing);
            }
        }

        /// <summary>
        /// Only arms the first tutorial 2 state. UpdateTutorial2 then waits until the player is in
        /// building mode.
        /// </summary>
        private void AwakeTutorial2()
        {
            GenericManager<TutorialManager>.Instance.TutorialState = TutorialState.Tutorial2State0;
        }

        /// <summary>
        /// Sets the tutorial state after a delay. It must be run with StartCoroutine; calling it
        /// directly only creates the iterator and changes nothing.
        /// </summary>
        private IEnumerator ChangeTutorialState(TutorialState tutorialState, float time)
        {
            yield return new WaitForSeconds(time);
            
            GenericManager<TutorialManager>.Instance.TutorialState = tutorialState;
        }
        
        private void Update()
        {
            if (GenericManager<PlayerManager>.Instance.PlayerData.ActivateFirstTutorial == 1)
            {
                UpdateTutorial1();
            }
            
            else if (!GenericManager<PlayerManager>.Instance.PlayerData.Tutorial2Completed)
            {
                UpdateTutorial2();
            }
        }

        /// <summary>
        /// An else-if chain, so at most one tutorial 2 state is handled per frame. A step that
        /// needs a click sets the state to None and hands the next state to a PointerClicker
        /// callback.
        /// </summary>
        private void UpdateTutorial2()
        {
            if (GenericManager<TutorialManager>.Instance.TutorialState == TutorialState.Tutorial2State0)
            {
                if (GenericManager<StateManager>.Instance.CurrentState == GameState.Building)
                {
                    // The forge entry is found by casting BuildingType.Forge to an index into the
                    // Buildings list.
                    var building = GenericManager<KingdomManager>.Instance.KingdomData.Buildings[(int)BuildingType.Forge];
                    // An already upgraded forge means tutorial 2 has nothing left to do. This is
                    // the only place that writes Tutorial2Completed, so the flag is saved on a
                    // later load that starts again in Tutorial2State0.
                    if (building.Tier > 0)
                    {
                        GenericManager<PlayerManager>.Instance.PlayerData.Tutorial2Completed = true;
                        GenericManager<TutorialManager>.Instance.TutorialState = TutorialState.None;
                    }
                    else if (!GenericManager<CastleBuildManager>.Instance.IsDisabled && 
                             GenericManager<CastleBuildManager>.Instance.Castle.GetPowerScore() >= 200)
                    {
                        building.Tier = 1;
                        building.UpgradeLevel = 1;
                        GenericManager<CastleBuildManager>.Instance.IsDisabled = true;
                        ItemVessel.ItemVesselRef.IsDisabled = true;
                        EscapeButton.IsPressable = false;
                        _tutorialRaycastBlocker.SetActive(true);
                        GenericManager<AnalyticsManager>.Instance.SendAnalyticsBuilding(AnalyticsManager.ProgressionStatus.Complete, JobType.BuildingTierUpgrade, building);
                        GenericManager<DialogueManager>.Instance.StartDialogue(DialogueType.Tutorial2Dialogue1, OnTutorial2DialogueProgressing);
                        GenericManager<TutorialManager>.Instance.TutorialState = TutorialState.Tutorial2State1;
                        GenericManager<KingdomManager>.Instance.SaveKingdomData();
                        GenericManager<AnalyticsManager>.Instance.SendTutorialProgressionEvent(GameAnalyticsProgression.FTETutorial2Dialogue1Start);
                    }
                }
            }           
            else if (GenericManager<TutorialManager>.Instance.TutorialState == TutorialState.Tutorial2State2)
            {
                // Time keeps adding up while no matching cell exists. After the first second the
                // cell search repeats every frame until a WoodT1 room block cell appears.
                _elapsedTime += Time.deltaTime;
                if (_elapsedTime >= 1.0f)
                {
                    DeactivateTutorialFinger();
                    // Looks for the first inventory cell holding a WoodT1 room block, which
                    // includes the three blocks added when the first dialogue ended. The cast is
                    // safe because ItemType is checked first.
                    foreach (var cell in InventoryController.InvController.UICells)
                    {
                        if (cell.ItemData.ItemType == InventoryItemType.RoomBlockItem 
                            && ((RoomBlockInventoryItem)cell.ItemData).Material == BlockMaterial.WoodT1)
                        {
                            _tutorialFinger.localScale = new Vector2(_tutorialFinger.localScale.x * -1, _tutorialFinger.localScale.y);
                            ActivateTutorialFinger(cell.GetComponent<RectTransform>(),
                                AnimationParameters.ActivateTap.ToString(),
                                GenericManager<TransitionManager>.Instance.MainCamera,
                                Vector3.one);
                            
                            ActivatePointerClicker(cell.gameObject,
                                () => GenericManager<TutorialManager>.Instance.TutorialState =
                                    TutorialState.Tutorial2State3);
                            
                            // None stops this step from repeating. The click callback passed above
                            // restores progress by setting Tutorial2State3.
                            GenericManager<TutorialManager>.Instance.TutorialState = TutorialState.None;
                            GenericManager<AnalyticsManager>.Instance.SendTutorialProgressionEvent(GameAnalyticsProgression.FTETutorial2PromptToSelectBlock);
                            break;
                        }
                    }
                }
            }
            else if (GenericManager<TutorialManager>.Instance.TutorialState == TutorialState.Tutorial2State3)
            {
                _tutorialFinger.localScale = new Vector2(_tutorialFinger.localScale.x * -1, _tutorialFinger.localScale.y);
                ActivateTutorialFinger(_TapHereToSelectMerge,
                    AnimationParameters.ActivateTap.ToString(),
                    GenericManager<TransitionManager>.Instance.MainCamera,
                    Vector3.one);
                
                // The click is passed on to the merge control, and then the finger is hidden and
                // the state moves to Tutorial2State4.
                ActivatePointerClicker(_TapHereToSelectMerge.gameObject,
                    () =>
                    {
                        GenericManager<TutorialManager>.Instance.TutorialState = TutorialState.Tutorial2State4;
                        DeactivateTutorialFinger();
                    });
                
                GenericManager<TutorialManager>.Instance.TutorialState = TutorialState.None;
                GenericManager<AnalyticsManager>.Instance.SendTutorialProgressionEvent(GameAnalyticsProgression.FTETutorial2PromptToPressMerge);
            }
            else if (GenericManager<TutorialManager>.Instance.TutorialState == TutorialState.Tutorial2State4)
            {
                // While a merge is possible, the close button is disabled and the raycast blocker
                // is lifted so the player can confirm the merge.
                if (InventoryController.InvController.MergePopup.MergeIsPossible)
                {
                    _TapHereToCloseMerge.enabled = false;
                    _tutorialRaycastBlocker.SetActive(false);
                    GenericManager<TutorialManager>.Instance.TutorialState = TutorialState.Tutorial2State5;
                    GenericManager<AnalyticsManager>.Instance.SendTutorialProgressionEvent(GameAnalyticsProgression.FTETutorial2ConfirmMerge);
                }
            }
            else if (GenericManager<TutorialManager>.Instance.TutorialState == TutorialState.Tutorial2State5)
            {
                // When MergeIsPossible becomes false again, the blocker goes back up before the
                // result popup is waited for.
                if (!InventoryController.InvController.MergePopup.MergeIsPossible)
                {
                    _tutorialRaycastBlocker.SetActive(true);
                    GenericManager<TutorialManager>.Instance.TutorialState = TutorialState.Tutorial2State6;
                }
            }
            else if (GenericManager<TutorialManager>.Instance.TutorialState == TutorialState.Tutorial2State6)
            {
                // Waits until the popup reports IsReady before it enables and points at the close
                // button.
                if (InventoryController.InvController.MergePopup.IsReady)
                {
                    _TapHereToCloseMerge.enabled = true;
                    var taphereToClosePopUp = _TapHereToCloseMerge.GetComponent<RectTransform>();
                    ActivateTutorialFinger(taphereToClosePopUp,
                        AnimationParameters.ActivateTap.ToString(),
                        GenericManager<TransitionManager>.Instance.MainCamera,
                        Vector3.one);
                    
                    ActivatePointerClicker(taphereToClosePopUp.gameObject,
                        () => GenericManager<TutorialManager>.Instance.TutorialState = TutorialState.Tutorial2State7);
                    
                    GenericManager<TutorialManager>.Instance.TutorialState = TutorialState.None;
                }
                
            }
            else if (GenericManager<TutorialManager>.Instance.TutorialState == TutorialState.Tutorial2State7)
            {
                // Closing the popup ends the scripted part: building and item dragging are
                // unlocked, and the second dialogue's end handler clears the state and makes
                // escape pressable again.
                DeactivateTutorialFinger();
                GenericManager<DialogueManager>.Instance.StartDialogue(DialogueType.Tutorial2Dialogue2, OnTutorial2DialogueProgressing);
                GenericManager<TutorialManager>.Instance.TutorialState = TutorialState.Tutorial2State8;
                GenericManager<CastleBuildManager>.Instance.IsDisabled = false;
                ItemVessel.ItemVesselRef.IsDisabled = false;
                _tutorialRaycastBlocker.SetActive(false);
                GenericManager<AnalyticsManager>.Instance.SendTutorialProgressionEvent(GameAnalyticsProgression.FTETutorial2Dialogue2Start);
            }
        }
        
        /// <summary>
        /// Made of independent if blocks that each read the state again, so several can run in one
        /// frame. For example, entering building mode in IndicateBuilding passes through
        /// IndicateDragFromMaterials into WaitingForMaterialBuild within the same Update.
        /// </summary>
        private void UpdateTutorial1()
        {
            if (GenericManager<StateManager>.Instance.CurrentState == GameState.Building
                && GenericManager<TutorialManager>.Instance.TutorialState == TutorialState.IndicateBuilding)
            {
                GenericManager<AnalyticsManager>.Instance.SendTutorialProgressionEvent(GameAnalyticsProgression.FTEKingdomBuildingEnter);
                // Building-mode navigation is hidden so the player can only drag blocks until the
                // tutorial shows the return button.
                _toBuildingButton.SetActive(false);
                _kingdomUIMotherPanel.SetActive(false);
                _returnToKingdomButton.SetActive(false);
                GenericManager<TutorialManager>.Instance.TutorialState = TutorialState.IndicateDragFromMaterials;
                DeactivateTutorialFinger();
            }
            if (GenericManager<StateManager>.Instance.CurrentState == GameState.Building
                && GenericManager<TutorialManager>.Instance.TutorialState == TutorialState.IndicateDragFromMaterials)
            {
                ActivateTutorialFinger(_dragFromHerePoint,
                    AnimationParameters.ActivateDrag.ToString(),
                    GenericManager<TransitionManager>.Instance.MainCamera,
                    Vector3.one);
                
                GenericManager<TutorialManager>.Instance.TutorialState = TutorialState.WaitingForMaterialBuild;
                _buildingPanelBlocker.SetActive(true);
            }

            if (GenericManager<StateManager>.Instance.CurrentState == GameState.Building
                && GenericManager<TutorialManager>.Instance.TutorialState == TutorialState.WaitingForMaterialBuild)
            {
                // Whenever nothing is being dragged and the castle has at most two rooms, the drag
                // hint is applied again every frame.
                if (ItemVessel.ItemVesselRef.CurrentlyDraggedItemController == null && _castle.Rooms.Count <= 2)
                {
                    ActivateTutorialFinger(_dragFromHerePoint,
                        AnimationParameters.ActivateDrag.ToString(),
                        GenericManager<TransitionManager>.Instance.MainCamera,
                        Vector3.one);
                }

                // A third room finishes the block step. The finger then moves to the inventory
                // tab, and the blocker is lifted so that tab can be tapped.
                if (_castle.Rooms.Count > 2)
                {
                    DeactivateTutorialFinger();
                    GenericManager<TutorialManager>.Instance.TutorialState = TutorialState.TapWeapons;
                    
                    _tutorialFinger.localScale = new Vector2(_tutorialFinger.localScale.x * -1, _tutorialFinger.localScale.y);
                    
                    ActivateTutorialFinger(_tapHereToChangeInventoryTab,
                        AnimationParameters.ActivateTap.ToString(),
                        GenericManager<TransitionManager>.Instance.MainCamera,
                        Vector3.one);
                    
                    _buildingPanelBlocker.SetActive(false);
                    GenericManager<AnalyticsManager>.Instance.SendTutorialProgressionEvent(GameAnalyticsProgression.FTECastleBlocksPlaced);
                }
            }
            
            // Moves on only once the inventory's selected layer is the weapon layer, which means
            // the player has changed tab.
            if (GenericManager<StateManager>.Instance.CurrentState == GameState.Building
                && GenericManager<TutorialManager>.Instance.TutorialState == TutorialState.TapWeapons
                && InventoryController.InvController.SelectedLayer == InventoryItemType.WeaponItem)
            {
                GenericManager<TutorialManager>.Instance.TutorialState = TutorialState.DragFromWeapons;
                _tutorialFinger.localScale = new Vector2(_tutorialFinger.localScale.x * -1, _tutorialFinger.localScale.y);
                ActivateTutorialFinger(_dragFromHerePoint,
                    AnimationParameters.ActivateDrag.ToString(),
                    GenericManager<TransitionManager>.Instance.MainCamera,
                    Vector3.one);
                
                _buildingPanelBlocker.SetActive(true);
            }
            
            if (GenericManager<StateManager>.Instance.CurrentState == GameState.Building
                && GenericManager<TutorialManager>.Instance.TutorialState == TutorialState.DragFromWeapons)
            {
                if (ItemVessel.ItemVesselRef.CurrentlyDraggedItemController == null)
                {
                    ActivateTutorialFinger(_dragFromHerePoint,
                        AnimationParameters.ActivateDrag.ToString(),
                        GenericManager<TransitionManager>.Instance.MainCamera,
                        Vector3.one);
                }
                
                // Checks at least two rooms and at least one weapon. The state changes here, so
                // the weapon block runs only once after this.
                if (_castle.Rooms.Count > 1 && _castle.Weapons.Count > 0)
                {
                    DeactivateTutorialFinger();
                    GenericManager<DialogueManager>.Instance.StartDialogue(DialogueType.KingdomTutorialDialogue2,
                        OnTutorial1DialogueProgressing);
                    GenericManager<TutorialManager>.Instance.TutorialState = TutorialState.TapToReturnKingdom;
                    GenericManager<AnalyticsManager>.Instance.SendTutorialProgressionEvent(GameAnalyticsProgression.FTECastleWeaponPlaced);
                }
            }
            
            // Runs every frame while in the kingdom: only the battle button stays visible and the
            // finger stays on it until the state changes.
            if (GenericManager<StateManager>.Instance.CurrentState == GameState.Kingdom
                && GenericManager<TutorialManager>.Instance.TutorialState == TutorialState.TapToBattle)
            {
                _buildingPanelBlocker.SetActive(false);
                
                var enableList = new List<GameObject>();
                enableList.Add(_toBattleButton);
                EnableSpecificUI(enableList);
                
                ActivateTutorialFinger(_tapHereToBeginBattle,
                    AnimationParameters.ActivateTap.ToString(),
                    GenericManager<TransitionManager>.Instance.MainCamera,
                    Vector3.one);
            }

            // Leaving the kingdom for battle clears the hint. Play picks up again in
            // AwakeTutorial1 when ReturnToKingdomFromBattle is set.
            if (GenericManager<StateManager>.Instance.CurrentState == GameState.ExitKingdom
                && GenericManager<TutorialManager>.Instance.TutorialState == TutorialState.TapToBattle)
            {
                DeactivateTutorialFinger();
                GenericManager<TutorialManager>.Instance.TutorialState = TutorialState.None;
            }
            
            // Here and in the chest blocks below, the state is set to None after one action so
            // that action is not repeated every frame. None of these blocks sets the following
            // state itself.
            if (GenericManager<StateManager>.Instance.CurrentState == GameState.Kingdom
                && GenericManager<TutorialManager>.Instance.TutorialState == TutorialState.TapToBeginChest)
            {
                ActivateTutorialFinger(_tapHereToBeginChest,
                    AnimationParameters.ActivateTap.ToString(),
                    GenericManager<TransitionManager>.Instance.MainCamera,
                    Vector3.one);
                
                GenericManager<TutorialManager>.Instance.TutorialState = TutorialState.None;
            }
            
            if (GenericManager<StateManager>.Instance.CurrentState == GameState.Chest
                && GenericManager<TutorialManager>.Instance.TutorialState == TutorialState.TapToOpenChest)
            {
                // Inside the chest view the finger goes through the chest camera at half size, and
                // the chest's own return button is hidden.
                ActivateTutorialFinger(_tapHereToOpenChest,
                    AnimationParameters.ActivateTap.ToString(),
                    _rewardChestCamera,
                    new Vector3(0.5f, 0.5f, 1f));

                _chestReturnToKingdomButton.SetActive(false);
                GenericManager<TutorialManager>.Instance.TutorialState = TutorialState.None;
            }
            
            if (GenericManager<StateManager>.Instance.CurrentState == GameState.Chest
                && GenericManager<TutorialManager>.Instance.TutorialState == TutorialState.WaitingForChest)
            {
                DeactivateTutorialFinger();
                GenericManager<TutorialManager>.Instance.TutorialState = TutorialState.None;
            }
            
            if (GenericManager<StateManager>.Instance.CurrentState == GameState.Chest
                && GenericManager<TutorialManager>.Instance.TutorialState == TutorialState.TapToChooseChestReward)
            {
                // Points at the second reward slot (index 1), so the chest must have at least two
                // slots.
                ActivateTutorialFinger(_chest.RewardSlots[1].GetComponent<RectTransform>(),
                    AnimationParameters.ActivateTap.ToString(),
                    _rewardChestCamera,
                    new Vector3(0.5f, 0.5f, 1f));
                GenericManager<TutorialManager>.Instance.TutorialState = TutorialState.None;
            }

            if (GenericManager<StateManager>.Instance.CurrentState == GameState.Chest
                && GenericManager<TutorialManager>.Instance.TutorialState == TutorialState.TapToUnlockChestReward)
            {
                DeactivateTutorialFinger();
                // Points at the hard-currency button of the first slot not yet chosen. If every
                // slot is already selected, the finger stays hidden and the state is still
                // cleared.
                for (var i = 0; i < _chest.RewardSlots.Count; i++)
                {
                    if (!_chest.ChestData.SelectedSlotIndices.Contains(i))
                    {
                        ActivateTutorialFinger(_chest.RewardSlots[i].HCButton.GetComponent<RectTransform>(),
                            AnimationParameters.ActivateTap.ToString(),
                            _rewardChestCamera,
                            new Vector3(0.5f, 0.5f, 1f));
                        break;
                    }
                }
                
                GenericManager<TutorialManager>.Instance.TutorialState = TutorialState.None;
            }
            
            if (GenericManager<StateManager>.Instance.CurrentState == GameState.Chest
                && GenericManager<TutorialManager>.Instance.TutorialState == TutorialState.TapToClaimChestRewards)
            {
                // The accept button is made visible first. The finger then targets the button's
                // parent RectTransform, not the button.
                _chest.AcceptRewardsButton.gameObject.SetActive(true);
                ActivateTutorialFinger(_chest.AcceptRewardsButton.transform.parent.GetComponent<RectTransform>(),
                    AnimationParameters.ActivateTap.ToString(),
                    _rewardChestCamera,
                    new Vector3(0.5f, 0.5f, 1f));
                GenericManager<TutorialManager>.Instance.TutorialState = TutorialState.None;
            }
            
            if (GenericManager<StateManager>.Instance.CurrentState == GameState.Chest
                && GenericManager<TutorialManager>.Instance.TutorialState == TutorialState.ChestRewardsAccepted)
            {
                // The return button hidden when the chest opened is shown again so the player can
                // go back to the kingdom.
                _chestReturnToKingdomButton.SetActive(true);
                var tapReturnKingdomPoint =
                    _chestReturnToKingdomButton.GetComponent<RectTransform>();
                ActivateTutorialFinger(tapReturnKingdomPoint,
                    AnimationParameters.ActivateTap.ToString(),
                    _rewardChestCamera,
                    new Vector3(0.5f, 0.5f, 1f));
                if (GenericManager<TutorialManager>.Instance.TutorialState != TutorialState.None)
                {
                    GenericManager<AnalyticsManager>.Instance.SendTutorialProgressionEvent(GameAnalyticsProgression.FTEChestPromptExitToKingdom);
                }

                GenericManager<TutorialManager>.Instance.TutorialState = TutorialState.None;
            }
            
            if (GenericManager<StateManager>.Instance.CurrentState == GameState.Kingdom
                && GenericManager<TutorialManager>.Instance.TutorialState == TutorialState.ReturnToKingdomFromChest)
            {
                // This block runs every frame while the state stays ReturnToKingdomFromChest, so
                // the analytics event is tied to no dialogue running at that moment.
                if (!GenericManager<DialogueManager>.Instance.DialogueRunning)
                {
                    GenericManager<AnalyticsManager>.Instance.SendTutorialProgressionEvent(GameAnalyticsProgression.FTEKingdomTutorialDialogue4Start);
                }
                GenericManager<DialogueManager>.Instance.StartDialogue(DialogueType.KingdomTutorialDialogue4, OnTutorial1DialogueProgressing);
            }
            
            if (GenericManager<StateManager>.Instance.CurrentState == GameState.Kingdom
                && GenericManager<TutorialManager>.Instance.TutorialState == TutorialState.ReturnedKingdomFromChest)
            {
                // With the kingdom UI hidden, the finger points at the open-building control if
                // the panel toggle button is active, and otherwise at the control that opens the
                // kingdom. When the UI is shown and no build order is being confirmed, it points
                // at the first active building card instead.
                if (UIMasterController.Instance.GetUIState() == UIState.Hidden)
                {
                    if (UIMasterController.Instance.TogglePanelControlButtonIsActive())
                    {
                        ActivateTutorialFinger(_tapHereToOpenBuilding,
                            AnimationParameters.ActivateTap.ToString(),
                            GenericManager<TransitionManager>.Instance.MainCamera,
                            Vector3.one);
                        GenericManager<AnalyticsManager>.Instance.SendTutorialProgressionEvent(GameAnalyticsProgression.FTEKingdomPromptBuild);
                    }
                    else
                    {
                        ActivateTutorialFinger(_tapHereToOpenKingdom,
                            AnimationParameters.ActivateTap.ToString(),
                            GenericManager<TransitionManager>.Instance.MainCamera,
                            Vector3.one);
                    }
                }
                else if(BuildingPanelMasterController.Instance.GetStatus() != BuildingMasterPanelStatus.ConfirmBuildOrder)
                {
                    var buildingCard = KingdomCanvasController.Instance.KingdomBuildingsListController.Cards.Find(o => o.gameObject.activeSelf);
                    ActivateTutorialFinger(buildingCard.CardTop,
                        AnimationParameters.ActivateTap.ToString(),
                        GenericManager<TransitionManager>.Instance.MainCamera,
                        Vector3.one);
                }

                // Any active job is taken to mean the farm build was ordered, which starts the
                // farm-building dialogue below.
                if (GenericManager<JobManager>.Instance.GetActiveJobs().Count > 0)
                {
                    GenericManager<AnalyticsManager>.Instance.SendTutorialProgressionEvent(GameAnalyticsProgression.FTEKingdomFarmBuildStart);
                    GenericManager<TutorialManager>.Instance.TutorialState = TutorialState.BeginBuildingFarm;
                }
            }
            
            // These tail blocks do not check the game state, so they also run while the player is
            // outside the kingdom view.
            if (GenericManager<TutorialManager>.Instance.TutorialState == TutorialState.BeginBuildingFarm)
            {
                DeactivateTutorialFinger();
                GenericManager<DialogueManager>.Instance.StartDialogue(DialogueType.KingdomTutorialDialogue5,
                    OnTutorial1DialogueProgressing);
                GenericManager<TutorialManager>.Instance.TutorialState = TutorialState.BuildingFarm;
                GenericManager<AnalyticsManager>.Instance.SendTutorialProgressionEvent(GameAnalyticsProgression.FTEKingdomTutorialDialogue5Start);
            }

            // When the farm's job is ready and the panel is not already showing completion, the
            // player is pointed at the confirm point. The kingdom button's EventTrigger is
            // switched off so the player cannot leave during this step.
            if (GenericManager<TutorialManager>.Instance.TutorialState == TutorialState.BuildingFarm
                && KingdomStateManager.Instance.KingdomController.GetBuilding(BuildingType.Farm).ActiveJobReady()
                && BuildingPanelMasterController.Instance.GetStatus() != BuildingMasterPanelStatus.BuildingCompleted)
            {
                GenericManager<AnalyticsManager>.Instance.SendTutorialProgressionEvent(GameAnalyticsProgression.FTEKingdomFarmBuildEnd);
                ActivateTutorialFinger(_tapHereToConfirmFarmConstruction,
                    AnimationParameters.ActivateTap.ToString(),
                    GenericManager<TransitionManager>.Instance.MainCamera,
                    Vector3.one);
                
                _toKingdomButton.GetComponentInChildren<EventTrigger>().enabled = false;
                GenericManager<TutorialManager>.Instance.TutorialState = TutorialState.WaitingForFarm;
            }

            // An empty job list means the farm construction was confirmed. The list panels are
            // closed before the sixth dialogue.
            if (GenericManager<TutorialManager>.Instance.TutorialState == TutorialState.WaitingForFarm
                && GenericManager<JobManager>.Instance.GetActiveJobs().Count == 0)
            {
                DeactivateTutorialFinger();
                GenericManager<TutorialManager>.Instance.TutorialState = TutorialState.FarmBuilt;
                GenericManager<DialogueManager>.Instance.StartDialogue(DialogueType.KingdomTutorialDialogue6,
                    OnTutorial1DialogueProgressing);
                KingdomCanvasController.Instance.CloseListPanels();
            }
            
            if (GenericManager<TutorialManager>.Instance.TutorialState == TutorialState.BeginTask)
            {
                // Until the task confirm view is open, the finger points at the first task card
                // when the UI is shown, or at the confirm point when it is hidden. After that view
                // opens, an empty job list moves the state to FarmConstructionTaskReady.
                if (BuildingPanelMasterController.Instance.GetStatus() != BuildingMasterPanelStatus.ConfirmTask)
                {
                    if (UIMasterController.Instance.GetUIState() != UIState.Hidden)
                    {
                        var taskCard = KingdomCanvasController.Instance.KingdomTaskListController.Cards[0];
                        ActivateTutorialFinger(taskCard.CardTop,
                            AnimationParameters.ActivateTap.ToString(),
                            GenericManager<TransitionManager>.Instance.MainCamera,
                            Vector3.one);
                    }
                    else
                    {
                        ActivateTutorialFinger(_tapHereToConfirmFarmConstruction,
                            AnimationParameters.ActivateTap.ToString(),
                            GenericManager<TransitionManager>.Instance.MainCamera,
                            Vector3.one);
                    }
                }
                else if(GenericManager<JobManager>.Instance.GetActiveJobs().Count == 0)
                {
                    GenericManager<TutorialManager>.Instance.TutorialState = TutorialState.FarmConstructionTaskReady;
                }
            }

            if (GenericManager<TutorialManager>.Instance.TutorialState == TutorialState.TapToHardCurrencyTimeSkip)
            {
                DeactivateTutorialFinger();
                // Targets the first card whose hard-currency time-skip button is active. If there
                // is none, the state stays the same and the search runs again next frame.
                foreach (var taskCard in KingdomCanvasController.Instance.KingdomTaskListController.Cards)
                {
                    if (taskCard.HardCurrencyTimeSkip.gameObject.activeSelf)
                    {
                        ActivateTutorialFinger(taskCard.HardCurrencyTimeSkip.GetComponent<RectTransform>(),
                            AnimationParameters.ActivateTap.ToString(),
                            GenericManager<TransitionManager>.Instance.MainCamera,
                            Vector3.one);
                        GenericManager<TutorialManager>.Instance.TutorialState = TutorialState.WaitingForHardCurrencyTimeSkip;
                        break;
                    }
                }
            }
            
            // Moves straight on, so the TapToTaskResult block below runs in the same frame.
            if (GenericManager<TutorialManager>.Instance.TutorialState == TutorialState.HardCurrencyTimeSkipReady)
            {
                GenericManager<TutorialManager>.Instance.TutorialState = TutorialState.TapToTaskResult;
            }
            
            if (GenericManager<TutorialManager>.Instance.TutorialState == TutorialState.TapToTaskResult)
            {
                DeactivateTutorialFinger();
                // Points at the first unrestricted task card. The state moves to
                // WaitingForTaskResult even when no card matches, and then the finger stays
                // hidden.
                foreach (var taskCard in KingdomCanvasController.Instance.KingdomTaskListController.Cards)
                {
                    if (!taskCard.IsRestricted)
                    {
                        ActivateTutorialFinger(taskCard.CardTop,
                            AnimationParameters.ActivateTap.ToString(),
                            GenericManager<TransitionManager>.Instance.MainCamera,
                            Vector3.one);
                        break;
                    }
                }
                GenericManager<TutorialManager>.Instance.TutorialState = TutorialState.WaitingForTaskResult;
            }
            
            if(GenericManager<TutorialManager>.Instance.TutorialState == TutorialState.TaskResultReady)
            {
                DeactivateTutorialFinger();
                GenericManager<AnalyticsManager>.Instance.SendTutorialProgressionEvent(GameAnalyticsProgression.FTEKingdomFarmTaskStart);
                GenericManager<DialogueManager>.Instance.StartDialogue(DialogueType.KingdomTutorialDialogue7,
                    OnTutorial1DialogueProgressing);
                GenericManager<TutorialManager>.Instance.TutorialState = TutorialState.TaskGoingOn;
            }
        }
        
        /// <summary>
        /// Stops any earlier watcher first, so only the newest target and callback are ever
        /// pending.
        /// </summary>
        public void ActivatePointerClicker(GameObject target, Action onClicked)
        {
            DisablePointerClicker();
            if (_pointerClickerCoroutine != null) return;
            _pointerClickerCoroutine = StartCoroutine(PointerClicker(target, onClicked));
        }
        
        public void DisablePointerClicker()
        {
            if (_pointerClickerCoroutine != null)
                StopCoroutine(_pointerClickerCoroutine);
            _pointerClickerCoroutine = null;
        }
        
        /// <summary>
        /// Checks once per frame, starting on the frame after it starts. On a left-button press it
        /// raycasts through all UI raycasters. If any hit is exactly the target object (a child
        /// does not count), it sends OnPointerClick to the target, runs onClicked and exits.
        /// Presses that miss the target are ignored.
        /// </summary>
        private IEnumerator PointerClicker(GameObject target, Action onClicked)
        {
            var loop = true;
            while (loop)
            {
                yield return null;
                if (Input.GetMouseButtonDown(0))
                {
                    var pointer = new PointerEventData(EventSystem.current) { position = Input.mousePosition };
                    var raycastResults = new List<RaycastResult>();
                    EventSystem.current.RaycastAll(pointer, raycastResults);
                    foreach (var result in raycastResults)
                    {
                        if (result.gameObject == target)
                        {
                            target.SendMessage("OnPointerClick", pointer);
                            
                            onClicked();
                            loop = false;
                            break;
                        }
                    }
                }
            }
            // Cleared on normal exit, so a new clicker can be started from inside onClicked or
            // afterwards.
            _pointerClickerCoroutine = null;
        }
        
        /// <summary>
        /// Every branch acts only when called with a null line and picks its work from the current
        /// tutorial state. The branches are plain ifs, so any that set a state matched by a later
        /// branch would also run in the same call.
        /// </summary>
        private void OnTutorial1DialogueProgressing(DialogueConfiguration.DialogueLine line)
        {
            // A null line in state None is the end of the opening dialogue, which starts the
            // building hint.
            if (line == null && GenericManager<TutorialManager>.Instance.TutorialState == TutorialState.None)
            {
                GenericManager<AnalyticsManager>.Instance.SendTutorialProgressionEvent(GameAnalyticsProgression.FTEKingdomEnter);
                GenericManager<TutorialManager>.Instance.TutorialState = TutorialState.IndicateBuilding;
                _screenSpaceUI.SetActive(true);
                _toBuildingButton.SetActive(true);
                ActivateTutorialFinger(_tapHereToBuildPoint,
                    AnimationParameters.ActivateTap.ToString(),
                    GenericManager<TransitionManager>.Instance.MainCamera,
                    Vector3.one);
            }
            if (line == null && GenericManager<TutorialManager>.Instance.TutorialState == TutorialState.TapToReturnKingdom)
            {
                GenericManager<AnalyticsManager>.Instance.SendTutorialProgressionEvent(GameAnalyticsProgression.FTEKingdomBuildingComplete);
                _returnToKingdomButton.SetActive(true);
                _tutorialFinger.localScale = new Vector2(_tutorialFinger.localScale.x * -1, _tutorialFinger.localScale.y);
                ActivateTutorialFinger(_tapHereToReturnKingdomFromBuilding,
                    AnimationParameters.ActivateTap.ToString(),
                    GenericManager<TransitionManager>.Instance.MainCamera,
                    Vector3.one);
                GenericManager<TutorialManager>.Instance.TutorialState = TutorialState.TapToBattle;
            }
            // The end of the third dialogue leaves only the chest button visible and switches off
            // the battle button's Button component. After 0.1 seconds the state becomes
            // TapToBeginChest, which UpdateTutorial1 then handles.
            if (line == null && GenericManager<TutorialManager>.Instance.TutorialState == TutorialState.ReturnToKingdomFromBattle)
            {
                GenericManager<AnalyticsManager>.Instance.SendTutorialProgressionEvent(GameAnalyticsProgression.FTERealBattleExit);
                DeactivateTutorialFinger();
                _screenSpaceUI.SetActive(true);
                
                var enableList = new List<GameObject>();
                enableList.Add(_toChestButton);
                EnableSpecificUI(enableList);
                
                _toBattleButton.GetComponent<Button>().enabled = false;
                
                StartCoroutine(ChangeTutorialState(TutorialState.TapToBeginChest, 0.1f));
            }
            // Brings back the full navigation bar with most buttons visible but not clickable,
            // leaving the kingdom and building controls for the farm steps.
            if (line == null && GenericManager<TutorialManager>.Instance.TutorialState == TutorialState.ReturnToKingdomFromChest)
            {
                DeactivateTutorialFinger();
                _kingdomUIMotherPanel.SetActive(true);
                _toBattleButton.GetComponent<Button>().enabled = false;
                _toChestButton.GetComponent<Button>().enabled = false;
                _toStoreButton.SetActive(true);
                _toSocialButton.SetActive(true);
                _toCastleButton.SetActive(true);
                _toKingdomButton.SetActive(true);
                _toBattleButton.SetActive(true);
                _toLeaderboardButton.SetActive(false);
                _profilePanel.SetActive(true);
                
                _toStoreButton.GetComponent<Button>().enabled = false;
                _toSocialButton.GetComponentInChildren<EventTrigger>().enabled = false;
                _toCastleButton.GetComponent<Button>().enabled = false;
                _toBattleButton.GetComponent<Button>().enabled = false;
                _toLeaderboardButton.GetComponent<Button>().enabled = false;
                _profilePanel.GetComponent<Button>().enabled = false;
                
                GenericManager<TutorialManager>.Instance.TutorialState = TutorialState.ReturnedKingdomFromChest;
                ActivateTutorialFinger(_tapHereToOpenKingdom,
                    AnimationParameters.ActivateTap.ToString(),
                    GenericManager<TransitionManager>.Instance.MainCamera,
                    Vector3.one);
            }
            
            if (line == null && GenericManager<TutorialManager>.Instance.TutorialState == TutorialState.FarmBuilt)
            {
                ActivateTutorialFinger(_tapHereToConfirmFarmConstruction,
                    AnimationParameters.ActivateTap.ToString(),
                    GenericManager<TransitionManager>.Instance.MainCamera,
                    Vector3.one);
                
                _toKingdomButton.GetComponentInChildren<EventTrigger>().enabled = false;
                GenericManager<TutorialManager>.Instance.TutorialState = TutorialState.BeginTask;
            }

            // Ends tutorial 1 for good. All UI is restored, TutorialManager ends the first-time
            // experience, and this GameObject is disabled so Update and any coroutines started
            // here stop.
            if (line == null && GenericManager<TutorialManager>.Instance.TutorialState == TutorialState.TaskGoingOn)
            {
                GenericManager<TutorialManager>.Instance.TutorialState = TutorialState.EndOfTutorial;
                ResetTutorialEffects();
                GenericManager<AnalyticsManager>.Instance.SendTutorialProgressionEvent(GameAnalyticsProgression.FTEKingdomBuildingComplete);
                GenericManager<TutorialManager>.Instance.EndFirstTimeExperience();
                gameObject.SetActive(false);
                
                GenericManager<EventManager>.Instance.ShowEventPopup();
            }
        }
        
        private void OnTutorial2DialogueProgressing(DialogueConfiguration.DialogueLine line)
        {
            // Prepares the inventory for the merge lesson: it is sorted by type in descending
            // order, the walls tab is pressed, the list is scrolled to the top, three WoodT1 room
            // blocks are added and the castle grid status is refreshed.
            if (line == null && GenericManager<TutorialManager>.Instance.TutorialState == TutorialState.Tutorial2State1)
            {
                InventorySorting.SortType = SortType.Type;
                InventorySorting.Sort(SortOrder.Descend);
                _TapHereToSelectWalls.SendMessage("Press");
                var localPosition = _inventoryScrollView.content.localPosition;
                _inventoryScrollView.content.localPosition = new Vector3(localPosition.x, 0.0f, localPosition.z);
                GenericManager<TutorialManager>.Instance.TutorialState = TutorialState.Tutorial2State2;
                GenericManager<InventoryManager>.Instance.AddRoomBlock(3, BlockMaterial.WoodT1, true, true);
                GenericManager<CastleBuildManager>.Instance.Castle.UpdateGridStatus();
            }
            else if (line == null && GenericManager<TutorialManager>.Instance.TutorialState == TutorialState.Tutorial2State8)
            {
                GenericManager<TutorialManager>.Instance.TutorialState = TutorialState.None;
                EscapeButton.IsPressable = true;
            }
        }
        
        /// <summary>
        /// Shows and enables every control that tutorial 1 hid or disabled, including the store
        /// hard-currency button locked in AwakeTutorial1.
        /// </summary>
        private void ResetTutorialEffects()
        {
            _kingdomUIMotherPanel.SetActive(true);
            _buildingPanelBlocker.SetActive(false);
            
            _toChestButton.SetActive(true);
            _toBattleButton.SetActive(true);
            _toStoreButton.SetActive(true);
            _toSocialButton.SetActive(true);
            _toCastleButton.SetActive(true);
            _toKingdomButton.SetActive(true);
            _toBuildingButton.SetActive(true);
            _toLeaderboardButton.SetActive(true);
            _profilePanel.SetActive(true);
            _optionsPanel.SetActive(true);
            _chestReturnToKingdomButton.SetActive(true); 
            
            _toChestButton.GetComponent<Button>().enabled = true;
            _toBattleButton.GetComponent<Button>().enabled = true;
            _toStoreButton.GetComponent<Button>().enabled = true;
            _toSocialButton.GetComponentInChildren<EventTrigger>().enabled = true;
            _toCastleButton.GetComponent<Button>().enabled = true;
            _toKingdomButton.GetComponentInChildren<EventTrigger>().enabled = true;
            _toLeaderboardButton.GetComponent<Button>().enabled = true;
            _profilePanel.GetComponent<Button>().enabled = true;
            _chestReturnToKingdomButton.GetComponent<Button>().enabled = true;
            _storeHCButton.GetComponent<Button>().enabled = true;
        }
        
        /// <summary>
        /// Hides every navigation button and the profile panel, then shows only the given objects.
        /// For example, passing [_toBattleButton] leaves only the battle button visible. Button
        /// components are left as they are.
        /// </summary>
        private void EnableSpecificUI(List<GameObject> enableObjects)
        {
            _kingdomUIMotherPanel.SetActive(true);
            _toChestButton.SetActive(false);
            _toStoreButton.SetActive(false);
            _toSocialButton.SetActive(false);
            _toCastleButton.SetActive(false);
            _toKingdomButton.SetActive(false);
            _toBuildingButton.SetActive(false);
            _toBattleButton.SetActive(false);
            _toLeaderboardButton.SetActive(false);
            _profilePanel.SetActive(false);

            foreach (var listObject in enableObjects)
            {
                listObject.SetActive(true);
            }
        }

        /// <summary>
        /// For UI targets: the finger copies the target's anchors and world position. Only the
        /// finger's own GameObject is moved to the camera's layer; its children keep their layers.
        /// </summary>
        public void ActivateTutorialFinger(RectTransform point, string animationParameter, Camera camera, Vector3 scale)
        {
            _tutorialFingerCamera = camera;
            _tutorialFingerCanvas.worldCamera = camera;
            _tutorialFinger.gameObject.layer = camera.gameObject.layer;
            
            // A zero vector, such as a default Vector3, falls back to unit scale.
            if (scale.magnitude == 0f) scale = Vector3.one;
            _tutorialFingerScale = scale;
            _tutorialFinger.localScale = scale;
            
            _tutorialFinger.gameObject.SetActive(true);
            _tutorialFinger.anchorMin = point.anchorMin;
            _tutorialFinger.anchorMax = point.anchorMax;
            _tutorialFinger.position = point.position;
            _firstExperienceAnimator.SetBool(animationParameter, true);
        }

        /// <summary>
        /// Only waits when run as a coroutine. A direct call just returns the iterator.
        /// </summary>
        public IEnumerator ActivateTutorialFingerDelayed(RectTransform point, string animationParameter, Camera camera, Vector3 scale, float delay)
        {
            yield return new WaitForSeconds(delay);
            ActivateTutorialFinger(point, animationParameter, camera, scale);
        }
        
        /// <summary>
        /// Reuses the camera and scale from the last full activation.
        /// </summary>
        public void ActivateTutorialFinger(RectTransform point, string animationParameter)
        {
            ActivateTutorialFinger(point, animationParameter, _tutorialFingerCamera, _tutorialFingerScale);
        }
        
        /// <summary>
        /// For world-space targets: the point is projected to viewport space and scaled to the
        /// canvas size, measured from a centre anchor. For a viewport point (0.75, 0.25) on a 1080
        /// by 1920 canvas, the position is (0.75*1080-540, 0.25*1920-960), which is (270, -480).
        /// </summary>
        public void ActivateTutorialFinger(Transform point, string animationParameter, Camera camera, Vector3 scale)
        {
            _tutorialFingerCamera = camera;
            _tutorialFingerCanvas.worldCamera = camera;
            _tutorialFinger.gameObject.layer = camera.gameObject.layer;
            
            if (scale.magnitude == 0f) scale = Vector3.one;
            _tutorialFingerScale = scale;
            _tutorialFinger.localScale = scale;
            
            _tutorialFinger.gameObject.SetActive(true);
            _tutorialFinger.anchorMin = new Vector2(0.5f, 0.5f);
            _tutorialFinger.anchorMax = new Vector2(0.5f, 0.5f);
            
            Vector3 viewPortPosition = camera.WorldToViewportPoint(point.position);
            var dimensions = _tutorialFingerCanvas.GetComponent<RectTransform>();
            Vector2 position = new Vector2(
                viewPortPosition.x * (dimensions.sizeDelta.x) - (dimensions.sizeDelta.x * 0.5f),
                viewPortPosition.y * (dimensions.sizeDelta.y) - (dimensions.sizeDelta.y * 0.5f)
            );
            _tutorialFinger.anchoredPosition = position;
            _firstExperienceAnimator.SetBool(animationParameter, true);
        }
        
        /// <summary>
        /// The only place in this class that clears the animator flags. The activate methods only
        /// ever set a flag to true.
        /// </summary>
        public void DeactivateTutorialFinger()
        {
            _firstExperienceAnimator.SetBool(AnimationParameters.ActivateTap.ToString(), false);
            _firstExperienceAnimator.SetBool(AnimationParameters.ActivateDrag.ToString(), false);
            _tutorialFinger.gameObject.SetActive(false);
        }
    }
}
