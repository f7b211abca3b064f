/*
 * Sets the "Reroll" trigger on the assigned Animator so the reward slots play their reroll
 * animation.
 */
using Newtonsoft.Json;
using UnityEngine;
using UnityEngine.UI;

namespace SiegeCastles
{
    public class ChestRewardSlotsAnimationHandler : MonoBehaviour
    {
        [SerializeField] private Animator anim;

        public void TriggerChestRerollAnimation()
        {
            anim.SetTrigger("Reroll");
        }
    }
}
