using System.Collections.Generic;
using UnityUtilities;

#pragma warning disable 0108, 0109
namespace SiegeCastles
{
    public class UnlockManager : ImmortalSingletonBase<UnlockManager>
    {
        public List<GeneralUnlock> Unlocks = new List<GeneralUnlock>();
        public Dictionary<Unlock, GeneralUnlock> UnlocksByEnum;

        private void Awake()
        {
            // Only the instance accepted as the singleton builds the lookup.
            if (!InitializeSingleton(this)) return;

            Initialize();
        }

        #region Initialization

        private void Initialize()
        {
            // The lookup is built once; later calls keep the existing dictionary.
            if (UnlocksByEnum == null)
            {
                UnlocksByEnum = new Dictionary<Unlock, GeneralUnlock>();

                foreach (var unlock in Unlocks)
                {
                    // Add throws on a duplicate key, so each Unlock value may appear only once in
                    // Unlocks.
                    UnlocksByEnum.Add(unlock.Unlock, unlock);
                }
            }
        }

        #endregion

        #region Check

        /// <summary>
        /// Check the available unlocks in game and test if all requirements are true
        /// </summary>
        /// <returns>true if all requirements for the unlock are true</returns>
        public bool PlayerHasUnlock(Unlock unlockToTest)
        {
            // None always counts as unlocked and NotAvailable never does. Any other value without
            // a registered asset counts as locked.
            if (unlockToTest != Unlock.None && unlockToTest != Unlock.NotAvailable)
            {
                if (UnlocksByEnum.ContainsKey(unlockToTest))
                {
                    return UnlocksByEnum[unlockToTest].TestRequirements();
                }
                
                return false;
            }

            return unlockToTest == Unlock.None;
        }
        
        /// <summary>
        /// Checks if all unlocks has been met.
        /// </summary>
        /// <param name="unlocksToTest">Unlocks to test.</param>
        /// <returns><c>true</c>, if all unlocks has been met, <c>false</c> otherwise.</returns>
        public bool PlayerHasUnlock(List<Unlock> unlocksToTest)
        {
            // A null list counts as met. An empty list also returns true, because 0 equals Count.
            if (unlocksToTest != null)
            {
                int metCriteria = 0;
                
                foreach(Unlock unlock in unlocksToTest)
                {
                    if (PlayerHasUnlock(unlock))
                    {
                        metCriteria++;
                    }
                }
                
                return metCriteria == unlocksToTest.Count;
            }

            return true;
        }

        #endregion
    }
}
