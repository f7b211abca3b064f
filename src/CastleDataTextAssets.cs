/*
 * Returns a random castle blueprint text asset, either from the whole array or from a fixed index
 * band for each tier.
 */
using System;
using UnityEngine;

namespace SiegeCastles
{
    [CreateAssetMenu]
    public class CastleDataTextAssets : ScriptableObject
    {
        public TextAsset[] CastleBlueprints = new TextAsset[10];


        public TextAsset GetRandomCastle()
        {
            return CastleBlueprints[UnityEngine.Random.Range(0, CastleBlueprints.Length)];
        }

        public TextAsset GetRandomTier1Castle()
        {
            // Random.Range excludes its upper bound, so tier 1 draws indices 0 to 5, tier 2 draws
            // 5 to 11 and tier 3 draws 11 to 17; indices 5 and 11 fall in two bands.
            return CastleBlueprints[UnityEngine.Random.Range(0, 6)];
        }

        public TextAsset GetRandomTier2Castle()
        {
            return CastleBlueprints[UnityEngine.Random.Range(5, 12)];
        }

        public TextAsset GetRandomTier3Castle()
        {
            return CastleBlueprints[UnityEngine.Random.Range(11, 18)];
        }

    }
}
