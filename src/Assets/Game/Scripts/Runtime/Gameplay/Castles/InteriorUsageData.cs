/*
 * Serializable pairing of an interior type with its usage amount.
 */
using UnityEngine;

namespace SiegeCastles
{
    [System.Serializable]
    public class InteriorUsageData
    {
        public RoomInterior RoomInterior;
        public int InteriorUsage;
    }
}
