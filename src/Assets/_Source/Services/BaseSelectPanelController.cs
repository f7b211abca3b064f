/*
 * Shared arrow-driven selector: each subclass supplies the item count, what to do with a new
 * selection and how to draw it.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using UnityUtilities;

namespace SiegeCastles
{
    public abstract class BaseSelectPanelController : MonoBehaviour
    {
        [SerializeField] protected Image _currentImage = null;
        [SerializeField] protected TextMeshProUGUI _nameText = null;
        [SerializeField] protected GameObject _selectionArrows = null;
        protected int _selectedIndex;

        protected abstract void UpdateUI();
        protected abstract void OnValueChanged();
        protected abstract int GetMaxLength();

        public void ChangeIndexArrowPressed(int direction)
        {
            // The direction is added to the index, and the sum is passed with GetMaxLength to
            // ModFix.Mod, whose result becomes the index; OnValueChanged runs before UpdateUI so
            // the UI draws the stored choice.
            int newIndex = _selectedIndex + direction;
            int maxLength = GetMaxLength();
            newIndex = ModFix.Mod(newIndex, maxLength);
            _selectedIndex = newIndex;
            OnValueChanged();
            UpdateUI();
        }
    }
}
