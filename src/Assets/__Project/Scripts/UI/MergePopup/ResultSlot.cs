/*
 * Displays the merge product in the merge window: a glow sprite set by MergePopup.Ready, an icon,
 * and the power score as text.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace SiegeCastles
{
    public class ResultSlot : MonoBehaviour
    {
        [SerializeField]
        Image _glow;
        [SerializeField]
        Image _icon;

        [SerializeField]
        TMP_Text _score;

        public void SetGlow(Sprite sprite)
        {
            _glow.sprite = sprite;
        }

        public void SetIcon(Sprite sprite)
        {
            _icon.sprite = sprite;
        }

        public void SetScore(int score)
        {
            _score.text = score.ToString();
        }
    }
}
