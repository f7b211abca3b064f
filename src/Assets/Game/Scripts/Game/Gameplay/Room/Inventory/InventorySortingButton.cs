/*
 * Cycles the inventory sort type between Type and Power. On enable it points its index at the
 * stored InventorySorting.SortType and shows the translated label. A click advances the index,
 * relabels and calls InventorySorting.Sort with the new type. That call stores the type and raises
 * OnSort, so the group views re-sort and the order button picks up that type's stored order.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;
namespace SiegeCastles
{
    [RequireComponent(typeof(Button))]
    public class InventorySortingButton : MonoBehaviour
    {
        public SortType SortType => _sortTypes[index];

        [SerializeField]
        private TextMeshProUGUI _text;
        private readonly SortType[] _sortTypes = { SortType.Type, SortType.Power };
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
        /// A stored type other than Type or Power leaves index as it was.
        /// </summary>
        private void Init()
        {
            switch (InventorySorting.SortType)
            {
                case SortType.Type:
                    index = 0;
                    break;
                case SortType.Power:
                    index = 1;
                    break;
            }
        }
        private void Next()
        {
            index++;
            // Wraps to 0 after the last entry, so clicks alternate Type, Power, Type.
            if(index > _sortTypes.Length - 1)
            {
                index = 0;
            }
        }
        private void Sort()
        {
            InventorySorting.Sort(SortType);
        }
        private void Show()
        {
            switch(SortType)
            {
                case SortType.Type:
                    _text.text = UnityUtilities.GenericManager<TranslationService>.Instance.Get(LocalizationKey.InventorySortingButtonType);
                    break;
                case SortType.Power:
                   _text.text = UnityUtilities.GenericManager<TranslationService>.Instance.Get(LocalizationKey.InventorySortingButtonPower);
                    break;
            }
        }
        private void OnClick()
        {
            Next();
            Show();
            Sort();
        }
    }
}
