/*
 * One speech bubble: DialogueManager toggles it, sets its text through Text and clears it with
 * Wipe.
 */
using UnityEngine;
using TMPro;

namespace SiegeCastles {

    public class DialogueBox : MonoBehaviour {

        [SerializeField] TMP_Text _text;
        public TMP_Text Text => _text;

        public void Show()
        {
            gameObject.SetActive(true);
        }

        public void Hide()
        {
            gameObject.SetActive(false);
        }

        public void Wipe()
        {
            _text.text = "";
        }
    }
}
