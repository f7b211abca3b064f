/*
 * Plays a reward sound by enabling one clip object when a reward is taken, and disables it again
 * after five seconds through a coroutine. It does nothing unless the object is active in the
 * hierarchy.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityUtilities;

namespace SiegeCastles
{
    public class ChestRewardTier : MonoBehaviour
    {
        [SerializeField] private GameObject[] _playableClip;

        /// <summary>
        /// Fixed at 5, so _playableClip needs at least six entries.
        /// </summary>
        private int _clipIndex = 5;

        private Rarity _rarity;

        public void TookAReward()
        {
            if (!this.gameObject.activeInHierarchy)
            {
                return;
            }

            _playableClip[_clipIndex].SetActive(true);
            StartCoroutine(DisablingSound());
        }

        private IEnumerator DisablingSound()
        {
            yield return new WaitForSeconds(5f);
            _playableClip[_clipIndex].SetActive(false);
        }
    }
}
