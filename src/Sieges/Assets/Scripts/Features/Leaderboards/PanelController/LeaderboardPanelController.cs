/*
 * Opens and closes the leaderboard master panel together with its background blocker. While the
 * panel is open, a set of other objects is hidden. The panel stays in
 * UIMasterController.PopupPanels from enable to disable, so the master controller can see it as a
 * popup.
 */
using PlayFab.ClientModels;
using SiegeCastles.Services.RemoteSettings;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

namespace SiegeCastles
{
    public class LeaderboardPanelController : MonoBehaviour
    {
        [SerializeField] private GameObject _leaderboardBGBlocker;
        [SerializeField] private GameObject _leaderboardMasterPanel;
        [SerializeField] private GameObject[] _gameObjectToHideWhileVisible;

        private void OnEnable()
        {
            UIMasterController.Instance.PopupPanels.Add(_leaderboardMasterPanel);
        }

        private void OnDisable()
        {
            UIMasterController.Instance.PopupPanels.Remove(_leaderboardMasterPanel);
        }

        public void ToggleLeaderboardPanel()
        {
            // Ignored while the first tutorial is running (flag equal to 1).
            if (PlayerManager.Instance.PlayerData.ActivateFirstTutorial == 1)
                return;

            _leaderboardMasterPanel.SetActive(!_leaderboardMasterPanel.activeSelf);

            // The blocker and the hidden objects read the panel's state after the flip, so all
            // three stay in step.
            _leaderboardBGBlocker.SetActive(_leaderboardMasterPanel.activeSelf);

            for (int i = 0; i < _gameObjectToHideWhileVisible.Length; i++)
                _gameObjectToHideWhileVisible[i].SetActive(!_leaderboardMasterPanel.activeSelf);

            // The cached opponent is cleared on every toggle, whether the panel opens or closes.
            MatchmakingManager.Instance.CachedOpponent = null;
        }
    }
}
