/*
 * Popup that shows itself on request and, on confirm, asks ChestViewManager to go to the kingdom
 * before hiding itself.
 */
using System;
using Promises;
using UnityEngine;
using UnityEngine.UI;
using UnityUtilities;
using Random = UnityEngine.Random;

namespace SiegeCastles
{
    public class UnclaimedRewardsPopup : MonoBehaviour
    {
        public void ShowPopup()
        {
            gameObject.SetActive(true);
        }

        public void ConfirmPressed()
        {
            ChestViewManager.Instance.GoToKingdom();
            gameObject.SetActive(false);
        }
    }
}
