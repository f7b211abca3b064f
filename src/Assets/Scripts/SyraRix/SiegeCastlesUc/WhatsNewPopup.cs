using System;
using System.Text;
using TMPro;
using UnityEngine;

namespace SiegeCastles
{
    /// <summary>
    /// Collects the "what's new" notes of the updates a player has not seen yet (the migrations add them
    /// line by line, each update ended with <see cref="End"/>) and shows them once in the kingdom.
    /// </summary>
    public class WhatsNewPopup : MonoBehaviour
    {
        [SerializeField] private TextMeshProUGUI _text;

        private readonly StringBuilder _notes = new StringBuilder();

        /// <summary>Adds one line of notes.</summary>
        public void Add(string line)
        {
            _notes.Append(line).Append(Environment.NewLine);
        }

        /// <summary>Ends the notes of one update with <paramref name="separator"/>.</summary>
        public void End(string separator)
        {
            _notes.Append(separator);
        }

        /// <summary>Drops the collected notes (a new player has nothing to catch up on).</summary>
        public void Clear()
        {
            _notes.Clear();
        }

        /// <summary>Shows the collected notes, if any, and forgets them so they are shown only once.</summary>
        public void Show()
        {
            string notes = _notes.ToString().Trim();
            if (notes.Length == 0)
            {
                return;
            }

            if (_text != null)
            {
                _text.text = notes;
            }

            _notes.Clear();
            gameObject.SetActive(true);
        }

        /// <summary>The popup's close button.</summary>
        public void Close()
        {
            gameObject.SetActive(false);
        }
    }
}
