/*
 * Asset listing island prefabs by theme and castle side in an array, with no lookup logic of its
 * own.
 */
using UnityEngine;

#pragma warning disable 0108, 0109
namespace SiegeCastles
{
    [CreateAssetMenu]
    public class ThemedIslandData : ScriptableObject
    {
        public ThemedIsland[] Islands;

        [System.Serializable]
        public class ThemedIsland
        {
            public IslandTheme Theme;
            public CastleDirection Side;
            public GameObject IslandPrefab;
        }
    }
}
