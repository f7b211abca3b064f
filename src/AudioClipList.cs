/*
 * An asset-menu-creatable list of audio clips, built on the generic RandomObjectList.
 */
using UnityEngine;

namespace SiegeCastles
{
    [CreateAssetMenu]
    public class AudioClipList : RandomObjectList<AudioClip>
    {
    }
}
