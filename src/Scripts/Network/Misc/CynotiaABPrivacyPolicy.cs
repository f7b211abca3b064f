/*
 * Opens a fixed privacy policy web page through Application.OpenURL when its method is called.
 */
using UnityEngine;

namespace SiegeCastles
{
    public class CynotiaABPrivacyPolicy : MonoBehaviour
    {
        public void OpenCynotiaABPrivacyPolicy()
        {
            Application.OpenURL("https://studio.example/privacy-policy/");
        }
    }
}
