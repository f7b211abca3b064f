/*
 * Holds a battle-end soft currency amount plus separate victory, defeat and draw modifier values
 * as editable asset data, with defaults of 10, 2, 0.5 and 1.
 */
using UnityEngine;
#pragma warning disable 0108, 0109
namespace SiegeCastles
{
    [CreateAssetMenu]
    public class ResourceRewards : ScriptableObject
    {
        public int BattleEndSoftCurrencyReward = 10;
        public float VictorySoftCurrencyRewardModifier = 2f;
        public float DefeatSoftCurrencyRewardModifier = .5f;
        public float DrawSoftCurrencyRewardModifier = 1f;
    }
}
