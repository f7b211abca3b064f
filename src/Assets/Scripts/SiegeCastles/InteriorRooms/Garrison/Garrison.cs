/*
 * Holds a per-wave supply of troopers for a Footmen, Pikemen or Archers room. Initialize reads the
 * tier's maximum and fills TroopsLeft. Each UseAbility call spawns one trooper of the matching
 * type at the throne room's spawn point when CanSendTroops allows it. The status display shows
 * idle while the garrison is full and a fill by remaining troops otherwise. Sending a trooper also
 * starts a Casting coroutine that drives the captain's cast animation and hides the character
 * after the last trooper.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.Serialization;
using UnityUtilities;

namespace SiegeCastles
{
    public class Garrison : ActiveInteriorBase
    {
        [Header("Garrison")]

        //Troops left per wave    
        public int TroopsLeft;
        /// <summary>
        /// Set from tier data in Initialize. It is the denominator for the status display and the
        /// value TroopsLeft is compared against for idle.
        /// </summary>
        private int _maxTroops;

        public GarrisonItemData _itemData;

        protected override void Awake()
        {
            base.Awake();
        }

        public override void Initialize(CastleRoom room)
        {
            base.Initialize(room);

            // Uses InteriorType rather than a fixed type, because one class serves all three
            // trooper kinds.
            _itemData = (GarrisonItemData)ItemDataStore.Reference.InteriorData(InteriorType, Tier);
            _maxTroops = _itemData.MaxTroopQuantity;
            TroopsLeft = _maxTroops;

            UpdateStatusDisplay();
        }

        public override void CheckEffects()
        {
        }

        public override void UseAbility()
        {
            SendTroops();
        }

        public override void UpdateStatusDisplay()
        {
            if(Destroyed)
                return;
            
            if(_inBattleState)
            {
                // Full means idle; otherwise it shows remaining over maximum, for example 3 of 5.
                if (TroopsLeft == _maxTroops)
                    SetAnimationStateToIdle();
                else
                    SetAnimationStateToCooldown(AnimationStateValue(TroopsLeft, _maxTroops));
            }
        }

        private void SendTroops()
        {
            if (!CanSendTroops())
                return;
            
            GameObject newTrooper = null;

            // The prefab is chosen by type and Tier from the shared prefab list. All types spawn
            // at the throne room's SpawnPoint, not in this room.
            switch (InteriorType)
            {
                case RoomInterior.Footmen:
                    newTrooper = Instantiate(_prefabList.GetFromFootmen(Tier),
                            Castle.ThroneRoom.SpawnPoint.position, Quaternion.identity);
                    break;
                case RoomInterior.Pikemen:
                    newTrooper = Instantiate(_prefabList.GetFromPikemen(Tier),
                        Castle.ThroneRoom.SpawnPoint.position, Quaternion.identity);
                    break;
                case RoomInterior.Archers:
                    newTrooper = Instantiate(_prefabList.GetFromArchers(Tier),
                        Castle.ThroneRoom.SpawnPoint.position, Quaternion.identity);
                    break;
            }

            // The trooper receives the castle ID, this garrison, the tier and both the room's
            // local effects and the castle's global effects.
            newTrooper.GetComponent<BaseTrooper>().Initialize(Castle.ID, this, Castle, Tier, CastleRoom.LocalEffects, Castle.GlobalEffects);

            // Only decremented here; nothing in this class refills TroopsLeft after Initialize.
            TroopsLeft--;

            UpdateStatusDisplay();

            //This makes it so if a trooper is sent, it'll stop all animations until that trooper is sent and the captains hand is back down to rest
            if (_characterAnimator.gameObject.activeInHierarchy)
            {
                // The coroutine is started only when the animator is not already in a Cast-tagged
                // state, so rapid sends do not stack coroutines.
                if (!_characterAnimator.GetCurrentAnimatorStateInfo(0).IsTag("Cast"))
                    StartCoroutine(Casting());
            }
        }

        public bool CanSendTroops()
        {
            // Requires troops remaining, an active object, an intact room, the global Battle state
            // and a battle in progress.
            return TroopsLeft > 0 
                   && gameObject.activeSelf 
                   && !Destroyed 
                   && GenericManager<StateManager>.Instance.CurrentState == GameState.Battle
                   && BattleManagerBase.Instance.BattleState == BattleState.OnBattle;
        }

        private IEnumerator Casting()
        {
            SetCasting(true);

            // Waiting to end of frame gives the animator a frame to react to SetCasting before its
            // state tag is polled.
            yield return new WaitForEndOfFrame();

            if (_characterAnimator.gameObject.activeInHierarchy)
                yield return new WaitWhile(()=> _characterAnimator.GetCurrentAnimatorStateInfo(0).IsTag("Cast"));

            SetCasting(false);

            yield return new WaitForEndOfFrame();

            // Waits until the animator reports a Cast-tagged state again before possibly hiding
            // the character.
            if (_characterAnimator.gameObject.activeInHierarchy)  
                yield return new WaitWhile(() => !_characterAnimator.GetCurrentAnimatorStateInfo(0).IsTag("Cast"));

            //If we've run out of troopers, set gameobject to in-active for optimization
            if (TroopsLeft <= 0)
                _characterAnimator.gameObject.SetActive(false);
        }
    }
}
