/*
 * Asset mapping prefab kinds and tiers to GameObjects held in serialized arrays. GetFromAllPrefabs
 * indexes the general array by the AllPrefabs enum value. GetInteriorPrefab routes a room interior
 * type either to the matching tier getter or to a single prefab that has no tier. Every tier
 * getter indexes its array directly with no fallback, so tier must lie within that array or an
 * IndexOutOfRangeException is thrown.
 */
using UnityEngine;
#pragma warning disable 0108, 0109
namespace SiegeCastles
{
    [CreateAssetMenu]
    public class PrefabList : ScriptableObject
    {
        [SerializeField] private GameObject[] Prefabs;
        [SerializeField] private GameObject[] _arcaneShields;
        [SerializeField] private GameObject[] _blackHoles;
        [SerializeField] private GameObject[] _footmanGarrisons;
        [SerializeField] private GameObject[] _pikemanGarrisons;
        [SerializeField] private GameObject[] _archerGarrisons;
        [SerializeField] private GameObject _noClip;
        [SerializeField] private GameObject _throneRoomPrefab;
        [SerializeField] private GameObject[] _starCallers;
        [Tooltip("0 = Empty, 1 = T1 Footman")]
        [SerializeField] private GameObject[] _footmanPrefabs;
        [SerializeField] private GameObject[] _pikemanPrefabs;
        [SerializeField] private GameObject[] _arcaneElementPrefabs;
        [SerializeField] private GameObject[] _fireElementPrefabs;
        [SerializeField] private GameObject[] _electricElementPrefabs;
        [SerializeField] private GameObject[] _archerPrefabs;

        /// <summary>
        /// The enum's numeric value is the array index, so Prefabs must be ordered to match
        /// AllPrefabs; an enum value of 3 returns Prefabs[3].
        /// </summary>
        public GameObject GetFromAllPrefabs(AllPrefabs prefabType)
        {
            return Prefabs[(int)prefabType];
        }
        
        /// <summary>
        /// KingsRoom and NoClip ignore tier, and any interior type not listed returns null. The
        /// footmen, pikemen and archers cases return garrison prefabs, not the unit prefabs from
        /// GetFromFootmen, GetFromPikemen and GetFromArchers.
        /// </summary>
        public GameObject GetInteriorPrefab(RoomInterior type, int tier)
        {
            switch (type)
            {
                case RoomInterior.KingsRoom:
                    return _throneRoomPrefab;
                
                case RoomInterior.ArcaneShield:
                    return GetArcaneShieldByTier(tier);
                
                case RoomInterior.BlackHole:
                    return GetBlackHoleByTier(tier);
                
                case RoomInterior.Footmen:
                    return GetFootmanGarrison(tier);
                
                case RoomInterior.NoClip:
                    return _noClip;
                
                case RoomInterior.StarCaller:
                    return GetStarCallerByTier(tier);
                
                case RoomInterior.Pikemen:
                    return GetPikemanGarrison(tier);
                
                case RoomInterior.ArcaneElement:
                    return GetArcaneElementByTier(tier);
                
                case RoomInterior.FireElement:
                    return GetFireElementByTier(tier);
                
                case RoomInterior.ElectricElement:
                    return GetElectricElementByTier(tier);
                
                case RoomInterior.Archers:
                    return GetArcherGarrison(tier);
            }

            return null;
        }

        private GameObject GetElectricElementByTier(int tier)
        {  
            return _electricElementPrefabs[tier];
        }

        private GameObject GetFireElementByTier(int tier)
        {
            return _fireElementPrefabs[tier];
        }

        private GameObject GetArcaneElementByTier(int tier)
        {
            return _arcaneElementPrefabs[tier];
        }

        public GameObject GetArcaneShieldByTier(int tier)
        {
            return _arcaneShields[tier];
        }
        
        public GameObject GetBlackHoleByTier(int tier)
        {
            return _blackHoles[tier];
        }

        public GameObject GetFootmanGarrison(int tier)
        {
            return _footmanGarrisons[tier];
        }
        
        /// <summary>
        /// Returns an entry from the unit prefab array, which is separate from the garrison array
        /// GetFootmanGarrison reads.
        /// </summary>
        public GameObject GetFromFootmen(int tier)
        {
            return _footmanPrefabs[tier];
        }
        
        public GameObject GetPikemanGarrison(int tier)
        {
            return _pikemanGarrisons[tier];
        }
        
        public GameObject GetFromPikemen(int tier)
        {
            return _pikemanPrefabs[tier];
        }
        
        public GameObject GetArcherGarrison(int tier)
        {
            return _archerGarrisons[tier];
        }
        
        public GameObject GetFromArchers(int tier)
        {
            return _archerPrefabs[tier];
        }
        
        public GameObject GetStarCallerByTier(int tier)
        {
            return _starCallers[tier];
        }
    }
}
