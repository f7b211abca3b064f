/*
 * Bundles what one island theme needs: its purchase product, theme value, icon, kingdom prefab and
 * localized name key.
 */
using UnityEngine;

namespace SiegeCastles
{
    [CreateAssetMenu]
    public class IslandThemeData : ScriptableObject
    {
        public IAPProduct IAPProduct;
        public IslandTheme IslandTheme;
        public Sprite ThemeIconSprite;
        public GameObject ThemedKingdomPrefab;
        public LocalizationKey ThemeNameLocalizationKey;
    }
}
