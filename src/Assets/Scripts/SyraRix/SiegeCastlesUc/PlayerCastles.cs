/*
 * Serializable holder of a fixed number of castle save slots, each filled with a new CastleData so
 * that no slot starts out null.
 */
namespace SiegeCastles
{
    using System;
    using UnityEngine;

    [System.Serializable]
    public class PlayerCastles
    {
        [SerializeField]
        public CastleData[] PlayerCastlesData;

        /// <summary>
        /// Field initializers run before the constructor body, so the constructor sizes the array
        /// with this value.
        /// </summary>
        public int CastleSaveSlotQuantity = 10;

        public PlayerCastles()
        {
            PlayerCastlesData = new CastleData[CastleSaveSlotQuantity];

            for (int i = 0; i < CastleSaveSlotQuantity; i++)
            {
                PlayerCastlesData[i] = new CastleData();
            }
        }

        /// <summary>
        /// Discards every slot and builds fresh empty ones, sized by the current
        /// CastleSaveSlotQuantity.
        /// </summary>
        public void Clear()
        {
            PlayerCastlesData = new CastleData[CastleSaveSlotQuantity];

            for (int i = 0; i < CastleSaveSlotQuantity; i++)
            {
                PlayerCastlesData[i] = new CastleData();
            }
        }
    }
}
