/*
 * Shapes that JsonUtility fills from a translation asset, plus the mapping from each language to
 * its asset.
 */
using System;
using UnityEngine;

namespace SiegeCastles
{
    [Serializable]
    public class TranslationSet
    {
        public TranslationItem[] translations = null;
    }
    
    [Serializable]
    public class TranslationAssetMapping
    {
        public SystemLanguage LanguageType;
        public TextAsset Asset;
    }
}
