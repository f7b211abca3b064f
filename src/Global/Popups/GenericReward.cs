/*
 * UI prefab for one reward type; LoadReward fills it with an amount text, an optional icon and
 * name, then fires an inspector event.
 */
using System;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using TMPro;

namespace SiegeCastles
{
    public class GenericReward : MonoBehaviour
    {
        [Serializable] public class OnGiveReward : UnityEvent<bool> {}
        
        public GenericRewardType Type;
        
        [SerializeField] private TextMeshProUGUI _value;
        [SerializeField] private Image _icon;
        [SerializeField] private TextMeshProUGUI _name;

        [SerializeField] private UnityEvent _onLoadReward;

        private bool _showAmount;

        public void LoadReward(int amount, bool showAmount, Sprite icon = null, string name = null)
        {
            if (!showAmount)
            {
                _value.gameObject.SetActive(false);
            }
            
            // The text is still filled even when hidden, so an amount of 50 becomes +50.
            _value.text = "+" + amount.ToString();

            // A null icon or name keeps whatever the prefab already shows.
            if (icon != null)
            {
                _icon.sprite = icon;
            }

            if (name != null)
            {
                _name.text = name;
            }

            _onLoadReward?.Invoke();
        }
    }
}
