/*
 * Acts as a scene-level entry point that routes the kingdom building UI between four sub-panels:
 * build confirmation, build completion, task confirmation and task completion. Callers pass
 * ChangeStatus a status and, for every status except Closed, a building controller. ChangeStatus
 * checks the building's job state and, when allowed, calls DisplaySubPanel, which hides all
 * panels, hands the target and status to the chosen one and activates it. An accept click from a
 * sub-panel runs the building action that matches the stored Status and then closes everything. An
 * exit click closes everything unless the first tutorial is active.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityUtilities;

namespace SiegeCastles
{
    public class BuildingPanelMasterController : MonoBehaviour
    {
        /// <summary>
        /// Set in Awake by each instance, so it refers to the instance that woke most recently.
        /// </summary>
        public static BuildingPanelMasterController Instance;

        /// <summary>
        /// Status is updated even when ChangeStatus then opens no panel, and SubpanelAcceptClicked
        /// acts on this stored value.
        /// </summary>
        public BuildingMasterPanelStatus Status = BuildingMasterPanelStatus.Closed;
        private BuildingController _targetBuildingController;
        private JobSettings _targetJobSettings;
        /// <summary>
        /// Used by the hide-all loops and filled in Awake, so Awake has to run before the first
        /// ChangeStatus.
        /// </summary>
        private List<PanelControllerBase> _allPanels = new List<PanelControllerBase>();

        [SerializeField] private BuildingPanelController _buildingConfirmationPanel = null;
        [SerializeField] private BuildingPanelController _buildingCompletedPanel = null;
        [SerializeField] private ManagePanelController _taskConfirmationPanel = null;
        [SerializeField] private ManagePanelController _taskCompletedPanel = null;

        private void Awake()
        {
            Instance = this;
            _allPanels.Add(_buildingCompletedPanel);
            _allPanels.Add(_buildingConfirmationPanel);
            _allPanels.Add(_taskConfirmationPanel);
            _allPanels.Add(_taskCompletedPanel);
        }

        public void ChangeStatus(BuildingMasterPanelStatus newStatus, BuildingController buildingController = null, JobSettings jobSettings = null)
        {
            Status = newStatus;
            // Every call overwrites the target and job settings, including Closed, which uses the
            // null defaults.
            _targetBuildingController = buildingController;
            _targetJobSettings = jobSettings;

            switch (Status)
            {
                case BuildingMasterPanelStatus.Closed:
                    foreach (var subPanel in _allPanels)
                    {
                        subPanel.gameObject.SetActive(false);
                    }
                    break;
                case BuildingMasterPanelStatus.ConfirmBuildOrder:
                    // A build order opens only when an upgrade operation exists and the building
                    // has no running job; otherwise Status still becomes ConfirmBuildOrder, but no
                    // panel is shown.
                    if (buildingController.ValidateUpgradeOperationType() == UpradeOperationType.None ||
                        !_targetBuildingController.NoActiveJobGoingOn()) break;

                    DisplaySubPanel(_buildingConfirmationPanel, newStatus, buildingController, jobSettings);
                    break;
                case BuildingMasterPanelStatus.BuildingCompleted:
                    DisplaySubPanel(_buildingCompletedPanel, newStatus, buildingController, jobSettings);
                    break;
                case BuildingMasterPanelStatus.ConfirmTask:
                    // A task needs a building with no job running.
                    if (!_targetBuildingController.NoActiveJobGoingOn()) break;
                    DisplaySubPanel(_taskConfirmationPanel, newStatus, buildingController, jobSettings);
                    break;
                case BuildingMasterPanelStatus.TaskCompleted:
                    // The task completion panel serves both TaskCompleted and TaskFailed, and it
                    // opens for either only when the active job is ready.
                    if (!_targetBuildingController.ActiveJobReady()) break;
                    DisplaySubPanel(_taskCompletedPanel, newStatus, buildingController, jobSettings);
                    break;
                case BuildingMasterPanelStatus.TaskFailed:
                    if (_targetBuildingController.ActiveJobReady())
                    {
                        DisplaySubPanel(_taskCompletedPanel, newStatus, buildingController, jobSettings);
                    }
                    break;
                // TimeSkip only records the status and leaves the panels as they are.
                case BuildingMasterPanelStatus.TimeSkip:
                    break;
            }
        }

        /// <summary>
        /// The panel type is decided by whether the panel has a BuildingPanelController component,
        /// and every other panel is cast to ManagePanelController.
        /// </summary>
        private void DisplaySubPanel(PanelControllerBase panelToOpen, BuildingMasterPanelStatus newStatus, BuildingController buildingController, JobSettings jobSettings)
        {
            foreach (var subPanel in _allPanels)
            {
                subPanel.gameObject.SetActive(false);
            }

            // The target and status are passed before SetActive(true) because
            // BuildingPanelController builds its content in OnEnable.
            if (panelToOpen.GetComponent<BuildingPanelController>())
            {
                ((BuildingPanelController)panelToOpen).ReceiveTargetBuilding(buildingController);
                ((BuildingPanelController)panelToOpen).ChangeDisplayStatus(newStatus);
                panelToOpen.gameObject.SetActive(true);
            }
            else
            {
                ((ManagePanelController)panelToOpen).ReceiveTargetBuildingAndJobSettings(buildingController, jobSettings);
                ((ManagePanelController)panelToOpen).ChangeDisplayStatus(newStatus);
                panelToOpen.gameObject.SetActive(true);
            }
        }

        /// <summary>
        /// The action depends on Status at the moment of the click, and after any action
        /// ChangeStatus(Closed) hides all panels and clears the target.
        /// </summary>
        public void SubpanelAcceptClicked()
        {
            switch (Status)
            {
                case BuildingMasterPanelStatus.ConfirmBuildOrder:
                    _targetBuildingController.StartUpgradeJob();
                    break;
                case BuildingMasterPanelStatus.BuildingCompleted:
                    _targetBuildingController.ExecuteActiveJobResult();
                    break;
                case BuildingMasterPanelStatus.ConfirmTask:
                    // The assigned workers are read from the task confirmation panel at the moment
                    // of the click.
                    _targetBuildingController.StartTask(_targetJobSettings, _taskConfirmationPanel.GetAssignedWorkers());
                    break;
                case BuildingMasterPanelStatus.TaskCompleted:
                    _targetBuildingController.ExecuteActiveJobResult();
                    // During the first tutorial, collecting a task result moves the tutorial from
                    // WaitingForTaskResult to TaskResultReady.
                    if (GenericManager<PlayerManager>.Instance.PlayerData.ActivateFirstTutorial == 1
                        && GenericManager<TutorialManager>.Instance.TutorialState == TutorialState.WaitingForTaskResult)
                    {
                        GenericManager<TutorialManager>.Instance.TutorialState = TutorialState.TaskResultReady;
                    }
                    break;
                case BuildingMasterPanelStatus.TaskFailed:
                    _targetBuildingController.ReapFailRewards();
                    break;
            }
            ChangeStatus(BuildingMasterPanelStatus.Closed);
        }

        public BuildingMasterPanelStatus GetStatus()
        {
            return Status;
        }

        public void SubpanelExitClicked()
        {
            // While the first tutorial flag is 1, the exit click is ignored, so the panel can be
            // left only through accept.
            if (GenericManager<PlayerManager>.Instance.PlayerData.ActivateFirstTutorial == 1) return;

            ChangeStatus(BuildingMasterPanelStatus.Closed);
        }
    }
}
