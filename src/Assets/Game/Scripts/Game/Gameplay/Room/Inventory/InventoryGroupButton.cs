/*
 * Toggles the inventory between the standard and upgraded grouping. On enable it reads the stored
 * grouping from InventoryGrouping, points its index at the matching entry and shows the translated
 * label. Each click advances the index, relabels, and passes the new value to
 * InventoryGrouping.Group, which stores it and raises OnGroup.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;
namespace SiegeCastles
{
    [RequireComponent(typeof(Button))]
    public class InventoryGroupButton : MonoBehaviour
    {
        public GroupType GroupType => _groupTypes[index];

        [SerializeField]
        private TextMeshProUGUI _text;
        /// <summary>
        /// Order of the cycle. index is a position in this array, so GroupType reads the entry at
        /// that position.
        /// </summary>
        private readonly GroupType[] _groupTypes = { GroupType.Standard, GroupType.Upgraded };
        private int index = 0;

        private Button _button;
        private void Awake()
        {
            _button = GetComponent<Button>();
        }
        private void OnEnable()
        {
            _button.onClick.AddListener(OnClick);
            Init();
            Show();
        }
        private void OnDisable()
        {
            _button.onClick.RemoveListener(OnClick);
        }
        /// <summary>
        /// If the stored value matches neither case, index keeps its previous value.
        /// </summary>
        private void Init()
        {
            switch (InventoryGrouping.GroupType)
            {
                case GroupType.Standard:
                    index = 0;
                    break;
                case GroupType.Upgraded:
                    index = 1;
                    break;
            }
        }
        private void Next()
        {
            index++;
            // Wraps past the last entry back to 0, so index 1 becomes 2 and is then reset to 0.
            if(index > _groupTypes.Length - 1)
            {
                index = 0;
            }
        }
        private void Group()
        {
            InventoryGrouping.Group(GroupType);
        }
        private void Show()
        {
            switch(GroupType)
            {
                case GroupType.Standard:
                    _text.text = UnityUtilities.GenericManager<TranslationService>.Instance.Get(LocalizationKey.InventoryGroupButtonStandard);
                    break;
                case GroupType.Upgraded:
                   _text.text = UnityUtilities.GenericManager<TranslationService>.Instance.Get(LocalizationKey.InventoryGroupButtonUpgraded);
                    break;
            }
        }
        /// <summary>
        /// Show runs before Group, so the label already names the new mode when OnGroup listeners
        /// run.
        /// </summary>
        private void OnClick()
        {
            Next();
            Show();
            Group();
        }
    }
}
