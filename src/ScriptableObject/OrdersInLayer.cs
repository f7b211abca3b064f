/*
 * Asset holding the CastleRoomOIL integer, with a default of 10.
 */
using UnityEngine;

namespace SiegeCastles
{
    [CreateAssetMenu]
    public class OrdersInLayer : ScriptableObject
    {
        public int CastleRoomOIL = 10;
    }
}
