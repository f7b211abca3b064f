/*
 * Shows the popup by activating its GameObject and quits the application when exit is pressed.
 */
using UnityEngine;

namespace SiegeCastles
{
    public class ExitConfirmationPopup : MonoBehaviour
    {
        public void ShowPopup()
        {
            gameObject.SetActive(true);
        }

        public void ExitPressed()
        {
            Application.Quit();
        }
    }
}
