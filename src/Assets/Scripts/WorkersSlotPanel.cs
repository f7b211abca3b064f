/*
 * Tracks how many workers the player assigns to a task, from one up to the lesser of the kingdom's
 * free workers and five slots. It shows that count as lit icons, an "assigned/max" label and the
 * state of two buttons. OpenProtocol sets the starting count, and ToggleWorker and RemoveWorker
 * step it by one. Each of them ends in UpdateTaskInfo, which redraws this panel and then asks
 * every panel controller on UIMasterController to refresh as well.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using UnityUtilities;

namespace SiegeCastles
{
    public class WorkersSlotPanel : MonoBehaviour
    {
        [SerializeField] TextMeshProUGUI _workersValue;
        [SerializeField] Image[] _workersIcons;
        [SerializeField] Button _toggleButton;
        [SerializeField] Image _toggleIcon;
        [SerializeField] Button _removeButton;
        [SerializeField] Image _removeIcon;

        public int WorkersAssigned { get; private set; }
        public int MaxSlots { get { return 5;} }
        /// <summary>
        /// Free workers capped to the slot count: 7 free gives 5, and a negative count gives 0.
        /// </summary>
        public int MaxAvailableWorkers { get { return Mathf.Clamp(AvailableWorkers, 0, MaxSlots);} }
        /// <summary>
        /// Read from KingdomManager on every access, so the limits follow the kingdom's current
        /// state and nothing is cached here.
        /// </summary>
        public int AvailableWorkers { get { return KingdomManager.Instance.GetAvailableWorkers();} }

        public void OpenProtocol()
        {
            // Starts at one worker when any is free and otherwise at zero, so the panel can open
            // with nothing assigned.
            if(AvailableWorkers > 0)
            {
                WorkersAssigned = 1;
            }
            else
            {
                WorkersAssigned = 0;
            }
            UpdateTaskInfo();
        }

        public void UpdateTaskInfo()
        {
            for (int i = 0; i < _workersIcons.Length; i++)
            {
                // Icon i is lit while i is below the count, so with 3 assigned, icons 0 to 2 show.
                _workersIcons[i].enabled = WorkersAssigned > i;
            }

            foreach (var panelController in UIMasterController.Instance.PanelControllers)
            {
                panelController.UpdateTaskInfo();
            }
            
            _workersValue.text = WorkersAssigned.ToString() +"/"+ MaxAvailableWorkers.ToString();
            
            // Add stays enabled only below the cap: with 7 free and 5 assigned, the label reads
            // 5/5 and add is greyed out.
            SetToggleButtonInteractable(AvailableWorkers > WorkersAssigned && WorkersAssigned < MaxAvailableWorkers);
            // Remove is disabled at one worker, matching the floor that RemoveWorker keeps.
            SetRemoveButtonInteractable((WorkersAssigned > 1));
        }

        public void ToggleWorker()
        {
            if(WorkersAssigned < MaxAvailableWorkers)
            {
                WorkersAssigned += 1;
            }

            UpdateTaskInfo();
        }

        public void RemoveWorker()
        {
            if(WorkersAssigned > 1)
            {
                WorkersAssigned -= 1;
            }

            UpdateTaskInfo();
        }

        private void SetToggleButtonInteractable(bool value)
        {
            _toggleButton.interactable = value;
            // Tints the icon with the button's own normal or disabled colour, so the icon matches
            // the button's state.
            _toggleIcon.color = value ? _toggleButton.colors.normalColor : _toggleButton.colors.disabledColor;
        }

        private void SetRemoveButtonInteractable(bool value)
        {
            _removeButton.interactable = value;
            _removeIcon.color = value ? _removeButton.colors.normalColor : _removeButton.colors.disabledColor;
        }
    }
}
