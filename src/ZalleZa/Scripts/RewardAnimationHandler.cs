/*
 * Provides three public entry points, one per battle outcome. Each fetches the pooled audio object
 * for that outcome's reward effect and calls UnloadClips on its component, skipping the call when
 * the pool returns null.
 */
using UnityEngine;
using UnityUtilities;

namespace SiegeCastles
{
    public class RewardAnimationHandler : MonoBehaviour
    {
        public void PlayVictoryRewardSound()
        { 
            var audioPoolObject = GenericManager<AudioManager>.Instance.GetAudioPoolObject(AudioType.BattleEndEffectRewardNormalVictory);
            audioPoolObject?.component.UnloadClips();
        }
        
        public void PlayDefeatRewardSound()
        {
            var audioPoolObject = GenericManager<AudioManager>.Instance.GetAudioPoolObject(AudioType.BattleEndEffectRewardNormalDefeat);
            audioPoolObject?.component.UnloadClips();
        }
        
        public void PlayDrawRewardSound()
        {
            var audioPoolObject = GenericManager<AudioManager>.Instance.GetAudioPoolObject(AudioType.BattleEndEffectRewardNormalDraw);
            audioPoolObject?.component.UnloadClips();
        }
    }
}
