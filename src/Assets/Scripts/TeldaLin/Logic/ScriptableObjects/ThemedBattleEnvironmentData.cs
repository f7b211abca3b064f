/*
 * Asset listing, per island theme, a battle environment prefab, a gradient sprite and a cloud
 * sprite list; it has no lookup method over the array.
 */
using UnityEngine;

#pragma warning disable 0108, 0109
namespace SiegeCastles
{
    [CreateAssetMenu]
    public class ThemedBattleEnvironmentData : ScriptableObject
    {
        public ThemedBattleEnvironment[] Environments;
        
        [System.Serializable]
        public class ThemedBattleEnvironment
        {
            public IslandTheme Theme;
            public GameObject EnvironmentPrefab;
            public Sprite ThemedGradient;
            public SpriteList ThemedCloudSprites;
        }
    }
}
