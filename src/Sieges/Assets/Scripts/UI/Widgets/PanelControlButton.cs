/*
 * Makes a button open, close or toggle a list of GameObjects, and refuses clicks until a required
 * unlock is owned. The elements start hidden on Awake. On enable, the button registers once with
 * UIMasterController, which can then close every registered button's panels, and it updates its
 * lock image. The first element's active state stands for the whole group.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

namespace SiegeCastles
{
    public class PanelControlButton : MonoBehaviour
    {
        [Tooltip("Drag here references to Panels to control")]
        public List<GameObject> ElementsToControl = new List<GameObject>();
        [Tooltip("Enable this if you want that clicking this will close other Panel Control Buttons")]
        public bool CloseOtherPanelsWhenActive = false;
        [Tooltip("Enable this if you want that clicking empty area will close this buttons panels")]
        public bool CloseOnEmptyClick = true;
        [Tooltip("Select here action to happen on click for controlled elements")]
        [SerializeField] private UIAction ActionToElements;
        [Tooltip("If something else is selected than 'none' button will be locked until given requirements are met")]
        [SerializeField] private Unlock _requiredUnlock = Unlock.None;
        [Tooltip("Drag here reference to ButtonsRestricted state Image if There is required unlock chosen")]
        [SerializeField] private Image _buttonIsLockedImage;

        /// <summary>
        /// Stays true until the button is registered, so re-enabling never adds it twice.
        /// </summary>
        private bool _enlistThis = true;

        /// <summary>
        /// If the master is still missing after the wait, TryToEnlist starts another wait, so this
        /// keeps polling once per frame until the master exists.
        /// </summary>
        private IEnumerator ReTryEnlist()
        {
            yield return new WaitForEndOfFrame();
            TryToEnlist();
        }

        #region Awake Start
        private void Awake()
        {
            SetActiveStatusToAllElements(false);
        }

        /// <summary>
        /// Reads only ElementsToControl[0]; an empty list throws.
        /// </summary>
        public bool AtLeastOneControlledElementIsOpen()
        {
            return ElementsToControl[0].activeSelf;
        }

        private void OnEnable()
        {
            TryToEnlist();
            UpdateButton();
        }
        #endregion

        public void Clicked()
        {
            // Locked buttons ignore clicks entirely.
            if (!UnlockManager.Instance.PlayerHasUnlock(_requiredUnlock))
                return;

            switch (ActionToElements)
            {
                case UIAction.Toggle:
                    // Toggle flips the group to the opposite of the first element's state.
                    ActionToControlledElements(!ElementsToControl[0].activeSelf);
                    break;

                case UIAction.Close:
                    ActionToControlledElements(false);
                    break;

                case UIAction.Open:
                    ActionToControlledElements(true);
                    break;
            }
        }

        public void SetActiveStatusToAllElements(bool activeStatus)
        {
            foreach (GameObject Element in ElementsToControl)
            {
                Element.SetActive(activeStatus);
            }
        }

        public void UpdateButton()
        {
            // The lock image is updated only when both the unlock manager and the image exist.
            if (UnlockManager.Instance != null && _buttonIsLockedImage != null)
            {
                _buttonIsLockedImage.enabled = !UnlockManager.Instance.PlayerHasUnlock(_requiredUnlock);
            }
        }

        private void TryToEnlist()
        {
            // Wait one frame to check if singleton is allready in scene.
            // That way first enlisted Panel Controller Button that has true CloseOnEmptyClick will be selected to be closing them all
            if (_enlistThis && UIMasterController.Instance != null)
            {
                UIMasterController.Instance.PanelControlButtons.Add(this);
                _enlistThis = false;
            }
            else if (_enlistThis && UIMasterController.Instance == null)
                StartCoroutine(ReTryEnlist());
        }

        public void ActionToControlledElements(bool value)
        {
            // Other panels are closed only when this group's first element is currently closed, so
            // opening closes the rest and closing does not. This group's elements are set
            // afterwards, so they end at value either way.
            if (CloseOtherPanelsWhenActive && !ElementsToControl[0].activeSelf)
            {
                UIMasterController.Instance.CloseAllPanelControlButtons();
            }

            SetActiveStatusToAllElements(value);
        }
    }
}
