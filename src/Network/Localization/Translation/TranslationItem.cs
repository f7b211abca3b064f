/*
 * One key and its text, filled by JsonUtility from a translation asset.
 */
using System;

namespace SiegeCastles
{
    [Serializable]
    public class TranslationItem
    {
        public string key;
        public string text;
    }
    
}
