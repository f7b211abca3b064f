/*
 * Shows the placeholder only while the input text is null or empty.
 */
using UnityEngine;

namespace SiegeCastles
{
    public class InputFieldPlaceholder : MonoBehaviour
    {
        public void Activate(string inputText)
        {
            gameObject.SetActive(string.IsNullOrEmpty(inputText));
        }
    }
}
