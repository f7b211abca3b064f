/*
 * Maps each decoration kind to its sprite through an editor-filled list, with a lookup by kind.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace SiegeCastles
{
    [CreateAssetMenu(menuName = "SiegeCastles/ScriptableObjects/DecorationSpriteSet")]
    public class DecorationSpriteSet : ScriptableObject
    {
        public List<DecorationSprite> DecorationSprites;
        
        [Serializable]
        public class DecorationSprite
        {
            public Decoration Type;
            
            public Sprite Sprite;
        }

        public DecorationSprite GetByType(Decoration type)
        {
            // Linear search that returns the first entry whose Type matches. Later duplicates are
            // ignored, and null comes back when nothing matches.
            return DecorationSprites.Find(o => o.Type == type);
        }
    }
}
