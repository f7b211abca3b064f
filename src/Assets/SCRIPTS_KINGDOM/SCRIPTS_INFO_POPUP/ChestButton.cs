/*
 * Pulses the chest icon while the player's chest points cover the cost of at least one chest loot
 * table. It uses a pulsing coroutine from the shared visual effects manager, together with that
 * manager's IconPulsing flag.
 */
namespace SiegeCastles
{
    using System.Collections;
    using UnityEngine;
    using UnityUtilities;

    public class ChestButton : MonoBehaviour
    {
        [SerializeField]
        private RectTransform rectTransform = null;

        private Vector2 _originalLocalScale = Vector2.one;
        private IEnumerator _pulseAnimation = null;

        private void Awake()
        {
            // Only x and y are kept; OnEnable restores them and leaves z as it is.
            _originalLocalScale = rectTransform.localScale;
        }

        private void OnEnable()
        {
            // Clears the shared flag on enable so that Update starts a fresh pulse if one is due.
            GenericManager<VisualEffects>.Instance.IconPulsing = false;
            rectTransform.localScale = new Vector3(_originalLocalScale.x, _originalLocalScale.y, rectTransform.localScale.z);
        }

        private void Update()
        {
            //Check if player has enough resources to open the cheapest chest
            bool pulse = false;
            ChestLootTable[] chestLootTable = GenericManager<StateManager>.Instance.ConfigurationPreset.ChestLootTables;

            // One affordable table is enough, so the loop stops at the first match.
            for (int i = 0; i < chestLootTable.Length; i++)
            {
                if (GenericManager<SaveLoadManager>.Instance.CurrentPlayerResources.ChestPoints >= chestLootTable[i].TreasureCosts)
                {
                    pulse = true;
                    break;
                }
            }

            if ((_pulseAnimation == null || !GenericManager<VisualEffects>.Instance.IconPulsing) && pulse)
            {
                _pulseAnimation = GenericManager<VisualEffects>.Instance.IconPulsing_1(rectTransform);
                StartCoroutine(_pulseAnimation);
            }

            if (_pulseAnimation != null && GenericManager<VisualEffects>.Instance.IconPulsing && !pulse)
            {
                StopCoroutine(_pulseAnimation);
            }
        }
    }
}
