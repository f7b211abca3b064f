/*
 * Holds five serialized UI references for a worker info row (icon, count, fill image, text and
 * time label). It exposes them as read-only properties so other code can fill the row without
 * searching its children.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace SiegeCastles
{
    public class WorkersInfoPanel : MonoBehaviour
    {
        [SerializeField] private Image _icon;
        [SerializeField] private TextMeshProUGUI _count;
        [SerializeField] private Image _fill;
        [SerializeField] private TextMeshProUGUI _text;
        [SerializeField] private TextMeshProUGUI _time;

        public Image Icon => _icon;
        
        public TextMeshProUGUI Count => _count;
        
        public Image Fill => _fill;
        
        public TextMeshProUGUI Text => _text;
        
        public TextMeshProUGUI Time => _time;
    }
}
