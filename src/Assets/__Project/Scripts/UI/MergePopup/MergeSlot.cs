/*
 * Shows one source item of a merge: its icon, its power score as plain text, and the upgrade
 * values passed to the archetype display, which receives null for items without upgrades.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace SiegeCastles
{
    public class MergeSlot : MonoBehaviour
    {
        [SerializeField]
        Image _icon;
        [SerializeField]
        TMP_Text _score;
        [SerializeField]
        Archetypes _archetypes;

        public void SetIcon(Sprite sprite)
        {
            _icon.sprite = sprite;
        }
        public void SetScore(int score)
        {
            _score.text = score.ToString();
        }
        public void SetArchetypes(int[] upgrades)
        {
            _archetypes.SetValues(upgrades);
        }
    }
}
